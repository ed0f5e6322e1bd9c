/*
 * Gets a message number by name from RegisterWindowMessage, so any process registering the same
 * name gets the same number.
 */
using System;
using System.Runtime.InteropServices;

namespace SplashScreen
{
    public class Win32
    {
        public static class MESSAGE
        {
            public static readonly uint WM_IS_SPLASH_SCREEN = RegisterWindowMessage("AQ::WM_IS_SPLASH_SCREEN");
        }

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage")]
        public static extern uint RegisterWindowMessage(String msg);
    }
}
