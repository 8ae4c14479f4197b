/*
 * Switches the garden scene's UI panels and the end-eat button, and clears the table when eating
 * ends. Awake moves the button to its tween's start position, and Start hides the ornament,
 * character and present-box panels one frame later. Opening a panel also resets that panel's
 * controller and plays a sound. The end-eat click hides food, cups, teapot effects and plates,
 * slides the button away, then tells the game manager the feeding step is over.
 */
using System.Collections;
using BakingCommon;
using UnityEngine;
using UnityEngine.UI;
using LDFW.Tweener;

namespace GardenScene
{
    public class GardenSceneUICanvasController : Singleton<GardenSceneUICanvasController>
    {
        protected override void Awake()
        {
            base.Awake();
            // The field is always replaced with the child named EndEatButton, whatever was
            // assigned to it before.
            endEatButton = transform.Find("EndEatButton") as RectTransform;
            // Starting at the tween's fromValue lets Play slide the button in and PlayReverse
            // slide it back out.
            endEatButton.anchoredPosition = (Vector2)endEatButton.GetComponent<LDFWTweenUIAnchoredPosition>().fromValue;
        }

        protected IEnumerator Start()
        {
            // Waiting one frame lets the panel singletons finish their own setup before they are
            // hidden.
            yield return null;
            SwitchOrnamentRectTransform(false);
            SwitchCharacterRectTransform(false);
            SwitchPresentBoxRectTransform(false);
        }

        public void SwitchOrnamentRectTransform(bool state)
        {
            ornamentRectTransform.gameObject.SetActive(state);
            if (state)
            {
                Singleton<OrnamentPanelControllerOldVersion>.Instance.Reset();
                Singleton<SoundManager>.Instance.PlaySound("03011", 0f, true, false, false);
            }
        }

        public void SwitchCharacterRectTransform(bool state)
        {
            characterRectTransform.gameObject.SetActive(state);
            if (state)
            {
                Singleton<CharacterPanelControllerV2>.Instance.Reset();
                Singleton<SoundManager>.Instance.PlaySound("03011", 0f, true, false, false);
            }
        }

        public void SwitchPresentBoxRectTransform(bool state)
        {
            Singleton<GardenScenePresentBoxPanelController>.Instance.SwitchPanel(state);
        }

        public void SwitchEndEatButton(bool state)
        {
            if (state)
            {
                // The raycast target follows visibility, so the button can't be clicked while
                // hidden or sliding out.
                endEatButton.GetComponent<Image>().raycastTarget = true;
                endEatButton.GetComponent<LDFWTweenUIAnchoredPosition>().Play();
                return;
            }
            endEatButton.GetComponent<Image>().raycastTarget = false;
            endEatButton.GetComponent<LDFWTweenUIAnchoredPosition>().PlayReverse();
        }

        public void OnEndEatButtonClicked()
        {
            Singleton<ReferencePositionParentController>.Instance.foodDisappear.Play();
            Singleton<GardenSceneGameManager>.Instance.dessertParent.localScale = Vector3.zero;
            foreach (GardenSceneTeaCupController gardenSceneTeaCupController in Singleton<ReferencePositionParentController>.Instance.teaCupControllerList)
            {
                gardenSceneTeaCupController.gameObject.SetActive(false);
            }
            foreach (GardenSceneTeaPotController gardenSceneTeaPotController in Singleton<ReferencePositionParentController>.Instance.teaPotControllerList)
            {
                // Teapot colliders are disabled so the pots can't be picked after the meal, and
                // their tea and effects are hidden.
                gardenSceneTeaPotController.GetComponent<Collider>().enabled = false;
                gardenSceneTeaPotController.teaEffectParticle.gameObject.SetActive(false);
                gardenSceneTeaPotController.SteamEffect.gameObject.SetActive(false);
                gardenSceneTeaPotController.tea.gameObject.SetActive(false);
            }
            foreach (ReferencePositionController referencePositionController in Singleton<ReferencePositionParentController>.Instance.plateTransformList)
            {
                referencePositionController.gameObject.SetActive(false);
            }
            SwitchEndEatButton(false);
            // Called last, after the table has been cleared and the button hidden.
            Singleton<GardenSceneGameManager>.Instance.EndFeedingStep();
        }

        public RectTransform ornamentRectTransform;

        public RectTransform characterRectTransform;

        public RectTransform presentBoxRectTransform;

        public RectTransform endEatButton;

        public IndicationController checkmarkUniversalIndicationController;
    }
}
