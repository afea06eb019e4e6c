// Stand-in for Unity UI (UnityEngine.UI), EventSystems, Events and SceneManagement: plain components
// holding their values, events that call the listeners the code adds, and scene loading through the host.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour { public bool interactable = true; }
    public class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic { public Sprite sprite; }
    public class Button : Selectable { }
    public class Toggle : Selectable { public bool isOn; }
    public class Slider : Selectable { public float value; }
    public class InputField : Selectable { public string text = ""; }

    /// <summary>What Unity UI's and TextMesh Pro's dropdowns share: options and a value kept within them.</summary>
    public abstract class Desplegable : Selectable
    {
        public class OptionData { public string text; }
        public List<OptionData> options = new List<OptionData>();
        int valor;
        public int value { get => valor; set => valor = options.Count > 0 ? Mathf.Clamp(value, 0, options.Count - 1) : value; }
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
