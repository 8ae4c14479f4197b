/*
 * Drives a cup that fills with tea and can be dragged to a character. Reset attaches the tea mesh
 * to the ornament model and builds a tween between the empty and full heights; InitialFlow plays
 * it, and only its end event allows dragging. While dragging, the container follows the pointer at
 * a fixed depth. On release, a ray tested against the character colliders either hands a scaled
 * copy of the cup to the character to drink or puts the cup back. Reset must be called before
 * SetTeaLevel, InitialFlow or any pointer event, because it creates the tweener and fetches the
 * camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace GardenScene
{
    public class GardenSceneTeaCupController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {

        public Transform tea;
        public Transform container;
        public Transform steamEffect;

        /// <summary>
        /// Fill fraction from 0 to 1. Dragging starts only when it is at least 1, which the fill
        /// tween's end event sets.
        /// </summary>
        public float teaLevel;
        public float teaFullLevelHeight;
        public float teaEmptyLevelHeight;

        public GameObject shadow;

        protected LDFW.Tweener.LDFWTweenPosition teaPositionTweener;

        public bool canDrag;

        protected Vector3 initialPosition;
        public bool isDragging;

        protected Camera mainCamera;
        protected float distanceToCamera;

        protected Collider[] targetColliderList;

        private void Awake()
        {
            // Steam stays hidden until the cup has been filled.
            steamEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Heights are local y positions of the tea inside the container. The method is virtual so
        /// the teapot can supply its own values.
        /// </summary>
        protected virtual void SetTeaLevelAndScale()
        {
            teaFullLevelHeight = 0f;
            teaEmptyLevelHeight = -0.129f;
            tea.localScale = new Vector3(1f, 1f, 1f);
        }

        public virtual void Reset(Transform t, Transform ornamentModel, Collider[] characterColliderList, bool autoFill = true)
        {
            container = ornamentModel;
            tea = t;
            // Parenting comes first, so the local position and heights set below are relative to
            // the container.
            tea.SetParent(container);
            SetTeaLevelAndScale();
            steamEffect.transform.SetParent(container);
            tea.localPosition = new Vector3(0, teaEmptyLevelHeight, 0f);
            tea.localEulerAngles = Vector3.zero;
            // The tween runs from the empty to the full local position; SetTeaLevel maps a 0–1
            // fraction onto this range.
            teaPositionTweener = tea.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().Init(new Vector3(0, teaEmptyLevelHeight, 0f), new Vector3(0, teaFullLevelHeight, 0f), 1f) as LDFW.Tweener.LDFWTweenPosition;
            SetTeaLevel(0);
            if (autoFill)
            {
                InitialFlow(0f);
            }

            // The camera is cached here and used by every drag and drop calculation.
            mainCamera = BaseCameraController.currentCameraController.camera;

            targetColliderList = characterColliderList;
        }

        /// <summary>
        /// 设置茶水水位
        /// </summary>
        /// <param name="level">茶水等级 0-1</param>
        public void SetTeaLevel(float level)
        {
            teaLevel = level;
            // The stored teaLevel keeps the unclamped value while the tween gets a clamped
            // fraction; for example, SetTeaLevel(1) stores 1 but places the tea at 0.999 of the
            // range.
            level = Mathf.Clamp(level, 0.0001f, 0.9990f);
            teaPositionTweener.SetToPercentagePoint(level);
        }

        public virtual void InitialFlow(float startDelay = 0f, float duration = 1f)
        {
            // A fresh event replaces the listeners added by earlier fills, so a refill does not
            // run old callbacks again.
            teaPositionTweener.tweenEndEvent = new UnityEngine.Events.UnityEvent();
            teaPositionTweener.startDelay = startDelay;
            teaPositionTweener.duration = duration;
            teaPositionTweener.tweenEndEvent.AddListener(() =>
            {
                teaLevel = 1f;
                canDrag = true;
                steamEffect.gameObject.SetActive(true);
            });
            teaPositionTweener.Play();
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10009", 0f, true, false, false);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (!isDragging)
            {
                if (canDrag)
                {
                    if (teaLevel >= 1f)
                    {
                        isDragging = true;
                        initialPosition = container.position;
                        // This measures from this component's transform, not the container, and
                        // fixes the drag depth for the whole gesture.
                        this.distanceToCamera = (mainCamera.transform.position - this.transform.position).magnitude;
                        shadow.SetActive(false);
                        // Moves the cup under the pointer at once, instead of waiting for the
                        // first drag event.
                        OnDrag(eventData);
                        BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03013", 0f, true, false, false);
                    }
                }
            }
        }


        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                Ray rayToTargetCollider = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));
                if (targetColliderList != null)
                {
                    // The first collider the ray hits wins. Returning skips the put-back below,
                    // because the drop handler positions the cup itself.
                    foreach (var targetCollider in targetColliderList)
                    {
                        RaycastHit hit;
                        if (targetCollider.Raycast(rayToTargetCollider, out hit, mainCamera.farClipPlane))
                        {
                            OnDroppedToTargetCollider(targetCollider);
                            return;
                        }
                    }
                }

            	//player put back
	            container.position = initialPosition;
	            // The shadow was hidden when the drag started, so it is shown again once the cup
	            // is back.
	            shadow.SetActive(true);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                // The depth is 0.8 of the distance captured at press time; with a distance of 10
                // the cup sits 8 units in front of the camera.
                container.position = mainCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distanceToCamera * 0.8f));
            }
        }

        protected virtual void OnDroppedToTargetCollider(Collider targetCollider)
        {
            container.position = initialPosition;
            var characterController = targetCollider.GetComponent<CharacterController>();

            // The character receives a clone, so the original container stays in the scene to be
            // hidden and later shown again.
            Transform tempCup = GameObject.Instantiate(container.gameObject).transform;
            tempCup.gameObject.layer = LayerMask.NameToLayer("Default");
            tempCup.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
            // The clone's scale becomes uniform, at 0.9 of its local x scale; an x scale of 1
            // gives 0.9 on all axes.
            tempCup.localScale = Vector3.one * tempCup.localScale.x * 0.9f;
            // StartDrinking decides whether the drink is accepted. If it is, the cup is emptied
            // and hidden, then shown again 0.5 seconds before the drinking duration ends.
            if (targetCollider.GetComponent<CharacterController>().StartDrinking(tempCup))
            {
                SetTeaLevel(0);
                container.gameObject.SetActive(false);
                Invoke("DelayShowTeaCup", targetCollider.GetComponent<CharacterController>().drinkingDuration - 0.5f);
            }
            else
            {
                // If the drink is refused, the clone is discarded and the cup stays where it was
                // put back.
                Destroy(tempCup.gameObject);
                shadow.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the now-empty cup without steam. It needs a child named SwitchOrnamentEffect with
        /// a ParticleSystem directly under this transform.
        /// </summary>
        private void DelayShowTeaCup()
        {
            container.gameObject.SetActive(true);
            steamEffect.gameObject.SetActive(false);
            shadow.SetActive(true);
            transform.Find("SwitchOrnamentEffect").gameObject.SetActive(true);
            transform.Find("SwitchOrnamentEffect").GetComponent<ParticleSystem>().Play();
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10004", 0f, true, false, false);
        }
    }
}
