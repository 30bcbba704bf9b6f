// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.Colors: an index or RGB colour.
// Written from the callers in this repository.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByColor = 194, ByAci = 195 }

    public sealed class Color
    {
        private Color() { }

        public short ColorIndex { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            return new Color { ColorIndex = colorIndex };
        }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            return new Color { Red = red, Green = green, Blue = blue };
        }
    }
}
