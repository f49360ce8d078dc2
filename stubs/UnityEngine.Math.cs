// Stand-in for the Unity engine's value types and maths (Vector3, Quaternion, Color, Random,
// Mathf): Unity cannot run here.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z)        { x = _x; y = _y; z = _z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 right => new Vector3(1, 0, 0);

        public static Vector3 operator +(Vector3 _a, Vector3 _b)   { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
        public static Vector3 operator -(Vector3 _a, Vector3 _b)   { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
        public static Vector3 operator *(Vector3 _v, float _f)     { return new Vector3(_v.x * _f, _v.y * _f, _v.z * _f); }
        public static Vector3 operator *(float _f, Vector3 _v)     { return _v * _f; }
        // As in Unity, equal when closer than 1e-5.
        public static bool operator ==(Vector3 _a, Vector3 _b)     { Vector3 d = _a - _b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
        public static bool operator !=(Vector3 _a, Vector3 _b)     { return !(_a == _b); }
        /// <summary>
        /// Equals uses the approximate == here, so vectors less than 1e-5 apart count as equal;
        /// Unity's Vector3.Equals compares the three components exactly.
        /// </summary>
        public override bool Equals(object _obj)                   { return _obj is Vector3 v && this == v; }
        public override int GetHashCode()                          { return HashCode.Combine(x, y, z); }
        public override string ToString()                          { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float _x, float _y, float _z, float _w)  { x = _x; y = _y; z = _z; w = _w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Unity's order: z, then x, then y, in degrees.
        public static Quaternion Euler(Vector3 _vAngles)
        {
            return Axis(0, 1, 0, _vAngles.y) * Axis(1, 0, 0, _vAngles.x) * Axis(0, 0, 1, _vAngles.z);
        }

        private static Quaternion Axis(float _x, float _y, float _z, float _fDegree)
        {
            double dHalf = _fDegree * Math.PI / 360.0;
            float fSin = (float)Math.Sin(dHalf);
            return new Quaternion(_x * fSin, _y * fSin, _z * fSin, (float)Math.Cos(dHalf));
        }

        public static Quaternion operator *(Quaternion _a, Quaternion _b)
        {
            return new Quaternion(_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
                                  _a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
                                  _a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
                                  _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
        }

        public static Vector3 operator *(Quaternion _q, Vector3 _v)
        {
            Quaternion r = _q * new Quaternion(_v.x, _v.y, _v.z, 0) * new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);
            return new Vector3(r.x, r.y, r.z);
        }

        // As in Unity, equal when the rotations nearly match.
        public static bool operator ==(Quaternion _a, Quaternion _b)   { return Math.Abs(_a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w) > 0.999999f; }
        public static bool operator !=(Quaternion _a, Quaternion _b)   { return !(_a == _b); }
        /// <summary>
        /// As with Vector3, Equals here goes through the approximate ==, while Unity's
        /// Quaternion.Equals compares the four components exactly.
        /// </summary>
        public override bool Equals(object _obj)                       { return _obj is Quaternion q && this == q; }
        public override int GetHashCode()                              { return HashCode.Combine(x, y, z, w); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float _r, float _g, float _b, float _a)       { r = _r; g = _g; b = _b; a = _a; }

        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);

        public static Color operator *(Color _c, float _f)         { return new Color(_c.r * _f, _c.g * _f, _c.b * _f, _c.a * _f); }
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        // The maximum is excluded, as in Unity's integer Range.
        public static int Range(int _iMin, int _iMax)               { return s_Random.Next(_iMin, _iMax); }
    }

    public static class Mathf
    {
        public static float Sin(float _f)                           { return (float)Math.Sin(_f); }
    }
}
