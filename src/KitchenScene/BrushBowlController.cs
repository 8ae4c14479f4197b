/*
 * A singleton tray holding a brush tool. SlideBrushBowl plays a slide sound and runs the position
 * tween forward for true or in reverse for false.
 */
using UnityEngine;
using LDFW.Tweener;

namespace KitchenScene
{
    /// <summary>
    /// 刷子盘子控制器
    /// </summary>
	public class BrushBowlController : BakingCommon.Singleton<BrushBowlController>
    {
        public BrushToolController brushToolController;
        public LDFW.Tweener.LDFWTweenPosition positionTweener;

        public virtual void SlideBrushBowl(bool state)
        {
            // With no tweener assigned, nothing happens, not even the sound.
            if (positionTweener != null)
            {
                SoundManager.Instance.PlaySound("03006", 0, true);

                if (state)
                {
                    positionTweener.Play();
                }
                else
                {
                    positionTweener.PlayReverse();
                }
            }
        }
	}
}
