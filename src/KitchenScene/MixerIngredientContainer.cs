/*
 * Builds lists of tween components that animate the contents of a mixer bowl: a flour mound and a
 * milk result, each loaded from Resources and parented under this object. GetFlourTweeners and
 * ResetMilkTweeners create those objects and store them in two private fields. The three
 * GetToDough methods read those fields, skip any that are still null, and add further tweens that
 * move and shrink them. Every method only adds components and returns them in a list. The rotation
 * tween made in Awake is appended to two of those lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LDFW.Tweener;
namespace KitchenScene
{
    public class MixerIngredientContainer : MonoBehaviour
    {
        /// <summary>
        /// Set only by ResetMilkTweeners; until then it is null and the dough methods add no milk
        /// tweens.
        /// </summary>
        Transform milkResult;
        /// <summary>
        /// Set only by GetFlourTweeners; null until the flour has been added.
        /// </summary>
        Transform flourResult;
        public LDFWTweenBase rotateTweener;
        public Transform SpecialObj;

        void Awake()
        {
            //转圈动画
            rotateTweener = gameObject.AddComponent<LDFWTweenRotation>().Init(Vector3.zero, new Vector3(0,36000,0), 50, 0, false);
        }
        /// <summary>
        /// First dough stage: the milk is tinted, scaled down to 0.025 and moved to y 0.183, while
        /// the flour mound drops to y 0.0738 and halves in size. Each call adds new components, so
        /// repeated calls stack tweens on the same objects.
        /// </summary>
        public List<LDFWTweenBase> GetToDoughTweenersPre(float durarion)
        {
            List<LDFWTweenBase> ret = new List<LDFWTweenBase>();
            if (milkResult != null)
            {
                var tweenColor = milkResult.gameObject.AddComponent<LDFWTweenColor>();
                // Colours are passed as 0–255 components; the alpha is held at 137 at both ends,
                // so only the RGB channels change.
                tweenColor.InitAutoDestroyComponent(new Vector3(255,252,176),new Vector3(241,234,224), durarion);
                tweenColor.alphaFromValue = 137;
                tweenColor.alphaToValue = 137;
                tweenColor.useShader = true;
                tweenColor.shaderColorKey = "_Color";
                ret.Add(tweenColor);
                ret.Add(milkResult.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(milkResult.localScale, Vector3.one*0.025f, durarion));
                ret.Add(milkResult.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(milkResult.localPosition, new Vector3(0,0.183f,0), durarion));
            }

            if (flourResult != null)
            {
                ret.Add(flourResult.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(flourResult.localPosition, new Vector3(0, 0.0738f, 0), durarion));
                // Halves whatever scale the mound has now, e.g. (0.9, 1, 0.9) becomes (0.45, 0.5,
                // 0.45).
                ret.Add(flourResult.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(flourResult.localScale, flourResult.localScale/2, durarion));
            }
            ret.Add(rotateTweener);
            return ret;
        }
        public List<LDFWTweenBase> GetToDoughTweeners(float durarion)
        {
            List<LDFWTweenBase> ret = new List<LDFWTweenBase>();
            if (milkResult != null)
            {
                ret.Add(milkResult.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(milkResult.localScale, Vector3.one * 0.02f, durarion));
                ret.Add(milkResult.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(milkResult.localPosition, new Vector3(0,0.1558f,0), durarion));
            }

            if (flourResult != null)
            {
                ret.Add(flourResult.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(flourResult.localScale, Vector3.zero, durarion));
            }
            // SpecialObj is read without a null check, unlike the two fields, so it must be
            // assigned before this call.
            ret.Add(SpecialObj.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(SpecialObj.localScale, Vector3.zero, durarion));

            ret.Add(rotateTweener);
            return ret;
        }
        /// <summary>
        /// Final stage: only the milk shrinks to zero, so the list is empty when no milk exists.
        /// </summary>
        public List<LDFWTweenBase> GetToDoughTweenersLater(float durarion)
        {
            List<LDFWTweenBase> ret = new List<LDFWTweenBase>();
            if (milkResult != null)
            {
                ret.Add(milkResult.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(milkResult.localScale, Vector3.zero, durarion));
            }
            return ret;
        }
        //添加面粉

        public List<LDFWTweenBase> GetFlourTweeners(float durarion,float delay =0)
        {
           // Each call instantiates a new mound and overwrites the field.
           flourResult = (UnityEngine.Object.Instantiate(Resources.Load("KitchenScene/Ingredients/Mianfendui"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
            flourResult.transform.SetParent(transform);
            flourResult.transform.localPosition = new Vector3(0, 0.126f, 0);
            // Starting at zero scale makes the mound grow into view, reaching (0.9, 1, 0.9) while
            // it rises from y 0.126 to 0.1346.
            flourResult.transform.localScale = Vector3.zero;
            var ret = new List<LDFWTweenBase>();
            LDFWTweenBase tweenerPos, tweenerScale;
            tweenerPos = flourResult.gameObject.AddComponent<LDFWTweenPosition>().
                InitAutoDestroyComponent(flourResult.localPosition, new Vector3(0, 0.1346f, 0), durarion, delay);
            tweenerScale = flourResult.gameObject.AddComponent<LDFWTweenScale>().
                InitAutoDestroyComponent(flourResult.localScale, new Vector3(0.9f, 1.0f, 0.9f), durarion,delay);
            ret.Add(tweenerPos);
            ret.Add(tweenerScale);
            return ret;
        }

        public List<LDFWTweenBase> ResetMilkTweeners(float durarion,float delay)
        {
            milkResult = (UnityEngine.Object.Instantiate(Resources.Load("KitchenScene/StirStep/Results/Result_NiuNai"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject).transform;
            var ret = new List<LDFWTweenBase>();
            milkResult.transform.SetParent(transform);
            milkResult.transform.localPosition = new Vector3(0, 0.126f, 0);
            milkResult.transform.localScale = Vector3.zero;
            ret.Add(milkResult.gameObject.AddComponent<LDFWTweenPosition>().
    InitAutoDestroyComponent(milkResult.localPosition, new Vector3(milkResult.localPosition.x, 0.172f, milkResult.localPosition.z), durarion, delay));
            // The scale grows in two phases that share the delay. With durarion 2 and delay 1, the
            // scale goes 0 to 0.02 from 1 s to 1.5 s, then 0.02 to 0.023 from 1.5 s to 3 s. The
            // position tween runs from 1 s to 3 s, so both end together.
            float tm = 0.5f;
            ret.Add(milkResult.gameObject.AddComponent<LDFWTweenScale>().
   InitAutoDestroyComponent(Vector3.zero, new Vector3(0.02f, 0.02f, 0.02f), tm, delay));
            ret.Add(milkResult.gameObject.AddComponent<LDFWTweenScale>().
 InitAutoDestroyComponent(new Vector3(0.02f, 0.02f, 0.02f), new Vector3(0.023f, 0.023f, 0.023f), durarion - tm, tm + delay));

            return ret;
        }
    }
}
