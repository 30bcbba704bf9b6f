/*
 * Settings for an equation label widget: the equation text, encoding flags, size, and logging and
 * error display options.
 */
namespace Rennetor.NData
{
    public class NEquationLabel : NWidget
    {

        public NEquationLabel()
        {
            // Width and Height start at -1 rather than the default 0.
            Width = -1;
            Height = -1;
            VisualizeError = false;
        }

        public string Equation { get; set; }

        public bool Wysiwyg { get; set; }

        public bool LatexEncoding { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
        
     
        public bool IsLoggingEnabled { get; set; }
       
        public bool VisualizeError { get; set; }
    }
}
