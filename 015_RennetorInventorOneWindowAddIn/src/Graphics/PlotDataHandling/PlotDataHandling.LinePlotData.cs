/*
 * Holds line geometry as flat x,y,z coordinates, element indices and named per-vertex data lists.
 * It is built either directly from sequences or by parsing a text block split by "%" header lines.
 * The string constructor uses ReadLineData2, which dispatches on headers and hands each section to
 * a PlotDataSet reader; ReadLineData is a separate sequential parser for a fixed section order.
 * Parse errors are shown in a message box instead of being thrown, which can leave the lists
 * partly filled.
 */
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace  Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
	class LinePlotData : IPlotData
	{
		public List<double> Coordinates { get; set; }

		public List<double> Normals { get; set; }

		public Dictionary<string, List<double>> Data { get; set; }

		public List<int> Elements { get; set; }
		public List<int> StripLengths { get; set; }
		public bool Selectable { get; set; }
		public string DisplayName { get; set; }

		private bool m_useIndicies = true;
		public bool UseIndicies
		{
			get { return m_useIndicies; }
			set { m_useIndicies = value; }
		}

		private bool m_isLineStrips = false;
		public bool IsLineStrips
		{
			get { return m_isLineStrips; }
			set { m_isLineStrips = value; }
		}

		public string RennetorLabel { get; set; }

		/// <summary>
		/// A fixed en-US culture makes numbers parse with a dot as the decimal separator whatever
		/// the system locale.
		/// </summary>
		CultureInfo m_cultureInformation = new CultureInfo("en-US");


		#region IPlotData Members

		public LinePlotData(string[] lines)
		{
			DisplayName = string.Empty;
			ReadLineData2(lines);
		}

		/// <summary>
		/// Copies both sequences into new lists. Data stays null when no dictionary is passed.
		/// </summary>
		public LinePlotData(System.Collections.Generic.IEnumerable<double> coordinates, System.Collections.Generic.IEnumerable<int> indicies, Dictionary<string, List<double>> data = null, bool selectable = false)
		{
			DisplayName = string.Empty;
			Coordinates = new List<double>(coordinates);
			Elements = new List<int>(indicies);
			if (data != null)
				Data = data;
			Selectable = selectable;
		}

		public IPlotData CreateData(string[] lines)
		{
			return new LinePlotData(lines);
		}

		/// <summary>
		/// Each reader receives n by ref, so it can move the loop past the lines it consumes. A
		/// repeated data header name makes Dictionary.Add throw, and the error is caught and shown.
		/// </summary>
		public void ReadLineData2(string[] lines)
		{
			Coordinates = new List<double>();
			Data = new Dictionary<string, List<double>>();

			try
			{
				for (int n = 0; n < lines.Length; n++)
				{
					if (lines[n].StartsWith("% Data ("))
					{
						// The key is the text between the first "(" and the last ")", so "% Data
						// (RGB)" gives "RGB".
						int start = lines[n].IndexOf("(") + 1, end = lines[n].LastIndexOf(")");
						string dataType = lines[n].Substring(start, end - start);
						Data.Add(dataType, PlotDataSet.ReadDataValues(lines, ref n, m_cultureInformation));
						continue;
					}
					switch (lines[n])
					{
						case "% Coordinates":
							Coordinates = (PlotDataSet.ReadCoordinates(lines, ref n, m_cultureInformation));
							break;
						case "% Elements (lines)":
							Elements = (PlotDataSet.ReadElementIndexes(lines, ref n, m_cultureInformation));
							break;
						default:
							break;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}


		}

		/// <summary>
		/// The sections must come in this order: "x,y,z" coordinate lines up to "% Elements
		/// (lines)", then element pairs "a,b" up to a "% Data" header, then optional Streamline
		/// integers. After those, the first field of every remaining non-header line goes into
		/// "Color".
		/// </summary>
		public void ReadLineData(string[] lines)
		{
			Coordinates = new List<double>();
			Data = new Dictionary<string, List<double>>();
			Elements = new List<int>();

			try
			{
				int ind = 0;
				int n = 0;
				string currentLine;

				for (n = 0; n < lines.Length; n++)
				{
					currentLine = lines[n];
					ind = n;
					if (currentLine.Equals("% Elements (lines)"))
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

				for (n = ind + 1; n < lines.Length; n++)
				{
					currentLine = lines[n];
					ind = n;
					if (currentLine.StartsWith("% Data"))
						break;
					if (currentLine.StartsWith("%"))
						continue;

					string[] elemStrings = currentLine.Split(new char[] { ',' });
					int a = int.Parse(elemStrings[0], m_cultureInformation);
					int b = int.Parse(elemStrings[1], m_cultureInformation);
					Elements.Add(a);
					Elements.Add(b);
				}

				// ind still points at the header line that ended the element loop.
				if (lines[ind].Equals("% Data (Streamline)"))
				{
					Data.Add("StreamLines", new List<double>());
					ind++;
					for (n = ind; n < lines.Length; n++)
					{
						currentLine = lines[n];
						ind = n;

						if (currentLine.StartsWith("% Data"))
							break;

						if (currentLine.StartsWith("%"))
							continue;

						int streamLine = int.Parse(currentLine, m_cultureInformation);
						Data["StreamLines"].Add((double)streamLine);
					}
				}

				int index = 1;
				Data.Add("Color", new List<double>());
				for (n = ind + 1; n < lines.Length; n++)
				{
					string currdataline = lines[n];

					if (currdataline.StartsWith("%"))
						continue;
					string[] datastr = currdataline.Split(new char[] { ',' });
					double scale = double.Parse(datastr[0], m_cultureInformation);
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
