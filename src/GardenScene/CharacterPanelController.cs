/*
 * Keeps a queue of at most four chosen character entries on a scrollable panel and slides a close
 * button into view once the fourth is chosen. Each pushed entry plays its layout tween and is
 * added to the end of the list. On a fifth push, the oldest entry's tween is reversed and that
 * entry is dropped, so the list always holds the four most recent. Reset reorders the scroll
 * content at random, scrolls back to the start and parks the close button at its hidden spot.
 * Pressing the button hands control to the game manager's feeding step.
 */
using System.Collections.Generic;
using BakingCommon;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GardenScene
{
    public class CharacterPanelController : Singleton<CharacterPanelController>
    {
        public ScrollRect scrollView;

        public LDFW.Tweener.LDFWTweenUIAnchoredPosition closeButtonTweener;

        /// <summary>
        /// These are the anchored positions the close button tweens between. Only x differs, so the
        /// button slides sideways from 209 (hidden) to 45 (shown).
        /// </summary>
        Vector3 closeButtonClosedAnchordPosition = new Vector3(209.0f, -509.0f, 0.0f);
        Vector3 closeButtonOpenAnchordPosition = new Vector3(45.0f, -509.0f, 0.0f);

        public List<CharacterUIController> participatingCharacterUIController;

        protected void Awake()
        {
            base.Awake();
            participatingCharacterUIController = new List<CharacterUIController>();
            (closeButtonTweener.transform as RectTransform).anchoredPosition = closeButtonClosedAnchordPosition;
        }

        public void Reset()
        {
            RandomizeScrollviewElement();
            scrollView.content.anchoredPosition = Vector2.zero;
            (closeButtonTweener.transform as RectTransform).anchoredPosition = closeButtonClosedAnchordPosition;
        }

        void RandomizeScrollviewElement()
        {
            int childCount = scrollView.content.childCount;

            for (int i = 0; i < childCount; i++)
            {
                // Each of the childCount passes moves one randomly picked child to the front. The
                // same child can be picked again in a later pass.
                scrollView.content.GetChild(UnityEngine.Random.Range(0, childCount)).SetAsFirstSibling();
            }
        }

        public void PushParticipatingCharacter(CharacterUIController characterUIController)
        {
            characterUIController.PlayLayoutElementTweener();
            participatingCharacterUIController.Add(characterUIController);
            // The close button is shown exactly when the count reaches four. Later pushes keep the
            // count at four, so it is not switched again here.
            if (participatingCharacterUIController.Count == 4)
            {
                SwitchCloseButton(true);
            }
            else if (participatingCharacterUIController.Count > 4)
            {
                // Example: with four entries held, a fifth push makes the count five. Entry 0 (the
                // oldest) plays its tween backwards and is removed, which leaves the four newest.
                characterUIController = participatingCharacterUIController[0];
                characterUIController.PlayReverseLayoutElementTweener();
                participatingCharacterUIController.RemoveAt(0);
            }
        }

        public void OnCloseButtonClicked()
        {
            Singleton<GardenSceneGameManager>.Instance.FeedingStep();
        }

        public void SwitchCloseButton(bool state)
        {
            if (state)
            {
                Singleton<GardenSceneUICanvasController>.Instance.checkmarkUniversalIndicationController.Reset(closeButtonTweener.transform);
                closeButtonTweener.Init((closeButtonTweener.transform as RectTransform).anchoredPosition, closeButtonOpenAnchordPosition, 0.5f, 0, true);
            }
            else
            {
                Singleton<GardenSceneUICanvasController>.Instance.checkmarkUniversalIndicationController.StopIndication();
                closeButtonTweener.Init((closeButtonTweener.transform as RectTransform).anchoredPosition, closeButtonClosedAnchordPosition, 0.5f, 0, true);
            }
        }
    }
}
