// Stand-in of the game engine's components, not the engine: a body under gravity, an orthographic
// camera on a fixed portrait screen, materials, effects and sprites, with the members that the
// game's scripts, the start and the tests call. No rendering, no collisions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        Vector2 m_Velocity;
        public bool isKinematic;
        public float mass = 1;
        Vector2 m_Force;

        /// <summary>Applied over the next physics step.</summary>
        public void AddForce(Vector2 _Force) { m_Force = m_Force + _Force; }

        internal void Step(float _Step)
        {
            if(!isKinematic)
            {
                m_Velocity = m_Velocity + (m_Force * (1 / mass) + new Vector2(0, -9.81f)) * _Step;
                transform.position = transform.position + new Vector3(m_Velocity.x, m_Velocity.y, 0) * _Step;
            }
            m_Force = Vector2.zero;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect { get { return 9f / 16f; } }

        public Vector3 ViewportToWorldPoint(Vector3 _Point)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (_Point.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (_Point.y - 0.5f) * 2 * orthographicSize, p.z + _Point.z);
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetColor(string _Name, Color _Color) { m_Colors[_Name] = _Color; }
        public Color GetColor(string _Name) { return m_Colors[_Name]; }
        public void SetFloat(string _Name, float _Value) { m_Floats[_Name] = _Value; }
        public float GetFloat(string _Name) { return m_Floats[_Name]; }
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public int playCount;

        public void Play()
        {
            playCount++;
            Console.WriteLine("[ParticleSystem] " + gameObject.name + " plays");
        }
    }

    public class Sprite : Object
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}
