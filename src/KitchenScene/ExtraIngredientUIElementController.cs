/*
 * Drives one entry in a scrolling ingredient tray. On an unlocked entry, a press starts a 0.2 s
 * hold timer, and either that timer or a mostly horizontal drag lifts the model out of the tray so
 * Update can move it with the pointer. While the model is lifted, a main-camera raycast through
 * the pointer is tested against targetColliderList, on each drag event or on release when
 * usePointerUpToDrop is set. A hit clones the model for dropAction and returns the original to its
 * slot. Vertical drags and presses on locked entries go to the parent ScrollRect so the tray keeps
 * scrolling. Init must run first, and nothing reacts until SetCanUserOperate(true).
 */
using System;
using BakingCommon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace KitchenScene
{
    public class ExtraIngredientUIElementController : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// A collider's position in this array is the target index passed to both callbacks; null
        /// entries are skipped and the first hit wins.
        /// </summary>
        public Collider[] targetColliderList;
        /// <summary>
        /// Receives the cloned model, the hit target index, elementIndex and effectJoint; the clone
        /// is only made when this is non-null.
        /// </summary>
        public Action<Transform, int, int, Transform> dropAction;
        public Action<ExtraIngredientUIElementController, int, int> inTargetColliderDragAction;

        public int elementIndex;
        public string voiceString;

        public Transform uiTransform;
        public Transform modelTransform;
        public Transform lockTransform;
        public Transform effectJoint;

        /// <summary>
        /// Rest pose of modelTransform, restored by Init and PutDraggingTransformBack;
        /// modelTransformDraggingScale replaces the scale only while the model is lifted.
        /// </summary>
        public Vector3 modelTransformInitialPosition;
        public Vector3 modelTransformInitialScale;
        public Vector3 modelTransformInitialRotation;
        public Vector3 modelTransformDraggingScale;

        public Renderer[] rendererList;

        private Camera uiCamera;
        private Camera mainCamera;
        private ScrollRect parentScrollRect;

        private ExtraIngredientPanelController extraIngreientPanelController;

        private string lockIconResourceLocation = "KitchenScene/Others/Lock";
        /// <summary>
        /// Distance from the ui camera to the lifted object, captured when a drag starts; the
        /// object then follows the pointer at 80% of it.
        /// </summary>
        private float distanceToCamera;

        private bool isDraggingElement;
        private bool isDragUI;
        private bool canUserOperate;
        private bool isWaitingForLongPress;
        /// <summary>
        /// isWaitingForLongPress is true while the delayed OnStartDragElement call is queued;
        /// isWaitingPointerUp blocks further drag handling after a drop until release.
        /// </summary>
        private bool isLocked;
        private bool usePointerUpToDrop;
        private bool isWaitingPointerUp;

        private AudioSource lockVoice;
        private System.Collections.Generic.List<Material> materialList;
        /// <summary>
        /// Picks the first voice clip for the first locked press only; later presses use the second
        /// clip.
        /// </summary>
        private bool firstLock = true;

        /// <summary>
        /// Cameras and child transforms are looked up only when the UI camera singleton exists;
        /// otherwise these fields keep the values they already hold.
        /// </summary>
        private void Awake()
        {
            if (Singleton<KitchenSceneUICameraController>.Instance != null)
            {
                uiCamera = Singleton<KitchenSceneUICameraController>.Instance.uiCamera;
                mainCamera = KitchenSceneMainCameraController.Instance.camera;
                modelTransform = transform.Find("ModelTransform");
                uiTransform = transform.Find("FruitUI");
            }
        }

        /// <summary>
        /// Returns this so it can be chained after instantiation; must be called before any pointer
        /// event, since it fills materialList and places the model at its rest pose.
        /// </summary>
        public ExtraIngredientUIElementController Init(bool isLocked, ScrollRect parentScrollRect, int elementIndex,
            Collider[] targetColliderList, Action<Transform, int, int, Transform> dropAction,
            Action<ExtraIngredientUIElementController, int, int> inTargetColliderDragAction, bool isDragUI,
            bool usePointerUpToDrop, ExtraIngredientPanelController extraIngreientPanelController)
        {
            this.isLocked = isLocked; //此时就需要确定是否有锁
            this.parentScrollRect = parentScrollRect;
            this.elementIndex = elementIndex;
            this.targetColliderList = targetColliderList;
            this.isDragUI = false;
            this.dropAction = dropAction;
            this.inTargetColliderDragAction = inTargetColliderDragAction;
            this.extraIngreientPanelController = extraIngreientPanelController;
            this.usePointerUpToDrop = usePointerUpToDrop;
            // Renderer.materials hands back per-renderer material instances, so the stencil
            // changes below affect only this entry's objects.
            materialList = new System.Collections.Generic.List<Material>();
            {
                var _list2 = transform.GetComponentsInChildren<Renderer>();
                foreach (var render in _list2)
                {
                    foreach (var material in render.materials)
                    {
                        materialList.Add(material);
                    }
                }
            }
            if (isLocked)
            {
                // The lock icon exists only for entries locked at Init; its materials join
                // materialList so it is stencilled the same way as the model.
                lockTransform = CommonFunctions.InstantiateResourceAtDefaultPosition(lockIconResourceLocation);
                lockTransform.name = "Lock";
                lockTransform.parent = transform;
                lockTransform.localPosition = new Vector3(-26, -28, -200);
                lockTransform.localScale = new Vector3(60, 60, 60);
                lockTransform.localEulerAngles = Vector3.zero;
                foreach (var material in lockTransform.GetComponent<MeshRenderer>().materials)
                {
                    materialList.Add(material);
                }

            }
            modelTransform.localPosition = modelTransformInitialPosition;
            modelTransform.localScale = modelTransformInitialScale;
            modelTransform.localEulerAngles = modelTransformInitialRotation;

            // Resting entries use the global mask value minus one and lifted models plus one, e.g.
            // a mask value of 5 gives 4 at rest and 6 while dragging.
            SetMaterialStencilValue(GlobalGameState.stencilMaskValue - 1);

            return this;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (canUserOperate)
            {
                if (isLocked)
                {
                    // A locked entry still begins the tray drag so the finger can scroll, then
                    // plays the lock tweens and sound.
                    parentScrollRect.OnBeginDrag(eventData);
                    lockTransform.GetComponent<LDFW.Tweener.LDFWTweenScale>().Play();
                    lockTransform.GetComponent<LDFW.Tweener.LDFWTweenPosition>().Play();
                    BakingCommon.Singleton<SoundManager>.Instance.PlaySound("06003", 0f, true, false, false);

                    // A new lock voice starts only when none is playing, so repeated presses do
                    // not stack voices.
                    if (lockVoice != null)
                    {
                        if (!lockVoice.isPlaying)
                        {
                            if (firstLock)
                            {
                                lockVoice = BakingCommon.Singleton<SoundManager>.Instance.PlayVoice("v02054", 0f, false, false);
                                firstLock = false;
                            }
                            else
                            {
                                lockVoice = BakingCommon.Singleton<SoundManager>.Instance.PlayVoice("v02055", 0f, false, false);
                            }

                        }

                    }
                    else
                    {
                        if (firstLock)
                        {
                            lockVoice = BakingCommon.Singleton<SoundManager>.Instance.PlayVoice("v02054", 0f, false, false);
                            firstLock = false;
                        }
                        else
                        {
                            lockVoice = BakingCommon.Singleton<SoundManager>.Instance.PlayVoice("v02055", 0f, false, false);
                        }
                    }
                }
                else
                {
                    // The tray drag is begun here as well, so a vertical move can keep scrolling
                    // while the 0.2 s hold timer waits to lift the model.
                    parentScrollRect.OnBeginDrag(eventData);
                    // 点击未锁定UI
                    SwitchStartDragElementInvoke(true);
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The hold timer is cancelled and the drop latch cleared on every release, even while
            // operation is disabled.
            SwitchStartDragElementInvoke(false);
            isWaitingPointerUp = false;
            if (canUserOperate)
            {
                if (!isLocked && isDraggingElement)
                {
                    // In pointer-up mode, a release off every target reopens the tray; a release
                    // on a target goes through CheckForDropAction, which switches operation off
                    // and does not reopen the tray.
                    if (usePointerUpToDrop && !CheckForDropAction(eventData))
                    {
                        extraIngreientPanelController.OpenPanel(0.2f);
                    }
                    PutDraggingTransformBack();
                    // Ends the tray drag begun on the press, which the 0.2 s hold path leaves running.
                    parentScrollRect.OnEndDrag(eventData);
                    // Counterpart of the (elementIndex, false) call made in OnStartDragElement.
                    extraIngreientPanelController.SwitchUserOperationFlagExcept(-1, true);
                }
                else
                {
                    parentScrollRect.OnEndDrag(eventData);
                }
                if (uiTransform != null)
                {
                    uiTransform.gameObject.SetActive(true);
                }
            }
            // Static, so one release on any entry clears the flag for all of them.
            isOnDrag = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            isOnDrag = true;
            // Any movement cancels the hold timer, so a lift now happens only through the
            // direction test below.
            SwitchStartDragElementInvoke(false);
            if (canUserOperate && !isWaitingPointerUp)
            {
                if (isDraggingElement)
                {
                    // Drag-to-drop mode: the first drag event over a target drops at once and
                    // latches isWaitingPointerUp until the finger is released.
                    if (!usePointerUpToDrop)
                    {
                        if (CheckForDropAction(eventData))
                        {
                            isWaitingPointerUp = true;
                            return;
                        }
                    }
                    else if (inTargetColliderDragAction != null)
                    {
                        // Pointer-up mode only reports hovering over a target here; the drop
                        // itself waits for OnPointerUp.
                        int index = CheckForTargetColliderRaycast(eventData);
                        if (index >= 0)
                        {
                            inTargetColliderDragAction(this, index, elementIndex);
                        }
                    }
                }
                else
                {
                    // Lifts only when horizontal motion dominates, e.g. delta (5, 2) lifts while
                    // (2, 5) or a tie (3, 3) scrolls; on a lift the tray drag is ended and its
                    // inertia stopped so the tray stays still under the lifted model.
                    if (canUserOperate && !isLocked && Mathf.Abs(eventData.delta.y) < Mathf.Abs(eventData.delta.x))
                    {
                        //点击后，模型脱出原来的面板
                        OnStartDragElement();

                        parentScrollRect.OnEndDrag(eventData);
                        parentScrollRect.StopMovement();
                    }
                    else
                    {
                        parentScrollRect.OnDrag(eventData);
                    }
                }
            }
        }

        private void Update()
        {
            if (canUserOperate && isDraggingElement)
            {
                // Follows Input.mousePosition every frame instead of drag events, so the model
                // keeps up even when no drag event arrives.
                UpdateExtraIngredientPosition(Input.mousePosition);
            }
        }

        /// <summary>
        /// On a hit, operation is switched off, a world-space clone at the model's current position
        /// and rotation goes to dropAction, and the original returns to its slot; with no hit
        /// nothing changes and false is returned.
        /// </summary>
        private bool CheckForDropAction(PointerEventData eventData)
        {
            int index = CheckForTargetColliderRaycast(eventData);
            if (index >= 0)
            {
                canUserOperate = false;
                if (dropAction != null)
                {
                    var duplicatedModelTransform = Object.Instantiate(modelTransform.gameObject, modelTransform.position, modelTransform.rotation).transform;
                    dropAction(duplicatedModelTransform, index, elementIndex, effectJoint);
                }
                PutDraggingTransformBack();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first non-null collider hit by the main-camera ray within the
        /// far clip plane, or -1 if none is hit or the list is null.
        /// </summary>
        private int CheckForTargetColliderRaycast(PointerEventData eventData)
        {
            if (targetColliderList != null)
            {
                Ray ray = mainCamera.ScreenPointToRay(eventData.position);
                for (int i = 0; i < targetColliderList.Length; i++)
                {
                    if (targetColliderList[i] != null)
                    {
                        RaycastHit hit;
                        if (targetColliderList[i].Raycast(ray, out hit, mainCamera.farClipPlane))
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        private void PutDraggingTransformBack()
        {
            isDraggingElement = false;
            if (isDragUI)
            {
                // The UI element is recentred in its slot while its z is kept; the model branch
                // restores the full rest pose and the resting stencil value.
                uiTransform.localPosition = new Vector3(0, 0, uiTransform.localPosition.z);
            }
            else
            {
                modelTransform.localPosition = modelTransformInitialPosition;
                modelTransform.localScale = modelTransformInitialScale;
                modelTransform.localEulerAngles = modelTransformInitialRotation;

                SetMaterialStencilValue(GlobalGameState.stencilMaskValue - 1);
            }
        }

        public void UpdateExtraIngredientPosition(Vector3 mousePosition)
        {
            if (isDragUI)
            {
                // The screen point is projected through the ui camera at 80% of the captured
                // distance; the z of mousePosition is not used.
                uiTransform.position = uiCamera.ScreenToWorldPoint(new Vector3(mousePosition.x,mousePosition.y, distanceToCamera * 0.8f));
            }
            else
            {
                modelTransform.position = uiCamera.ScreenToWorldPoint(new Vector3(mousePosition.x,mousePosition.y, distanceToCamera * 0.8f));
            }
        }

        /// <summary>
        /// Reached directly from OnDrag or by name through Invoke after the 0.2 s hold, so it takes
        /// no parameters.
        /// </summary>
        public void OnStartDragElement()
        {
            isDraggingElement = true;
            BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03013", 0f, true, false, false);
            if (!string.IsNullOrEmpty(voiceString))
            {
                BakingCommon.Singleton<SoundManager>.Instance.PlayVoice(voiceString, 0f, false, false);
            }
            // The dragging scale is applied in both modes; only the model branch below raises the
            // stencil value.
            modelTransform.localScale = modelTransformDraggingScale;

            if (isDragUI)
            {
                // The distance is measured from the slot position, before Update starts moving the
                // object.
                distanceToCamera = (uiTransform.position - uiCamera.transform.position).magnitude;
            }
            else
            {
                SetMaterialStencilValue(GlobalGameState.stencilMaskValue + 1);
                distanceToCamera = (modelTransform.position - uiCamera.transform.position).magnitude;
            }

            // Disables the other entries and closes the tray over 0.2 s; OnPointerUp undoes the
            // first call and reopens the tray when nothing is dropped.
            extraIngreientPanelController.SwitchUserOperationFlagExcept(elementIndex, false);
            extraIngreientPanelController.ClosePanel(0.2f);
        }

        public void SetCanUserOperate(bool state)
        {
            canUserOperate = state;
        }

        private Transform DuplicateModel()
        {
            var modelCanvas = Object.Instantiate(modelTransform.gameObject).transform;
            modelCanvas.position = modelTransform.position;
            // The y rotation is the ui camera's yaw minus the main camera's yaw, e.g. 30 and 10
            // give 20; x and z come from the model.
            modelCanvas.eulerAngles = new Vector3(modelTransform.eulerAngles.x,uiCamera.transform.eulerAngles.y - mainCamera.transform.eulerAngles.y, modelTransform.eulerAngles.z);
            foreach (var render in rendererList)
            {
                var tmpList = render.materials;
                for (int j = 0; j < tmpList.Length; j++)
                {
                    tmpList[j] = Object.Instantiate(tmpList[j]);
                }
            }
            return modelCanvas;
        }

        private void SetMaterialStencilValue(int value)
        {
            foreach (var material in materialList)
            {
                // Sets _Stencil on every material gathered in Init, including the lock icon's.
                material.SetInt("_Stencil", value);
            }
        }

        /// <summary>
        /// Takes effect only if Init created a lock icon: the icon is hidden at once, an unlock
        /// particle effect plays as its child, and DestroyLock removes both 2 s later.
        /// </summary>
        public void UnlockElement()
        {
            if (lockTransform != null)
            {
                isLocked = false;
                lockTransform.GetComponent<MeshRenderer>().enabled = false;
                var unlockEffectResource = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/ExtraIngredientStep/UnlockEffect");
                unlockEffectResource.SetParent(lockTransform);
                unlockEffectResource.localScale = new Vector3(1, 0.83f, 1);
                unlockEffectResource.localPosition = Vector3.zero;
                unlockEffectResource.localEulerAngles = Vector3.zero;
                unlockEffectResource.GetComponent<ParticleSystem>().Play();
                Invoke("DestroyLock", 2f);
            }
        }

        private void DestroyLock()
        {
            if (lockTransform != null)
            {
                Destroy(lockTransform.gameObject);
            }
        }

        private void SwitchStartDragElementInvoke(bool state)
        {
            if (state)
            {
                // Any queued call is cancelled before a new one is armed, so at most one delayed
                // OnStartDragElement is pending.
                if (isWaitingForLongPress)
                {
                    CancelInvoke("OnStartDragElement");
                }
                Invoke("OnStartDragElement", 0.2f);//延时0.2秒再判断移动
                isWaitingForLongPress = true;
            }
            else
            {
                if (isWaitingForLongPress)
                {
                    CancelInvoke("OnStartDragElement");
                    isWaitingForLongPress = false;
                }
            }
        }

        public static bool isOnDrag = false;

    }
}
