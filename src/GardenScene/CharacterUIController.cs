/*
 * Drives one character card in the panel, deciding for each gesture whether it scrolls the panel
 * or lifts the character model out. Pointer down and up are always forwarded to the panel's scroll
 * view as begin and end of drag. A first drag that is mostly vertical switches the card into
 * carrying mode, where the model follows the pointer. On release the model returns to the card, a
 * copy is spawned, and raycasts against chair, table, floor and ground choose how the copy reaches
 * the current chair.
 */
using System.Collections;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GardenScene
{
    public class CharacterUIController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private LayoutElement layoutElement;
        private LDFWTweenLayoutElement layoutTweener;
        /// <summary>
        /// Set in Awake from the card's second child; the card keeps this model and spawns copies
        /// of it.
        /// </summary>
        public CharacterController targetCharacter;
        private Vector3 characterInitLocalPosition;
        private Vector3 characterInitLocalRotation;
        private Vector3 characterInitLocalScale;
        private bool isDraggingCharacter;
        /// <summary>
        /// Recorded when carrying begins; the model follows the pointer at 80% of this distance.
        /// </summary>
        private float targetCharacterDistanceToCamera;

        private void Awake()
        {
            layoutElement = GetComponent<LayoutElement>();
            layoutTweener = GetComponent<LDFWTweenLayoutElement>();
            targetCharacter = transform.GetChild(1).GetComponent<CharacterController>();
        }

        /// <summary>
        /// Yields one frame, so the model is placed into the card after the first frame rather than
        /// during Start.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;
            PutTargetCharacterToUIPosition();
        }

        private void PutTargetCharacterToUIPosition()
        {
            targetCharacter.DropCharacterToUIFrame(transform as RectTransform);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Singleton<CharacterPanelController>.Instance.scrollView.OnBeginDrag(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The model goes back to its card and the flag clears before the clone is made. The
            // clone's scale is then set to one explicitly.
            if (isDraggingCharacter)
            {
                targetCharacter.DropCharacterToUIFrame(transform as RectTransform);
                isDraggingCharacter = false;
                Singleton<CharacterPanelController>.Instance.PushParticipatingCharacter(this);

                CharacterController character = Instantiate(targetCharacter.gameObject).GetComponent<CharacterController>();
                character.transform.localScale = Vector3.one;
                ReferencePositionParentController referencePositions = Singleton<ReferencePositionParentController>.Instance;
                // The chair receives the clone before any placement, so every branch below acts on
                // that same chair.
                GetCurrentChair().SetCurrentCharacter(character);

                RaycastHit hit;
                // Raycasts are tried as chair, table, floor, ground. A chair or table hit seats
                // the clone at once. Floor and ground hits drop it at the hit point to walk,
                // differing only in the flag passed. A miss leaves it floating in the air.
                if (referencePositions.CheckForPointerRaycastChair(eventData.position, out hit) || referencePositions.CheckForPointerRaycastTable(eventData.position, out hit))
                {
                    GetCurrentChair().PutCharacterIntoChair(character);
                }
                else if (referencePositions.CheckForPointerRaycastFloor(eventData.position, out hit))
                {
                    character.transform.position = hit.point;
                    character.GetComponent<CharacterController>().AddFlyingBoxCollider();
                    GetCurrentChair().PutCharacterIntoSceneAndStartWalkingToChair(character, hit, true);
                }
                else if (referencePositions.CheckForPointerRaycastGround(eventData.position, out hit))
                {
                    character.transform.position = hit.point;
                    character.GetComponent<CharacterController>().AddFlyingBoxCollider();
                    GetCurrentChair().PutCharacterIntoSceneAndStartWalkingToChair(character, hit, false);
                }
                else
                {
                    GardenSceneMainCameraController cameraController = Singleton<GardenSceneGameManager>.Instance.mainCameraController;
                    // The airborne point lies on the pointer's screen position, at the main
                    // camera's distance to the reference air position.
                    float distance = (referencePositions.airPosition.position - cameraController.transform.position).magnitude;
                    character.transform.position = cameraController.camera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, distance));
                    character.GetComponent<CharacterController>().AddFlyingBoxCollider();
                    GetCurrentChair().PutCharacterIntoSceneAndStartFloatingToChair(character, character.transform.position);
                }
            }
            // Runs whether or not a character was carried, so the scroll view always sees an end
            // of drag.
            Singleton<CharacterPanelController>.Instance.scrollView.OnEndDrag(eventData);
        }

        private ReferencePositionChairController GetCurrentChair()
        {
            int chairIndex = Singleton<CharacterChairSetController>.Instance.GetCurrentChairIndex();
            return Singleton<ReferencePositionParentController>.Instance.chairTransformList[chairIndex] as ReferencePositionChairController;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Once carrying starts, every drag moves the model, so a gesture cannot switch back to
            // scrolling before pointer up.
            if (!isDraggingCharacter && Mathf.Abs(eventData.delta.y) > Mathf.Abs(eventData.delta.x))
            {
                targetCharacterDistanceToCamera = (targetCharacter.transform.position - Singleton<GardenSceneUICameraController>.Instance.transform.position).magnitude;
                isDraggingCharacter = true;
                targetCharacter.PlayAnimation(CharacterAnimationState.Lift);
                targetCharacter.transform.localScale = Vector3.one * 200f;
                // Re-entering with the flag set skips this branch and moves the model to the
                // pointer on the same event.
                OnDrag(eventData);
                return;
            }

            if (isDraggingCharacter)
            {
                Camera uiCamera = Singleton<GardenSceneUICameraController>.Instance.uiCamera;
                targetCharacter.transform.position = uiCamera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, targetCharacterDistanceToCamera * 0.8f));
            }
            else
            {
                Singleton<CharacterPanelController>.Instance.scrollView.OnDrag(eventData);
            }
        }

        public void PlayLayoutElementTweener()
        {
            transform.localScale = Vector3.zero;
            // The card's scale is zeroed before the tween starts.
            layoutTweener.Init(new Vector3(layoutElement.preferredWidth, 0f, 0f), Vector3.zero, 0.5f, 0f, true);
        }

        public void PlayReverseLayoutElementTweener()
        {
            // The scale goes back to one only in the tween's end callback.
            layoutTweener.InitWithEndEvent(new Vector3(layoutElement.preferredWidth, 0f, 0f), new Vector3(250f, 0f, 0f), 0.4f, 0f, () =>
            {
                transform.localScale = Vector3.one;
            }, true);
        }
    }
}
