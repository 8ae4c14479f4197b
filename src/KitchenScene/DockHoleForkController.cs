/*
 * Drives a dough-docking fork. CheckIsDock raycasts from every hole point onto the bread collider,
 * and Update then waits for a mostly vertical mouse drag before playing a lift-and-plunge tween
 * that stamps hole prefabs at the stored hit points. Reset must run before CheckIsDock, because it
 * supplies the collider, prefab, parent, count and callbacks that the later steps read. The hit
 * array is shared: CheckIsDock fills it and CreateHole reads it. Each finished dock lowers the
 * remaining count and fires OnDockOnce, or OnDockedEnd once the count reaches zero.
 */
using System;
using UnityEngine;
using DG.Tweening;
using BakingCommon;

namespace KitchenScene
{
    public class DockHoleForkController : MonoBehaviour
    {
        /// <summary>
        /// 孔的位置
        /// </summary>
        public Transform[] HolePoint;

        /// <summary>
        /// 孔的预制
        /// </summary>
        public GameObject HolePrefab;

        /// <summary>
        /// 插食物的位置
        /// </summary>
        public Transform Target;

        /// <summary>
        /// 孔的父物体
        /// </summary>
        public Transform HoleParent;

        /// <summary>
        /// 需要插的次数
        /// </summary>
        private int needDockTimes;

        /// <summary>
        /// 插入回调
        /// </summary>
        private Action OnDockOnce;

        /// <summary>
        /// 插入完成
        /// </summary>
        private Action OnDockedEnd;

        /// <summary>
        /// 可以插吗 是否是插入阶段
        /// </summary>
        private bool isAllowDock = false;

        /// <summary>
        /// 是否插入
        /// </summary>
        private bool isDock = false;

        /// <summary>
        /// 鼠标按下位置
        /// </summary>
        private Vector3 mouseDownPos = Vector3.zero;

        /// <summary>
        /// 鼠标抬起位置
        /// </summary>
        private Vector3 mouseUpPos = Vector3.zero;

        private Vector3 startPos;

        private Vector3 temptPos;

        /// <summary>
        /// 射线检测到的位置
        /// </summary>
        private RaycastHit[] hit;

        private Collider targetCollider;
        
        private void Awake()
        {
            // The inspector value is replaced by the transform's direct children, and hit gets one
            // slot per child so the two arrays share indexes.
            HolePoint = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                HolePoint[i] = transform.GetChild(i);
            }
            hit = new RaycastHit[HolePoint.Length];
            // This world-z offset is added to each hit point when a hole is placed.
            temptPos = new Vector3(0, 0, 0.001f);
            // This default lookup by name is overwritten by Reset's dockTarget.
            Target = GameObject.Find("miantuan").transform;
        }

        /// <summary>
        /// Reset does not change isDock, so docking stays unavailable until CheckIsDock passes.
        /// </summary>
        public void Reset(Collider breadCollider, GameObject holeObj, Vector3 startLocalPos, Transform holeParent, int needDockTimes, Action onDockedOnce, Action onDockedEnd, Transform dockTarget)
        {
            HolePrefab = holeObj;
            startPos = startLocalPos;
            HoleParent = holeParent;
            this.needDockTimes = needDockTimes;
            this.OnDockOnce = onDockedOnce;
            this.OnDockedEnd = onDockedEnd;
            isAllowDock = false;
            Target = dockTarget;
            targetCollider = breadCollider;
        }

        void Update()
        {
            // Mouse input is handled only after a successful CheckIsDock has set isDock.
            if (isDock && Input.GetMouseButtonDown(0))
            {
                isAllowDock = true;
                mouseDownPos = Input.mousePosition;
            }

            if (isDock && Input.GetMouseButtonUp(0))
            {
                //记录当前松开的时候的位置
                mouseUpPos = Input.mousePosition;

                // Only a drag that is mostly vertical counts. For example, a drag from (100,100)
                // to (110,160) has dy 60 > dx 10 and triggers Dock, while a drag from (100,100) to
                // (200,120) is ignored.
                if (Mathf.Abs(mouseUpPos.y - mouseDownPos.y) > Mathf.Abs(mouseUpPos.x - mouseDownPos.x) && (Mathf.Abs(mouseUpPos.y - mouseDownPos.y) > 0.2f))
                {
                    Dock();
                }
            }
        }

