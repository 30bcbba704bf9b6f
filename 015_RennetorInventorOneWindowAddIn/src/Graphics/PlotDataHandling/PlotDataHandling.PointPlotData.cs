/*
 * Holds a point set as flat coordinates, a render style and per-point label arrays, built only
 * from an array. CreateData throws NotSupportedException, so it cannot be made from text.
 * DisplayNames and RennetorLabels stay null until assigned, for example by
 * GeomPlotData.MapEntities.
 */
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Inventor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
	class PointPlotData : IPlotData
	{
		#region IPlotData Members
		public List<double> Coordinates { get; set; }
		public Dictionary<string, List<double>> Data { get; set; }

		public List<int> Elements { get; set; }
		public bool Selectable { get; set; }
		public string[] DisplayNames { get; set; }
		public PointRenderStyleEnum PointRenderStyle { get; set; }
		public string[] RennetorLabels { get; set; }

		public IPlotData CreateData(string[] lines)
		{
			throw new NotSupportedException();
		}
		#endregion

		CultureInfo m_cultureInformation = new CultureInfo("en-US");
		public PointPlotData(double[] coordinates, Dictionary<string, List<double>> data = null, PointRenderStyleEnum pointRenderStyle = PointRenderStyleEnum.kCrossPointRenderStyle, bool selectable = false)
		{
			PointRenderStyle = pointRenderStyle;
			Coordinates = new List<double>(coordinates);
			Selectable = selectable;
			Data = data;
		}
	}
}
