// Stand-in for Unity's player loop and scene loading: Awake when a component comes alive, Start before
// its first Update, then FixedUpdate, Update, coroutines, LateUpdate and OnGUI each frame; Destroy at the
// end of the frame; scenes built by the host's code with placeholders for unset scene references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Bucle
    {
        static readonly Dictionary<int, Action> escenas = new Dictionary<int, Action>();
        static List<GameObject> vivos = new List<GameObject>();
        static List<MonoBehaviour> conductas = new List<MonoBehaviour>();
        static List<Coroutine> rutinas = new List<Coroutine>();
        static List<(Object o, float cuando)> porDestruir = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> mensajes = new Dictionary<(Type, string), MethodInfo>();
        internal static bool creandoPrefab, construyendo;
        internal static int escenaActual = -1, escenaPendiente = -1, cuadro;
        internal static float tiempo;
        internal static readonly HashSet<KeyCode> teclas = new HashSet<KeyCode>();
        static readonly Queue<KeyCode> teclasNuevas = new Queue<KeyCode>();
        static List<Action> luego = new List<Action>();

        /// <summary>Seconds of game time a frame lasts.</summary>
        public static float paso = 0.05f;
        /// <summary>Exceptions the game's callbacks threw (Unity logs them and goes on).</summary>
        public static readonly List<Exception> errores = new List<Exception>();
        public static bool salir;
        public static int Escena => escenaActual;

        public static void RegistrarEscena(int indice, Action construir) => escenas[indice] = construir;

        /// <summary>Forgets every object, scene, key and clock: a fresh start of the program.</summary>
        public static void Reiniciar()
        {
            foreach (GameObject g in vivos) g.destruido = true;
            vivos = new List<GameObject>(); conductas = new List<MonoBehaviour>(); rutinas = new List<Coroutine>();
            porDestruir = new List<(Object, float)>(); luego = new List<Action>();
            escenas.Clear(); teclas.Clear(); teclasNuevas.Clear(); errores.Clear();
            escenaActual = escenaPendiente = -1; cuadro = 0; tiempo = 0f; salir = false;
            PlayerPrefs.Olvidar();
        }

        /// <summary>A prefab: an object outside the scene that Instantiate copies.</summary>
        public static GameObject Prefab(string nombre, params Type[] tipos)
        {
            bool antes = creandoPrefab;
            creandoPrefab = true;
            try { return new GameObject(nombre, tipos); } finally { creandoPrefab = antes; }
        }

        public static IEnumerable<GameObject> Vivos() => vivos.Where(g => !g.destruido);

        internal static void Registrar(GameObject g) => vivos.Add(g);

        public static void CargarEscena(int indice)
        {
            // Unity's LoadScene finishes in the next frame. Here, a call made between frames loads
            // the scene at once, and a call made during a frame waits until that frame ends.
            if (enCuadro) { escenaPendiente = indice; return; }
            foreach (GameObject g in vivos.ToList())
                if (g.transform.padre == null && !g.persistente) DestruirAhora(g);
            vivos.RemoveAll(g => g.destruido);
            escenaActual = indice;
            int desde = vivos.Count;
            construyendo = true;
            try { escenas[indice](); } finally { construyendo = false; }
            List<GameObject> nuevos = vivos.Skip(desde).ToList();
            foreach (GameObject g in nuevos.ToList()) Rellenar(g);
            foreach (GameObject g in nuevos) if (g.transform.padre == null) Despertar(g);
        }

        /// <summary>Gives the scene's unset references placeholders, as the scene file would have filled them.</summary>
        public static void Rellenar(GameObject g)
        {
            foreach (Component c in g.componentes.ToList())
                if (!EsDeUnity(c.GetType()))
                    foreach (FieldInfo f in Clonador.Serializados(c.GetType()))
                        f.SetValue(c, Relleno(f.GetValue(c), f.FieldType, f.Name, g));
            foreach (Transform h in g.transform.hijos.ToList()) Rellenar(h.gameObject);
        }

        static object Relleno(object valor, Type tipo, string nombre, GameObject duenio)
        {
            if (tipo == typeof(string)) return valor ?? "";
            // Unity leaves an unassigned object reference null. Here, a null GameObject field, or
            // a null field of a Unity component type, gets a new placeholder object named after
            // the field, with the index added for array and list elements.
            if (tipo == typeof(GameObject) || typeof(Component).IsAssignableFrom(tipo) && EsDeUnity(tipo))
                return valor ?? Marcador(nombre, tipo, duenio);
            if (typeof(Object).IsAssignableFrom(tipo) || tipo.IsValueType) return valor;
            if (tipo.IsArray && tipo.GetArrayRank() == 1)
            {
                var a = (Array)valor ?? Array.CreateInstance(tipo.GetElementType(), 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(Relleno(a.GetValue(i), tipo.GetElementType(), nombre + i, duenio), i);
                return a;
            }
            if (tipo.IsGenericType && tipo.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)valor ?? (IList)Activator.CreateInstance(tipo);
                Type e = tipo.GetGenericArguments()[0];
                for (int i = 0; i < l.Count; i++) l[i] = Relleno(l[i], e, nombre + i, duenio);
                return l;
            }
            if (valor == null && tipo.IsSerializable && !tipo.IsAbstract && tipo.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(tipo);
            return valor;
        }

        static Object Marcador(string nombre, Type tipo, GameObject duenio)
        {
            var g = duenio.prefab ? Prefab(nombre, typeof(RectTransform)) : new GameObject(nombre, typeof(RectTransform));
            g.marcador = true;
            if (duenio.prefab) g.transform.SetParent(duenio.transform, false);
            if (tipo == typeof(GameObject)) return g;
            return typeof(Transform).IsAssignableFrom(tipo) ? g.transform : g.AddComponent(tipo);
        }

        internal static bool EsDeUnity(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

        internal static Type Concreto(Type t)
        {
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(TMPro.TMP_Text)) return typeof(TMPro.TextMeshProUGUI);
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            throw new ArgumentException("no concrete component for " + t);
        }

        /// <summary>Awake for each behaviour of an active object (and its children) that has not had it.</summary>
        internal static void Despertar(GameObject g)
        {
            if (construyendo || Clonador.clonando || g.prefab || !g.activeInHierarchy) return;
            foreach (Component c in g.componentes.ToList())
                if (c is MonoBehaviour mb && !mb.despierto && !mb.destruido)
                {
                    mb.despierto = true;
                    conductas.Add(mb);
                    // Unity then sends OnEnable to an enabled behaviour. This loop sends only
                    // Awake.
                    Llamar(mb, "Awake");
                }
            foreach (Transform h in g.transform.hijos.ToList()) Despertar(h.gameObject);
        }

        static MethodInfo Mensaje(Type t, string nombre)
        {
            if (mensajes.TryGetValue((t, nombre), out MethodInfo m)) return m;
            for (Type b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                m = b.GetMethod(nombre, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return mensajes[(t, nombre)] = m;
        }

        internal static void Llamar(MonoBehaviour mb, string nombre)
        {
            MethodInfo m = Mensaje(mb.GetType(), nombre);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator e) Empezar(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static Coroutine Empezar(MonoBehaviour mb, IEnumerator rutina)
        {
            var c = new Coroutine { duenio = mb, inicio = cuadro };
            c.pila.Push(rutina);
            rutinas.Add(c);
            Avanzar(c);
            return c;
        }

        static void Avanzar(Coroutine c)
        {
            try
            {
                while (c.pila.Count > 0)
                {
                    IEnumerator e = c.pila.Peek();
                    if (!e.MoveNext()) { c.pila.Pop(); continue; }
                    object y = e.Current;
                    if (y is IEnumerator anidada) { c.pila.Push(anidada); continue; }
                    if (y is WaitForSeconds w) c.hasta = tiempo + w.segundos;
                    if (y is Coroutine otra) c.pila.Push(Esperar(otra));
                    return;
                }
            }
            catch (Exception ex) { Debug.LogException(ex); }
            c.terminada = true;
        }

        static IEnumerator Esperar(Coroutine otra) { while (!otra.terminada) yield return null; }

        static bool enCuadro;

        /// <summary>One frame of the player loop.</summary>
        public static void Cuadro()
        {
            enCuadro = true;
            try
            {
                List<Action> ahora = luego;
                luego = new List<Action>();
                foreach (Action a in ahora) a();
                List<MonoBehaviour> lista = conductas.ToList();
                foreach (MonoBehaviour mb in lista)
                    if (!mb.empezado && mb.isActiveAndEnabled && !mb.destruido) { mb.empezado = true; Llamar(mb, "Start"); }
                // Unity may call FixedUpdate zero or several times per frame on its own fixed
                // timestep. Here it runs exactly once per frame, before Update.
                Todos(lista, "FixedUpdate");
                Todos(lista, "Update");
                foreach (Coroutine c in rutinas.ToList())
                    if (!c.terminada && c.inicio < cuadro && c.hasta <= tiempo && c.pila.Count > 0 && c.duenio && c.duenio.gameObject.activeInHierarchy)
                        Avanzar(c);
                rutinas.RemoveAll(c => c.terminada || !c.duenio);
                Todos(lista, "LateUpdate");
                // Unity calls OnGUI several times per frame, once per GUI event such as layout and
                // repaint. Here it is called once, with at most one newly pressed key, so keys
                // pressed together reach OnGUI on successive frames.
                Event.current = new Event(teclasNuevas.Count > 0 ? teclasNuevas.Dequeue() : KeyCode.None);
                Todos(lista, "OnGUI");
                foreach (var (o, cuando) in porDestruir.ToList())
                    if (cuando <= tiempo) { porDestruir.Remove((o, cuando)); DestruirAhora(o); }
                vivos.RemoveAll(g => g.destruido);
                conductas.RemoveAll(mb => mb.destruido);
            }
            finally { enCuadro = false; }
            cuadro++;
            tiempo += paso;
            Physics.Olvidar();
            if (escenaPendiente >= 0) { int e = escenaPendiente; escenaPendiente = -1; CargarEscena(e); }
        }

        static void Todos(List<MonoBehaviour> lista, string mensaje)
        {
            foreach (MonoBehaviour mb in lista)
                if (mb.empezado && !mb.destruido && mb.isActiveAndEnabled) Llamar(mb, mensaje);
        }

        /// <summary>Runs an outside library's callback at the start of the next frame.</summary>
        internal static void Luego(Action a) => luego.Add(a);

        public static void Cuadros(int n) { for (int i = 0; i < n && !salir; i++) Cuadro(); }

        public static void Presionar(KeyCode k) { teclas.Add(k); teclasNuevas.Enqueue(k); }
        public static void Soltar(KeyCode k) => teclas.Remove(k);

        internal static void Destruir(Object o, float t)
        {
            // Unity defers destruction to the end of the current frame's update loop. Here, a
            // component destroyed between frames with no delay goes at once, while a GameObject
            // waits for the end of the next frame.
            if (!enCuadro && t <= 0f && !(o is GameObject)) { DestruirAhora(o); return; }
            porDestruir.Add((o, tiempo + t));
        }

        /// <summary>
        /// Unity sends OnDestroy to the behaviours of a destroyed object. Here they are only marked
        /// destroyed and unlinked, and no message is sent.
        /// </summary>
        static void DestruirAhora(Object o)
        {
            if (o.destruido) return;
            if (o is GameObject g)
            {
                foreach (Transform h in g.transform.hijos.ToList()) DestruirAhora(h.gameObject);
                g.transform.padre?.hijos.Remove(g.transform);
                foreach (Component c in g.componentes) c.destruido = true;
            }
            else if (o is Component c && !(o is Transform)) c.gameObject.componentes.Remove(c);
            o.destruido = true;
        }
    }
}
