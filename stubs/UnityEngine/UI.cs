// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems, written from the game's callers:
// UI components hold their values (text, sprite, fill, colour, interactable) and buttons call their listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public override void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.Remove(call);
        }

        public override void RemoveAllListeners()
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

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            // When none is set, this stub makes a new EventSystem object, unlike Unity, where
            // current stays null until an EventSystem is enabled.
            get { return _current != null ? _current : _current = new GameObject("EventSystem").AddComponent<EventSystem>(); }
            set { _current = value; }
        }

        /// <summary>The object the host's last tap landed on.</summary>
        public GameObject currentSelectedGameObject { get; private set; }

        private bool overUI;

        /// <summary>
        /// Answers only from the last object passed to SetSelectedGameObject, not from where the
        /// pointer is, as Unity does.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return overUI;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
            overUI = selected != null && selected.GetComponentInParent<UI.GraphicRaycaster>() != null;
        }

        /// <summary>The UI under a screen position: nothing is drawn here, so it is the object of the host's tap while that lands on UI.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Ignores eventData's position and gives at most one empty result, where Unity
            // raycasts every raycaster at that position.
            raycastResults.Clear();
            if (overUI)
                raycastResults.Add(new RaycastResult());
        }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
        private Graphic _image;

        public Image image
        {
            get { return (Image)(_image != null ? _image : _image = GetComponent<Image>()); }
            set { _image = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Scrollbar : Selectable
    {
        public float value;
        public float size = 1f;
    }

    public class GraphicRaycaster : Behaviour
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub; Unity rebuilds the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
