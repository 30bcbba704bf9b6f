/*
 * Parses scalar point data from text in fixed order. Comma-separated coordinate lines run until "%
 * Elements (points)". Single-number size values run from the first "% Data" header up to "% Data
 * (Color)", and colour values follow into Data["Color"]. The array constructor sets only
 * Coordinates and Data, so ScalarSizeValues stays null. Parse errors are shown in a message box,
 * and the lists keep whatever was read before the failure.
 */
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace  Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
	class ScalarPlotData : IPlotData
	{


		#region IPlotData Members

		public List<double> Coordinates { get; set; }
		public List<int> Elements { get; set; }
		public List<double> ScalarSizeValues { get; private set; }
		public Dictionary<string, List<double>> Data { get; set; }
		public double CometTailScale { get; set; }

		CultureInfo m_cultureInformation = new CultureInfo("en-US");

		public ScalarPlotData(string[] lines)
		{
			ReadScalarsData(lines);
		}

		public ScalarPlotData(double[] coordinates, Dictionary<string, List<double>> data = null)
		{
			Coordinates = new List<double>(coordinates);
			Data = data;
		}

		public IPlotData CreateData(string[] lines)
		{
			return new ScalarPlotData(lines);
		}

		public void ReadScalarsData(string[] lines)
		{
			Coordinates = new List<double>();
			Data = new Dictionary<string, List<double>>();
			ScalarSizeValues = new List<double>();

			try
			{
				int ind = 0;
				int n = 0;
				string currentLine;

				for (n = 0; n < lines.Length; n++)
				{
					currentLine = lines[n];
					ind = n;
					if (currentLine.Equals("% Elements (points)"))
						break;
					if (currentLine.StartsWith("%"))
						continue;
					string[] coorStrings = currentLine.Split(new char[] { ',' });
					double x = double.Parse(coorStrings[0], m_cultureInformation);
					double y = double.Parse(coorStrings[1], m_cultureInformation);
					double z = double.Parse(coorStrings[2], m_cultureInformation);
					Coordinates.Add(x);
					Coordinates.Add(y);
					Coordinates.Add(z);

				}

				// Skips the element section. ind is set one before the "% Data" header, so the
				// next loop starts on that header and passes over it as a "%" line.
				for (n = ind + 1; n < lines.Length; n++)
				{
					currentLine = lines[n];

					if (currentLine.StartsWith("% Data"))
					{
						ind = n - 1;
						break;
					}
				}

				for (n = ind + 1; n < lines.Length; n++)
				{
					currentLine = lines[n];
					ind = n;
					if (currentLine.StartsWith("% Data (Color)"))
						break;
					if (currentLine.StartsWith("%"))
						continue;
					// Each scalar line holds one number with no commas.
					double scale = double.Parse(currentLine, m_cultureInformation);
					ScalarSizeValues.Add(scale);
				}

				int index = 1;
				Data.Add("Color", new List<double>());
				for (n = ind + 1; n < lines.Length; n++)
				{
					string currdataline = lines[n];

					if (currdataline.StartsWith("%"))
						continue;
					double scale = double.Parse(currdataline, m_cultureInformation);
					Data["Color"].Add(scale);
					index++;
				}


			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}


		}

		#endregion
	}
}
