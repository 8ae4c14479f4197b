// Stand-in for Unity's ScrollRect (UnityEngine.UI): dragging moves the content inside the viewport with an elastic edge, inertia after release, normalized positions from the content and viewport rects; the drag handlers are called directly.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        /// <summary>
        /// The content here always moves as under Unity's Elastic movement type, its default; this
        /// stub has no movementType, so Unity's Unrestricted and Clamped modes cannot be chosen.
        /// </summary>
        public float elasticity = 0.1f;

        [System.NonSerialized] Vector2 speed;
        [System.NonSerialized] bool dragging;
        [System.NonSerialized] Vector2 pointerStart;
        [System.NonSerialized] Vector2 dragApplied;
        [System.NonSerialized] Vector2 frameMove;

        RectTransform View { get { return viewport != null ? viewport : transform as RectTransform; } }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set
            {
                SetNormalized(0, value.x);
                SetNormalized(1, value.y);
            }
        }

        public void StopMovement()
        {
            speed = Vector2.zero;
        }

        // The view's rect and the content's box, both in the view's local space; content smaller
        // than the view counts as view-sized, grown around its pivot.
        void Boxes(out Vector2 viewMin, out Vector2 viewMax, out Vector2 min, out Vector2 max)
        {
            RectTransform view = View;
            Rect v = view.rect;
            viewMin = v.min;
            viewMax = v.max;
            Rect c = content.rect;
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? c.xMin : c.xMax, (i & 2) == 0 ? c.yMin : c.yMax, 0f);
                Vector3 p = view.InverseTransformPoint(content.TransformPoint(corner));
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            Vector2 pivot = content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float missing = (viewMax[axis] - viewMin[axis]) - (max[axis] - min[axis]);
                if (missing > 0f)
                {
                    min[axis] -= missing * pivot[axis];
                    max[axis] += missing * (1f - pivot[axis]);
                }
            }
        }

        float GetNormalized(int axis)
        {
            Vector2 viewMin, viewMax, min, max;
            Boxes(out viewMin, out viewMax, out min, out max);
            float hidden = (max[axis] - min[axis]) - (viewMax[axis] - viewMin[axis]);
            if (hidden <= 0f)
            {
                return viewMin[axis] > min[axis] ? 1f : 0f;
            }
            return (viewMin[axis] - min[axis]) / hidden;
        }

        void SetNormalized(int axis, float value)
        {
            Vector2 viewMin, viewMax, min, max;
            Boxes(out viewMin, out viewMax, out min, out max);
            float hidden = (max[axis] - min[axis]) - (viewMax[axis] - viewMin[axis]);
            Vector2 move = Vector2.zero;
            move[axis] = viewMin[axis] - value * hidden - min[axis];
            if (Mathf.Abs(move[axis]) > 0.01f)
            {
                Move(move);
            }
        }

        // How far the content must move back, after moving by delta, to cover the view again.
        Vector2 EdgeOffset(Vector2 delta)
        {
            Vector2 viewMin, viewMax, min, max;
            Boxes(out viewMin, out viewMax, out min, out max);
            Vector2 offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !horizontal : !vertical)
                {
                    continue;
                }
                float lo = min[axis] + delta[axis], hi = max[axis] + delta[axis];
                if (lo > viewMin[axis])
                {
                    offset[axis] = viewMin[axis] - lo;
                }
                else if (hi < viewMax[axis])
                {
                    offset[axis] = viewMax[axis] - hi;
                }
            }
            return offset;
        }

        // Moves the content by a step given in the view's local space.
        void Move(Vector2 step)
        {
            RectTransform view = View;
            Vector3 a = view.TransformPoint(Vector3.zero), b = view.TransformPoint(step);
            Transform parent = content.parent;
            Vector3 d = parent != null ? parent.InverseTransformPoint(b) - parent.InverseTransformPoint(a) : b - a;
            content.anchoredPosition += new Vector2(d.x, d.y);
            frameMove += step;
        }

        Vector2 Restrict(Vector2 v)
        {
            return new Vector2(horizontal ? v.x : 0f, vertical ? v.y : 0f);
        }

        Vector2 Local(Vector2 screen)
        {
            return View.InverseTransformPoint(new Vector3(screen.x, screen.y, 0f));
        }

        static float Rubber(float overStretch, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretch) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretch);
        }

        /// <summary>
        /// This stub never looks at the pointer button, in this handler, OnDrag or OnEndDrag;
        /// Unity's ScrollRect ignores these drag events for any button other than the left one.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive())
            {
                return;
            }
            dragging = true;
            pointerStart = Local(eventData.position);
            dragApplied = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive())
            {
                return;
            }
            Vector2 step = Local(eventData.position) - pointerStart - dragApplied;
            Vector2 offset = EdgeOffset(step);
            step += offset;
            Rect view = View.rect;
            if (offset.x != 0f) step.x -= Rubber(offset.x, view.width);
            if (offset.y != 0f) step.y -= Rubber(offset.y, view.height);
            step = Restrict(step);
            Move(step);
            dragApplied += step;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = EdgeOffset(Vector2.zero);
            if (!dragging && dt > 0f && (offset != Vector2.zero || speed != Vector2.zero))
            {
                Vector2 step = Vector2.zero;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (offset[axis] != 0f)
                    {
                        float s = speed[axis];
                        step[axis] = Mathf.SmoothDamp(0f, offset[axis], ref s, elasticity, Mathf.Infinity, dt);
                        speed[axis] = Mathf.Abs(s) < 1f ? 0f : s;
                    }
                    else if (inertia)
                    {
                        speed[axis] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(speed[axis]) < 1f) speed[axis] = 0f;
                        step[axis] = speed[axis] * dt;
                    }
                    else
                    {
                        speed[axis] = 0f;
                    }
                }
                Move(Restrict(step));
            }
            if (dragging && inertia && dt > 0f)
            {
                speed = Vector2.Lerp(speed, frameMove / dt, dt * 10f);
            }
            frameMove = Vector2.zero;
        }
    }
}
