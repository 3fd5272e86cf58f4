// Stand-in of the game engine's value types, not the engine: the members that the game's scripts,
// the start and the tests call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float _X, float _Y) { x = _X; y = _Y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator +(Vector2 _A, Vector2 _B) { return new Vector2(_A.x + _B.x, _A.y + _B.y); }
        public static Vector2 operator *(Vector2 _A, float _F) { return new Vector2(_A.x * _F, _A.y * _F); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float _X, float _Y, float _Z) { x = _X; y = _Y; z = _Z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public void Set(float _X, float _Y, float _Z) { x = _X; y = _Y; z = _Z; }
        public static Vector3 LerpUnclamped(Vector3 _A, Vector3 _B, float _T) { return _A + (_B - _A) * _T; }
        public static Vector3 operator +(Vector3 _A, Vector3 _B) { return new Vector3(_A.x + _B.x, _A.y + _B.y, _A.z + _B.z); }
        public static Vector3 operator -(Vector3 _A, Vector3 _B) { return new Vector3(_A.x - _B.x, _A.y - _B.y, _A.z - _B.z); }
        public static Vector3 operator *(Vector3 _A, float _F) { return new Vector3(_A.x * _F, _A.y * _F, _A.z * _F); }
    }

    public struct Quaternion
    {
        /// <summary>
        /// This struct has no components, so identity is just its default value; Unity's identity
        /// has w = 1.
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float _R, float _G, float _B, float _A) { r = _R; g = _G; b = _B; a = _A; }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class Mathf
    {
        public static float Lerp(float _A, float _B, float _T) { return _A + (_B - _A) * Clamp(_T, 0, 1); }
        public static float Clamp(float _Value, float _Min, float _Max) { return Math.Max(_Min, Math.Min(_Max, _Value)); }
        // Halves go to the even number, as the engine's RoundToInt does.
        public static int RoundToInt(float _F) { return (int)Math.Round(_F); }
        public static int FloorToInt(float _F) { return (int)Math.Floor(_F); }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float _Time, float _Value) { time = _Time; value = _Value; }
    }

    /// <summary>Linear between its keys, held at the ends.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] _Keys) { keys = _Keys; }

        public float Evaluate(float _Time)
        {
            // A curve with no keys throws here, where Unity's Evaluate returns 0.
            if(_Time <= keys[0].time) return keys[0].value;
            for(int i = 1; i < keys.Length; i++)
                if(_Time < keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (_Time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }
}
