/*
 * Holds a web view's edge offsets plus an optional size, where -1 for Width or Height means no
 * size was given. It is a value type, so every assignment copies it.
 */
using UnityEngine;

namespace Content
{
    public struct WebViewInsets
    {
        public int Top;
        public int Left;
        public int Bottom;
        public int Right;
        public int Width;
        public int Height;


        public WebViewInsets(int top, int left, int bottom, int right, int width = -1, int height = -1)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
            Width = width;
            Height = height;
        }

        public override string ToString()
        {
            return string.Format("WebViewInsets: Top: {0} Left: {1} Bottom: {2} Right: {3} Width: {4} Height: {5}", Top, Left, Bottom, Right, Width, Height);
        }

    }
}
