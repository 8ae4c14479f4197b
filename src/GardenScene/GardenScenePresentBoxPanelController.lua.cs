/*
 * Holds scene references for the present-box panel, centers its fruit canvas on start and fades
 * its dark background in and out. Showing or hiding the panel toggles its whole GameObject.
 */
using BakingCommon;
using DG.Tweening;
using UnityEngine;

namespace GardenScene
{
    public class GardenScenePresentBoxPanelController : Singleton<GardenScenePresentBoxPanelController>
    {
        /// <summary>
        /// Centered anchors and pivot, together with a zero anchored position, put the canvas at
        /// its parent's center.
        /// </summary>
        private void Start()
        {
            (fruitCanvas.transform as RectTransform).anchorMin = Vector2.one * 0.5f;
            (fruitCanvas.transform as RectTransform).anchorMax = Vector2.one * 0.5f;
            (fruitCanvas.transform as RectTransform).pivot = Vector2.one * 0.5f;
            (fruitCanvas.transform as RectTransform).anchoredPosition = Vector2.zero;
            SwitchBackground(false);
        }

        public void SwitchPanel(bool state)
        {
            gameObject.SetActive(state);
        }

        public void SwitchBackground(bool state)
        {
            // Fades to 0.8 alpha when on and to 0 when off, over 0.5 seconds.
            background.DOFade(state ? 0.8f : 0f, 0.5f);
        }

        public UnityEngine.UI.Image background;

        public UnityEngine.Transform miaomiaoTransform;

        public UnityEngine.Transform presentTransform;

        public UnityEngine.Camera presentCamera;

        public UnityEngine.Camera uiCamera;

        public UnityEngine.Canvas fruitCanvas;
    }
}
