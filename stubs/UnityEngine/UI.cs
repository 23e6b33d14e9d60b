// Stand-in for Unity's UI, events and event-system types that the scripts use. Nothing is drawn; a
// button click runs its listeners as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        /// <summary>
        /// Calls each listener; an exception is logged and the others still run, as in Unity.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in m_Listeners.ToArray())
            {
                try
                {
                    listener();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>
        /// A click does nothing unless the button is active and interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        protected bool useLegacyMeshGeneration { get; set; }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }
}
