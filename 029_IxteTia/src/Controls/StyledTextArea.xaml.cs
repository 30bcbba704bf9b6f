/*
 * Shows editable text in a RichTextBox and colours it paragraph by paragraph, using tag and symbol
 * lists that are read once from docformat.xml into static dictionaries shared by every instance.
 * Setting Text rebuilds the document with one paragraph per line and styles each one. Typing
 * restyles only the paragraphs that were touched. Losing focus writes the flattened document back
 * into Text so that two-way bindings receive it. The ignoreTextChanges flag blocks the TextChanged
 * events raised by these rebuilds and formatting passes, so styling does not run inside itself.
 * StyleContext picks which tag or symbol list applies, and the optional thumb resizes the control
 * vertically.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

using System.Xml;

using Rennetor.Util;

namespace IxteTia.Controls
{
    /// <summary>
    /// A control consisting of a rich text box and an optional 
    /// resize thumb.
    /// The rich text box applies syntax highlighting based on
    /// information in an XML file (docformat.xml).
    /// </summary>
    public partial class StyledTextArea : UserControl
    {
        public static readonly DependencyProperty IsResizerVisibleProperty =
            DependencyProperty.Register("IsResizerVisible", typeof(bool),
            typeof(StyledTextArea),
            new FrameworkPropertyMetadata(false,
                ResizerVisibility_Changed));

        public StyledTextArea()
        {
            InitializeComponent();
            // The dictionaries are static, so only the first instance parses the file and later
            // instances reuse the loaded lists.
            if (styleTags == null)
            {
                InitStyleInfo();
            }
            TextAreaBox.LostFocus += TextAreaBox_LostFocus;
        }

        /// <summary>
        /// Reads the file in one forward pass. Each StyleContext or SymbolContext start element
        /// opens a new id list, each StyleElement or SymbolElement adds its id attribute to the
        /// open list, and the closing element files the list under the context id. A context id
        /// that appears twice makes Dictionary.Add throw.
        /// </summary>
        private void InitStyleInfo()
        {
            styleTags = new Dictionary<string, List<string>>();
            symbolTags = new Dictionary<string, List<string>>();
            string path = SystemUtil.GetResourcesRoot() + "\\docformat.xml";
            Uri uri = new Uri(path, UriKind.Absolute);
            using (XmlReader reader = XmlReader.Create(uri.ToString()))
            {
                string styleContextId = null;
                List<string> styleElements = null;
                string symbolContextId = null;
                List<string> symbolElements = null;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "StyleContext")
                            {
                                styleElements = new List<string>();
                                styleContextId = reader.GetAttribute("id");
                            }
                            else if (reader.Name == "StyleElement")
                            {
                                string id = reader.GetAttribute("id");
                                styleElements.Add(id);
                            }
                            else if (reader.Name == "SymbolContext")
                            {
                                symbolElements = new List<string>();
                                symbolContextId = reader.GetAttribute("id");
                            }
                            else if (reader.Name == "SymbolElement")
                            {
                                string id = reader.GetAttribute("id");
                                symbolElements.Add(id);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "StyleContext")
                            {
                                styleTags.Add(styleContextId, styleElements);
                                styleElements = null;
                                styleContextId = null;
                            }
                            else if (reader.Name == "SymbolContext")
                            {
                                symbolTags.Add(symbolContextId, symbolElements);
                                symbolElements = null;
                                symbolContextId = null;
                            }
                            break;
                    }
                }
            }
        }

        public bool IsResizerVisible
        {
            get { return (bool)GetValue(IsResizerVisibleProperty); }
            set { SetValue(IsResizerVisibleProperty, value); }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the thumb keeps its layout space whether it is shown or
        /// not.
        /// </summary>
        private static void ResizerVisibility_Changed(
            DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            StyledTextArea sta = source as StyledTextArea;
            if ((bool)e.NewValue)
            {
                sta.Resizer.Visibility = Visibility.Visible;
            }
            else
            {
                sta.Resizer.Visibility = Visibility.Hidden;
            }
        }

        public string StyleContext
        {
            get;
            set;
        }

        private bool ignoreTextChanges;
        
        // Use a FrameworkPropertyMetadata to get BindsTwoWayByDefault = true
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string),
            typeof(StyledTextArea),
            new FrameworkPropertyMetadata(null,
                Text_Changed) { BindsTwoWayByDefault = true });

        public string Text
        {
            get {
                return (string)GetValue(TextProperty);
            }

            set {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// A null value leaves the document empty. StringReader.ReadLine splits on \r\n, \n or \r,
        /// so each source line becomes its own Paragraph. The flag stays set until the finally
        /// block, so the TextChanged events raised by clearing, adding and styling are ignored even
        /// when styling throws.
        /// </summary>
        static void Text_Changed(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            StyledTextArea sta = source as StyledTextArea;
            FlowDocument doc = sta.TextAreaBox.Document;
            sta.ignoreTextChanges = true;
            try
            {
                doc.Blocks.Clear();
                string entireText = (string)e.NewValue;
                if (entireText != null)
                {
                    using (StringReader reader = new StringReader(entireText))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            Paragraph p = new Paragraph(new Run(line));
                            doc.Blocks.Add(p);
                            sta.StyleParagraph(p);
                        }
                    }
                }
            }
            finally
            {
                sta.ignoreTextChanges = false;
            }
        }

        /// <summary>
        /// Setting Text here calls Text_Changed whenever the value differs from the current one,
        /// which rebuilds the document from the joined text and restyles every line.
        /// </summary>
        private void TextAreaBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Get the new text
            TextRange range = new TextRange(TextAreaBox.Document.ContentStart,
                                            TextAreaBox.Document.ContentEnd);

            // Trigger the TextProperty binding to be updated
            Text = range.Text;
            base.OnLostFocus(e);
        }


        /// <summary>
        /// Context id mapped to the ids allowed in that context. The values are filled by
        /// InitStyleInfo and only read afterwards.
        /// </summary>
        private static Dictionary<string, List<string>> styleTags;
        private static Dictionary<string, List<string>> symbolTags;

        /// <summary>
        /// Styles the paragraph
        /// </summary>
        /// <param name="p"></param>
        private void StyleParagraph(Paragraph p)
        {
            // ClearAllProperties removes earlier formatting, so text that is no longer a tag or
            // symbol falls back to plain style.
            TextRange entireRange = new TextRange(p.ContentStart, p.ContentEnd);
            entireRange.ClearAllProperties();
            List<int> runOffsets = new List<int>();
            int totalOffset = 0;
            // runOffsets holds the running character total at the end of each inline. For runs
            // "ab" and "cd" it is [2, 4]. GetPosWithExtraOffsetForRuns uses it to turn character
            // indexes into TextPointer symbol offsets.
            foreach (Inline i in p.Inlines)
            {
                TextRange tr = new TextRange(i.ContentStart, i.ContentEnd);
                totalOffset += tr.Text.Length;
                runOffsets.Add(totalOffset);
            }

            // Both brushes must be resolvable from this control, because FindResource throws when
            // a key is not found.
            Brush symbolColor = (Brush)FindResource("SymbolColor");
            Brush tagColor = (Brush)FindResource("TagColor");

            // A context listed in styleTags also gets symbol styling outside its tags when it is
            // in symbolTags too. A symbol-only context gets only symbol styling. A context in
            // neither list stays cleared.
            List<StyleInfo> styleInfoList = null;
            if (styleTags.ContainsKey(StyleContext))
            {
                // The starting offset of 1 skips the opening tag of the first Run, which counts as
                // one symbol after the paragraph's ContentStart.
                styleInfoList = GetStylesForString(entireRange.Text, 1, runOffsets);
            }
            else if (symbolTags.ContainsKey(StyleContext))
            {
                styleInfoList = GetSymbolStylesForString(entireRange.Text, 1, runOffsets);
            }

            if (styleInfoList == null)
            {
                return;
            }

            // Applying a property can split runs and insert element tags, which shifts the symbol
            // offsets after the range. Working from the last range back keeps the offsets of
            // earlier entries in the list valid.
            for (int i = styleInfoList.Count - 1; i >= 0; i--)
            {
                TextRange tr = new TextRange(
                    p.ContentStart.GetPositionAtOffset(styleInfoList[i].Start, LogicalDirection.Forward),
                    p.ContentStart.GetPositionAtOffset(styleInfoList[i].End, LogicalDirection.Backward));
                switch (styleInfoList[i].Type)
                {
                    case StyleType.Symbol:
                        tr.ApplyPropertyValue(Control.FontStyleProperty, FontStyles.Italic);
                        tr.ApplyPropertyValue(Control.ForegroundProperty, symbolColor);
                        break;
                    case StyleType.Tag:
                        tr.ApplyPropertyValue(Control.ForegroundProperty, tagColor);
                        break;
                    case StyleType.Content:
                        tr.ApplyPropertyValue(Control.FontWeightProperty, FontWeights.Bold);
                        break;
                }
            }
        }


        /// <summary>
        /// Finds each opening tag, styles it as Tag, then looks for the matching closing tag in the
        /// rest of the line. Text between the two goes to GetStylesForTagContent, and text before
        /// an opening tag is scanned for symbols. offset follows the character position of str
        /// within the line, plus the initial 1. Example with id b and line "&lt;b&gt;xy&lt;/b&gt;":
        /// the opening tag gives Tag [1,4], the content "xy" gives Content [4,6], the closing tag
        /// gives Tag [6,10], and the empty remainder ends the loop.
        /// </summary>
        private List<StyleInfo> GetStylesForString(string str, int offset, List<int> runOffsets)
        {
            List<StyleInfo> retVal = new List<StyleInfo>();
            string pattern = "<(" + string.Join("|", styleTags[StyleContext]) + ")>";
            while (true)
            {
                Match m = Regex.Match(str, pattern);
                if (!m.Success)
                {
                    if (symbolTags.ContainsKey(StyleContext))
                    {
                        retVal.AddRange(GetSymbolStylesForString(str, offset, runOffsets));
                    }
                    return retVal;
                }
                if (m.Index > 0 && symbolTags.ContainsKey(StyleContext))
                {
                    retVal.AddRange(GetSymbolStylesForString(
                        str.Substring(0, m.Index), offset, runOffsets));
                }
                int start = GetPosWithExtraOffsetForRuns(offset + m.Index, runOffsets);
                int end = GetPosWithExtraOffsetForRuns(offset + m.Index + m.Length, runOffsets);
                retVal.Add(new StyleInfo(start, end, StyleType.Tag));
                str = str.Substring(m.Index + m.Length);
                offset += m.Index + m.Length;

                // Group 1 is the tag id just matched, so only the same name closes it.
                Match m2 = Regex.Match(str, "</" + m.Groups[1].Value + ">");
                if (!m2.Success)
                {
                    // With no closing tag the loop ends, and the call after the loop scans the
                    // text that follows the opening tag from the start again.
                    break;
                }
                if (m2.Index > 0)
                {
                    retVal.AddRange(GetStylesForTagContent(str.Substring(0, m2.Index),
                                                           offset, runOffsets));
                }
                start = GetPosWithExtraOffsetForRuns(offset + m2.Index, runOffsets);
                end = GetPosWithExtraOffsetForRuns(offset + m2.Index + m2.Length, runOffsets);
                retVal.Add(new StyleInfo(start, end, StyleType.Tag));
                str = str.Substring(m2.Index + m2.Length);
                offset += m2.Index + m2.Length;
            }
            retVal.AddRange(GetStylesForString(str, offset, runOffsets));
            return retVal;
        }

        /// <summary>
        /// Inside a tag pair, the text between any nested opening or closing tags becomes Content,
        /// which is shown bold, and the nested tags themselves become Tag. pos marks the end of the
        /// last match within str.
        /// </summary>
        private List<StyleInfo> GetStylesForTagContent(string str, int offset,
                                                       List<int> runOffsets)
        {
            List<StyleInfo> retVal = new List<StyleInfo>();
            string pattern = "</?(" + string.Join("|", styleTags[StyleContext]) + ")>";

            // Find the next tagName occurance
            int pos = 0;

            foreach (Match m in Regex.Matches(str, pattern))
            {
                if (m.Index > pos)
                {
                    int start = GetPosWithExtraOffsetForRuns(offset + pos, runOffsets);
                    int end = GetPosWithExtraOffsetForRuns(offset + m.Index, runOffsets);
                    retVal.Add(new StyleInfo(start, end, StyleType.Content));
                }
                int tagStart = GetPosWithExtraOffsetForRuns(offset + m.Index, runOffsets);
                int tagEnd = GetPosWithExtraOffsetForRuns(offset + m.Index + m.Length, runOffsets);
                retVal.Add(new StyleInfo(tagStart, tagEnd, StyleType.Tag));
                pos = m.Index + m.Length;
            }
            // Handles the text after the last nested tag. The test needs at least one character
            // left after pos.
            if (pos < str.Length)
            {
                int start = GetPosWithExtraOffsetForRuns(offset + pos, runOffsets);
                int end = GetPosWithExtraOffsetForRuns(offset + str.Length, runOffsets);
                retVal.Add(new StyleInfo(start, end, StyleType.Content));
            }

            return retVal;
        }
        
        private List<StyleInfo> GetSymbolStylesForString(string str, int offset,
                                                         List<int> runOffsets)
        {
            List<StyleInfo> retVal = new List<StyleInfo>();
            // Matches a backslash followed by one of the context's symbol ids that ends at a word
            // boundary, so a longer word that only starts with an id does not match.
            string pattern = "\\\\(" + string.Join("|", symbolTags[StyleContext]) + ")\\b";
            foreach (Match m in Regex.Matches(str, pattern))
            {
                int start = GetPosWithExtraOffsetForRuns(offset + m.Index, runOffsets);
                int end = GetPosWithExtraOffsetForRuns(offset + m.Index + m.Length, runOffsets);
                retVal.Add(new StyleInfo(start, end, StyleType.Symbol));
            }
            return retVal;
        }

        /// <summary>
        /// A TextPointer offset counts each Run's start and end element as one symbol, so every run
        /// boundary passed adds 2. Example with runOffsets [2, 4] and the 'd' in "ab|cd": pos 1+3=4
        /// is greater than 2 but not greater than 4, which gives 4+2=6. Symbols 0 to 6 are: Run
        /// start, a, b, Run end, Run start, c, d, so offset 6 is just before 'd'.
        /// </summary>
        private int GetPosWithExtraOffsetForRuns(int pos, List<int> runOffsets)
        {
            int extraOffset = 0;
            foreach (int n in runOffsets)
            {
                if (pos <= n)
                {
                    break;
                }
                extraOffset += 2;
            }
            return extraOffset + pos;
        }

        private void TextBoxThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // When MinHeight is unset or 0, the floor is 40. Example: ActualHeight 100 dragged up
            // by 80 gives Math.Max(40, 20) = 40.
            double minHeight = double.IsNaN(MinHeight) || MinHeight == 0
                                   ? 40 : MinHeight;
            Height = Math.Max(minHeight, ActualHeight + e.VerticalChange);
        }

        private void TextAreaBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ignoreTextChanges)
            {
                return;
            }
            ignoreTextChanges = true;
            try
            {
                TextPointer contentStart = TextAreaBox.Document.ContentStart;
                HashSet<Paragraph> touchedParagraphs = new HashSet<Paragraph>();
                foreach (TextChange change in e.Changes)
                {
                    // Only the paragraph that contains each change's start offset is restyled, and
                    // the set makes sure no paragraph is styled twice in one event.
                    Paragraph p = contentStart.GetPositionAtOffset(change.Offset).Paragraph;
                    if (p != null && !touchedParagraphs.Contains(p))
                    {
                        touchedParagraphs.Add(p);
                        StyleParagraph(p);
                    }
                }
            }
            finally
            {
                ignoreTextChanges = false;
            }
        }

        public void InsertText(string text)
        {
            // Clearing the selection first makes the inserted text replace it.
            TextAreaBox.Selection.Text = "";
            TextAreaBox.CaretPosition.InsertTextInRun(text);
        }

        // Be able to replace empty selection
        public void EncloseText(string before, string after)
        {
            string sel = TextAreaBox.Selection.Text;
            TextAreaBox.Selection.Text = "";
            if (sel.Length == 0)
            {
                // No selection text
                TextAreaBox.CaretPosition.InsertTextInRun(before);
                // A pointer with backward gravity stays to the left of text inserted at its own
                // position, so after `after` is inserted the caret goes back between the two
                // strings. Example: "<b>" and "</b>" leave "<b>|</b>".
                TextPointer p = TextAreaBox.CaretPosition.GetPositionAtOffset(
                    0, LogicalDirection.Backward);
                TextAreaBox.CaretPosition.InsertTextInRun(after);

                TextAreaBox.CaretPosition = p;
            }
            else
            {
                // Have a selection, overwrite it
                TextAreaBox.CaretPosition.InsertTextInRun(before + sel + after);
            }
        }
    }

    /// <summary>
    /// Start and End are symbol offsets from the paragraph's ContentStart, already adjusted for run
    /// boundaries, and Type chooses the formatting that StyleParagraph applies.
    /// </summary>
    internal struct StyleInfo
    {
        public int Start;
        public int End;
        public StyleType Type;

        public StyleInfo(int start, int end, StyleType type)
        {
            Start = start;
            End = end;
            Type = type;
        }
    }
}
