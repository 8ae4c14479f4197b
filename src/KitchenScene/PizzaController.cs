/*
 * Builds the baking animation for a pizza by adding a fresh tween component to each part and
 * returning them all for the oven to play. Init only assigns the part transforms that
 * InitBakingTweener later animates. Each call adds new components rather than reusing earlier
 * ones.
 */
using UnityEngine;
using LDFW.Tweener;
using System.Collections.Generic;
using System.Collections;

namespace KitchenScene
{
    public class PizzaController : MonoBehaviour, IBakingModel
    {
        public Transform pizzaBase;
        public Transform cheeseParent;  
        public Transform eggParent;
        public Transform ingredientParent;
        public Transform pizzaResult;

        private IEnumerator initBakingTweenerIEnumerator;

        public void Init(Transform pizzaB, Transform cheeseP, Transform eggP, Transform ingredientP, Transform pizzaR)
        {
            this.pizzaBase = pizzaB;
            this.cheeseParent = cheeseP;
            this.eggParent = eggP;
            this.ingredientParent = ingredientP;
            this.pizzaResult = pizzaR;
        }

        public List<LDFWTweenBase> InitBakingTweener(float durationTime)
        {
            List<LDFWTweenBase> tweeners = new List<LDFWTweenBase>();

            // The base scales to (2, 8, 2), and the cheese and ingredient layers move to fixed
            // heights, all over the full duration.
            tweeners.Add(pizzaBase.gameObject.AddComponent<LDFWTweenScale>().Init(pizzaBase.localScale, new Vector3(2f, 8f, 2f), durationTime, 0.0f, false));
            tweeners.Add(cheeseParent.gameObject.AddComponent<LDFWTweenPosition>().Init(cheeseParent.localPosition, new Vector3(0.0f, 0.0511f, 0.0f), durationTime, 0.0f, false));
            tweeners.Add(ingredientParent.gameObject.AddComponent<LDFWTweenPosition>().Init(ingredientParent.localPosition, new Vector3(0.0f, 0.018f, 0.0f), durationTime, 0.0f, false));
            // The result scale runs one second short of the duration; with durationTime 10 it
            // grows for 9 seconds. Its end event then adds a settle tween to a uniform 2.2 over 1
            // second after a 0.5-second delay.
            tweeners.Add(pizzaResult.gameObject.AddComponent<LDFWTweenScale>().InitWithEndEvent(new Vector3(2.0f, 0.5f, 2.0f), new Vector3(2.3f, 2.5f, 2.3f), durationTime - 1.0f, 0.0f, () => {
                pizzaResult.gameObject.AddComponent<LDFWTweenScale>().Init(pizzaResult.localScale, Vector3.one * 2.2f, 1.0f, 0.5f, true);
            }, false));
            // Each child of the result fades its shader _Color alpha from 0 to 255. The material
            // starts at alpha 0 so the child stays invisible until its tween runs.
            for (int i = pizzaResult.childCount - 1; i >= 0; i--)
            {
                var temp = pizzaResult.GetChild(i).gameObject.AddComponent<LDFWTweenColor>().Init(Vector3.one * 255, Vector3.one * 255, durationTime, 0.0f, false) as LDFWTweenColor;
                temp.useShader = true;
                temp.shaderColorKey = "_Color";
                temp.alphaFromValue = 0f;
                temp.alphaToValue = 255f;
                temp.GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(1f, 1f, 1f, 0f));
                tweeners.Add(temp);
            }

            // Every tween is snapped to its start state, so the pizza shows its unbaked look
            // before the oven plays the tweens.
            foreach (var item in tweeners)
            {
                item.SetToBeginning();
            }

            return tweeners;
        }
    }
}
