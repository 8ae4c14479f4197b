/*
 * Manages the dough shown on the oven, which is either the unstretched dough `preDough` or the
 * stretched, risen dough `Dough`. Each public method sets up a motion and returns the tweens or
 * the wait time, so the caller can run them or wait on them. `ResetPullDoughV2` and
 * `ResetPullDough` deal only with `preDough`. `InitBakingTweener` turns the flat dough with holes
 * into the risen dough: it tints `preDough`, flattens this object, shrinks the holes, and grows,
 * moves and fades in `Dough`. `GetResultToBaking` then reparents this object and swaps the shader
 * on `preDough`.
 */
using XLua;
using System.Collections.Generic;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    //烤箱上的发酵结果
    public class DoughModel : MonoBehaviour, IBakingModel
    {
        [SerializeField] Transform preDough;//拉伸之前的面团
        public Transform Dough;//拉伸之后的面团
        public Transform HoleParent;//面团上的洞的父物体

        void Awake()
        {
            // `Dough` stays hidden until `InitBakingTweener` turns it on as its last step.
            Dough.gameObject.SetActive(false);
        }

        public List<LDFWTweenBase> ResetPullDoughV2(float durarion , bool isAbeam = false)
        {
            List<LDFWTweenBase> tweenList = new List<LDFWTweenBase>();

            // The existing scale tween is reused if there is one, so repeated calls re-init one
            // component instead of stacking new ones.
            LDFWTweenScale scale = preDough.GetComponent<LDFWTweenScale>();
            if (scale == null)
            {
                scale = preDough.gameObject.AddComponent<LDFWTweenScale>();
            }

            // The tween starts from the current scale. `isAbeam` picks a wide, flat target (x 1.2,
            // y 0.7); otherwise the target is narrow and deep (z 1.3).
            if (isAbeam)
            {
                scale.Init(preDough.localScale, new Vector3(1.2f, 0.7f, 0.9f), durarion, 0, false);
            }
            else
            {
                scale.Init(preDough.localScale, new Vector3(0.7f, 0.8f, 1.3f), durarion, 0, false);
            }
            
            tweenList.Add(scale);
            return tweenList;
        }

        public PullDoughScript ResetPullDough()
        {
            // This assumes `preDough` carries a `PullDoughScript`. `Reset` arms it, and the caller
            // can poll `isOver` on the returned script.
            PullDoughScript pullDough = preDough.GetComponent<PullDoughScript>();
            pullDough.Reset();
            return pullDough;
        }

        public float ResetDockAirHole()
        {
            transform.DOLocalMoveZ(0.165f, 0.5f);
            // The return value matches the tween length, so the caller knows how long to wait.
            return 0.5f;
        }


        public List<LDFWTweenBase> InitBakingTweener(float durationTime)
        {
            Dough.gameObject.SetActive(false);
            // `Dough` is lifted out to this object's parent, because the scale tween below takes
            // this transform's z to zero and would collapse any child with it.
            Dough.parent = transform.parent;
            List<LDFWTweenBase> tweenList = new List<LDFWTweenBase>();

            LDFWTweenColor tweenColorController = preDough.gameObject.AddComponent<LDFWTweenColor>();
            tweenColorController.useShader = true;
            tweenColorController.shaderColorKey = "_Color";
            // Alpha stays at 255 at both ends, so only the RGB channels change and the dough stays
            // opaque while it tints.
            tweenColorController.alphaFromValue = 255f;
            tweenColorController.alphaToValue = 255f;
            tweenColorController.fromValue = new Vector3(255, 255, 255);
            tweenColorController.toValue = new Vector3(230, 135, 46);
            tweenColorController.duration = durationTime;
            tweenColorController.startDelay = 0f;

            tweenList.Add(tweenColorController);

            tweenList.Add(gameObject.AddComponent<LDFWTweenScale>().Init(transform.localScale, new Vector3(transform.localScale.x, transform.localScale.y, 0), durationTime - 0.01f, 0, false));

            for (int i = 0; i < HoleParent.childCount; i++)
            {
                // Every child of `HoleParent` shrinks to zero over the full duration, so the holes
                // close as the dough rises.
                tweenList.Add(HoleParent.GetChild(i).gameObject.AddComponent<LDFWTweenScale>().Init(HoleParent.GetChild(i).localScale, Vector3.zero, durationTime, 0, false));

            }

            // This start scale must be set before the next line, because the scale tween reads
            // `Dough.localScale` as its from value.
            Dough.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            
            // This tween ends 0.1 s before the others and calls `OnBakingEnd`, which has an empty
            // body.
            tweenList.Add(Dough.gameObject.AddComponent<LDFWTweenScale>().InitWithEndEvent(Dough.localScale, new Vector3(0.6678f, 0.7975f, 0.6f), durationTime - 0.1f, 0, OnBakingEnd, false));
            tweenList.Add(Dough.gameObject.AddComponent<LDFWTweenPosition>().Init(Dough.localPosition, new Vector3(0.012342f, 0.0156f, -0.051f), durationTime, 0, false));

            // Reading `.material` gives this renderer its own material instance, so the shader
            // swap does not touch other objects that share the material.
            Dough.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Color Texture");

            LDFWTweenColor doughColorController = Dough.gameObject.AddComponent<LDFWTweenColor>();
            doughColorController.useShader = true;
            doughColorController.shaderColorKey = "_Color";
            // Alpha rises from 0 to 255 while RGB stays white, so `Dough` fades in over the full
            // duration.
            doughColorController.alphaFromValue = 0f;
            doughColorController.alphaToValue = 255f;
            doughColorController.fromValue = new Vector3(255, 255, 255);
            doughColorController.toValue = doughColorController.fromValue;
            doughColorController.duration = durationTime;
            doughColorController.startDelay = 0f;

            tweenList.Add(doughColorController);
            Dough.gameObject.SetActive(true);

            return tweenList;
        }

        //发酵结束
        void OnBakingEnd()
        {
        }

        //返回值为目标transform
        public Transform GetResultToBaking(Transform parent)
        {
            transform.SetParent(parent);
            // The shader on `preDough` is switched after this object moves under `parent`, and the
            // method returns `parent` as the target transform.
            preDough.GetComponent<MeshRenderer>().material.shader = Shader.Find("Talmenix/Unlit/Color Transparentt");
            return parent;
        }
    }
}
