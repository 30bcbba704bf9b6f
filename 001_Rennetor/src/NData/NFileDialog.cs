/*
 * Describes a file dialog and turns its string fields into usable values. GetOperationType maps
 * Operation to the nested Type enum, and GetFilter joins descriptions and extensions into one
 * pipe-separated string.
 */
using System;
using System.Text;

namespace Rennetor.NData
{
	public class NFileDialog : NDialog
	{
		public enum Type
		{
			Open,
			Save,
			SaveAndOverwrite
		}

		public NFileDialog()
		{
			Title = "";
			StartLocation = "";
			Operation = "";

			FilterDescriptions = new string[0];
			FilterExtensions = new string[0];
			FilterNames = new string[0];
		}

		public string Title
		{ get; set; }

		public string StartLocation
		{ get; set; }

		public int FilterIndex
		{ get; set; }

		/// <summary>
		/// The getter is private, so Operation is read only through GetOperationType.
		/// </summary>
		public string Operation
		{ private get; set; }

		public string[] FilterExtensions { get; set; }

		public string[] FilterDescriptions { get; set; }

		public string[] FilterNames { get; set; }

		public Type GetOperationType()
		{
			// Matching is exact and case-sensitive; the constructor's empty Operation and any
			// other spelling fall through to the ArgumentException below.
			if (Operation.Equals("Open"))
			{
				return Type.Open;
			}
			if (Operation.Equals("Save"))
			{
				return Type.Save;
			}
			if (Operation.Equals("SaveAndOverwrite"))
			{
				return Type.SaveAndOverwrite;
			}

			throw new ArgumentException("Undefined NFileDialog operation type");
		}

		/// <summary>
		/// Walks FilterDescriptions and takes the extension at the same index, so FilterExtensions
		/// must be at least as long. Example: {"Text","All"} with {"*.txt","*.*"} gives
		/// "Text|*.txt|All|*.*", and empty arrays give "".
		/// </summary>
		public string GetFilter()
		{
			var filter = new StringBuilder();
			for (int i = 0; i < FilterDescriptions.Length; i++)
			{
				if (filter.Length != 0)
				{
					filter.Append("|");
				}

				filter.Append(FilterDescriptions[i]);
				filter.Append("|");
				filter.Append(FilterExtensions[i]);
			}

			return filter.ToString();
		}
	}
}
