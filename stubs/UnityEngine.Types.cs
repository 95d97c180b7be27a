// Stand-in for Unity's value types, assets and plain components (UnityEngine): vectors, colours,
// Mathf, Random, meshes, materials, camera, rigidbody (a flag), particles, audio and CanvasGroup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 back { get { return new Vector3(0, 0, -1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        public override string ToString()
        {
            return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        public static implicit operator Color32(Color c)
        {
            return new Color32((byte)Math.Round(Mathf.Clamp01(c.r) * 255), (byte)Math.Round(Mathf.Clamp01(c.g) * 255), (byte)Math.Round(Mathf.Clamp01(c.b) * 255), (byte)Math.Round(Mathf.Clamp01(c.a) * 255));
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static float value { get { return (float)random.NextDouble(); } }

        public static int Range(int min, int max)
        {
            return max > min ? random.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so the maximum is never returned here, while Unity's float
            // Range can return the maximum.
            return min + (max - min) * value;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Mesh : Object
    {
        /// <summary>
        /// vertices here is the array itself, so writes into it change this mesh. Unity's
        /// Mesh.vertices getter returns a copy instead.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Material(string name)
        {
            this.name = name;
        }

        public void SetColor(string property, Color value)
        {
            colors[property] = value;
        }

        public Color GetColor(string property)
        {
            return colors[property];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    // As in Unity, .material is this renderer's own copy of the material (copies made by Instantiate too).
    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        MeshRenderer owner;

        public Material material
        {
            get
            {
                if (owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial ?? new Material("Default-Material"));
                    owner = this;
                }
                return sharedMaterial;
            }
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Starts at 0 in this stub, while a new Unity camera has an orthographic size of 5.
        /// </summary>
        public float orthographicSize;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Kinematic by default in this stub, unlike Unity, where a new Rigidbody is not kinematic.
        /// Code here must set it to false to mark a body as free, and no physics moves it either
        /// way.
        /// </summary>
        public bool isKinematic = true;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class AudioListener : Component
    {
        public static float volume = 1f;
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (AudioListener.volume > 0f)
            {
                Debug.Log("Sound: " + clip.name);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float radius;
        public Burst[] bursts = new Burst[0];
        public Color startColor;

        public struct Burst
        {
            public float time;
            public short minCount;
            public short maxCount;
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public float radius { get { return system.radius; } set { system.radius = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public void SetBursts(Burst[] bursts)
            {
                system.bursts = bursts;
            }
        }

        public ShapeModule shape { get { return new ShapeModule { system = this }; } }
        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        public void Play()
        {
            Debug.Log("Particles: " + name + (bursts.Length > 0 ? ", bursts " + bursts.Length : ""));
        }
    }
}
