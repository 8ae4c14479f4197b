/*
 * Stretches the dough by dragging the mouse sideways. `Reset` records the screen position of
 * `centerPos`, sets the lower scale limit and clears `isOver`. A press decides which way counts as
 * outward, based on which side of the center it lands. While the button is held, `Update` adds the
 * horizontal movement to x scale and takes it off y and z, within the limits. After more than 0.5
 * s of drag frames, the stretch ends once x scale falls between 1.24 and 1.3.
 */
using DG.Tweening;
using LDFW.Tweener;
using UnityEngine;

namespace KitchenScene
{
    //拉伸面团
    public class PullDoughScript : MonoBehaviour
    {
        public Transform centerPos;//拉伸起点
        public bool isOver = true;

        private Vector3 centerPoint; //拉伸起点的像素坐标
        private Vector3 previousPosition; //上一帧鼠标位置
        private Vector3 offset; //移动偏差值
        private bool isDown; //是否已点击
        private float tab = 2000;
        private float currentTab;
        private float temptMixX;//最小缩放值
        private float temptMaxX = 1.34f;//最大缩放值
        private float totalTime;//经过时间

        public void Reset()
        {
            // The center is taken in screen pixels, so `Reset` must run after the main camera is
            // in place.
            centerPoint = Camera.main.WorldToScreenPoint(centerPos.position);
            temptMixX = transform.localScale.x - 0.15f;
            totalTime = 0;
            isOver = false;
        }

        private void OnMouseDown()
        {
            previousPosition = Input.mousePosition;
            // The sign makes outward drags grow the dough on either side. For example, press left
            // of center, then move 20 px left: offset is -20 / -2000 = 0.01, so x grows.
            if (previousPosition.x - centerPoint.x > 0)
            {
                currentTab = tab;
            }
            else
            {
                currentTab = -tab;
            }

            isDown = true;
        }

        private void OnMouseUp()
        {
            isDown = false;
        }

        private void Update()
        {
            if (isOver)
            {
                return;
            }

            if (Input.GetMouseButton(0) && isDown)
            {
                offset = (Input.mousePosition - previousPosition) / currentTab;
                previousPosition = Input.mousePosition;
                // The limits are checked before the change is applied, so one frame can push the
                // scale slightly past either limit.
                if (transform.localScale.x < temptMixX && offset.x < 0)
                {
                    return;
                }
                else if (transform.localScale.x > temptMaxX && offset.x > 0)
                {
                    return;
                }

                transform.localScale += new Vector3(offset.x,-offset.x,-offset.x);

                // Time only adds up on frames where the drag is applied, not while the button is
                // up or the scale is held at a limit.
                totalTime += Time.deltaTime;

                if (totalTime > 0.5f)
                {
                    if (transform.localScale.x > 1.24f && transform.localScale.x < 1.3f)
                    {
                        isOver = true;
                    }
                }
            }
        }
    }
}
