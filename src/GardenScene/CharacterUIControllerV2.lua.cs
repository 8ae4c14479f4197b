/*
 * Drives one character slot in a scrollable character panel. The slot eases toward a target
 * position along the panel, and pointer input either scrolls the panel or lifts the slot's
 * character and drops it into the garden scene. Presses and horizontal drags go to the panel's
 * scroll-rect controller, while a mostly vertical drag lifts the character and moves it under the
 * pointer through the UI camera. On release, raycasts pick the landing spot; a hit spawns a scene
 * copy that is handed to the current chair. Reset must run first, because Awake leaves dragging
 * disabled.
 */
using BakingCommon;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GardenScene
{
    public class CharacterUIControllerV2 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Both percentages start at 1, so a slot never given a target rests at the end of the
        /// range; the elasticity is the fraction of the remaining gap closed per frame in Update.
        /// </summary>
        public CharacterUIControllerV2()
        {
            targetPercentage = 1f;
            currentPercentage = 1f;
            targetLocalPositionElasticity = 0.1f;
        }

        /// <summary>
        /// Dragging stays off after Awake, so Update and OnPointerDown do nothing until Reset
        /// enables it.
        /// </summary>
        private void Awake()
        {
            layoutElement = GetComponent<UnityEngine.UI.LayoutElement>();
            layoutTweener = GetComponent<LDFWTweenLayoutElement>();
            rectTransform = transform as RectTransform;
            transform.localScale = UnityEngine.Vector3.one;
            canDrag = false;
        }

        /// <summary>
        /// Puts the character back in the frame and snaps the slot straight to its current
        /// percentage instead of easing there; only then is dragging turned on, so Update starts
        /// easing from that spot.
        /// </summary>
        public void Reset()
        {
            PutTargetCharacterToUIPosition();
            rectTransform.anchoredPosition = Singleton<CharacterPanelScrollRectController>.Instance.GetTargetPositionBasedOnPercentage(currentPercentage);
            canDrag = true;
        }

        /// <summary>
        /// Values outside 0..1 are clamped, e.g. 1.4 becomes 1 and -0.2 becomes 0, so the slot
        /// never eases past the panel's ends.
        /// </summary>
        public void SetTargetPercentage(float p)
        {
            targetPercentage = Mathf.Clamp(p, 0f, 1f);
        }

        public float GetTargetPercentage()
        {
            return targetPercentage;
        }

        private void Update()
        {
            if (!canDrag)
            {
                return;
            }

            // Closes a fixed fraction of the gap each frame: with elasticity 0.1, current 0 and
            // target 1, it goes 0.1, 0.19, 0.271, so the approach slows near the target and its
            // speed depends on frame rate.
            currentPercentage += (targetPercentage - currentPercentage) * targetLocalPositionElasticity;
            rectTransform.anchoredPosition = Singleton<CharacterPanelScrollRectController>.Instance.GetTargetPositionBasedOnPercentage(currentPercentage);
            if (debugMode)
            {
                DebugLogger.Log(string.Concat(new object[]
                {
                    "Current percentage: ",
                    currentPercentage,
                    ", ",
                    targetPercentage,
                    ", ",
                    targetLocalPositionElasticity
                }), null);
                DebugLogger.Log("Set anchoredposition: " + rectTransform.anchoredPosition.ToPreciseString(), null);
            }
        }

        private void PutTargetCharacterToUIPosition()
        {
            targetCharacter.DropCharacterToUIFrame(transform as RectTransform);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!canDrag)
            {
                return;
            }
            // Every press starts out as a scroll; OnDrag may turn it into a character lift later.
            Singleton<CharacterPanelControllerV2>.Instance.scrollRectController.OnBeginDrag(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDraggingCharacter)
            {
                // Checks run in priority order: chair or table (type 0), floor (1), ground (2),
                // air (3), and the first hit wins; when the chair check misses, the table check's
                // hit is the one passed on.
                RaycastHit raycastHit;
                if (Singleton<ReferencePositionParentController>.Instance.CheckForPointerRaycastChair(eventData.position, out raycastHit) ||
                    Singleton<ReferencePositionParentController>.Instance.CheckForPointerRaycastTable(eventData.position, out raycastHit))
                {
                    OnCharacterDroppedToScene(eventData, raycastHit, 0);
                }
                else if (Singleton<ReferencePositionParentController>.Instance.CheckForPointerRaycastFloor(eventData.position, out raycastHit))
                {
                    OnCharacterDroppedToScene(eventData, raycastHit, 1);
                }
                else if (Singleton<ReferencePositionParentController>.Instance.CheckForPointerRaycastGround(eventData.position, out raycastHit))
                {
                    OnCharacterDroppedToScene(eventData, raycastHit, 2);
                }
                else if (Singleton<ReferencePositionParentController>.Instance.CheckForPointerRaycastAir(eventData.position, out raycastHit))
                {
                    OnCharacterDroppedToScene(eventData, raycastHit, 3);
                }
                else
                {
                    // Nothing was hit, so no scene copy is made and the panel list is fitted back
                    // into its grid.
                    Singleton<CharacterPanelScrollRectController>.Instance.FitCharacterListIntoGrid();
                }

                // Runs for every outcome: the lifted object always returns to the UI frame, since
                // any scene character is a separate copy.
                targetCharacter.DropCharacterToUIFrame(transform as RectTransform);
                isDraggingCharacter = false;
                Singleton<CharacterPanelControllerV2>.Instance.SwitchTopMask(false);
            }
            // Forwarded whether or not a character was lifted, to end the scroll begun in
            // OnPointerDown.
            Singleton<CharacterPanelControllerV2>.Instance.scrollRectController.OnEndDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // nextDragTime is static, so after any drop every slot ignores drag events for 0.6
            // seconds.
            if (nextDragTime - Time.realtimeSinceStartup > 0f)
            {
                return;
            }

            if (!isDraggingCharacter)
            {
                // Only a mostly vertical move starts a lift, and only while the panel controller's
                // isDraggingCharacter flag is false: a delta of (2, 9) lifts, while (9, 2)
                // scrolls.
                if (Mathf.Abs(eventData.delta.y) > Mathf.Abs(eventData.delta.x) && !Singleton<CharacterPanelControllerV2>.Instance.isDraggingCharacter)
                {
                    // The camera distance is measured once, at lift time, and fixes the depth the
                    // character is held at for the rest of the drag.
                    targetCharacterDistanceToCamera = (targetCharacter.transform.position - Singleton<GardenSceneUICameraController>.Instance.transform.position).magnitude;
                    isDraggingCharacter = true;
                    Singleton<CharacterPanelControllerV2>.Instance.SwitchTopMask(true);
                    targetCharacter.PlayAnimation(CharacterAnimationState.Lift);
                    // Scaled to 200 while lifted; the scene copy is set back to scale 1 on drop.
                    targetCharacter.transform.localScale = UnityEngine.Vector3.one * 200f;
                    // Re-enters with isDraggingCharacter now true, so the lifting event already
                    // moves the character under the pointer.
                    OnDrag(eventData);
                    return;
                }
            }

            if (isDraggingCharacter)
            {
                // Depth is 80% of the lift-time distance: 10 units gives a point 8 units in front
                // of the UI camera, so the character follows the pointer at a fixed depth.
                targetCharacter.transform.position = Singleton<GardenSceneUICameraController>.Instance.uiCamera.ScreenToWorldPoint(
                    new UnityEngine.Vector3(eventData.position.x, eventData.position.y, targetCharacterDistanceToCamera * 0.8f));
            }
            else
            {
                // Horizontal or undecided moves keep scrolling the panel.
                Singleton<CharacterPanelControllerV2>.Instance.scrollRectController.OnDrag(eventData);
            }
        }

        private void OnCharacterDroppedToScene(PointerEventData eventData, RaycastHit raycastHit, int droppingType)
        {
            // Starts the shared drag cooldown that OnDrag checks at its top.
            nextDragTime = Time.realtimeSinceStartup + 0.6f;

            // The scene character is a clone of the UI character, which stays in the panel; the
            // clone is named after its character type with an _InScene suffix and gets scale 1.
            CharacterController sceneCharacter = Instantiate(targetCharacter.gameObject).GetComponent<CharacterController>();
            sceneCharacter.transform.name = targetCharacter.characterType.ToString() + "_InScene";
            sceneCharacter.transform.localScale = UnityEngine.Vector3.one;
            // The slot is registered with the panel, and the clone is assigned to the chair at the
            // current chair index before the type-specific placement below.
            Singleton<CharacterPanelControllerV2>.Instance.PushParticipatingCharacter(this);

            ReferencePositionChairController chairController = Singleton<ReferencePositionParentController>.Instance.chairTransformList[Singleton<CharacterChairSetController>.Instance.GetCurrentChairIndex()] as ReferencePositionChairController;
            chairController.SetCurrentCharacter(sceneCharacter);

            if (droppingType == 0)
            {
                (Singleton<ReferencePositionParentController>.Instance.chairTransformList[Singleton<CharacterChairSetController>.Instance.GetCurrentChairIndex()] as ReferencePositionChairController).PutCharacterIntoChair(sceneCharacter);
                Singleton<CharacterPanelScrollRectController>.Instance.OnCharacterDroppedToScene(this);
            }
            else if (droppingType == 1)
            {
                // Floor and ground both place the clone at the hit point and walk it to the chair;
                // they differ only in the boolean passed, true for floor and false for ground.
                sceneCharacter.transform.position = raycastHit.point;
                sceneCharacter.GetComponent<CharacterController>().AddFlyingBoxCollider();
                (Singleton<ReferencePositionParentController>.Instance.chairTransformList[Singleton<CharacterChairSetController>.Instance.GetCurrentChairIndex()] as ReferencePositionChairController).PutCharacterIntoSceneAndStartWalkingToChair(sceneCharacter, raycastHit, true);
                Singleton<CharacterPanelScrollRectController>.Instance.OnCharacterDroppedToScene(this);
            }
            else if (droppingType == 2)
            {
                sceneCharacter.transform.position = raycastHit.point;
                sceneCharacter.GetComponent<CharacterController>().AddFlyingBoxCollider();
                (Singleton<ReferencePositionParentController>.Instance.chairTransformList[Singleton<CharacterChairSetController>.Instance.GetCurrentChairIndex()] as ReferencePositionChairController).PutCharacterIntoSceneAndStartWalkingToChair(sceneCharacter, raycastHit, false);
                Singleton<CharacterPanelScrollRectController>.Instance.OnCharacterDroppedToScene(this);
            }
            else if (droppingType == 3)
            {
                GardenSceneMainCameraController mainCameraController = Singleton<GardenSceneGameManager>.Instance.mainCameraController;
                // Air uses no hit point: the clone is placed under the pointer at the main
                // camera's distance to the reference air position, then floats from there to the
                // chair.
                float distanceToAir = (Singleton<ReferencePositionParentController>.Instance.airPosition.position - mainCameraController.transform.position).magnitude;
                sceneCharacter.transform.position = mainCameraController.camera.ScreenToWorldPoint(
                    new UnityEngine.Vector3(eventData.position.x, eventData.position.y, distanceToAir));
                sceneCharacter.GetComponent<CharacterController>().AddFlyingBoxCollider();
                (Singleton<ReferencePositionParentController>.Instance.chairTransformList[Singleton<CharacterChairSetController>.Instance.GetCurrentChairIndex()] as ReferencePositionChairController).PutCharacterIntoSceneAndStartFloatingToChair(sceneCharacter, sceneCharacter.transform.position);
                Singleton<CharacterPanelScrollRectController>.Instance.OnCharacterDroppedToScene(this);
            }
        }

        /// <summary>
        /// Hides the slot by zeroing its scale, then initializes the layout tweener with the
        /// current preferred width and zero, using only the x component.
        /// </summary>
        public void PlayLayoutElementTweener()
        {
            transform.localScale = UnityEngine.Vector3.zero;
            layoutTweener.Init(new UnityEngine.Vector3(layoutElement.preferredWidth, 0f, 0f), UnityEngine.Vector3.zero, 0.5f, 0f, true);
        }

        /// <summary>
        /// Initializes the tweener with the current preferred width and a width of 250; scale
        /// returns to one only in the end callback, so the slot stays hidden while its width
        /// changes.
        /// </summary>
        public void PlayReverseLayoutElementTweener()
        {
            layoutTweener.InitWithEndEvent(new UnityEngine.Vector3(layoutElement.preferredWidth, 0f, 0f), new UnityEngine.Vector3(250f, 0f, 0f), 0.4f, 0f, () =>
            {
                transform.localScale = UnityEngine.Vector3.one;
            }, true);
        }

        /// <summary>
        /// The UI-side character that is lifted, cloned into the scene and returned to the frame.
        /// </summary>
        public CharacterController targetCharacter;

        public bool canDrag;

        public bool debugMode;

        private UnityEngine.UI.LayoutElement layoutElement;

        private LDFWTweenLayoutElement layoutTweener;

        /// <summary>
        /// Static, so one cooldown is shared by every slot.
        /// </summary>
        private static float nextDragTime;

        private UnityEngine.Vector3 characterInitLocalPosition;

        private UnityEngine.Vector3 characterInitLocalRotation;

        private UnityEngine.Vector3 characterInitLocalScale;

        /// <summary>
        /// Kept in 0..1 by SetTargetPercentage; the scroll-rect controller maps it to an anchored
        /// position.
        /// </summary>
        private float targetPercentage;

        private float currentPercentage;

        private float targetLocalPositionElasticity;

        /// <summary>
        /// True from a vertical lift in OnDrag until OnPointerUp.
        /// </summary>
        private bool isDraggingCharacter;

        private float targetCharacterDistanceToCamera;

        private RectTransform rectTransform;
    }
}
