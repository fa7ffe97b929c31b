// Stand-in for the Unity engine: plain data for what only draws (renderers, materials, lights, cameras, particles, 2D bodies, assets).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        public bool enabled = true;
        /// <summary>
        /// Reading material creates an empty Material once when none is set, then returns that same
        /// object; Unity's renderer.material instead hands out a copy of the shared material on
        /// first access.
        /// </summary>
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
    }

    public class SpriteRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { floats.TryGetValue(name, out float v); return v; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { offsets.TryGetValue(name, out Vector2 v); return v; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        bool emissionEnabled = true;
        float rate = 10f, lifetime = 5f, yMult;
        public bool isPlaying { get; private set; }

        public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true; }
        /// <summary>
        /// stopBehavior is ignored, so both values only clear isPlaying, whereas Unity's
        /// StopEmittingAndClear also removes the particles already alive.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            if (!withChildren) { isPlaying = false; return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false;
        }

        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
        public MainModule main { get { return new MainModule { ps = this }; } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule { ps = this }; } }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public float rateOverTime { get { return ps.rate; } set { ps.rate = value; } }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public float startLifetime { get { return ps.lifetime; } set { ps.lifetime = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem ps;
            public float yMultiplier { get { return ps.yMult; } set { ps.yMult = value; } }
        }
    }

    public class WindZone : Component { }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        /// <summary>A force of mass 1 held for one fixed step.</summary>
        public void AddForce(Vector2 force) { velocity += force * Time.fixedDeltaTime; }
    }

    public class EdgeCollider2D : Behaviour
    {
        public Vector2[] points;
    }
}
