/*
 * Plays a bubble mask by tweening UV through one shared tweener. PlayQiQiMask runs it forward and
 * chains the reverse through the end event, while the zoom methods each play one direction with a
 * sound.
 */
using DG.Tweening;
using LDFW.Tweener;
using BakingCommon;
using UnityEngine;
using UnityEngine.UI;

namespace KitchenScene
{
    /// <summary>
    /// 气泡遮罩管理器类
    /// </summary>
    public class QiQiMaskController : Singleton<QiQiMaskController>
    {
        public LDFWTweenUV uvTweener;

        /// <summary>
        /// 播放气泡遮罩
        /// </summary>
        public void PlayQiQiMask()
        {
            // Clearing the listeners first stops repeated calls from stacking several ZoomOut
            // handlers.
            uvTweener.tweenEndEvent.RemoveAllListeners();
            uvTweener.tweenEndEvent.AddListener(PlayQiQiMaskZoomOut);
            uvTweener.Play();
        }

        /// <summary>
        /// 播放气泡遮罩放大的动画
        /// </summary>
        public void PlayQiQiMaskZoomIn()
        {
            uvTweener.tweenEndEvent.RemoveAllListeners();
            {
                uvTweener.Play();
                SoundManager.Instance.PlaySound("02019");
            }
        }

        /// <summary>
        /// 播放气泡缩小动画
        /// </summary>
        public void PlayQiQiMaskZoomOut()
        {
            // Clearing here also removes the handler that called this method, so the reverse play
            // ends without chaining again.
            uvTweener.tweenEndEvent.RemoveAllListeners();
            {
                uvTweener.PlayReverse();
                SoundManager.Instance.PlaySound("02020");
            }
        }
    }
}
