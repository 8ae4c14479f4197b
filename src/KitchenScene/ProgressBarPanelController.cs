/*
 * Wraps a single progress bar. The bar is hidden at once in Start, and InitProgressBar places,
 * resets and displays it before returning it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace KitchenScene
{
    public class ProgressBarPanelController : BasePanelController
    {
        [SerializeField]
        private ProgressBarController progressBarController;
        
        private void Start()
        {
            ClosePanel(0f);
        }

        public override float OpenPanel(float duration = 0.5f)
        {
            return 0f;
        }

        /// <summary>
        /// Returns the given duration so callers can wait for the hide to finish.
        /// </summary>
        public override float ClosePanel(float duration = 0.5f)
        {
            progressBarController.Hide(duration);
            return duration;
        }

        public ProgressBarController InitProgressBar(Vector2 position)
        {
            position = new Vector2(88f, -385f);
            (progressBarController.transform as RectTransform).anchoredPosition = position;
            progressBarController.Reset();
            progressBarController.Display();
            // Each call returns the same controller, so every caller drives one shared bar.
            return progressBarController;
        }
    }
}
