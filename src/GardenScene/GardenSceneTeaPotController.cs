/*
 * Extends the cup into a teapot that pours into cups instead of serving characters. Pressing
 * enables a target collider. Releasing over it tries each cup in turn, and the first one that is
 * not full and still visible gets a scripted pour. In the pour, the pot moves beside the cup and
 * tilts, the cup starts filling, and everything returns, with the steps keyed on an empty tweener
 * at 0, 0.15 and 0.8. The pot's own collider is off for the whole pour. Whether the ornament has a
 * lid, set from its index, decides if steam is shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GardenScene
{
    public class GardenSceneTeaPotController : GardenSceneTeaCupController
    {

        /// <summary>
        /// Cups are tried in array order when the pot is released over the target collider.
        /// </summary>
        public GardenSceneTeaCupController[] teaCupControllerList;

        public LDFW.Tweener.LDFWTweenRotation rotationTweener;
        public LDFW.Tweener.LDFWTweenPosition positionTweener;

        /// <summary>
        /// These tween the tea mesh during the pour. They are aimed at it in OnDroppedToTeaCup,
        /// played forward, then reversed.
        /// </summary>
        public LDFW.Tweener.LDFWTweenPosition teaRotatePositionTweener;
        public LDFW.Tweener.LDFWTweenRotation teaRotationTweener;

        public Collider teaCupTargetCollider;
        public ParticleSystem teaEffectParticle;

        public ParticleSystem SteamEffect;

        /// <summary>
        /// While true, presses are ignored. Nothing in this class sets it.
        /// </summary>
        public bool isAutoPouring;

        private LDFW.Tweener.LDFWTweenEmpty emptyTweener;
        /// <summary>
        /// Set in SetTeaLevelAndScale; when true, the pot's steam is never switched on.
        /// </summary>
        private bool haveLid;

        private void Awake()
        {
            emptyTweener = this.gameObject.AddComponent<LDFW.Tweener.LDFWTweenEmpty>();
            // The stream particle plays only during the pour, between the first and last timeline
            // steps.
            teaEffectParticle.Stop();
        }

        /// <summary>
        /// The base Reset assigns container before calling this, so the OrnamentController lookup
        /// works. The default full height is 0.155. A TeaPot with index 2 uses -0.12 and has a lid,
        /// and index 3 keeps 0.155 but also has a lid.
        /// </summary>
        protected override void SetTeaLevelAndScale()
        {
            teaFullLevelHeight = 0.155f;
            if (container.GetComponent<OrnamentController>().ornamentType == OrnamentType.TeaPot)
            {
                if (container.GetComponent<OrnamentController>().ornamentIndexID == 2)
                {
                    teaFullLevelHeight = -0.12f;
                    haveLid = true;
                }
                else if (container.GetComponent<OrnamentController>().ornamentIndexID == 3)
                {
                    haveLid = true;
                }
            }
            teaEmptyLevelHeight = -0.117f;
            // The tea mesh is made twice as wide in x and z to fill the pot's body.
            tea.localScale = new Vector3(2f, 1f, 2f);
        }

        public override void Reset(Transform t, Transform ornamentModel, Collider[] characterColliderList, bool autoFill = true)
        {
            // The tea mesh renderer is hidden in the pot; InitialFlow grows the mesh from zero
            // scale instead.
            t.GetComponent<MeshRenderer>().enabled = false;
            base.Reset(t, ornamentModel, characterColliderList, autoFill);

            // These components move the ornament model during the pour. Each Reset adds another
            // pair.
            rotationTweener = ornamentModel.gameObject.AddComponent<LDFW.Tweener.LDFWTweenRotation>();
            positionTweener = ornamentModel.gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>();
            // The target collider is active only while the pot is being dragged, so it cannot
            // catch rays otherwise.
            teaCupTargetCollider.enabled = false;
        }


        /// <summary>
        /// Unlike the cup, a press neither snaps the pot to the pointer nor plays a sound. It also
        /// enables the pour target and parents the stream particle to the container.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!isAutoPouring)
                if (!isDragging)
                {
                    if (canDrag)
                    {
                        if (teaLevel >= 1f)
                        {
                            isDragging = true;
                            initialPosition = container.position;
                            this.distanceToCamera = (mainCamera.transform.position - this.transform.position).magnitude;
                            teaCupTargetCollider.enabled = true;
                            teaEffectParticle.transform.parent = container;
                            teaEffectParticle.transform.localPosition = new Vector3(0.194f, 0.338f, 0.001f);
                            steamEffect.gameObject.SetActive(false);
                            
                            shadow.SetActive(false);
                        }
                    }
                }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (isDragging)
            {
                isDragging = false;
                Ray rayToTargetCollider = mainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, mainCamera.farClipPlane));

                // The release must hit the shared target collider before any cup is tried.
                if (teaCupTargetCollider.Raycast(rayToTargetCollider, out RaycastHit hit, mainCamera.farClipPlane))
                {
                    foreach (var targetCollider in teaCupControllerList)
                    {
                        if (OnDroppedToTeaCup(targetCollider))
                        {
                            teaCupTargetCollider.enabled = false;
                            return;
                        }
                    }
                }

                // This is the put-back path when no pour started: the target collider is disabled
                // and the pot returns to where the drag began.
                teaCupTargetCollider.enabled = false;
                //player put back
                container.position = initialPosition;
                //开启蒸汽
                if (!haveLid)
                    steamEffect.gameObject.SetActive(true);
            }
        }

        public bool OnDroppedToTeaCup(GardenSceneTeaCupController teaCupController)
        {
            // A pour is refused when the cup is exactly full, when the cup's container is inactive
            // (for example while a character is drinking from its copy), or when the pot's
            // container is inactive.
            if (teaCupController.teaLevel == 1f || !teaCupController.container.gameObject.activeSelf || !container.gameObject.activeSelf)
            {
                container.position = initialPosition;
                return false;
            }
            teaEffectParticle.transform.parent = container;
            // The stream's start point depends on the ornament index; unknown indices use the
            // index 0 position.
            switch (container.GetComponent<OrnamentController>().ornamentIndexID)
            {
                case 0:
                    teaEffectParticle.transform.localPosition = new Vector3(0.194f, 0.338f, 0.001f);
                    break;
                case 1:
                    teaEffectParticle.transform.localPosition = new Vector3(0.216f, 0.363f, 0.005f);
                    break;
                case 2:
                    teaEffectParticle.transform.localPosition = new Vector3(0.246f, 0.323f, 0.011f);
                    break;
                case 3:
                    teaEffectParticle.transform.localPosition = new Vector3(0.266f, 0.321f, 0.014f);
                    break;
                default:
                    teaEffectParticle.transform.localPosition = new Vector3(0.194f, 0.338f, 0.001f);
                    break;
            }

            // This blocks new presses on the pot until the end callback re-enables the collider.
            this.transform.GetComponent<Collider>().enabled = false;

            // The pot is placed at a fixed world offset from the cup, up and to one side, so the
            // tilt lines the spout up with it.
            container.position = teaCupController.transform.position + new Vector3(-0.468f, 0.500f, 0.126f);
            // Captured before tilting so the pot can rotate back to this angle.
            Vector3 initialRotation = container.localEulerAngles;
            teaRotatePositionTweener.targetTransform = teaRotationTweener.targetTransform = tea;

            emptyTweener.Init(2, 0, new LDFW.Tweener.LDFWTweenEmptyEvent(0f, () =>
              {
                  // Tilts the pot to (0, -20, -46) over 0.5 while the tea mesh tilts with it.
                  rotationTweener.Init(Vector3.zero, new Vector3(0, -20f, -46f), 0.5f);

                  teaRotatePositionTweener.startDelay = 0f;
                  teaRotatePositionTweener.PlayWithDelay();

                  teaRotationTweener.startDelay = 0f;
                  teaRotationTweener.PlayWithDelay();
              }),
              new LDFW.Tweener.LDFWTweenEmptyEvent(0.15f, () =>
              {
                  teaEffectParticle.Play();
                  // The cup starts filling after a 0.2 delay and fills over 1.3.
                  teaCupController.InitialFlow(0.2f, 1.3f);
              }),
              new LDFW.Tweener.LDFWTweenEmptyEvent(0.8f, () =>
              {
                  teaEffectParticle.Stop();

                  // Swapping from and to makes the same tweens run in reverse, returning the tea
                  // mesh after a 0.8 delay.
                  teaRotatePositionTweener.SwitchFromAndTo();
                  teaRotatePositionTweener.startDelay = 0.8f;
                  teaRotatePositionTweener.PlayWithDelay();

                  teaRotationTweener.SwitchFromAndTo();
                  teaRotationTweener.startDelay = 0.8f;
                  teaRotationTweener.PlayWithDelay();

                  // Rotates back to the angle captured before the pour, with the same 0.8 delay.
                  rotationTweener.Init(new Vector3(0, -20f, -46f), initialRotation, 0.5f, 0.8f);
                  // Moves the pot to local zero rather than to initialPosition, so it returns to
                  // its parent's origin.
                  positionTweener.InitWithEndEvent(container.localPosition, Vector3.zero, 0.5f, 0.8f, () =>
                  {
                      if(!haveLid)
                      SteamEffect.gameObject.SetActive(true);
                      shadow.SetActive(true);
                      BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10010", 0f, true, false, false);
                      this.transform.GetComponent<Collider>().enabled = true;
                      // Pausing and swapping once more restores the forward direction, so the next
                      // pour tilts the tea the same way.
                      teaRotatePositionTweener.PauseTweener();
                      teaRotatePositionTweener.SwitchFromAndTo();

                      teaRotationTweener.PauseTweener();
                      teaRotationTweener.SwitchFromAndTo();
                  }, true);
              })
            , true);
            return true;
        }

        public override void InitialFlow(float startDelay = 0f, float duration = 1f)
        {
            // Each fill adds a new scale component that grows the tea from zero to its current
            // scale over half the fill duration.
            tea.gameObject.AddComponent<LDFW.Tweener.LDFWTweenScale>().Init(Vector3.zero, tea.localScale, duration * 0.5f, startDelay);
            teaPositionTweener.tweenEndEvent = new UnityEngine.Events.UnityEvent();
            teaPositionTweener.startDelay = startDelay;
            teaPositionTweener.duration = duration;
            // Unlike the cup, the end event here does not touch steam; the pot's steam is switched
            // on when filling starts, unless there is a lid.
            teaPositionTweener.tweenEndEvent.AddListener(() =>
            {
                teaLevel = 1f;
                canDrag = true;
            });
            teaPositionTweener.Play();
            if(!haveLid)
            SteamEffect.gameObject.SetActive(true);
        }
    }
}
