/*
 * Tracks the last four characters chosen on the panel and reveals a close button by scaling it up
 * when the fourth arrives. A pushed entry plays its layout tween and is added to the list. On a
 * fifth push, the oldest entry is reversed and removed, and the scroll-rect controller is told
 * that a character went back to the panel. Reset hands the list layout to the scroll-rect
 * controller, hides the top mask and shrinks the button to zero. Pressing the button starts the
 * feeding step, plays a sound and sends three data-collection events.
 */
using System.Collections.Generic;
using BakingCommon;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GardenScene
{
    public class CharacterPanelControllerV2 : Singleton<CharacterPanelControllerV2>
    {
        public CharacterPanelScrollRectController scrollRectController;

        public LDFW.Tweener.LDFWTweenScale closeButtonTweener;

        public List<CharacterUIControllerV2> participatingCharacterUIController;

        public Transform topMask;
        /// <summary>
        /// This flag is set only through SwitchTopMask, which changes it and nothing else.
        /// </summary>
        public bool isDraggingCharacter;

        protected void Awake()
        {
            base.Awake();
            participatingCharacterUIController = new List<CharacterUIControllerV2>();
            // The button starts at zero scale, so it cannot be seen until four characters are
            // chosen.
            closeButtonTweener.transform.localScale = Vector3.zero;
        }

        public void Reset()
        {
            scrollRectController.Reset();
            topMask.gameObject.SetActive(false);
            closeButtonTweener.transform.localScale = Vector3.zero;
        }

        public void PushParticipatingCharacter(CharacterUIControllerV2 characterUIController)
        {
            characterUIController.PlayLayoutElementTweener();
            participatingCharacterUIController.Add(characterUIController);
            // Only the step from three to four entries shows the button. Pushes after that keep
            // the count at four.
            if (participatingCharacterUIController.Count == 4)
            {
                SwitchCloseButton(true);
            }
            else if (participatingCharacterUIController.Count > 4)
            {
                characterUIController = participatingCharacterUIController[0];
                characterUIController.PlayReverseLayoutElementTweener();
                participatingCharacterUIController.RemoveAt(0);
                // This goes through the singleton Instance, not through the scrollRectController
                // field.
                CharacterPanelScrollRectController.Instance.OnCharacterBackToUI();
            }
        }

        public void OnCloseButtonClicked()
        {
            Singleton<GardenSceneGameManager>.Instance.FeedingStep();
            Singleton<SoundManager>.Instance.PlaySound("03013", 0, true);

            DataCollection.SendCharacterFloatingCount();
            DataCollection.SendCharacterInviteCount();
            DataCollection.SendEventEnd(DataCollectionParam.选小动物);
        }

        public void SwitchCloseButton(bool state)
        {
            if (state)
            {
                Singleton<GardenSceneUICanvasController>.Instance.checkmarkUniversalIndicationController.Reset(closeButtonTweener.transform);
                // Show grows the button from zero to full scale. The hide branch runs the same
                // tween in reverse, from one to zero.
                closeButtonTweener.Init(Vector3.zero, Vector3.one, 0.5f, 0, true);
            }
            else
            {
                Singleton<GardenSceneUICanvasController>.Instance.checkmarkUniversalIndicationController.StopIndication();
                closeButtonTweener.Init(Vector3.one, Vector3.zero, 0.5f, 0, true);
            }
        }

        public void SwitchTopMask(bool state)
        {
            isDraggingCharacter = state;
        }
    }
}
