/*
 * Counts clicks on the gift box object and passes the running total to the Animator's
 * "click_times" integer parameter, so the animator controller decides what each click count shows.
 */
using DG.Tweening;
using UnityEngine;

public class GiftBoxController : MonoBehaviour
{
	public GameObject GiftBoxObj;
	private Animator animator;
	private int clickTimes;
	private readonly string clickTimesName;

	public GiftBoxController()
	{
		clickTimesName = "click_times";
	}

	private void Start()
	{
		animator = GetComponent<Animator>();
		EventTriggerListener.Get(GiftBoxObj).onClick = OnClickGift;
	}

	private void Update()
	{
	}

	public void OnClickGift(UnityEngine.EventSystems.PointerEventData eventData)
	{
       DebugLogger.Log("click gift box");
		clickTimes++;
		animator.SetInteger(clickTimesName,clickTimes);

	}
}
