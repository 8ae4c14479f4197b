/*
 * Drives one item of the panel built by OrnamentPanelControllerOldVersion: a fixed variant model
 * with a check mark, whose selection is set by the panel's UpdateSelectedOrnamentUI. A press stops
 * the panel's intro scroll tween and either pulses the check mark of a selected item or enlarges
 * the model of an unselected one. A mainly horizontal drag on an unselected item lifts the model,
 * scales it by the per-type multiplier and follows the pointer, while other drags scroll the list.
 * On release a successful drop is counted, selects this variant through the panel and plays
 * sounds, and every lifted model returns to its slot at its resting scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace GardenScene
{
    public class OrnamentUIControllerOldVersion : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Transform targetModelTransform;
        public Transform checkMarkTransform;
        public OrnamentType type;
        bool isSelected;

        public string resourcePath;
        int currentModelIndex;

        LayoutElement layoutElement;

        Vector3 targetModelOriginalPosition;

        Vector3 targetModelLocalScale;
        Vector3 targetModelLocalRotation;

        Vector3 checkMarkScale;

        float targetModelOriginalDistanceToCamera;
        float targetModelDraggingScaleMultiplier;
        bool isDraggingTargetModel;
        bool isDragBegin;

        void Awake()
        {
            isDraggingTargetModel = false;
        }

        /// <summary>
        /// Called by the panel after the model is positioned: it captures the model's resting local
        /// position, scale and rotation, which later presses and drags restore.
        /// </summary>
        public void Reset(OrnamentType t, Transform model, Transform checkMark, string resource, int modelIndex, float modelDraggingScaleMultiplier)
        {
            type = t;
            targetModelTransform = model;
            checkMarkTransform = checkMark;

            resourcePath = resource;
            currentModelIndex = modelIndex;

            checkMarkScale = checkMark.localScale;

            targetModelOriginalPosition = model.localPosition;
            targetModelOriginalDistanceToCamera = (BaseCameraController.currentCameraController.transform.position - model.position).magnitude;
            targetModelLocalScale = model.localScale;
            targetModelLocalRotation = model.localEulerAngles;
            targetModelDraggingScaleMultiplier = modelDraggingScaleMultiplier;

            layoutElement = GetComponent<LayoutElement>();
        }

        /// <summary>
        /// A selected item collapses to zero height and zero scale, so the variant already placed
        /// in the scene is hidden from the list.
        /// </summary>
        public void SelectCurrentOrnament()
        {
            isSelected = true;

            checkMarkTransform.gameObject.SetActive(true);
            layoutElement.preferredHeight = 0;

            transform.localScale = Vector3.zero;
        }

        public void UnselectCurrentOrnament()
        {
            isSelected = false;

            checkMarkTransform.gameObject.SetActive(false);
            layoutElement.preferredHeight = 170;

            transform.localScale = Vector3.one;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The first press anywhere pauses and destroys the panel's intro scroll tween; after
            // Destroy the field compares equal to null, so later presses skip this.
            if (BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.scrollviewContentTweener != null)
            {
                BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.scrollviewContentTweener.PauseTweener();

                Destroy(BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.scrollviewContentTweener);
            }

            BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.scrollRect.OnBeginDrag(eventData);

            if (isSelected)
            {
                // Stops any running pulse and resets the scale so repeated presses never compound;
                // four Yoyo loops grow to 1.2× and shrink back twice over 0.8 seconds, ending at
                // the original scale.
                checkMarkTransform.DOKill();

                checkMarkTransform.localScale = checkMarkScale;

                checkMarkTransform.DOScale(checkMarkScale * 1.2f, 0.2f)
                                 .SetLoops(4, LoopType.Yoyo);
            }
            else
            {
                // Press feedback; each path through OnPointerUp for an unselected item divides
                // this 1.2 back out.
                targetModelTransform.localScale = targetModelLocalScale * 1.2f;

                BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03013", 0f, true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isDraggingTargetModel)
            {
                // End ornament indication
                BakingCommon.Singleton<ReferencePositionParentController>.Instance.StopIndication();

                isDraggingTargetModel = false;
                BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.SwitchTopMask(false);
                targetModelTransform.localPosition = targetModelOriginalPosition;

                if (targetModelTransform.GetComponent<OrnamentController>().OnOrnamentDroppedToScene(targetModelOriginalPosition, eventData))
                {
                    // Counts successful drops for the report sent when the panel's close button is
                    // clicked.
                    DataCollection.ChangeOrnamentCount ++;

                    // Selecting this variant collapses it and reopens whichever variant of the
                    // same type was placed before.
                    BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.UpdateSelectedOrnamentUI(type, currentModelIndex);

                    switch (type)
                    {
                        case OrnamentType.Chair: BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10001", 0f, true); break; // 装扮椅子
                        case OrnamentType.Plate: BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10003", 0f, true); break; // 装扮餐盘
                        case OrnamentType.TableCloth: BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10002", 0f, true); break; // 装扮桌布
                        case OrnamentType.TeaCup: BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10004", 0f, true); break; // 装扮茶杯
                        case OrnamentType.TeaPot: BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10005", 0f, true); break; // 装扮茶壶
                    }

                    BakingCommon.Singleton<SoundManager>.Instance.PlaySound("10006", 0.5f, true); // 专属装饰水晶音
                }

                // Select indication
                targetModelTransform.localScale /= 1.2f;
                targetModelTransform.localScale /= targetModelDraggingScaleMultiplier;

                // Runs whether or not the drop succeeded, putting the model back into its panel
                // state.
                targetModelTransform.GetComponent<OrnamentController>().OnOrnamentBackToOrnamentPanel();

                BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.SwitchTopMask(false);
            }

            // Runs only when no drag happened; the drag branch above already divided the press
            // factor out.
            else if (!isSelected)
            {
                targetModelTransform.localScale /= 1.2f;
            }

            BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.scrollRect.OnEndDrag(eventData);
            isDragBegin = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Only unselected items start a model drag, and only when no other item holds
            // isDraggingOrnament; a delta of (5, 2) lifts the model, (1, 6) scrolls.
            if (!isDraggingTargetModel && !isSelected && Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y) &&
               !BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.isDraggingOrnament)
            {
                targetModelOriginalPosition = targetModelTransform.localPosition;
                targetModelOriginalDistanceToCamera = (targetModelTransform.position - BakingCommon.Singleton<GardenSceneUICameraController>.Instance.transform.position).magnitude;
                targetModelTransform.GetComponent<OrnamentController>().OnOrnamentStartDragging();
                isDraggingTargetModel = true;
                BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.SwitchTopMask(true);

                BakingCommon.Singleton<ReferencePositionParentController>.Instance.StartOrnamentIndication(targetModelTransform.GetComponent<OrnamentController>().ornamentType);

                // Applied once per lift, on top of the 1.2 press factor already set in
                // OnPointerDown.
                targetModelTransform.localScale *= targetModelDraggingScaleMultiplier;
                OnDrag(eventData);
            }
            else if (isDraggingTargetModel)
            {
                targetModelTransform.position = BakingCommon.Singleton<GardenSceneUICameraController>.Instance.uiCamera.ScreenToWorldPoint(
                                                                      new Vector3(eventData.position.x, eventData.position.y, targetModelOriginalDistanceToCamera * 0.8f));


            }
            else
            {
                BakingCommon.Singleton<OrnamentPanelControllerOldVersion>.Instance.scrollRect.OnDrag(eventData);

                // isDragBegin limits the scroll sound to once per gesture; OnPointerUp clears it.
                if (!isDragBegin)
                {
                    isDragBegin = true;
                    BakingCommon.Singleton<SoundManager>.Instance.PlaySound("03012", 0f, true);
                }
            }
        }

        public void HideOrnamentUI()
        {
            // Unlike UnselectCurrentOrnament, this changes only the model's visibility and the
            // layout height, leaving isSelected, scale and check mark as they are.
            targetModelTransform.gameObject.SetActive(false);
            gameObject.GetComponent<LayoutElement>().preferredHeight = 0;
        }

        public void DisplayOrnameUI()
        {
            targetModelTransform.gameObject.SetActive(true);
            gameObject.GetComponent<LayoutElement>().preferredHeight = 150;
        }
    }
}
