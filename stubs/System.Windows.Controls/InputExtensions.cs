// Stand-in for the members Silverlight's Key and KeyEventArgs have and WPF's lack: Key.Shift, Key.Unknown and
// KeyEventArgs.PlatformKeyCode.
namespace System.Windows.Input
{
    public static class InputExtensions
    {
        extension(Key)
        {
            /// <summary>
            /// Silverlight has one Shift key; WPF tells the two apart and the left one stands for it.
            /// </summary>
            public static Key Shift
            {
                get { return Key.LeftShift; }
            }

            /// <summary>
            /// Silverlight's key it cannot name. WPF names every key (OemQuestion, OemPlus...) and
            /// reports None for no key.
            /// </summary>
            public static Key Unknown
            {
                get { return Key.None; }
            }
        }

        extension(KeyEventArgs e)
        {
            /// <summary>
            /// The Windows virtual-key code of the pressed key, e.g. 191 for the slash key.
            /// </summary>
            public int PlatformKeyCode
            {
                get { return KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key); }
            }
        }
    }
}
