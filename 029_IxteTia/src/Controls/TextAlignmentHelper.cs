using System.Windows;

namespace IxteTia.Controls
{
    /// <summary>
    /// The server's text alignment codes: 1 left, 2 center, 3 right.
    /// </summary>
    public static class TextAlignmentHelper
    {
        public static TextAlignment getAlignment(int alignment)
        {
            switch (alignment)
            {
                case 2:
                    return TextAlignment.Center;
                case 3:
                    return TextAlignment.Right;
                default:
                    return TextAlignment.Left;
            }
        }
    }
}
