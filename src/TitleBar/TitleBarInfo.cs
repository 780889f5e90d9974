/*
 * Plain data for the title bar: a title and two optional buttons, where null hides a button and a
 * ButtonInfo holds its text, sprite and click action.
 */
using System;
using UnityEngine;

namespace TitleBar
{
    [Serializable]
    public class TitleBarInfo
    {
        public string Title;
        public ButtonInfo LeftButton;
        public ButtonInfo RightButton;

        public TitleBarInfo(string title, ButtonInfo leftButton = null, ButtonInfo rightButton = null)
        {
            Title = title;
            LeftButton = leftButton;
            RightButton = rightButton;
        }
    }

    [Serializable]
    public class ButtonInfo
    {
        public string Text;
        public Sprite Image;
        /// <summary>
        /// Unity does not serialize delegates, so Callback has to be assigned in code.
        /// </summary>
        public Action Callback;

        public ButtonInfo(string text = "", Sprite image = null, Action callback = null)
        {
            Text = text;
            Image = image;
            Callback = callback;
        }
    }
}
