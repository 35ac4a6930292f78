// Stands in for the Unity engine's events and UI (Unity is not on these machines), with only the
// members the game's scripts call.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        // A copied Button gets its own onClick.
        internal override Component Copy()
        {
            Button copy = (Button)base.Copy();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class InputField : Component
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string value = "";

        // Setting a new text calls onValueChanged, as typing does.
        public string text
        {
            get { return value; }
            set
            {
                if (this.value == value)
                    return;
                // Stores the text as given; Unity's setter also turns null into an empty string
                // and cuts the text to the field's character limit.
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
