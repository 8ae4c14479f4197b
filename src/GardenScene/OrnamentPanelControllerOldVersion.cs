/*
 * Builds and runs the ornament picker list for the garden scene: Reset clears the panel state and
 * starts a coroutine that fills the scroll view with one container per ornament variant, five
 * types with four variants each. Every container gets a model, a hidden check mark, a shadow and
 * an OrnamentUIControllerOldVersion, and the first variant of each type starts selected and
 * collapsed. Those item controllers call back into this singleton, reading scrollRect,
 * scrollviewContentTweener and isDraggingOrnament and calling UpdateSelectedOrnamentUI and
 * SwitchTopMask, so Reset must have run before any item is pressed. Once the list is built, the
 * close button appears after a fixed wait, and OnCloseButtonClicked moves the game on to character
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LDFW.Tweener;

namespace GardenScene
{
    public class OrnamentPanelControllerOldVersion : BakingCommon.Singleton<OrnamentPanelControllerOldVersion>
    {
        public ScrollRect scrollRect;
        public LDFWTweenScale closeButtonTweener;

        private int[] selectedOrnamentIndexArray;
        private Dictionary<OrnamentType, List<OrnamentUIControllerOldVersion>> ornamentInstanceDictionary;
        /// <summary>
        /// Taken from the scroll content in Reset; item controllers pause and destroy it on the
        /// first press, after which it compares equal to null.
        /// </summary>
        public LDFWTweenUIAnchoredPosition scrollviewContentTweener;
        public RectTransform topMask;
        /// <summary>
        /// Set only through SwitchTopMask; while it is true no other item starts pulling out its
        /// model, so only one ornament is dragged at a time.
        /// </summary>
        public bool isDraggingOrnament;

        public OrnamentPanelControllerOldVersion()
            : base()
        {
            selectedOrnamentIndexArray = new int[5];
        }

        /// <summary>
        /// Call before the panel is shown: it hides the close button, clears the drag flag and
        /// starts the rebuild, which runs across many frames, so the list is not complete when this
        /// returns.
        /// </summary>
        public void Reset()
        {
            scrollviewContentTweener = scrollRect.content.GetComponent<LDFWTweenUIAnchoredPosition>();

            selectedOrnamentIndexArray = new int[5];

            SwitchCloseButton(false);
            topMask.gameObject.SetActive(false);
            isDraggingOrnament = false;

            StartCoroutine(ResetScrollrectContentCoroutine());
        }

        IEnumerator ResetScrollrectContentCoroutine()
        {
            string[] resources = new string[] { 
            "GardenScene/yizi", // Chair
            "GardenScene/zhuobu", // Tablecloth
            "GardenScene/plate", // Plate/Dish
            "GardenScene/chabei", // Teacup
            "GardenScene/chahu" // Pot
        };

            // Per-type uniform model scale, indexed in the same order as resources; a plate
            // variant, for example, is scaled by 100.
            float[] originalScaleArray = new float[] { 200f, 57f, 100f, 360f, 175f };

            Vector3[] originalRotationArray = new Vector3[] { 
            new Vector3(15f, 225f, 15f),
            new Vector3(35f, 180f, 0f),
            new Vector3(35f, 180f, 0f),
            new Vector3(35f, 180f, 0f),
            new Vector3(35f, 180f, 0f)
        };

            ornamentInstanceDictionary = new Dictionary<OrnamentType, List<OrnamentUIControllerOldVersion>>();
            // A reopened panel drops the containers of its last opening before building new ones.
            scrollRect.content.DestroyAllChildren();
            // Builds 5 types × 4 variants = 20 containers; the cast (OrnamentType)i relies on enum
            // values 0 to 4 matching the order of resources.
            for (int i = 0; i < 5; i++)
            {
                List<OrnamentUIControllerOldVersion> instanceList = new List<OrnamentUIControllerOldVersion>();

                for (int j = 0; j < 4; j++)
                {
                    GameObject ornamentContainer = new GameObject();
                    // The fully transparent Image (alpha set below) still acts as a raycast
                    // target, so the container receives the pointer and drag events its item
                    // controller handles.
                    ornamentContainer.AddComponent<Image>();
                    ornamentContainer.AddComponent<LayoutElement>().preferredHeight = 170;
                    ornamentContainer.transform.SetParent(scrollRect.content);
                    ornamentContainer.transform.localScale = Vector3.one;
                    ornamentContainer.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
                    ornamentContainer.name = "Ornament";

                    // Variant 0 starts collapsed; UpdateSelectedOrnamentUI(type, 0) after the
                    // inner loop marks it selected, which keeps it collapsed and opens variants 1
                    // to 3.
                    if (j == 0)
                    {
                        ornamentContainer.transform.localScale = Vector3.zero;
                        ornamentContainer.GetComponent<LayoutElement>().preferredHeight = 0;
                    }

                    // The variant is found by appending the index to the type path, e.g.
                    // resources[2] with j = 3 gives "GardenScene/plate3".
                    GameObject targetModel = CommonFunctions.InstantiateResourceAtDefaultPosition(resources[i] + j).gameObject;
                    targetModel.transform.SetParent(ornamentContainer.transform);
                    targetModel.transform.localPosition = new Vector3(0f, -22f, -256f);
                    targetModel.transform.localScale = Vector3.one * originalScaleArray[i];
                    targetModel.transform.localEulerAngles = originalRotationArray[i];

                    targetModel.GetComponent<OrnamentController>().OnOrnamentBackToOrnamentPanel();

                    // Each variant yields twice, so building the whole list spans about 40 frames
                    // rather than one.
                    yield return null;

                    // check mark
                    GameObject checkMarkObject = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/OrnamentCheckMark").gameObject;
                    checkMarkObject.transform.SetParent(ornamentContainer.transform);
                    checkMarkObject.transform.SetAsLastSibling();
                    checkMarkObject.transform.localPosition = new Vector3(22f, -17f, -384f);
                    checkMarkObject.transform.localEulerAngles = new Vector3(90f, 180f, 0f);
                    checkMarkObject.transform.localScale = new Vector3(5.9f, 10f, 5.3f);
                    checkMarkObject.SetActive(false);
                    checkMarkObject.GetComponent<MeshRenderer>().material.SetInt("_Stencil", GlobalGameState.stencilMaskValue - 1);

                    // ornament shadow
                    GameObject shadowObject = CommonFunctions.InstantiateResourceAtDefaultPosition("GardenScene/OrnamentShadow").gameObject;
                    shadowObject.transform.SetParent(ornamentContainer.transform);
                    shadowObject.transform.localPosition = new Vector3(0f, -30f, -100f);
                    shadowObject.transform.localEulerAngles = Vector3.zero;
                    shadowObject.transform.localScale = new Vector3(140f, 50f, 1f);
                    shadowObject.GetComponent<MeshRenderer>().material.SetInt("_Stencil", GlobalGameState.stencilMaskValue - 1);

                    // Extra scale applied only while a model is being dragged: tablecloth 3.5,
                    // plate 2.5, pot 1.5, chair and teacup 1.
                    float modelDraggingScaleMultiplier = 1;

                    if (i == 1)
                    {
                        modelDraggingScaleMultiplier = 3.5f;
                    }
                    else if (i == 2)
                    {
                        modelDraggingScaleMultiplier = 2.5f;
                    }
                    else if (i == 4)
                    {
                        modelDraggingScaleMultiplier = 1.5f;
                    }

                    // Reset on the item reads the model's local position, scale and rotation at
                    // this moment, so it must come after the model is placed above.
                    ornamentContainer.AddComponent<OrnamentUIControllerOldVersion>().Reset((OrnamentType)i, targetModel.transform, checkMarkObject.transform, resources[i] + j, j, modelDraggingScaleMultiplier);

                    instanceList.Add(ornamentContainer.GetComponent<OrnamentUIControllerOldVersion>());

                    yield return null;
                }

                ornamentInstanceDictionary.Add((OrnamentType)i, instanceList);
                UpdateSelectedOrnamentUI((OrnamentType)i, 0);
            }

            // Item controllers destroy this tweener on the first press, which can happen while the
            // list is still being built.
            if (scrollviewContentTweener != null)
            {
                scrollviewContentTweener.Play();
            }

            // The close button and its indication appear only five seconds after the last
            // container is added.
            yield return new WaitForSeconds(5f);

            SwitchCloseButton(true);
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10007", 0, true); // 小屋装扮出现
        }

        /// <summary>
        /// Selects exactly the entry at index and unselects the rest; an index outside 0 to 3
        /// unselects every entry, and a type whose list is not built yet makes the dictionary
        /// lookup throw. Example: after Plate variant 2 is dropped into the scene, plate2 collapses
        /// with its check mark on while plate0, plate1 and plate3 reopen.
        /// </summary>
        public void UpdateSelectedOrnamentUI(OrnamentType type, int index)
        {
            List<OrnamentUIControllerOldVersion> uiArray = ornamentInstanceDictionary[type];

            for (int i = 0; i < uiArray.Count; i++)
            {
                if (i == index)
                {
                    uiArray[i].SelectCurrentOrnament();
                }
                else
                {
                    uiArray[i].UnselectCurrentOrnament();
                }
            }
        }

        /// <summary>
        /// true points the shared check-mark indication at the close button and plays its tween;
        /// false stops the indication and hides the button by scaling it to zero.
        /// </summary>
        public void SwitchCloseButton(bool state)
        {
            if (state)
            {
                BakingCommon.Singleton<GardenSceneUICanvasController>.Instance.checkmarkUniversalIndicationController.Reset(closeButtonTweener.transform, string.Empty);

                closeButtonTweener.Play();
            }
            else
            {
                BakingCommon.Singleton<GardenSceneUICanvasController>.Instance.checkmarkUniversalIndicationController.StopIndication();

                closeButtonTweener.transform.localScale = Vector3.zero;
            }
        }

        public void OnCloseButtonClicked()
        {
            BakingCommon.Singleton<GardenSceneGameManager>.Instance.SelectCharacterStep();
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03013", 0f, true);

            // Reports the drop count that item controllers raise on each successful drop, then
            // closes the data-collection event.
            DataCollection.SendChangeOrnamentCount();
            DataCollection.SendEventEnd(DataCollectionParam.装扮);
        }

        /// <summary>
        /// Only records the flag that item controllers check before starting a model drag; topMask
        /// itself is not touched here.
        /// </summary>
        public void SwitchTopMask(bool state)
        {
            isDraggingOrnament = state;
        }
    }
}
