/*
 * Holds a process-wide, in-memory preference map with listeners registered per preference name.
 * GetInstance lazily creates the single instance; its map starts empty and is filled only through
 * HandleChange. HandleChange stores a batch of values and then notifies the listeners registered
 * for those names. Getters throw CsException using a key with a '#' parameter, the form FlLocale
 * translates, and string arrays are stored as comma-joined text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Rennetor.Util
{
    public class Preferences
    {
        private static Preferences instance;

        IDictionary<string, string> nameToValue = new Dictionary<string, string>();
        /// <summary>
        /// Each name maps to a HashSet, so one listener registered twice under the same name is
        /// notified only once.
        /// </summary>
        IDictionary<string, HashSet<IPreferenceListener>> prefsListeners =
            new Dictionary<string, HashSet<IPreferenceListener>>();

        private Preferences() { }

        public static Preferences GetInstance()
        {
            if (instance == null)
            {
                instance = new Preferences();
            }
            return instance;
        }

        public void AddPreferenceListener(string prefs, IPreferenceListener listener)
        {
            if (!prefsListeners.ContainsKey(prefs))
            {
                prefsListeners.Add(prefs, new HashSet<IPreferenceListener>());
            }
            prefsListeners[prefs].Add(listener);
        }

        public void RemovePreferenceListener(string prefs, IPreferenceListener listener)
        {
            if (prefsListeners.ContainsKey(prefs))
            {
                prefsListeners[prefs].Remove(listener);
            }
        }

        public string Get(string name)
        {
            string value;
            if (nameToValue.TryGetValue(name, out value))
            {
                return value;
            }
            // The name follows '#', so FlLocale substitutes it into the translated message.
            throw new CsException("No_preference_with_the_name_X_was_found#" + name);
        }
        public bool GetBoolean(string name)
        {
            string p = Get(name);
            // Only the exact, case-sensitive values "on" and "off" convert; anything else throws.
            if (p == "on")
            {
                return true;
            }
            if (p == "off")
            {
                return false;
            }
            throw new CsException("Property_X_cannot_be_converted_to_boolean#" + name);
        }

        public String[] GetStringArray(string prefName)
        {
            string[] values = null;
            if (nameToValue.ContainsKey(prefName))
            {
                values = DecodeToStringArray(nameToValue[prefName]);
            }
            // values is null only when the name is absent or its stored value is null.
            if (values != null)
            {
                return values;
            }
            else
            {
                throw new CsException("No_preference_with_the_name_X_was_found#" + prefName);
            }
        }

        public static String EncodeStringArray(string[] contents)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < contents.Length; i++)
            {
                // Commas inside an element are escaped as "$c" and a null element becomes empty,
                // so ["a,b", null, "c"] gives "a$cb,,c".
                sb.Append(i > 0 ? "," : "").Append((contents[i] ?? "").Replace(",", "$c"));
            }
            return sb.ToString();
        }

        public static string[] DecodeToStringArray(string str)
        {
            if (str == null)
            {
                return null;
            }
            if (str.Length == 0)
            {
                return new string[0];
            }
            // Splits on commas and then unescapes, so "a$cb,,c" gives ["a,b","","c"]; an empty
            // string gives an empty array.
            string[] contents = str.Split(new char[] { ',' });
            for (int i = 0; i < contents.Length; i++)
            {
                contents[i] = contents[i].Replace("$c", ",");
            }
            return contents;
        }

        /// <summary>
        /// props and values are parallel, so values must be at least as long as props. Every value
        /// is stored before any listener runs, so a listener sees all new values of the batch; a
        /// name repeated in the batch keeps its last value but triggers notifications once per
        /// occurrence.
        /// </summary>
        public void HandleChange(string[] props, string[] values)
        {
            for (int i = 0; i < props.Length; i++)
            {
                if (nameToValue.ContainsKey(props[i]))
                {
                    nameToValue.Remove(props[i]);
                }
                nameToValue.Add(props[i], values[i]);
            }
            for (int i = 0; i < props.Length; i++)
            {
                if (prefsListeners.ContainsKey(props[i]))
                {
                    foreach (IPreferenceListener listener in prefsListeners[props[i]])
                    {
                        listener.PreferenceChange(props[i], values[i]);
                    }
                }
            }
        }
    }
}
