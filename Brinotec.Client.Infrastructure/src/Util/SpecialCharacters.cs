using System.Windows.Input;

namespace Brinotec.Client.Infrastructure.Util
{
    // special keys are categorized as rr, db, us, wc, mu
    // with:
    // rr = url keys that attempt to create a new window/tab(when held with SHIFT it attempts to create reserved url keys)
    // db = database reserved keys
    // us = url unsafe keys
    // wc = wildcard keys
    // mu = mumps reserved keys

    public static class SpecialCharacters
    {
        /// <summary>
        /// Shift counts only when it is the sole modifier; D7 is allowed, and because the
        /// comparisons are strict, D1 to D8 and NumPad1 to NumPad8 are reserved.
        /// </summary>
        public static bool IsUrlReserved(this Key key)
        {

            //if shift was held, check special keys
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // allow shift+7.
                if (key == Key.D7)
                    return false;

                //if it's any of the keys that can be shifted for bad things
                if ((key > Key.D0 && key < Key.D9) ||
                    (key > Key.NumPad0 && key < Key.NumPad9))
                    return true;
            }

            // if it's any of the keys that create a new window/tab
            if (key == Key.Multiply ||
                key == Key.Add)
                return true;

            // Multiply and Add return true before this point, whatever modifiers are held.
            return false;
        }

        public static bool IsDbReserved(Key key)
        {
            // Only Shift+D6 with Shift as the sole modifier counts; any other modifier combination
            // passes.
            if ((Keyboard.Modifiers == ModifierKeys.Shift && key == Key.D6))
                return true;
            return false;
        }

        public static bool IsUrlUnsafe(this Key key, int platformKeyCode, bool isShiftPressed)
        {
            var shiftOn = Keyboard.Modifiers == ModifierKeys.Shift;

            //no checking for shift.
            if (key == Key.Shift)
                return false;

            // Decimal is unsafe only when the platform code is 110; Decimal with any other code
            // passes.
            if (key == Key.Decimal && platformKeyCode == 110 )
                return true;
                       
            //if it's any of the keys that can be shifted for bad things
            if (key == Key.Unknown)
            {
                //if shift was held, check special shift keys
                if (shiftOn)
                {
                    // Keys that Silverlight reports as Unknown are told apart by platformKeyCode
                    // alone; these codes count only when Shift is the sole modifier.
                    switch (platformKeyCode)
                    {
                        case 187: // = / +
                        case 188: // < / ,
                        case 189: // - / _
                        case 190: // > / .
                        return true;
                    }

                }
                    //non-shift pressed, check non-shifted keys
                else if (platformKeyCode == 191)
                    return true;

                // Code 191 counts only when the modifiers are not exactly Shift; any other Unknown
                // key passes.
                return false;
            }
            
            return false;
        }

        /// <summary>
        /// Matches code 191 only when the key is Unknown and, unlike IsUrlUnsafe, ignores the
        /// modifiers.
        /// </summary>
        public static bool IsForwardSlash(Key key, int platformKeyCode)
        {
            //if it's any of the keys that can be shifted for bad things
            if (key == Key.Unknown)
            {
                //non-shift pressed, check forward slash
                if (platformKeyCode == 191)
                    return true;
            }
            else
            {
                return false;
            }
            return false;
        }

        public static bool IsMumpsReserved(Key key)
        {
            return false;
        }
    }
}
