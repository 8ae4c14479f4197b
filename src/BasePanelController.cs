using UnityEngine;

/// <summary>
/// UI面板基类 所有UI面板都继承于此类
/// </summary>
public class BasePanelController : MonoBehaviour
{
    /// <summary>
    /// 面板是否显示中
    /// </summary>
    protected bool isOpen = false;

    /// <summary>
    /// 显示面板
    /// </summary>
    /// <param name="duration">过渡时间 单位/s</param>
    /// <returns>过渡持续时间</returns>
    public virtual float OpenPanel(float duration = 0.5f)
    {
        // A repeated open returns 0 so callers wait for no transition.
        if (!isOpen)
        {
            isOpen = true;
            transform.gameObject.SetActive(true);
            return duration;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    /// <param name="duration">过渡时间 单位/s</param>
    /// <returns>过渡持续时间</returns>
    public virtual float ClosePanel(float duration = 0.5f)
    {
        if (isOpen)
        {
            isOpen = false;
            transform.gameObject.SetActive(false);
            // Returns the requested duration even though deactivation is immediate here;
            // subclasses may animate.
            return duration;
        }
        else
        {
            return 0;
        }
    }
}
