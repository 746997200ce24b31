// Stand-in for XNA's Guide (Microsoft.Xna.Framework.GamerServices): the console's sign-in and store
// cannot be had here, so ShowSignIn and ShowMarketplace show nothing and IsTrialMode answers true
// (unpaid) unless a test sets it. The message box really asks the player, through SDL's native
// message box in libSDL2 (already loaded by MonoGame), on a background task.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// XNA's MessageBoxIcon also has None and Alert, but this stub has only Error and Warning.
    /// Their values are SDL message box flags, because ShowMessageBox copies the icon unchanged
    /// into the SDL flags.
    /// </summary>
    public enum MessageBoxIcon
    {
        Error = 0x10,
        Warning = 0x20
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; set; } = true;

        static volatile bool isVisible;
        public static bool IsVisible { get { return isVisible; } }

        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>
        /// XNA rejects more than three buttons, but this stub takes any number of buttons without a
        /// check.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            isVisible = true;
            Task<int?> task = Task.Factory.StartNew(s => ShowMessageBox(title, text, buttons.ToArray(), focusButton, icon), state);
            task.ContinueWith(t =>
            {
                isVisible = false;
                if (callback != null)
                    callback(t);
            });
            return task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct MessageBoxButtonData
        {
            public uint flags;
            public int buttonid;
            public IntPtr text;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct MessageBoxData
        {
            public uint flags;
            public IntPtr window;
            public IntPtr title;
            public IntPtr message;
            public int numbuttons;
            public IntPtr buttons;
            public IntPtr colorScheme;
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_ShowMessageBox(ref MessageBoxData data, out int buttonid);

        const uint ReturnKeyDefault = 1;

        static int? ShowMessageBox(string title, string text, string[] buttons, int focusButton, MessageBoxIcon icon)
        {
            MessageBoxButtonData[] buttonData = new MessageBoxButtonData[buttons.Length];
            GCHandle pinned = GCHandle.Alloc(buttonData, GCHandleType.Pinned);
            MessageBoxData data = new MessageBoxData();
            try
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttonData[i].buttonid = i;
                    buttonData[i].text = Marshal.StringToCoTaskMemUTF8(buttons[i]);
                    buttonData[i].flags = i == focusButton ? ReturnKeyDefault : 0;
                }
                data.flags = (uint)icon;
                data.title = Marshal.StringToCoTaskMemUTF8(title);
                data.message = Marshal.StringToCoTaskMemUTF8(text);
                data.numbuttons = buttons.Length;
                data.buttons = pinned.AddrOfPinnedObject();

                int choice;
                if (SDL_ShowMessageBox(ref data, out choice) != 0 || choice < 0)
                    return null;
                return choice;
            }
            finally
            {
                foreach (MessageBoxButtonData button in buttonData)
                    Marshal.FreeCoTaskMem(button.text);
                Marshal.FreeCoTaskMem(data.title);
                Marshal.FreeCoTaskMem(data.message);
                pinned.Free();
            }
        }
    }
}
