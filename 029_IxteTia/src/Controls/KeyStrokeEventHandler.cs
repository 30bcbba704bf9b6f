/*
 * Bridges keyboard input and the server's key numbering. KeyStrokeEventHandler, attached to a
 * widget's KeyDown and KeyUp, turns each key into a server key code and sends a WidgetKeyCommand
 * for listened keys. KeyStroke parses and prints key strokes in the server's text form and packs
 * key plus modifier bits into one number. KeyboardAccelerator holds such a stroke with a
 * shortcut's settings, and ShortcutTextField shows the stroke typed into it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using IxteTia.Bridge;
using Rennetor.NData;

namespace IxteTia.Controls
{
    /// <summary>
    /// Sends the server the presses and releases of the keys a widget listens to (key codes as the
    /// server's KeyStroke numbers them), and swallows the keys the widget consumes. A text field's
    /// text goes along, so the server acts on what is typed.
    /// </summary>
    public class KeyStrokeEventHandler
    {
        private readonly int[] keys;
        private readonly int[] consumedKeys;
        private readonly string tag;
        private readonly string viewTag;
        private readonly MainWindow mainWindow;

        public KeyStrokeEventHandler(int[] keys, int[] consumedKeys, string tag, string viewTag, MainWindow mainWindow)
        {
            // Null arrays become empty ones, so the lookups in HandleKey need no null checks and
            // simply match nothing.
            this.keys = keys ?? new int[0];
            this.consumedKeys = consumedKeys ?? new int[0];
            this.tag = tag;
            this.viewTag = viewTag;
            this.mainWindow = mainWindow;
        }

        public void HandleKeyDown(object sender, KeyEventArgs e)
        {
            HandleKey(sender, e, true);
        }

        public void HandleKeyUp(object sender, KeyEventArgs e)
        {
            HandleKey(sender, e, false);
        }

        private void HandleKey(object sender, KeyEventArgs e, bool pressed)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // Modifiers are passed as 0, so keys and consumedKeys hold bare key codes, and a key
            // matches whatever modifiers are held.
            int keyCode = KeyStroke.getKeyValue(key, 0);
            if (Array.IndexOf(keys, keyCode) >= 0)
            {
                WidgetKeyCommand command = new WidgetKeyCommand(mainWindow, tag, viewTag, keyCode, pressed);
                TextBox textBox = sender as TextBox;
                if (textBox != null)
                {
                    // The current text travels with the key, so the server sees the field's value
                    // at the moment the key was pressed or released.
                    command.AddUpdateWidgetValue(NWidgetChange.WidgetType.TEXTFIELD, textBox.Text);
                }
                mainWindow.CommandManager.Run(command);
            }
            // Checked separately from the listened keys, so a key can be sent without being
            // consumed or consumed without being sent.
            if (Array.IndexOf(consumedKeys, keyCode) >= 0)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Key strokes as the server names them ("ctrl shift S", "alt F4", "DELETE") and as one number:
        /// the server's key code plus the modifier bits SHIFT, CTRL, ALT and META (the Windows key).
        /// The server's key codes are the virtual key codes, except for ENTER, DELETE, INSERT and
        /// the punctuation keys.
        /// </summary>
        public class KeyStroke
        {
            /// <summary>
            /// Modifier bits added to a key code; the values are distinct powers of two, so several
            /// can be combined with bitwise or.
            /// </summary>
            public const int SHIFT = 64;
            public const int CTRL = 128;
            public const int ALT = 256;
            public const int META = 1024;

            /// <summary>
            /// Names for keys whose server name differs from the WPF Key name, matched ignoring
            /// case; EQUALS and PLUS both map to OemPlus.
            /// </summary>
            private static readonly Dictionary<string, Key> namedKeys = new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase)
            {
                { "ENTER", Key.Enter }, { "ESCAPE", Key.Escape }, { "BACK_SPACE", Key.Back }, { "TAB", Key.Tab },
                { "SPACE", Key.Space }, { "DELETE", Key.Delete }, { "INSERT", Key.Insert }, { "HOME", Key.Home },
                { "END", Key.End }, { "PAGE_UP", Key.PageUp }, { "PAGE_DOWN", Key.PageDown }, { "UP", Key.Up },
                { "DOWN", Key.Down }, { "LEFT", Key.Left }, { "RIGHT", Key.Right }, { "PLUS", Key.OemPlus },
                { "MINUS", Key.OemMinus }, { "EQUALS", Key.OemPlus }, { "COMMA", Key.OemComma }, { "PERIOD", Key.OemPeriod },
                { "SLASH", Key.Oem2 }, { "ADD", Key.Add }, { "SUBTRACT", Key.Subtract }, { "MULTIPLY", Key.Multiply },
                { "DIVIDE", Key.Divide }, { "CONTEXT_MENU", Key.Apps }
            };

            public KeyStroke(string keys)
            {
                // Parts are split on spaces and plus signs, so "ctrl shift S" and "ctrl+shift+S"
                // give the same stroke. A part that is neither a modifier nor an event word sets
                // Key, and a later such part replaces it. If no such part appears, Key stays
                // Key.None.
                foreach (string part in keys.Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    switch (part.ToLowerInvariant())
                    {
                        case "shift": Modifiers |= SHIFT; break;
                        case "ctrl":
                        case "control": Modifiers |= CTRL; break;
                        case "alt": Modifiers |= ALT; break;
                        case "meta":
                        case "windows": Modifiers |= META; break;
                        // Event words of the server's notation carry no key and are skipped.
                        case "pressed":
                        case "released":
                        case "typed": break;
                        default: Key = ParseKey(part); break;
                    }
                }
                // Worked example: "ctrl shift S" sets Modifiers to 128 | 64 = 192 and Key to
                // Key.S, whose virtual key code is 83, so KeyValue is 275.
                KeyValue = getKeyValue(Key, Modifiers);
            }

            public KeyStroke(Key key, int modifiers)
            {
                Key = key;
                Modifiers = modifiers;
                KeyValue = getKeyValue(key, modifiers);
            }

            public Key Key { get; private set; }

            public int Modifiers { get; private set; }

            public int KeyValue { get; private set; }

            private static Key ParseKey(string name)
            {
                Key key;
                if (namedKeys.TryGetValue(name, out key))
                {
                    return key;
                }
                // A single digit maps to the top-row key: "5" gives Key.D0 + 5, which is Key.D5.
                if (name.Length == 1 && char.IsDigit(name[0]))
                {
                    return Key.D0 + (name[0] - '0');
                }
                // Remaining names are tried as Key enum names with underscores removed, ignoring
                // case: "NUM_LOCK" gives Key.NumLock and "F4" gives Key.F4.
                if (Enum.TryParse(name.Replace("_", ""), true, out key))
                {
                    return key;
                }
                // A name that matches nothing makes the whole constructor throw, so a bad stroke
                // text never yields a half-parsed KeyStroke.
                throw new ArgumentException("Unknown key '" + name + "'.");
            }

            /// <summary>
            /// The modifier bits of the modifier keys pressed now.
            /// </summary>
            public static int GetCurrentPressedKeyboardModifiers()
            {
                ModifierKeys modifierKeys = Keyboard.Modifiers;
                int modifiers = 0;
                if ((modifierKeys & ModifierKeys.Shift) != 0) modifiers |= SHIFT;
                if ((modifierKeys & ModifierKeys.Control) != 0) modifiers |= CTRL;
                if ((modifierKeys & ModifierKeys.Alt) != 0) modifiers |= ALT;
                if ((modifierKeys & ModifierKeys.Windows) != 0) modifiers |= META;
                return modifiers;
            }

            /// <summary>
            /// Keys listed here use the server's own code; every other key falls back to its
            /// Windows virtual key code.
            /// </summary>
            private static readonly Dictionary<Key, int> serverKeyCodes = new Dictionary<Key, int>
            {
                { Key.Enter, 10 }, { Key.Delete, 127 }, { Key.Insert, 155 }, { Key.OemComma, 44 },
                { Key.OemMinus, 45 }, { Key.OemPeriod, 46 }, { Key.Oem2, 47 }, { Key.OemSemicolon, 59 },
                { Key.OemPlus, 61 }, { Key.OemOpenBrackets, 91 }, { Key.Oem5, 92 }, { Key.OemCloseBrackets, 93 },
                { Key.OemQuotes, 222 }, { Key.Apps, 525 }
            };

            public static int getKeyValue(Key key, int modifiers)
            {
                int keyCode;
                if (!serverKeyCodes.TryGetValue(key, out keyCode))
                {
                    keyCode = KeyInterop.VirtualKeyFromKey(key);
                }
                // Key code and modifier bits are summed: Key.Enter with CTRL gives 10 + 128 = 138.
                return keyCode + modifiers;
            }

            /// <summary>
            /// The key stroke as the server writes it, for example "ctrl shift S".
            /// </summary>
            public override string ToString()
            {
                StringBuilder text = new StringBuilder();
                // Modifiers are written in a fixed order (ctrl, shift, alt, meta), whatever order
                // the text was parsed from.
                if ((Modifiers & CTRL) != 0) text.Append("ctrl ");
                if ((Modifiers & SHIFT) != 0) text.Append("shift ");
                if ((Modifiers & ALT) != 0) text.Append("alt ");
                if ((Modifiers & META) != 0) text.Append("meta ");
                string name = null;
                // A key with a server name prints that name; for OemPlus it is whichever of PLUS
                // and EQUALS the dictionary yields first.
                foreach (KeyValuePair<string, Key> namedKey in namedKeys)
                {
                    if (namedKey.Value == Key)
                    {
                        name = namedKey.Key;
                        break;
                    }
                }
                if (name == null)
                {
                    // Digit keys print as the digit, so D7 gives "7"; any other key prints its
                    // enum name in capitals, so Key.F4 gives "F4".
                    name = Key >= Key.D0 && Key <= Key.D9 ? ((char)('0' + (Key - Key.D0))).ToString() : Key.ToString().ToUpperInvariant();
                }
                return text.Append(name).ToString();
            }
        }
    }

    /// <summary>
    /// A keyboard shortcut of the desktop (keys file or server override): its key stroke, how the server
    /// names it, where it applies and whether it works while the desktop is blocked.
    /// </summary>
    public class KeyboardAccelerator
    {
        public readonly KeyStrokeEventHandler.KeyStroke keyStroke;
        public readonly string keys;
        public readonly string context;
        public readonly string platform;
        public readonly bool worksWhenBlocked;
        public readonly string[] excludedViews;
        /// <summary>
        /// Null unless set by the copy constructor, which records the view the accelerator was
        /// found in.
        /// </summary>
        public readonly string viewTag;

        public KeyboardAccelerator(KeyStrokeEventHandler.KeyStroke keyStroke, string keys, string context, string platform,
            bool worksWhenBlocked, string[] excludedViews)
        {
            this.keyStroke = keyStroke;
            this.keys = keys;
            this.context = context;
            this.platform = platform;
            this.worksWhenBlocked = worksWhenBlocked;
            this.excludedViews = excludedViews;
        }

        /// <summary>
        /// The same accelerator, found in the given view.
        /// </summary>
        public KeyboardAccelerator(KeyboardAccelerator accelerator, string viewTag)
            : this(accelerator.keyStroke, accelerator.keys, accelerator.context, accelerator.platform,
                accelerator.worksWhenBlocked, accelerator.excludedViews)
        {
            this.viewTag = viewTag;
        }
    }

    /// <summary>
    /// A text field that records the key stroke typed into it, as the server names key strokes.
    /// </summary>
    public class ShortcutTextField : TextBox
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // Every key is marked handled before anything else, so the text box's own key handling
            // never sees it.
            e.Handled = true;
            if (key == Key.LeftShift || key == Key.RightShift || key == Key.LeftCtrl || key == Key.RightCtrl ||
                key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin)
            {
                // A lone modifier press leaves the text as it was, so the stroke is written only
                // when a real key comes with the held modifiers.
                return;
            }
            Text = new KeyStrokeEventHandler.KeyStroke(key, KeyStrokeEventHandler.KeyStroke.GetCurrentPressedKeyboardModifiers()).ToString();
            CaretIndex = Text.Length;
        }
    }
}
