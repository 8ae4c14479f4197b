using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cooking progress bar: shows, hides and fills from 0 to 1.
/// </summary>
public class ProgressBarController : MonoBehaviour
{
    public Image fillImage;

    public float Percentage { get; private set; }

    public void Reset()
    {
        SetPercentage(0f);
    }

    public void Display(float duration = 0.5f)
    {
        CancelInvoke("HideNow");
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The bar goes away once duration has passed.
    /// </summary>
    public void Hide(float duration = 0.5f)
    {
        if (duration <= 0f || !gameObject.activeInHierarchy)
        {
            HideNow();
        }
        else
        {
            Invoke("HideNow", duration);
        }
    }

    public void SetPercentage(float percentage)
    {
        Percentage = Mathf.Clamp01(percentage);
        if (fillImage != null)
        {
            fillImage.fillAmount = Percentage;
        }
    }

    private void HideNow()
    {
        gameObject.SetActive(false);
    }
}
