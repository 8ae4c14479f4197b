/*
 * Rebuilds the ornament panel's five slots and reveals its close button after a delay. Reset
 * clears the selection array, hides the close button and starts a coroutine. The coroutine fills
 * each slot from parallel arrays of resource path, scale and rotation. One frame later it slides
 * the content in, and five seconds after that it shows the close button.
 */
using System.Collections;
using BakingCommon;
using LDFW.Tweener;
using UnityEngine;

namespace GardenScene
{
    public class OrnamentPanelController : Singleton<OrnamentPanelController>
    {
        public OrnamentPanelController()
        {
            selectedOrnamentIndexArray = new int[5];
        }

        public void Reset()
        {
            selectedOrnamentIndexArray = new int[5];
            SwitchCloseButton(false);
            StartCoroutine(ResetScrollrectContentCoroutine());
        }

        public IEnumerator ResetScrollrectContentCoroutine()
        {
            // The three arrays share one index, so entry i of each describes the ornament for
            // child i of the scroll content; the content needs at least five children.
            string[] ornamentPathArray = new string[]
            {
                "GardenScene/yizi",
                "GardenScene/zhuobu",
                "GardenScene/plate",
                "GardenScene/chabei",
                "GardenScene/chahu"
            };
            float[] ornamentScaleArray = new float[] { 200f, 57f, 100f, 360f, 175f };
            Vector3[] ornamentRotationArray = new Vector3[]
            {
                new Vector3(15f, 225f, 15f),
                new Vector3(35f, 180f, 0f),
                new Vector3(35f, 180f, 0f),
                new Vector3(35f, 180f, 0f),
                new Vector3(35f, 180f, 0f)
            };

            for (int i = 0; i < ornamentPathArray.Length; i++)
            {
                // The slot's existing children are cleared before its controller is reset with the
                // new entry.
                scrollRect.content.GetChild(i).DestroyAllChildren();
                // A slot keeps the controller an earlier reset gave it.
                if (scrollRect.content.GetChild(i).GetComponent<OrnamentUIController>() == null)
                {
                    scrollRect.content.GetChild(i).gameObject.AddComponent<OrnamentUIController>();
                }
                scrollRect.content.GetChild(i).GetComponent<OrnamentUIController>().Reset(ornamentPathArray[i], ornamentScaleArray[i], ornamentRotationArray[i]);
            }

            yield return null;
            scrollRect.content.GetComponent<LDFWTweenUIAnchoredPosition>().Play();

            yield return new WaitForSeconds(5f);
            SwitchCloseButton(true);
        }

        /// <summary>
        /// Off hides the button at once by zeroing its scale; on plays the scale tween.
        /// </summary>
        public void SwitchCloseButton(bool state)
        {
            if (state)
            {
                closeButtonTweener.Play();
                return;
            }
            closeButtonTweener.transform.localScale = Vector3.zero;
        }

        public UnityEngine.UI.ScrollRect scrollRect;

        public LDFW.Tweener.LDFWTweenScale closeButtonTweener;

        private int[] selectedOrnamentIndexArray;
    }
}
