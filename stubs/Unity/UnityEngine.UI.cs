// Stand-in for Unity's UI module (UnityEngine.UI, UnityEngine.Events and Canvas): the components
// hold the values the scripts set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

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

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
        /// <summary>
        /// Defaults to MiddleLeft, the only anchor defined here, while Unity's Text starts at
        /// UpperLeft.
        /// </summary>
        public TextAnchor alignment { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; private set; } = new UnityEvent();
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Listeners added at run time are not copied.
        /// </summary>
        internal override Component CloneFor(GameObject owner)
        {
            Button copy = (Button)base.CloneFor(owner);
            copy.onClick = new UnityEvent();
            return copy;
        }
    }

    /// <summary>
    /// Holds velocity only, and nothing scrolls. Unity's ScrollRect moves its content by the
    /// velocity and slows it each frame.
    /// </summary>
    public class ScrollRect : Behaviour
    {
        public Vector2 velocity { get; set; }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize { get; set; }
        public Vector2 spacing { get; set; }
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public float spacing { get; set; }

        internal override Component CloneFor(GameObject owner)
        {
            HorizontalLayoutGroup copy = (HorizontalLayoutGroup)base.CloneFor(owner);
            copy.padding = new RectOffset(padding.left, padding.right, padding.top, padding.bottom);
            return copy;
        }
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}
