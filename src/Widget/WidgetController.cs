/*
 * Moves between full-screen widgets using a back stack. SelectWidget pushes the current widget
 * onto m_WidgetStack, slides the new one in from the right, and hides the old one once the
 * slide-in time has passed. Return slides the current widget out to the right and snaps the top
 * stacked widget straight back to the centre. Only registered widgets can be selected, and
 * registering a widget hides it. Title updates and WidgetChangedEvent come from tween completion
 * callbacks that read m_CurrentWidget at that moment, so it is reassigned before each animation
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using TitleBar;
using UnityEngine;

namespace Widget
{
    public class WidgetController : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector. ScreenSwipeInTime is also how long the old widget waits before it
        /// is hidden.
        /// </summary>
        [SerializeField]
        private EaseType ScreenSwipeInEaseType;
        [SerializeField]
        private EaseType ScreenSwipeOutEaseType;
        [SerializeField]
        private float ScreenSwipeInTime = 0.5f;
        [SerializeField]
        private float ScreenSwipeOutTime = 0.5f;

        public static WidgetController Instance { get; private set; }

        /// <summary>
        /// Null before the first selection, after DeregisterAllWidgets, and after the current
        /// widget is deregistered.
        /// </summary>
        private Widget m_CurrentWidget;
        /// <summary>
        /// The last element is the widget Return goes back to.
        /// </summary>
        private List<Widget> m_WidgetStack = new List<Widget>();
        private List<Widget> m_RegisteredWidgets = new List<Widget>();

        /// <summary>
        /// Raised when a slide-in or slide-out tween completes, not on the first, unanimated
        /// selection.
        /// </summary>
        public delegate void WidgetChangedEventHandler();
        public event WidgetChangedEventHandler WidgetChangedEvent;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A duplicate destroys only this component, and Instance keeps pointing at the
                // first one.
                Destroy(this);
            }
        }

        public void RegisterWidgets(params Widget[] widgets)
        {
            // Duplicates are skipped with a warning. Registering never touches the stack or the
            // current widget.
            foreach (var widget in widgets)
            {
                if (WidgetIsAlreadyRegistered(widget))
                    continue;

                m_RegisteredWidgets.Add(widget);
                widget.m_WidgetRectTrans.gameObject.SetActive(false);
            }
        }

        private bool WidgetIsAlreadyRegistered(Widget widget)
        {
            if (m_RegisteredWidgets.Contains(widget))
            {
                Debug.LogWarning(widget.ToString() + " Widget is already registered.");
                return true;
            }

            return false;
        }

        public void RegisterWidget(Widget widget)
        {
            RegisterWidgets(widget);
        }

        public void DeregisterAllWidgets()
        {
            // Only forgets state: the widgets keep whatever position and active state they have,
            // and running tweens carry on.
            m_CurrentWidget = null;
            m_RegisteredWidgets.Clear();
            m_WidgetStack.Clear();
        }

        public void DeregisterWidget(Widget widget)
        {
            if (WidgetIsNotRegistered(widget))
            {
                return;
            }
            
            if (m_CurrentWidget == widget)
            {
                m_CurrentWidget = null;
            }

            // RemoveAll drops every entry for the widget. Selecting A, B, A, B leaves the stack as
            // [A, B, A], so A appears twice.
            m_WidgetStack.RemoveAll((w) => { return w == widget; });

            m_RegisteredWidgets.Remove(widget);
        }

        private bool WidgetIsNotRegistered(Widget widget)
        {
            if (!m_RegisteredWidgets.Contains(widget))
            {
                Debug.LogWarning(widget.ToString() + " Widget is not registered.");
                return true;
            }

            return false;
        }

        public void SelectWidget(Widget widget)
        {
            if (WidgetIsNotRegistered(widget))
                return;

            if (WidgetIsAlreadySelected(widget))
                return;
            
            // The first selection shows the widget instantly and sets the title right away,
            // without raising WidgetChangedEvent.
            if (m_CurrentWidget == null)
            {
                PlaceWidgetIn(widget);
                TitleBarController.Instance.SetTitleBar(widget.m_TitleBar);
                m_CurrentWidget = widget;
                return;
            }
            else
            {
                // The old widget is pushed and hidden later. The new widget's title is set when
                // its slide-in tween completes.
                PlaceWidgetOut(m_CurrentWidget);
                m_WidgetStack.Add(m_CurrentWidget);

                SlideWidgetIn(widget);
                m_CurrentWidget = widget;
                return;
            }
        }

        private bool WidgetIsAlreadySelected(Widget widget)
        {
            if (m_CurrentWidget == widget)
            {
                Debug.LogWarning(widget.ToString() + " Widget is already selected.");
                return true;
            }

            return false;
        }

        public void Return()
        {
            // On an empty stack this only logs a warning, which is also what happens on a swipe
            // with nowhere to go back to.
            if (WidgetStackIsAlreadyEmpty())
                return;

            // Receives the outgoing widget before m_CurrentWidget is reassigned. The slide-out
            // completion later reads the popped widget's title. A deregistered current widget
            // leaves nothing to slide out, so the popped widget's title is set here.
            if (m_CurrentWidget != null)
                SlideWidgetOut(m_CurrentWidget, false);
            else
                TitleBarController.Instance.SetTitleBar(m_WidgetStack[m_WidgetStack.Count - 1].m_TitleBar);

            // Pops the top of the stack into m_CurrentWidget.
            m_CurrentWidget = m_WidgetStack[m_WidgetStack.Count - 1];
            m_WidgetStack.RemoveAt(m_WidgetStack.Count - 1);

            // Shown at x = 0 straight away, with no tween.
            PlaceWidgetIn(m_CurrentWidget);
        }

        private bool WidgetStackIsAlreadyEmpty()
        {
            if (m_WidgetStack.Count == 0)
            {
                Debug.LogWarning("Widget stack is already empty.");
                return true;
            }

            return false;
        }

        public void PlaceWidgetOut(Widget widget, bool toLeft = true)
        {
            StartCoroutine(PlaceWidgetOutAfterDelay(widget, toLeft));
        }

        IEnumerator PlaceWidgetOutAfterDelay(Widget widget, bool toLeft)
        {
            // Waiting the slide-in time keeps the old widget visible underneath until the incoming
            // one covers the screen.
            yield return new WaitForSeconds(ScreenSwipeInTime);

            // A widget that Return brought back during the wait is shown again and stays in place.
            if (widget == m_CurrentWidget)
                yield break;

            // Translates by Screen.width along world-space left or right. SelectWidget uses the
            // default, which is left.
            widget.m_WidgetRectTrans.Translate(Screen.width * (toLeft ? Vector3.left : Vector3.right));
            widget.m_WidgetRectTrans.gameObject.SetActive(false);
        }

        public void PlaceWidgetIn(Widget widget)
        {
            // Only x is reset, so y and z stay as they were.
            Vector3 middleOfScreenVector = widget.m_WidgetRectTrans.localPosition;
            middleOfScreenVector.x = 0;
            widget.m_WidgetRectTrans.localPosition = middleOfScreenVector;

            widget.m_WidgetRectTrans.gameObject.SetActive(true);
        }

        public void SlideWidgetOut(Widget widget, bool toLeft = true)
        {
            Vector3 offscreenVector = widget.m_WidgetRectTrans.localPosition;
            // The target x is one screen width to the side. For a 1080-pixel-wide screen that is
            // -1080 going left and 1080 going right.
            offscreenVector.x = Screen.width * (toLeft ? -1 : 1);

            // Tween the position of the widget to an offset of the screen.
            HOTween.To(widget.m_WidgetRectTrans,
                        ScreenSwipeOutTime,
                        new TweenParms().Ease(ScreenSwipeOutEaseType)
                                        .Prop("localPosition", offscreenVector)
                                        .OnComplete(() => { OnWidgetSlideOutComplete(widget); }));
        }

        private void OnWidgetSlideOutComplete(Widget widget)
        {
            // The completion callback needs m_CurrentWidget to be non-null here, because it reads
            // its title.
            widget.m_WidgetRectTrans.gameObject.SetActive(false);
            TitleBarController.Instance.SetTitleBar(m_CurrentWidget.m_TitleBar);

            if (WidgetChangedEvent != null)
                WidgetChangedEvent();
        }

        public void SlideWidgetIn(Widget widget, bool fromRight = true)
        {
            // Activated before it is moved so the tween has something visible to animate.
            // SetAsLastSibling draws it above the other widgets.
            widget.m_WidgetRectTrans.gameObject.SetActive(true);

            Vector2 offscreenVector = widget.m_WidgetRectTrans.localPosition;
            // With fromRight, the widget starts at x = +Screen.width, just off the right edge.
            offscreenVector.x = Screen.width * (fromRight ? 1 : -1);
            widget.m_WidgetRectTrans.localPosition = offscreenVector;
            widget.m_WidgetRectTrans.SetAsLastSibling();

            Vector3 middleOfScreenVector = offscreenVector;
            middleOfScreenVector.x = 0;
            
            // Taps are blocked for the whole slide-in, and OnWidgetSlideInComplete turns them back
            // on.
            SetWidgetInteractionsEnabled(false);
            // Tween the position of the widget into the center of the screen.
            HOTween.To(widget.m_WidgetRectTrans,
                        ScreenSwipeInTime,
                        new TweenParms().Ease(ScreenSwipeInEaseType)
                                        .Prop("localPosition", middleOfScreenVector)
                                        .OnComplete(OnWidgetSlideInComplete));
        }

        private void OnWidgetSlideInComplete()
        {
            SetWidgetInteractionsEnabled(true);
            TitleBarController.Instance.SetTitleBar(m_CurrentWidget.m_TitleBar);

            if (WidgetChangedEvent != null)
                WidgetChangedEvent();
        }

        public void SetWidgetInteractionsEnabled(bool enabled)
        {
            foreach (var widget in m_RegisteredWidgets)
            {
                // Goes from each widget's root to the first Canvas below it and toggles that
                // canvas's GraphicRaycaster. Every registered widget's root must therefore contain
                // a Canvas with one, and widgets sharing a root toggle the same raycaster.
                widget.m_WidgetRectTrans.root.GetComponentInChildren<Canvas>().GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = enabled;
            }
        }
    }
}
