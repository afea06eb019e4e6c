// Stand-in for Unity's Object.Instantiate: copies a GameObject with its children and components as
// Unity's serializer does (serialized fields copied deep, references to the original's own parts
// pointed at the copy's), then wakes the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Clonador
    {
        internal static bool clonando;
        static readonly Dictionary<Type, FieldInfo[]> serializados = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> camposDeUnity = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const or readonly.</summary>
        internal static FieldInfo[] Serializados(Type t)
        {
            if (serializados.TryGetValue(t, out FieldInfo[] r)) return r;
            var l = new List<FieldInfo>();
            for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType))
                        l.Add(f);
            return serializados[t] = l.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsSerializable && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System";
        }

        static FieldInfo[] CamposDeUnity(Type t)
        {
            if (camposDeUnity.TryGetValue(t, out FieldInfo[] r)) return r;
            var l = new List<FieldInfo>();
            for (Type b = t; b != typeof(Component); b = b.BaseType)
                if (b != typeof(MonoBehaviour))
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && !f.IsInitOnly) l.Add(f);
            return camposDeUnity[t] = l.ToArray();
        }

        internal static T Clonar<T>(T original, Vector3? pos, Quaternion? rot, Transform padre) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject fuente = original as GameObject ?? (original as Component).gameObject;
            var mapa = new Dictionary<Object, Object>();
            GameObject copia;
            clonando = true;
            try
            {
                copia = CopiarArbol(fuente, mapa);
                foreach (var par in mapa.ToList())
                    if (par.Key is Component c && !(c is Transform)) CopiarCampos(c, (Component)par.Value, mapa);
            }
            finally { clonando = false; }
            copia.name = fuente.name + "(Clone)";
            Transform t = copia.transform;
            if (padre != null) t.SetParent(padre, pos.HasValue);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            Bucle.Despertar(copia);
            return (T)mapa[original];
        }

        static GameObject CopiarArbol(GameObject f, Dictionary<Object, Object> mapa)
        {
            Transform tf = f.transform;
            var g = new GameObject(f.name, tf is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            { tag = f.tag, activo = f.activo, marcador = f.marcador };
            Transform t = g.transform;
            t.localPosition = tf.localPosition; t.localRotation = tf.localRotation; t.localScale = tf.localScale;
            if (tf is RectTransform rf) { ((RectTransform)t).sizeDelta = rf.sizeDelta; ((RectTransform)t).anchoredPosition = rf.anchoredPosition; }
            mapa[f] = g; mapa[tf] = t;
            foreach (Component c in f.componentes)
                if (!(c is Transform) && !c.destruido)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g;
                    g.componentes.Add(n);
                    mapa[c] = n;
                }
            foreach (Transform h in tf.hijos)
                if (!h.gameObject.destruido) CopiarArbol(h.gameObject, mapa).transform.SetParent(t, false);
            return g;
        }

        static void CopiarCampos(Component de, Component a, Dictionary<Object, Object> mapa)
        {
            if (Bucle.EsDeUnity(de.GetType()))
                foreach (FieldInfo f in CamposDeUnity(de.GetType())) f.SetValue(a, Remapear(f.GetValue(de), mapa));
            else
            {
                foreach (FieldInfo f in Serializados(de.GetType())) f.SetValue(a, Copiar(f.GetValue(de), mapa, 0));
                if (de is Behaviour b) ((Behaviour)a).enabled = b.enabled;
            }
        }

        static object Remapear(object v, Dictionary<Object, Object> mapa) =>
            v is Object o && !ReferenceEquals(o, null) && mapa.TryGetValue(o, out Object c) ? c : v;

        static object Copiar(object v, Dictionary<Object, Object> mapa, int hondo)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return Remapear(v, mapa);
            // Anything nested deeper than this copies as null. Unity's serializer stops at 10
            // levels.
            if (hondo > 7) return null;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copiar(a.GetValue(i), mapa, hondo + 1), i);
                return n;
            }
            if (v is IList l)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in l) n.Add(Copiar(e, mapa, hondo + 1));
                return n;
            }
            object r = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Serializados(t)) f.SetValue(r, Copiar(f.GetValue(v), mapa, hondo + 1));
            return r;
        }
    }
}
