/*
 * Builds drawable Painter objects from NPaintable model data. Create chooses the concrete painter
 * by model type; only NQualityHistogramPainter is recognized, and any other type throws
 * ArgumentException. It then copies the shared size, offset, tag and visibility into the painter.
 */
using System; 

using System.Windows.Controls;

using Rennetor.NData;

namespace IxteTia.Util
{
  public abstract class Painter
  {
    bool isClip;

    public abstract void Draw(Canvas gc);

    public bool IsClip
    {
      get { return this.isClip; }
      // Only subclasses can mark a painter as clipping.
      protected set { this.isClip = value; }
    }
    public int Width { get; set; }
    public int Height { get; set; }
    public string PaintableTag { get; set; }
    public int XRel { get; set; }
    public int YRel { get; set; }
    public bool IsVisible { get; set; }
  }

  public class PainterFactory
  {
    public static Painter Create(NPaintable np)
    {
      Painter painter;

      if (np is NQualityHistogramPainter)
      {
        painter = new QualityHistogramPainter((NQualityHistogramPainter)np);
      }
      else
      {
        throw new ArgumentException("Unknow Painter type in PaintPanel");
      }

      // These copies run after construction, so they overwrite any values the subclass constructor
      // set.
      painter.Height = np.Height;
      painter.Width = np.Width;
      painter.PaintableTag = np.PaintableTag;
      painter.IsVisible = np.IsVisible;
      painter.XRel = np.XRel;
      painter.YRel = np.YRel;

      return painter;
    }
  }
}
