/*
 * Holds plot data as flat coordinate and element lists plus named data series, each a list of
 * doubles under a string key.
 */
using System.Collections.Generic;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling
{
    public interface IPlotData
    {
        List<double> Coordinates { get; set; }

        Dictionary<string, List<double>> Data { get; set; }

        List<int> Elements { get; set; }
    }
}
