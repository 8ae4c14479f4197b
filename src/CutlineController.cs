/*
 * Runs a looping UI countdown: each frame the Image's fill drops from 1 toward 0 over
 * iterationTime seconds, and the Arrow child follows the fill edge; public methods restart, pause
 * or resume it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutlineController : MonoBehaviour
{
	public float iterationTime = 1f;

	public RectTransform arrow;

	private float timeCounter;

	private bool cutlineAnimationSwitch = true;

	private Image image;

	private float imgHeight;

	private void Awake()
	{
		image = GetComponent<Image>();
		arrow = transform.Find("Arrow") as RectTransform;
		imgHeight = image.rectTransform.rect.height;
	}

	private void Update()
	{
		if (cutlineAnimationSwitch)
		{
			if (timeCounter > iterationTime)
			{
				timeCounter -= iterationTime;
			}
			image.fillAmount = 1f - timeCounter / iterationTime;
			// Maps fill 0..1 to y from -height/2 to height/2; with height 100, fill 0.5 gives y 0.
			arrow.anchoredPosition = new Vector2(arrow.anchoredPosition.x, image.fillAmount * imgHeight - imgHeight / 2f);
			timeCounter += Time.deltaTime;
		}
	}

	public void RestartCutlineAnimation()
	{
		timeCounter = 0f;
		cutlineAnimationSwitch = true;
		// Re-reads the height, since the rect may have been resized after Awake.
		imgHeight = image.rectTransform.rect.height;
	}

	public void PauseCutlineAnimation()
	{
		cutlineAnimationSwitch = false;
	}

	public void ResumeCutlineAnimation()
	{
		cutlineAnimationSwitch = true;
	}
}
