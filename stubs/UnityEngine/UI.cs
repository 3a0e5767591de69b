// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the
// widgets keep their state; the host presses buttons, fills fields and flips toggles.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        // Not readonly: Instantiate copies a prefab's listeners with it.
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>What a user's click does: the listeners run while the button can be pressed; an
        /// exception in one is logged and the game goes on, as Unity's event system does.</summary>
        public void Press()
        {
            if (!interactable || !isActiveAndEnabled) return;
            try
            {
                onClick.Invoke();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool isOnValue;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (value == isOnValue) return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The pointer is never over the UI here: the host's clicks on the world go to the world.</summary>
    public class EventSystem : Behaviour
    {
        static readonly EventSystem instance = new EventSystem();

        public static EventSystem current { get { return instance; } }

        public GameObject currentSelectedGameObject { get { return null; } }

        public bool IsPointerOverGameObject() { return false; }

        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
