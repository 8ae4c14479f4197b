/*
 * A cooking step that fills a plate with six egg tarts, one mold at a time. `StartStepProcedure`
 * makes `MainProcedure` the only action and hands control to the base class. `MainProcedure`
 * slides the plate in, then builds each mold from two hidden templates. It waits until that mold's
 * `EggTartContainerController` reports three presses, then moves the mold onto its slot on the
 * plate. At the end the plate is moved and levelled, and its children are moved into a new
 * `PastryResult` object with their input components removed. That object is stored in
 * `cachedTransform`.
 */
using System.Collections;
using System.Collections.Generic;
using BakingCommon;
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    //蛋挞的控制脚本
    public class EggTartStepController : CookingStepController
    {
        protected Transform generalParent;
        protected Transform resultPlate;
        protected GameObject eggTartContainerModel;
        protected GameObject eggTartBaseModel;

        public Animator fingerAnimator;
        
        protected void Awake()
        {
            base.Awake();
            generalParent = transform.Find("GeneralParent");
            resultPlate = generalParent.Find("ResultPlate");
            eggTartContainerModel = generalParent.Find("EggTartContainer").gameObject;
            eggTartBaseModel = generalParent.Find("EggTartFace").gameObject;

            // The templates are scaled to zero so they stay invisible in the scene, and each copy
            // sets its own scale back to one.
            eggTartContainerModel.transform.localScale = Vector3.zero;
            eggTartBaseModel.transform.localScale = Vector3.zero;

            hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));
            fingerAnimator.gameObject.SetActive(false);
        }

        //启动步骤
        public override IEnumerator StartStepProcedure(System.Action start, System.Action end, System.Action callBack)
        {
            // The list is rebuilt on every start, so the step always holds exactly one action.
            stepActionList = new List<StepActionDelegate>();
            stepActionList.Add(MainProcedure);

            yield return StartCoroutine(base.StartStepProcedure(start, end, callBack));
        }

        //相机切换
        public override void SwitchCamera()
        {
            mainCameraController.MoveToEggTartMoldingCamera(0.5f);
        }

        protected override void Reset()
        {
            base.Reset();
        }

        IEnumerator MainProcedure()
        {
            yield return new WaitForSeconds(1f);
            
            // Each mold gets one slot position in plate-local space, indexed by the loop counter,
            // so this array needs at least six entries.
            Vector3[] eggTartPos = new Vector3[]
            {
                new Vector3(-0.128f, 0.022f, 0.008f),
                new Vector3(-0.126f, 0.022f, -0.119f),
                new Vector3(0.123f, 0.022f, 0.01f),
                new Vector3(0.141f, 0.022f, -0.125f),
                new Vector3(-0.001f, 0.022f, -0.003f),
                new Vector3(0.002f, 0.022f, -0.129f),
            };

            resultPlate.localEulerAngles = new Vector3(0f, -160f, 4f);
            resultPlate.gameObject.AddComponent<LDFWTweenPosition>().Init(new Vector3(-1.176f, 0.4733f, 0.239f), new Vector3(-0.199f, 0.4732f, 0.148f), 0.5f, 0f);
            // The 0.5 s wait matches the length of the plate's slide-in tween.
            yield return new WaitForSeconds(0.5f);
            
            for (int i = 0; i < 6; i++)
            {
                Transform eggTartBase = InstantiateEggTartBase();
                EggTartContainerController eggTartController = eggTartBase.GetComponent<EggTartContainerController>();
                // Each mold needs 3 presses. The deformable mesh is the first child of the mold's
                // first child.
                eggTartController.Reset(3, eggTartBase.GetChild(0).GetChild(0).GetComponent<SkinnedMeshRenderer>());
                yield return new WaitForSeconds(1f);
                eggTartController.buttonIndication = fingerAnimator;
                eggTartController.TurnOnIndication();
                //开启射线相机
                mainCameraController.SwitchPhysicsRaycaster(true);
                
                // The flag is polled once per frame. It turns true only after the final press's
                // 0.5 s spin has finished.
                while (!eggTartController.isEggTartFinished)
                {
                    yield return null;
                }

                //关闭射线相机
                mainCameraController.SwitchPhysicsRaycaster(false);
                //关闭碰撞
                eggTartBase.GetComponent<Collider>().enabled = false;

                // The mold is reparented before its tween starts, so `eggTartPos[i]` is read as a
                // position on the plate. The position tween reused here is the one added in
                // `InstantiateEggTartBase`.
                eggTartBase.parent = resultPlate;
                eggTartBase.GetComponent<LDFWTweenPosition>().InitAutoDestroyComponent(eggTartBase.localPosition, eggTartPos[i], 1, 0f, true);
                eggTartBase.gameObject.AddComponent<LDFWTweenScale>().InitAutoDestroyComponent(eggTartBase.localScale, new Vector3(0.8f, 0.8f, 0.8f), 1, 0f, true);
                eggTartBase.gameObject.AddComponent<EggTartController>();

                yield return new WaitForSeconds(0.5f);
            }

            yield return new WaitForSeconds(1.5f);

            // The move and the rotation back to identity both take 0.5 s, which matches the wait
            // that follows.
            resultPlate.gameObject.AddComponent<LDFWTweenPosition>().Init(resultPlate.localPosition, new Vector3(-0.065f, 0.464f, 0.373f), 0.5f, 0f);
            Singleton<SoundManager>.Instance.PlaySound("03006");
            resultPlate.DOLocalRotateQuaternion(Quaternion.identity, 0.5f);

            yield return new WaitForSeconds(0.5f);

            GameObject cachedResult = new GameObject("PastryResult");
            cachedResult.transform.position = resultPlate.position;
            // Reparenting takes each child off the plate, so reading index 0 until the count
            // reaches zero visits every child. Indexing upward while moving children would skip
            // every other one.
            while (resultPlate.childCount > 0)
            {
                Transform target = resultPlate.GetChild(0);
                // `Destroy` removes these components at the end of the frame, after which the
                // tarts no longer take input or spin.
                Destroy(target.GetComponent<BoxCollider>());
                Destroy(target.GetComponent<BaseInputDetector>());
                Destroy(target.GetComponent<EggTartContainerController>());
                Destroy(target.GetComponent<LDFWTweenRotation>());
                target.parent = cachedResult.transform;
            }
            cachedTransform = cachedResult.transform;

            yield return null;
        }

        Transform InstantiateEggTartBase()
        {
            // The copy spawns far above the scene, and the position tween then starts it from a
            // fixed point off to the side.
            Transform eggTartBase = Instantiate(eggTartContainerModel, new Vector3(0, 100, 0), Quaternion.identity).transform;
            Transform contentBase = Instantiate(eggTartBaseModel).transform;

            // The template was scaled to zero in `Awake`, so the copy needs its scale set back to
            // one.
            eggTartBase.localScale = Vector3.one;
            contentBase.parent = eggTartBase;
            contentBase.localScale = Vector3.one;
            contentBase.localPosition = new Vector3(0, 0.542f, 0);

            eggTartBase.parent = generalParent;

            eggTartBase.gameObject.AddComponent<LDFWTweenPosition>().Init(new Vector3(-0.805f, 0.539f, 0.612f), new Vector3(-0.075f, 0.539f, 0.46f), 0.5f, 0f);
            // The filling starts 0.542 above the mold and drops to 0.042 after a 0.6 s delay. The
            // tween component then removes itself.
            contentBase.gameObject.AddComponent<LDFWTweenPosition>().InitAutoDestroyComponent(contentBase.localPosition, new Vector3(0, 0.042f, 0), 0.5f, 0.6f, true);
            return eggTartBase;
        }
    }
}
