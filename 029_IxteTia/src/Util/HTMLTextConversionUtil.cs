/*
 * Converts a list of NHTMLTextFormat segments, in order, into WPF Inline elements. It also reports
 * whether any segment asked for centering, and wraps both results in HTMLTextBlockData for
 * display. Colors are resolved through NWidgetToWpf using the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using Rennetor.NData;

using IxteTia.Util;
using IxteTia.Controls;

namespace IxteTia.Util
{
  public class HTMLTextBlockData
  {
    List<Inline> inlines;
    bool isCentered;

    public List<Inline> InLines { get; protected set; }
    public bool IsCenter  { get; protected set; }

    public HTMLTextBlockData(List<Inline> inlines, bool isCenter)
    {
      this.InLines =  inlines;
      this.IsCenter = isCenter;
    }
  }


  public class HtmlUtil
  {
    public static HTMLTextBlockData HTMLTextFormatToWPFInlineElements(MainWindow mainWindow,
      List<NHTMLTextFormat> textFormats)
    {
      List<Inline> inlines = new List<Inline>();
      Bold bold;
      Italic italic;
      Inline run;
      bool isCentered = false;

      foreach(NHTMLTextFormat textFormat in textFormats)
      {
        // The line break is added before the segment's text. A segment with null or empty text
        // contributes only its break.
        if(textFormat.Br)
          inlines.Add(new LineBreak());

        if(textFormat.Text != null && textFormat.Text.Length > 0)
        {
          run = new Run(textFormat.Text);

          if(textFormat.Sup)
          {
            run.BaselineAlignment = BaselineAlignment.Superscript;
            // The font size shrinks to 80 % rounded down, with a minimum of 2, so a size of 12
            // becomes 9. A segment flagged both Sup and Sub shrinks twice and ends up as
            // subscript.
            run.FontSize = Math.Max(2, Math.Floor(run.FontSize * 0.8));
          }
          if(textFormat.Sub)
          {
            run.BaselineAlignment = BaselineAlignment.Subscript;
            run.FontSize = Math.Max(2, Math.Floor(run.FontSize * 0.8));
          }
          if(textFormat.Symb)
          {
            run.FontFamily = new FontFamily("Symbol");
          }
          // Bold and Italic wrap the run, with Italic outermost when both are set. The colors
          // below are applied to that outermost element.
          if(textFormat.Bold)
          {
            bold = new Bold(run);
 
            run = bold;
          }
          if(textFormat.Italic)
          {
            italic = new Italic(run);
            run = italic;
          }
          if(textFormat.Center)
          {
            // A single centered segment centers the whole block.
            isCentered = true;
          }
          if(textFormat.BgColor != null)
          {
            run.Background = NWidgetToWpf.GetColorBrush(mainWindow, textFormat.BgColor);
          }
          if(textFormat.Color != null)
          {
            run.Foreground = NWidgetToWpf.GetColorBrush(mainWindow, textFormat.Color);
          }
          inlines.Add(run);
        }
      }
      return new HTMLTextBlockData(inlines, isCentered);
    }
  }
}
