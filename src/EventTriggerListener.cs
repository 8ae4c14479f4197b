/*
 * Routes Unity EventSystem pointer, drag and selection callbacks on a GameObject to public
 * delegate fields, so other code attaches handlers by assigning delegates rather than configuring
 * trigger entries. Callers obtain the component through Get, then assign or combine delegates, and
 * each override invokes its delegate only when one is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
  public EventTriggerListener.VoidDelegate onClick;
  public EventTriggerListener.VoidDelegate onDown;
  public EventTriggerListener.VoidDelegate onEnter;
  public EventTriggerListener.VoidDelegate onExit;
  public EventTriggerListener.VoidDelegate onUp;
  public EventTriggerListener.VoidDelegateSelect onSelect;
  public EventTriggerListener.VoidDelegateSelect onUpdateSelect;
  public EventTriggerListener.VoidDelegate onDrag;
  public EventTriggerListener.VoidDelegate onDragEnd;

  /// <summary>
  /// Returns the listener already on the object or adds one, so repeated calls for the same object
  /// share a single component and keep earlier handlers.
  /// </summary>
  public static EventTriggerListener Get(GameObject go)
  {
    EventTriggerListener eventTriggerListener = go.GetComponent<EventTriggerListener>();
    // Comparing as UnityEngine.Object makes a destroyed component count as missing too.
    if ((UnityEngine.Object) eventTriggerListener == (UnityEngine.Object) null)
      eventTriggerListener = go.AddComponent<EventTriggerListener>();
    return eventTriggerListener;
  }

  public override void OnDrag(PointerEventData eventData)
  {
    // Without a handler the event is ignored; every override below follows this pattern.
    if (this.onDrag == null)
      return;
    this.onDrag(eventData);
  }

  public override void OnEndDrag(PointerEventData eventData)
  {
    if (this.onDragEnd == null)
      return;
    this.onDragEnd(eventData);
  }

  public override void OnPointerClick(PointerEventData eventData)
  {
    if (this.onClick == null)
      return;
    this.onClick(eventData);
  }

  public override void OnPointerDown(PointerEventData eventData)
  {
    if (this.onDown == null)
      return;
    this.onDown(eventData);
  }

  public override void OnPointerEnter(PointerEventData eventData)
  {
    if (this.onEnter == null)
      return;
    this.onEnter(eventData);
  }

  public override void OnPointerExit(PointerEventData eventData)
  {
    if (this.onExit == null)
      return;
    this.onExit(eventData);
  }

  public override void OnPointerUp(PointerEventData eventData)
  {
    if (this.onUp == null)
      return;
    this.onUp(eventData);
  }

  public override void OnSelect(BaseEventData eventData)
  {
    if (this.onSelect == null)
      return;
    this.onSelect(eventData);
  }

  public override void OnUpdateSelected(BaseEventData eventData)
  {
    if (this.onUpdateSelect == null)
      return;
    this.onUpdateSelect(eventData);
  }

  public delegate void VoidDelegate(PointerEventData eventData);

  /// <summary>
  /// Selection callbacks supply only BaseEventData, so they need this second delegate type.
  /// </summary>
  public delegate void VoidDelegateSelect(BaseEventData eventData);
}
