// Stand-in for UnityEngine's services: Time, Input and Event (keys the host sets), Application (paths from
// settings), PlayerPrefs (kept in a file), Resources (files under Assets/Resources), JsonUtility, Physics
// (the ground plane and box overlaps), Debug, Screen, QualitySettings, Cursor and RenderSettings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Time
    {
        public static float time => Bucle.tiempo;
        public static float deltaTime => Bucle.paso;
        /// <summary>
        /// This equals the loop's game time here. Unity's realtimeSinceStartup is real elapsed
        /// time, independent of frame steps and time scale.
        /// </summary>
        public static float realtimeSinceStartup => Bucle.tiempo;
    }

    public class Input
    {
        public static bool GetKey(KeyCode k) => Bucle.teclas.Contains(k);
    }

    public class Event
    {
        public static Event current;
        public readonly KeyCode keyCode;
        public Event(KeyCode tecla) { keyCode = tecla; }
        public bool isKey => keyCode != KeyCode.None;
    }

    public class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>Setting PERSISTENT_DATA_PATH; by default a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "ciudad");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>The repository's Assets folder (setting ASSETS_PATH, else found above the program).</summary>
        public static string dataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("ASSETS_PATH");
                if (!string.IsNullOrEmpty(p)) return p;
                foreach (string inicio in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (var d = new DirectoryInfo(inicio); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return Path.Combine(d.FullName, "Assets");
                return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.English;

        /// <summary>
        /// This only prints the address, while Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        /// <summary>
        /// This only prints and sets Bucle.salir, while Unity closes the player.
        /// </summary>
        public static void Quit() { Console.WriteLine("Quit"); Bucle.salir = true; }
    }

    public class PlayerPrefs
    {
        static Dictionary<string, object> valores;
        static string archivo;

        static Dictionary<string, object> Valores()
        {
            string a = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (valores != null && a == archivo) return valores;
            archivo = a;
            valores = new Dictionary<string, object>();
            if (File.Exists(a))
                foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(a)).RootElement.EnumerateObject())
                {
                    JsonElement v = p.Value[1];
                    valores[p.Name] = p.Value[0].GetString() switch { "i" => v.GetInt32(), "f" => v.GetSingle(), _ => v.GetString() };
                }
            return valores;
        }

        /// <summary>
        /// Every change rewrites the whole file at once. Unity keeps changes in memory until Save
        /// or a normal quit.
        /// </summary>
        static void Poner(string k, object v) { Valores()[k] = v; Guardar(); }
        static void Guardar() =>
            File.WriteAllText(archivo, JsonSerializer.Serialize(valores.ToDictionary(p => p.Key, p => new object[] { p.Value is int ? "i" : p.Value is float ? "f" : "s", p.Value })));
        internal static void Olvidar() => valores = null;

        public static void SetInt(string k, int v) => Poner(k, v);
        public static void SetFloat(string k, float v) => Poner(k, v);
        public static void SetString(string k, string v) => Poner(k, v);
        public static int GetInt(string k, int d = 0) => Valores().TryGetValue(k, out object v) && v is int i ? i : d;
        public static float GetFloat(string k, float d = 0f) => Valores().TryGetValue(k, out object v) && v is float f ? f : d;
        public static string GetString(string k, string d = "") => Valores().TryGetValue(k, out object v) && v is string s ? s : d;
        public static bool HasKey(string k) => Valores().ContainsKey(k);
        public static void DeleteKey(string k) { if (Valores().Remove(k)) Guardar(); }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Resources
    {
        static readonly string[] textos = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".yaml" };
        static readonly Dictionary<string, Object> cargados = new Dictionary<string, Object>();

        static Object Leer(string archivo)
        {
            if (cargados.TryGetValue(archivo, out Object o)) return o;
            string ext = Path.GetExtension(archivo).ToLowerInvariant();
            if (textos.Contains(ext)) o = new TextAsset(File.ReadAllText(archivo));
            else if (ext == ".png" || ext == ".jpg")
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(File.ReadAllBytes(archivo));
                o = t;
            }
            if (o != null) o.name = Path.GetFileNameWithoutExtension(archivo);
            return cargados[archivo] = o;
        }

        static Object Como(Object o, Type tipo)
        {
            if (tipo == typeof(Sprite) && o is Texture2D t) return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f), 100f);
            return o != null && tipo.IsInstanceOfType(o) ? o : null;
        }

        public static Object Load(string ruta) => Load(ruta, typeof(Object));
        public static T Load<T>(string ruta) where T : Object => (T)Load(ruta, typeof(T));
        public static Object Load(string ruta, Type tipo)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(ruta) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (string a in Directory.GetFiles(dir, Path.GetFileName(ruta) + ".*"))
            {
                Object o = Como(Leer(a), tipo);
                if (o != null) return o;
            }
            return null;
        }
        public static T[] LoadAll<T>(string carpeta) where T : Object
        {
            string dir = Path.Combine(Application.dataPath, "Resources", carpeta);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(a => Como(Leer(a), typeof(T)) as T).Where(o => o != null).ToArray();
        }
    }

    public class JsonUtility
    {
        /// <summary>Public and [SerializeField] fields; a missing list, array or serializable class is empty, a missing string stays as it was.</summary>
        public static T FromJson<T>(string json) => (T)Objeto(JsonDocument.Parse(json).RootElement, typeof(T));

        static object Objeto(JsonElement e, Type t)
        {
            object r = Activator.CreateInstance(t, true);
            var presentes = e.ValueKind == JsonValueKind.Object ? e.EnumerateObject().ToDictionary(p => p.Name, p => p.Value) : new Dictionary<string, JsonElement>();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly) continue;
                if (presentes.TryGetValue(f.Name, out JsonElement v)) f.SetValue(r, Valor(v, f.FieldType));
                else if (f.GetValue(r) == null && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(r, Vacio(f.FieldType));
            }
            return r;
        }

        static object Vacio(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null) return Objeto(default, t);
            return null;
        }

        static object Valor(JsonElement v, Type t)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.ToString();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
            if (t.IsEnum) return Enum.ToObject(t, v.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement x in v.EnumerateArray()) l.Add(Valor(x, e));
                if (!t.IsArray) return l;
                Array a = Array.CreateInstance(e, l.Count);
                l.CopyTo(a, 0);
                return a;
            }
            if (typeof(Object).IsAssignableFrom(t)) return null;
            return Objeto(v, t);
        }
    }

    public struct RaycastHit { public Vector3 point; public float distance; }

    public class Collider : Component { }
    public class BoxCollider : Collider { }

    public class Physics
    {
        static List<(Vector3 pos, GameObject go)> posiciones;
        internal static void Olvidar() => posiciones = null;

        /// <summary>The world is the ground plane y = 0.</summary>
        public static bool Raycast(Vector3 origen, Vector3 dir, out RaycastHit hit, float maxDistancia)
        {
            hit = default;
            // Only the plane y = 0 is hit, from above or below, and colliders in the scene are
            // ignored. Unity casts the ray against colliders.
            if (Math.Abs(dir.y) < 1e-6f) return false;
            float t = -origen.y / dir.y;
            if (t < 0 || t * dir.magnitude > maxDistancia) return false;
            hit.point = origen + dir * t;
            hit.distance = t * dir.magnitude;
            return true;
        }

        public static Collider[] OverlapBox(Vector3 centro, Vector3 medio) => OverlapBox(centro, medio, Quaternion.identity);
        /// <summary>A collider for each active object whose position lies in the box (positions as of this frame's first query).</summary>
        public static Collider[] OverlapBox(Vector3 centro, Vector3 medio, Quaternion rot)
        {
            posiciones ??= Bucle.Vivos().Where(g => g.activeInHierarchy).Select(g => (g.transform.position, g)).ToList();
            Quaternion inv = Quaternion.Inverse(rot);
            var r = new List<Collider>();
            float radio = medio.magnitude;
            foreach (var (pos, go) in posiciones)
            {
                if (Math.Abs(pos.x - centro.x) > radio || Math.Abs(pos.z - centro.z) > radio || go.destruido) continue;
                Vector3 l = inv * (pos - centro);
                // Any active object counts by its position alone, whether or not it has a
                // collider, and a Collider is made for it on its first hit. Unity tests real
                // collider volumes and returns only existing colliders.
                if (Math.Abs(l.x) <= medio.x && Math.Abs(l.y) <= medio.y && Math.Abs(l.z) <= medio.z)
                    r.Add(go.colisor ??= new Collider { go = go });
            }
            return r.ToArray();
        }
    }

    public class Debug
    {
        public static void Log(object mensaje) => Console.Error.WriteLine(mensaje);
        public static void LogException(Exception ex)
        {
            Bucle.errores.Add(ex);
            Console.Error.WriteLine("EXCEPTION: " + ex);
        }
    }

    public struct Resolution { public int width, height; }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// This gives the window size set through SetResolution. In windowed mode, Unity's
        /// currentResolution is the desktop's resolution.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        public static void SetResolution(int w, int h, bool pantallaCompleta)
        {
            width = w; height = h;
            fullScreenMode = pantallaCompleta ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
    }

    public class QualitySettings
    {
        public static int vSyncCount, nivel;
        public static void SetQualityLevel(int n) => nivel = n;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public class Cursor { public static CursorLockMode lockState; }

    public class RenderSettings
    {
        public static Color ambientLight, fogColor;
        public static bool fog;
        public static float fogDensity;
        public static Material skybox = new Material();
    }
}