        /// <summary>
        /// 检测是否可插入
        /// </summary>
        public void CheckIsDock()
        {
            // Every hole point must land on the bread. The first miss clears isDock, fires
            // OnDockedEnd if no docks remain, and returns without showing the arrow.
            for (int i = 0; i < HolePoint.Length; i++)
            {
                //将孔的位置 转换为屏幕坐标
                Ray ray = KitchenSceneMainCameraController.Instance.camera.ScreenPointToRay(KitchenSceneMainCameraController.Instance.camera.WorldToScreenPoint(HolePoint[i].position));
                //基于这个这个坐标 像相机方向做射线检测
                if (targetCollider.Raycast(ray, out hit[i], BaseCameraController.currentCameraController.camera.farClipPlane))
                {
                    continue;
                }
                else
                {
                    isDock = false;
                    if (needDockTimes <= 0)
                    {
                        if (OnDockedEnd != null)
                        {
                            OnDockedEnd.Invoke();
                        }
                    }
                    return;
                }
            }

            // All points hit, so the fork becomes dockable and an arrow hint is shown at its
            // screen position.
            isDock = true;
            isAllowDock = true;
            var kitchenSceneUICanvasController = BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController;
            var indication = kitchenSceneUICanvasController.indicationPanelController;
            indication.StartArrowIndication(BaseCameraController.currentCameraController.camera.WorldToScreenPoint(transform.position), Vector3.zero, new Vector3(1f, -1f, 1f), new Vector2(0f, kitchenSceneUICanvasController.canvasSize.y * 0.1f), true, true);
        }

        /// <summary>
        /// 执行插
        /// </summary>
        private void Dock()
        {
            // isDock is cleared before the tween so that another mouse release cannot start a
            // second sequence; CheckIsDock must pass again first.
            isDock = false;
            ForkMoveTweenerAndDock();
            isAllowDock = false;
            var kitchenSceneUICanvasController = BaseUICanvasController.CurrentCanvasController as KitchenSceneUICanvasController;
            var indication = kitchenSceneUICanvasController.indicationPanelController;
            indication.StopAllIndications();
        }

        /// <summary>
        /// 创建孔
        /// </summary>
        private void CreateHole()
        {
            for (int i = 0; i < HolePoint.Length; i++)
            {
                GameObject cloneObj = Instantiate(HolePrefab) as GameObject;
                // Each hole sits at its hit point plus the offset, with its forward axis along the
                // surface normal.
                cloneObj.transform.position = hit[i].point + temptPos;
                cloneObj.transform.forward = hit[i].normal;
                cloneObj.transform.SetParent(HoleParent);
                cloneObj.SetActive(true);
            }

            // With needDockTimes 2, the first dock leaves 1 and fires OnDockOnce, and the second
            // leaves 0 and fires OnDockedEnd.
            needDockTimes--;
            if (needDockTimes <= 0 && OnDockedEnd != null)
            {
                OnDockedEnd.Invoke();
                isAllowDock = false;
                return;
            }

            if (OnDockOnce != null)
            {
                OnDockOnce.Invoke();
            }
        }

        /// <summary>
        /// 叉子 移动 插入
        /// </summary>
        private void ForkMoveTweenerAndDock()
        {
            // All three move targets are computed now from the fork's current position: up by
            // up/8, down to up/25 below the start, then back to up/100 above the start.
            Sequence seq = DOTween.Sequence();
            //叉子 往上移动
            seq.Append(transform.DOMove(transform.position + transform.up / 8, 0.2f));
            seq.SetEase(Ease.OutQuart);
            //往下移动插入
            seq.Append(transform.DOMove(transform.position - transform.up / 25, 0.3f));
            seq.AppendCallback(BreadAnimation);
            seq.AppendInterval(0.1f);
            // Holes appear only after the plunge, the bread animation and a 0.1 s pause.
            seq.AppendCallback(CreateHole);
            //往上移动离开
            seq.Append(transform.DOMove(transform.position + transform.up / 100, 0.3f));
            seq.SetEase(Ease.InCirc);
            // Both sounds are requested when the sequence is built, not from its callbacks.
            Singleton<SoundManager>.Instance.PlaySound("07002", 0.3f, true, false, false);
            Singleton<SoundManager>.Instance.PlaySound("07003", 1.8f, true, false, false);
        }
        /// <summary>
        /// 面包的动画
        /// </summary>
        private void BreadAnimation()
        {
            // Target's first child must carry an LDFWTweenScale component.
            Target.GetChild(0).GetComponent<LDFW.Tweener.LDFWTweenScale>().Play();
        }
    }
}
