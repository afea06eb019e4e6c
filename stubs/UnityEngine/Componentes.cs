// Stand-in for UnityEngine's rendering, audio and animation components and assets: plain holders of
// their values (nothing is drawn or played), plus the KeyCode and SystemLanguage enums and GUILayout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f, orthographicSize = 5f;
        public bool orthographic;
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Bucle.Vivos())
                    if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find. This stub always returns a new
        /// shader with that name.
        /// </summary>
        public static Shader Find(string nombre) => new Shader { name = nombre };
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int w, int h) { width = w; height = h; }
        /// <summary>Reads the size of a PNG image, as Unity's decoder would.</summary>
        public bool LoadImage(byte[] datos)
        {
            // Unity's LoadImage also decodes JPG and fills and resizes the texture's pixels. This
            // stub accepts only PNG data and reads just the big-endian width and height from the
            // IHDR header, at bytes 16 to 23.
            if (datos == null || datos.Length < 24 || datos[0] != 0x89 || datos[1] != 'P') return false;
            width = datos[16] << 24 | datos[17] << 16 | datos[18] << 8 | datos[19];
            height = datos[20] << 24 | datos[21] << 16 | datos[22] << 8 | datos[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// The pivot and pixels-per-unit arguments are ignored here.
        /// </summary>
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivote, float pixelesPorUnidad) => new Sprite { texture = t, rect = r, name = t?.name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
        readonly Dictionary<string, float> numeros = new Dictionary<string, float>();
        public Material() { }
        public Material(Material fuente)
        {
            color = fuente.color; mainTexture = fuente.mainTexture; shader = fuente.shader; name = fuente.name;
            foreach (var p in fuente.numeros) numeros[p.Key] = p.Value;
        }
        public void SetFloat(string nombre, float valor) => numeros[nombre] = valor;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component { public Mesh mesh; }

    public abstract class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
        public Material material { get => materials[0]; set => materials[0] = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; public Sprite sprite; }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object { public bool legacy; public float length; }

    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public void AddClip(AnimationClip clip, string nombre) => clips[nombre] = clip;
        public bool Play(string nombre) => clips.ContainsKey(nombre);
    }

    public class Animator : Behaviour { public float speed = 1f; }

    public class AudioClip : Object { public float length; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        float hasta = -1f;
        /// <summary>Playing lasts the clip's length in game time; nothing is heard.</summary>
        public void Play() { if (clip != null) hasta = Time.time + clip.length; }
        public bool isPlaying => Time.time < hasta;
    }

    public class Canvas : Behaviour { }

    public class GUILayoutOption { }
    public class GUILayout
    {
        /// <summary>
        /// These GUILayout calls do nothing here, while Unity lays out the controls placed between
        /// them.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] opciones) { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption ExpandWidth(bool expandir) => new GUILayoutOption();
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Equals = 61,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }
}
