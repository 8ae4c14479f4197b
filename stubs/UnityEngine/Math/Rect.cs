// Stand-in for Unity's Rect (UnityEngine): 2D rectangle by position (min corner) and size.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        float _x, _y, _w, _h;

        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _w = width; _h = height; }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _w; } set { _w = value; } }
        public float height { get { return _h; } set { _h = value; } }
        public Vector2 size { get { return new Vector2(_w, _h); } set { _w = value.x; _h = value.y; } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }
        /// <summary>
        /// For a negative width this returns x + width; Unity's xMin returns x as stored and xMax
        /// returns x + width whatever the sign, and likewise for y and height.
        /// </summary>
        public float xMin { get { return Math.Min(_x, _x + _w); } set { float m = xMax; _x = value; _w = m - _x; } }
        public float yMin { get { return Math.Min(_y, _y + _h); } set { float m = yMax; _y = value; _h = m - _y; } }
        public float xMax { get { return Math.Max(_x, _x + _w); } set { _w = value - _x; } }
        public float yMax { get { return Math.Max(_y, _y + _h); } set { _h = value - _y; } }

        public bool Equals(Rect o) { return _x == o._x && _y == o._y && _w == o._w && _h == o._h; }
        public override bool Equals(object o) { return o is Rect r && Equals(r); }
        public override int GetHashCode() { return _x.GetHashCode() ^ (_w.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_h.GetHashCode() >> 1); }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + _x.ToString("F2", c) + ", y:" + _y.ToString("F2", c) + ", width:" + _w.ToString("F2", c) + ", height:" + _h.ToString("F2", c) + ")";
        }
    }
}
