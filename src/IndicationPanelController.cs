/*
 * Shows three kinds of on-screen indication marker on a UI panel: a circle, an arrow and a double
 * arrow. Each public start method first calls StopAllIndications, so only the marker it starts is
 * left shown. It then converts the given screen point to the panel's local rect coordinates
 * through the kitchen UI camera, places and scales the marker there, and sets its countdown and
 * input flags. The arrow variants also set every tweener to travel between the negative and
 * positive half-distance vector. Opening and closing only move the panel's local position and
 * report a zero duration.
 */
using KitchenScene;
using UnityEngine;

public class IndicationPanelController : BasePanelController
{
    public IndicationController circleIndicationController;
    public IndicationController arrowIndicationController;
    public IndicationController doubleArrowIndicationController;

    /// <summary>
    /// Hides every marker at load, so all three controller fields must be assigned or this throws.
    /// </summary>
    private void Awake()
    {
        StopAllIndications();
    }

    /// <summary>
    /// Returns 0 so callers that wait on the returned duration carry on at once, because the panel
    /// is shown by position and not by a tween.
    /// </summary>
    public override float OpenPanel(float duration = 0.5f)
    {
        transform.localPosition = Vector3.one;
        return 0f;
    }

    public override float ClosePanel(float duration = 0.5f)
    {
        transform.localPosition = Vector3.zero;
        return 0f;
    }

    public void StopAllIndications()
    {
        circleIndicationController.StopIndication();
        arrowIndicationController.StopIndication();
        doubleArrowIndicationController.StopIndication();

        // Clearing the flag and zeroing the scale leaves each marker idle and invisible until
        // StartIndication sets both again.
        circleIndicationController.isIndicationCountingDown = false;
        arrowIndicationController.isIndicationCountingDown = false;
        doubleArrowIndicationController.isIndicationCountingDown = false;
        circleIndicationController.transform.localScale = Vector3.zero;
        arrowIndicationController.transform.localScale = Vector3.zero;
        doubleArrowIndicationController.transform.localScale = Vector3.zero;
    }

    public void StartCircleIndication(Vector2 screenPosition, Vector3 localRotation, Vector3 localScale, bool resetOnUserInput, bool turnOffGO)
    {
        StopAllIndications();
        StartIndication(screenPosition, localRotation, localScale, circleIndicationController, resetOnUserInput, turnOffGO);
    }

    public void StartArrowIndication(Vector2 screenPosition, Vector3 localRotation, Vector3 localScale, Vector2 halfDistanceVector2, bool resetOnUserInput, bool turnOffGO)
    {
        StopAllIndications();
        var anchordPosition = ScreenToAnchoredPosition(screenPosition);
        foreach (var item in arrowIndicationController.tweenerBase)
        {
            // Example: a half distance of (0, 50) makes each tweener run from (0, -50) to (0, 50),
            // a 100-unit sweep centred on the marker.
            item.fromValue = -halfDistanceVector2;
            item.toValue = halfDistanceVector2;
        }
        StartIndication(screenPosition, localRotation, localScale, arrowIndicationController, resetOnUserInput, turnOffGO);
    }

    public void StartDoubleArrowIndication(Vector2 screenPosition, Vector3 localRotation, Vector3 localScale, Vector2 halfDistanceVector2, bool resetOnUserInput, bool turnOffGO)
    {
        StopAllIndications();
        var anchordPosition = ScreenToAnchoredPosition(screenPosition);
        foreach (var item in doubleArrowIndicationController.tweenerBase)
        {
            item.fromValue = -halfDistanceVector2;
            item.toValue = halfDistanceVector2;
        }
        StartIndication(screenPosition, localRotation, localScale, doubleArrowIndicationController, resetOnUserInput, turnOffGO);
    }

    /// <summary>
    /// A null controller is skipped without any message; otherwise rotation, scale and position are
    /// applied before the flags are set.
    /// </summary>
    private void StartIndication(Vector2 screenPosition, Vector3 localRotation, Vector3 localScale, IndicationController indicationController, bool resetOnUserInput, bool turnOffGO)
    {
        if (indicationController != null)
        {
            indicationController.transform.localScale = Vector3.one;
            indicationController.transform.localEulerAngles = localRotation;
            indicationController.transform.localScale = localScale;
            var anchordPosition = ScreenToAnchoredPosition(screenPosition);
            (indicationController.transform as RectTransform).anchoredPosition = anchordPosition;
            indicationController.isIndicationCountingDown = true;
            indicationController.turnOffGameObjectOnInput = turnOffGO;
            indicationController.resetOnUserInput = resetOnUserInput;
            // The countdown is set back to 0.5 on every start, whatever value it held before.
            indicationController.indicationCountDown = 0.5f;
        }
    }

    /// <summary>
    /// Uses the UI camera singleton, so KitchenSceneUICameraController must exist. If the
    /// conversion fails, the method only logs, and the caller still gets whatever the out parameter
    /// holds.
    /// </summary>
    private Vector2 ScreenToAnchoredPosition(Vector2 screenPosition)
    {
        var anchordPosition = Vector2.zero;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, screenPosition, KitchenSceneUICameraController.Instance.uiCamera, out anchordPosition) == false)
        {
            DebugLogger.Log("Failed to find anchordPosition: " + anchordPosition);
        }
        return anchordPosition;
    }
}
