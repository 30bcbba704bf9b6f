/*
 * Colour data holding red, green, blue and alpha channels plus an optional system colour type
 * name. SystemColorType turns that name into an enumeration value, and ToString writes the
 * channels as two text lines.
 */
using System;
using System.Text;

namespace Rennetor.NData {

    public class NColor {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public int Alpha { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }

        public override string ToString() {
            StringBuilder b = new StringBuilder();
            b.Append("RGB : ").Append(Red).Append(", ").Append(Green).Append(", ").Append(Blue).Append("\n");
            b.Append("Alpha: ").Append(Alpha).Append("\n");
            return b.ToString();
        }

        public enum SystemType { LIST_BACKGROUND, TEXT_FOREGROUND, TEXT_DISABLED_FOREGROUND, NULL }

        /// <summary>
        /// A null Type yields NULL. Any other text must name a SystemType member, ignoring case:
        /// for example "list_background" gives LIST_BACKGROUND. Otherwise Enum.Parse throws.
        /// </summary>
        public SystemType SystemColorType() {
            if (Type == null) {
                return SystemType.NULL;
            }
            return (SystemType)Enum.Parse(typeof(SystemType), Type, true);
        }
    }
}
