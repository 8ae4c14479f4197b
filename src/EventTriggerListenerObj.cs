using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Twin of EventTriggerListener whose press, release and drag callbacks also get the GameObject
/// the listener sits on, so one handler can serve many objects.
/// </summary>
public class EventTriggerListenerObj : EventTrigger
{
  public EventTriggerListenerObj.ObjDelegate onDown;
  public EventTriggerListenerObj.ObjDelegate onUp;
  public EventTriggerListenerObj.ObjDelegate onDrag;

  /// <summary>
  /// Reuses an existing listener so repeated calls on the same object never stack components.
  /// </summary>
  public static EventTriggerListenerObj Get(GameObject go)
  {
    EventTriggerListenerObj listener = go.GetComponent<EventTriggerListenerObj>();
    if ((Object) listener == (Object) null)
      listener = go.AddComponent<EventTriggerListenerObj>();
    return listener;
  }

  public override void OnPointerDown(PointerEventData eventData)
  {
    if (this.onDown == null)
      return;
    this.onDown(eventData, this.gameObject);
  }

  public override void OnPointerUp(PointerEventData eventData)
  {
    if (this.onUp == null)
      return;
    this.onUp(eventData, this.gameObject);
  }

  public override void OnDrag(PointerEventData eventData)
  {
    if (this.onDrag == null)
      return;
    this.onDrag(eventData, this.gameObject);
  }

  public delegate void ObjDelegate(PointerEventData eventData, GameObject obj);
}
