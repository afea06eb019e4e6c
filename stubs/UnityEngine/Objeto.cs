// Stand-in for UnityEngine's object model: Object (with Unity's fake null), GameObject, Component,
// Behaviour, MonoBehaviour and Transform. The player loop that calls them is in Bucle.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destruido;
        string nombre;
        public virtual string name { get => nombre; set => nombre = value; }

        static bool EsNulo(Object o) => ReferenceEquals(o, null) || o.destruido;
        public static implicit operator bool(Object o) => !EsNulo(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = EsNulo(a), bn = EsNulo(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && EsNulo(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object o) => Destroy(o, 0f);
        public static void Destroy(Object o, float t) { if (!EsNulo(o)) Bucle.Destruir(o, t); }
        /// <summary>
        /// The root of the object's hierarchy is marked as kept, so a child, or a child's
        /// component, keeps the whole tree. Unity keeps only root objects and just warns for the
        /// others.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) go.transform.raiz.gameObject.persistente = true;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Bucle.Vivos())
                if (go.activeInHierarchy)
                    foreach (Component c in go.componentes)
                        if (c is T t && !c.destruido) return t;
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object => Clonador.Clonar(original, null, null, null);
        public static T Instantiate<T>(T original, Transform padre) where T : Object => Clonador.Clonar(original, null, null, padre);
        public static T Instantiate<T>(T original, Vector3 pos, Quaternion rot) where T : Object => Clonador.Clonar(original, pos, rot, null);
        public static T Instantiate<T>(T original, Vector3 pos, Quaternion rot, Transform padre) where T : Object => Clonador.Clonar(original, pos, rot, padre);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();
        internal bool activo = true, persistente, prefab, marcador;
        internal Collider colisor;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] tipos)
        {
            this.name = name;
            Transform t = Array.IndexOf(tipos, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.go = this;
            componentes.Add(t);
            prefab = Bucle.creandoPrefab;
            if (!prefab) Bucle.Registrar(this);
            foreach (Type tipo in tipos) if (!typeof(Transform).IsAssignableFrom(tipo)) AddComponent(tipo);
        }

        public Transform transform => (Transform)componentes[0];
        public GameObject gameObject => this;
        public bool activeSelf => activo;
        public bool activeInHierarchy => activo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool valor)
        {
            if (activo == valor) return;
            activo = valor;
            if (valor && !prefab) Bucle.Despertar(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type tipo)
        {
            if (tipo.IsAbstract) tipo = Bucle.Concreto(tipo);
            var c = (Component)Activator.CreateInstance(tipo, true);
            c.go = this;
            componentes.Add(c);
            if (!prefab && activeInHierarchy) Bucle.Despertar(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in componentes) if (c is T t && !c.destruido) return t;
            // On an object flagged marcador, a missing component is added and returned. Unity's
            // GetComponent gives null instead.
            if (marcador && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(Transform).IsAssignableFrom(typeof(T)))
                return (T)(object)AddComponent(typeof(T));
            return default;
        }
        public Component GetComponent(Type tipo) => componentes.FirstOrDefault(c => tipo.IsInstanceOfType(c) && !c.destruido);
        public T GetComponentInChildren<T>()
        {
            foreach (Component c in componentes) if (c is T t && !c.destruido) return t;
            foreach (Transform hijo in transform.hijos)
                if (hijo.gameObject.activeInHierarchy)
                {
                    T t = hijo.gameObject.GetComponentInChildren<T>();
                    if (t != null) return t;
                }
            return GetComponent<T>();
        }
        public T[] GetComponents<T>() => componentes.Where(c => !c.destruido).OfType<T>().ToArray();

        /// <summary>
        /// A tag that is not defined gives an empty array here, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Bucle.Vivos().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
    }

    public class Coroutine
    {
        internal Stack<IEnumerator> pila = new Stack<IEnumerator>();
        internal MonoBehaviour duenio;
        internal float hasta;
        internal int inicio;
        internal bool terminada;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float segundos;
        public WaitForSeconds(float segundos) { this.segundos = segundos; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool despierto, empezado;
        public Coroutine StartCoroutine(IEnumerator rutina) => Bucle.Empezar(this, rutina);
        public static void print(object mensaje) => Debug.Log(mensaje);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform padre;
        internal readonly List<Transform> hijos = new List<Transform>();
        Vector3 posLocal;
        Quaternion rotLocal = Quaternion.identity;
        Vector3 escalaLocal = Vector3.one;

        internal Transform raiz => padre == null ? this : padre.raiz;

        public Vector3 localPosition { get => posLocal; set => posLocal = value; }
        public Quaternion localRotation { get => rotLocal; set => rotLocal = value; }
        public Vector3 localScale { get => escalaLocal; set => escalaLocal = value; }
        public Vector3 localEulerAngles { get => rotLocal.eulerAngles; set => rotLocal = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 lossyScale => padre == null ? escalaLocal : Vector3.Scale(padre.lossyScale, escalaLocal);

        public Vector3 position
        {
            get => padre == null ? posLocal : padre.TransformPoint(posLocal);
            set => posLocal = padre == null ? value : padre.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => padre == null ? rotLocal : padre.rotation * rotLocal;
            set => rotLocal = padre == null ? value : Quaternion.Inverse(padre.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        public Transform parent { get => padre; set => SetParent(value); }
        public void SetParent(Transform nuevo) => SetParent(nuevo, true);
        public void SetParent(Transform nuevo, bool mantenerMundo)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            padre?.hijos.Remove(this);
            padre = nuevo;
            nuevo?.hijos.Add(this);
            if (mantenerMundo) { position = pos; rotation = rot; }
        }

        public int childCount => hijos.Count;
        public Transform GetChild(int i)
        {
            // On a marcador object, asking for a child past the end creates RectTransform children
            // up to that index, each named after the parent and the child count. Unity throws for
            // an index out of bounds.
            while (go.marcador && i >= hijos.Count)
            {
                var hijo = new GameObject(go.name + "_" + hijos.Count, typeof(RectTransform));
                hijo.marcador = true;
                hijo.transform.SetParent(this, false);
            }
            return hijos[i];
        }
        public IEnumerator GetEnumerator() => hijos.ToList().GetEnumerator();

        public void Rotate(Vector3 euler) => rotLocal = rotLocal * Quaternion.Euler(euler.x, euler.y, euler.z);
        public void RotateAround(Vector3 punto, Vector3 eje, float grados)
        {
            Quaternion q = Quaternion.AngleAxis(grados, eje);
            position = punto + q * (position - punto);
            rotation = q * rotation;
        }
        public void LookAt(Transform meta) => LookAt(meta.position);
        public void LookAt(Vector3 meta) => rotation = Quaternion.LookRotation(meta - position);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    /// <summary>
    /// The required type is ignored, so adding a component that carries this attribute adds nothing
    /// else. Unity adds the required component as well.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}
