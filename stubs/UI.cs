// Stand-in of the game engine's UI, not the engine: texts, images and buttons that keep their state
// for the start to print and press. No rendering, no layout.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction _Call) { m_Calls.Add(_Call); }

        public void Invoke()
        {
            foreach(UnityAction call in m_Calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Interactable, and under no group that is not.</summary>
        public bool IsInteractable()
        {
            for(Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if(group != null && !group.interactable) return false;
            }
            return interactable;
        }

        /// <summary>The host's press: reaches the button only while it is shown and can be pressed.</summary>
        public bool Press()
        {
            if(!gameObject.activeInHierarchy || !IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }

        // A clone's listeners are not copied.
        internal override Component Clone()
        {
            Button clone = (Button)base.Clone();
            clone.onClick = new ButtonClickedEvent();
            return clone;
        }
    }
}
