/*
 * Replays an indication animation on a target transform on a timer. Reset assigns the target to
 * every tween and starts the countdown, and Update calls PlayIndication each time it runs out.
 * With resetOnUserInput set, holding the primary mouse button stops the tweens and restarts the
 * timer every frame, so the indication returns only after a full interval without input.
 */
using LDFW.Tweener;
using UnityEngine;

public class IndicationController : MonoBehaviour
{
  public LDFWTweenBase[] tweenerBase;
  public Transform tweenerTarget;
  public bool resetOnUserInput;
  public bool isIndicationCountingDown;
  public float indicationCountDown;
  public string soundID;
  public bool turnOffGameObjectOnInput;

  public IndicationController()
  {
    this.indicationCountDown = 3f;
  }

  private void Awake()
  {
    this.isIndicationCountingDown = false;
    // Replaces the constructor default with the shared start value; counting waits for Reset.
    this.indicationCountDown = GlobalGameState.indicationCountDownStartValue;
    if (!this.turnOffGameObjectOnInput)
      return;
    // With this flag set, tweenerTarget must already be assigned before Awake runs.
    this.tweenerTarget.gameObject.SetActive(false);
  }

  private void Update()
  {
    if (this.isIndicationCountingDown)
    {
      if ((double) this.indicationCountDown <= 0.0)
      {
        this.PlayIndication();
        this.indicationCountDown = GlobalGameState.indicationCountDownStartValue;
      }
      // Subtracting after the check means, with a start of 3, play happens on the first frame
      // after about 3 seconds.
      this.indicationCountDown -= Time.deltaTime;
    }
    if (!this.resetOnUserInput || !Input.GetMouseButton(0))
      return;
    this.indicationCountDown = GlobalGameState.indicationCountDownStartValue;
    this.StopIndication();
  }

  public void Reset(Transform target, string soundIDString = "")
  {
    this.tweenerTarget = target;
    this.soundID = soundIDString;
    foreach (LDFWTweenBase zalveniaTweenBase in this.tweenerBase)
      zalveniaTweenBase.targetTransform = this.tweenerTarget;
    this.indicationCountDown = GlobalGameState.indicationCountDownStartValue;
    this.isIndicationCountingDown = true;
  }

  public void StopIndication()
  {
    foreach (LDFWTweenBase zalveniaTweenBase in this.tweenerBase)
      zalveniaTweenBase.PauseTweener();
    if (this.turnOffGameObjectOnInput)
      this.tweenerTarget.gameObject.SetActive(false);
  }

  public void PlayIndication()
  {
    this.tweenerTarget.gameObject.SetActive(true);
    foreach (LDFWTweenBase zalveniaTweenBase in this.tweenerBase)
      zalveniaTweenBase.Play();
    if (string.IsNullOrEmpty(this.soundID))
      return;
    BakingCommon.Singleton<SoundManager>.Instance.PlaySound(this.soundID, 0.0f, true, false, false);
  }
}
