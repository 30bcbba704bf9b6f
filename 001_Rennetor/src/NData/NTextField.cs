/*
 * Text field data with text, unformatted text, password and editing flags, a width, precision
 * settings and an expression completion mode stored as text. Completion starts as NONE, the
 * precision format at -1 with precision enabled, and alignment at 1.
 */
using System;

namespace Rennetor.NData {
    public class NTextField : NWidget {
        public enum ExpressionCompletionType { COMPLETION, FULL, NONE }
        public string Text { get; set; }
        public string UnformattedText { get; set; }
        public bool Password { get; set; }
        public bool ShortcutInput { get; set; }
        public bool IsEditable { get; set; }
        public bool IsEditableStateEditable { get; set; }
        public int Width { get; set; }
        public string ExpressionCompletion { get; set; }
        public bool HasTriggerListener { get; set; }
        public int PrecisionFormat { get; set; }
        public bool PrecisionEnabled { get; set; }
        public int TextAlignment { get; set; }
        
        public NTextField() {
            ExpressionCompletion = "NONE";
            PrecisionFormat = -1;
            PrecisionEnabled = true;
            TextAlignment = 1;
        }
        
        /// <summary>
        /// Parses ExpressionCompletion ignoring case, so "full" gives FULL. Null or any other text
        /// throws.
        /// </summary>
        public ExpressionCompletionType GetExpressionCompletionType() {
            return (ExpressionCompletionType)Enum.Parse(typeof(ExpressionCompletionType), ExpressionCompletion, true);
        }
    }
}
