// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on transforms, materials and UI images.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.position;
                return e => target.position = Lerp(start, endValue, e);
            });
        }

        // With snapping every value is rounded to whole numbers.
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return e =>
                {
                    Vector3 p = Lerp(start, endValue, e);
                    target.localPosition = snapping ? new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z)) : p;
                };
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.y;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    p.y = start + (endValue - start) * e;
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.z;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    p.z = start + (endValue - start) * e;
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return e => target.localScale = Lerp(start, endValue, e);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        // Rotations take the shortest way to the target orientation.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion start = target.rotation, end = Quaternion.Euler(endValue);
                return e => target.rotation = Quaternion.SlerpUnclamped(start, end, e);
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return target.DOLocalRotateQuaternion(Quaternion.Euler(endValue), duration);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion start = target.localRotation;
                return e => target.localRotation = Quaternion.SlerpUnclamped(start, endValue, e);
            });
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            PathOptions options = new PathOptions { pathType = pathType, pathMode = pathMode, resolution = resolution };
            return new Tweener(target, duration, () =>
            {
                PathOptions.Curve curve = options.Build(target.position, path);
                return e => target.position = curve.At(e);
            });
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            PathOptions options = new PathOptions { pathType = pathType, pathMode = pathMode, resolution = resolution };
            return new Tweener(target, duration, () =>
            {
                PathOptions.Curve curve = options.Build(target.localPosition, path);
                return e => target.localPosition = curve.At(e);
            });
        }

        // Shakes the scale around its start with a decreasing random offset (about ten shakes a second) and ends on the start.
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength)
        {
            Tweener t = new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                int count = Mathf.Max(2, Mathf.RoundToInt(duration * 10f));
                List<Vector3> points = new List<Vector3> { start };
                for (int i = 1; i < count; i++)
                {
                    float fade = 1f - (float)i / count;
                    points.Add(start + new Vector3(strength.x * Random.Range(-1f, 1f), strength.y * Random.Range(-1f, 1f), strength.z * Random.Range(-1f, 1f)) * fade);
                }
                points.Add(start);
                return e =>
                {
                    float f = e * count;
                    int i = Mathf.Min((int)f, count - 1);
                    target.localScale = Lerp(points[i], points[i + 1], f - i);
                };
            });
            return t.SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.color.a;
                return e =>
                {
                    Color c = target.color;
                    c.a = start + (endValue - start) * e;
                    target.color = c;
                };
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.color.a;
                return e =>
                {
                    Color c = target.color;
                    c.a = start + (endValue - start) * e;
                    target.color = c;
                };
            });
        }

        /// <summary>
        /// This stub returns nothing and has no complete flag, unlike DOTween's DOKill, which
        /// returns the number of tweens it killed. It matches only the tween object's target as
        /// given, by reference, and the killed tween leaves the list on the next Update.
        /// </summary>
        public static void DOKill(this Component target)
        {
            TweenManager.KillByTarget(target);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    // How a path tween builds its curve: the way type, the mode, and the samples per segment of a curved way.
    public struct PathOptions
    {
        public PathType pathType;
        public PathMode pathMode;
        public int resolution;

        // The way from the start through the waypoints, walked at an even speed along its length.
        internal sealed class Curve
        {
            readonly List<Vector3> points;
            readonly List<float> lengths = new List<float>();

            internal Curve(List<Vector3> points)
            {
                this.points = points;
                float total = 0f;
                lengths.Add(0f);
                for (int i = 1; i < points.Count; i++)
                {
                    total += (points[i] - points[i - 1]).magnitude;
                    lengths.Add(total);
                }
            }

            internal Vector3 At(float t)
            {
                float total = lengths[lengths.Count - 1];
                if (points.Count == 1 || total <= 0f)
                {
                    return points[t < 1f ? 0 : points.Count - 1];
                }
                float d = Mathf.Clamp01(t) * total;
                int i = 1;
                while (i < points.Count - 1 && lengths[i] < d)
                {
                    i++;
                }
                float seg = lengths[i] - lengths[i - 1];
                float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
                return points[i - 1] + (points[i] - points[i - 1]) * f;
            }
        }

        internal Curve Build(Vector3 start, Vector3[] waypoints)
        {
            List<Vector3> way = new List<Vector3> { start };
            foreach (Vector3 p in waypoints)
            {
                if (p != way[way.Count - 1])
                {
                    way.Add(p);
                }
            }
            if (pathType != PathType.CatmullRom || way.Count < 3)
            {
                return new Curve(way);
            }
            int steps = Mathf.Max(1, resolution);
            List<Vector3> samples = new List<Vector3> { way[0] };
            for (int i = 0; i < way.Count - 1; i++)
            {
                Vector3 p0 = way[Mathf.Max(i - 1, 0)], p1 = way[i], p2 = way[i + 1], p3 = way[Mathf.Min(i + 2, way.Count - 1)];
                for (int s = 1; s <= steps; s++)
                {
                    float t = (float)s / steps, t2 = t * t, t3 = t2 * t;
                    samples.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3));
                }
            }
            return new Curve(samples);
        }
    }
}
