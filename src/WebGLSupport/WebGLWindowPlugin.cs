/*
 * Declares three static window hooks, visible only inside this assembly, for focus, blur and
 * fullscreen handling.
 */
using System;

namespace WebGLSupport
{
    internal static class WebGLWindowPlugin
    {
        public static void WebGLWindowOnFocus(Action cb)
        {
        }

        public static void WebGLWindowOnBlur(Action cb)
        {
        }

        public static void WebGLWindowInjectFullscreen()
        {
        }
    }
}
