/*
 * Registers itself as the current canvas controller in Awake and holds references to the kitchen
 * scene's panels, with on/off switches for some of them. The home and cooking panels toggle by
 * activating or deactivating their GameObjects. The recipe display and recipe book panels use
 * their controllers' open and close calls, and the durations those calls return are discarded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KitchenScene
{
    public class KitchenSceneUICanvasController: BaseUICanvasController
    {
        public RectTransform homePanel;
        public RectTransform cookingPanel;
        public IndicationPanelController indicationPanelController;
        public RecipeDisplayPanelController recipeDisplayPanelController;
        public RecipeBookPanelController recipeBookPanelController;
        public ExtraIngredientPanelController extraIngredientPanelController;
        public ProgressBarPanelController progressPanelController;
        public FlyingRecipePanelController flyingRecipePanelController;

        public Vector2 canvasSize;

        private void Awake()
        {
            BaseUICanvasController.CurrentCanvasController = this;
            // The scene starts on the home screen with the cooking panel hidden.
            SwitchCookingPanel(false);
            SwitchHomePanel(true);

        }
        IEnumerator Start()
        {
            // Waits one frame before reading sizeDelta, so the canvas has had a frame to lay out.
            // Until then, canvasSize keeps its serialized value.
            yield return null;
            canvasSize = (transform as RectTransform).sizeDelta;
        }

        public void SwitchHomePanel(bool state)
        {
            homePanel.gameObject.SetActive(state);
        }

        public void SwitchCookingPanel(bool state)
        {
            cookingPanel.gameObject.SetActive(state);
        }

        public void SwitchRecipeDisplayPanel(bool state)
        {
            if (state)
            {
                recipeDisplayPanelController.OpenPanel();
            }
            else
            {
                recipeDisplayPanelController.ClosePanel();
            }
        }

        public void SwitchRecipeBookPanel(bool state)
        {
            if (state)
            {
                recipeBookPanelController.OpenPanel();
            }
            else
            {
                recipeBookPanelController.ClosePanel();
            }
        }
    }
}
