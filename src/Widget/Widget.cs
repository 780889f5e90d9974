/*
 * Pairs a widget's RectTransform with the title bar to show while it is current. Without an
 * equality override, WidgetController tells widgets apart by reference.
 */
using Holoville.HOTween;
using TitleBar;
using UnityEngine;

namespace Widget
{
    public class Widget
    {
        public RectTransform m_WidgetRectTrans;
        public TitleBarInfo m_TitleBar;

        public Widget(RectTransform rectTrans, TitleBarInfo titleBarInfo)
        {
            m_WidgetRectTrans = rectTrans;
            m_TitleBar = titleBarInfo;
        }
    }
}
