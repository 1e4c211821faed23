// Stand-in for the Unity engine: values, assets and components that the scripts read or set. There
// is no rendering, particle or sound system behind them.
namespace UnityEngine
{
    /// <summary>
    /// Keeps engine values and components as plain settable fields, with a little Vector3
    /// arithmetic, a Color32-to-Color conversion and Random.Range over System.Random.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color { r = c.r / 255f, g = c.g / 255f, b = c.b / 255f, a = c.a / 255f };
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Bounds bounds;
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        /// <summary>
        /// No sound here; the clip stays set, so what was played can be read.
        /// </summary>
        public void Play()
        {
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize;
        /// <summary>
        /// Finds any Camera in the scene, not the one tagged MainCamera as Unity does.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public enum ScreenOrientation
    {
        Portrait
    }

    public static class Screen
    {
        public static int width;
        public static int height;
        public static ScreenOrientation orientation;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// The max is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
