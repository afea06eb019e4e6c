// Stand-in for Unity UI (UnityEngine.UI), EventSystems, Events and SceneManagement: plain components
// holding their values (a widget's change calls its onValueChanged listeners), events that call the listeners
// the code or the scene adds, and scene loading through the host.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>A widget's new value: when it differs, its onValueChanged listeners are called, as Unity's widgets do.</summary>
        protected static void Cambiar<T>(ref T campo, T valor, UnityEvent<T> evento)
        {
            if (EqualityComparer<T>.Default.Equals(campo, valor)) return;
            campo = valor;
            evento.Invoke(valor);
        }
    }
    public class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic { public Sprite sprite; }
    public class Button : Selectable { }
    public class Toggle : Selectable
    {
        bool encendido;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn { get => encendido; set => Cambiar(ref encendido, value, onValueChanged); }
    }

    public class Slider : Selectable
    {
        float valor;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float value { get => valor; set => Cambiar(ref valor, value, onValueChanged); }
    }

    public class InputField : Selectable
    {
        string texto = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public string text { get => texto; set => Cambiar(ref texto, value, onValueChanged); }
    }

    /// <summary>What Unity UI's and TextMesh Pro's dropdowns share: options and a value kept within them.</summary>
    public abstract class Desplegable : Selectable
    {
        public class OptionData { public string text; }
        public List<OptionData> options = new List<OptionData>();
        int valor;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public int value { get => valor; set => Cambiar(ref valor, options.Count > 0 ? Mathf.Clamp(value, 0, options.Count - 1) : value, onValueChanged); }
        public void AddOptions(List<string> textos) { foreach (string t in textos) options.Add(new OptionData { text = t }); }
        public void ClearOptions() { options.Clear(); valor = 0; }
    }

    public class Dropdown : Desplegable { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public abstract class UnityEventBase { }
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> oyentes = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => oyentes.Add(a);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in oyentes.ToArray()) a(arg); }
        /// <summary>Whether a listener is this method of a component of this type (the host finds the widget a scene wires to a handler).</summary>
        public bool Llama(Type tipo, string metodo) => oyentes.Exists(a => a.Target?.GetType() == tipo && a.Method.Name == metodo);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { public Vector2 position; }
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex { get; internal set; } }
    public class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Bucle.escenaActual };
        public static void LoadScene(int indice) => Bucle.CargarEscena(indice);
    }
}
