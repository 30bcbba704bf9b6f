/*
 * Keeps an in-memory, ordered list of parameter names for each CAD file path, and adds small
 * helpers that split file paths and format numbers. Each list operation looks up the dictionary by
 * the exact path string, so one file written as two different path strings gets two separate
 * lists. Retrieve and Add create an entry on first use, while Remove and Clear leave unknown paths
 * alone. Calling Copy and then Clear moves a list to a new path, and the old key stays with an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rennetor.SolidEdgeAddIn.CADParameters
{
	public class CADParameterHandler : IParameterListHandler
	{
		/// <summary>
		/// Values are live lists: callers of RetrieveParameterList, and callers of
		/// SaveParameterNameList for a new key, hold the same instances stored here.
		/// </summary>
		protected Dictionary<string, List<string>> _ParameterListDictionary; // Contains the full list of CAD parameters for every CAD-file we have been in.

		public class ParameterWrapper : IEquatable<ParameterWrapper>
		{
			private string name;
			public string Name
			{
				get { return this.name; }
				set { this.name = value; }
			}
			private string value;
			public string Value
			{
				get { return this.value; }
				set { this.value = value; }
			}
			private string unit;
			public string Unit
			{
				get { return this.unit; }
				set { this.unit = value; }
			}
			private string type;
			public string Type
			{
				get { return this.type; }
				set { this.type = value; }
			}
			private string formula;
			public string Formula
			{
				get { return this.formula; }
				set { this.formula = value; }
			}
			private int unitFamilyType;
			public int UnitFamilyType
			{
				get { return unitFamilyType; }
				set { unitFamilyType = value; }
			}
			private int unitType;
			public int UnitType
			{
				get { return unitType; }
				set { unitType = value; }
			}

			/// <summary>
			/// Equality looks at Name only, so two wrappers with different values or units still
			/// count as equal, for example in List.Contains.
			/// </summary>
			public bool Equals(ParameterWrapper x)
			{
				return this.Name == x.Name;
			}

			public ParameterWrapper(string name, string value, string unit, string type, string formula, int unitFamilyType, int unitType) 
			{
				this.name = name;
				this.value = value;
				this.unit = unit;
				this.type = type;
				this.formula = formula;
				this.unitFamilyType = unitFamilyType;
				this.unitType = unitType;
			}
		}

		public CADParameterHandler()
		{
			this._ParameterListDictionary = new Dictionary<string, List<string>>();
		}

		public void RemoveFromParameterList(string cadPathFileName, string parameterName)
		{
			if(_ParameterListDictionary.ContainsKey(cadPathFileName))
			{
				if(_ParameterListDictionary[cadPathFileName] != null)
				{
					// List.Remove drops only the first match, so a name added twice by
					// AddToParameterList is still listed once.
					_ParameterListDictionary[cadPathFileName].Remove(parameterName);
				}
			}
		}

		/// <summary>
		/// Order matters and strings compare ordinally, so [a, b] and [b, a] are unequal.
		/// </summary>
		public bool ParameterListEquals(List<string> list1, List<string> list2)
		{
			if(list1.Count != list2.Count)
			{
				return false;
			}
			else
			{
				int len=list1.Count;
				for(int i=0; i<len; ++i)
				{
					if(list1[i] != list2[i])
					{
						return false;
					}
				}
				return true;
			}
		}

		public void CopyParameterList(string oldPathFileName, string newPathFileName)
		{
			if(!this._ParameterListDictionary.ContainsKey(oldPathFileName))
			{
				this._ParameterListDictionary[newPathFileName] = new List<string>();
			}
			else
			{
				// A fresh list is built, so later edits to either path's list do not show in the
				// other; any existing list for the new path is replaced.
				this._ParameterListDictionary[newPathFileName] = new List<string>(this._ParameterListDictionary[oldPathFileName]);
			}
		}

		public void SaveParameterNameList(List<string> newParameterList, string cadPathFileName)
		{
			if (!this._ParameterListDictionary.ContainsKey(cadPathFileName))
			{
				// For a new key the caller's own list object is stored, so changes the caller
				// makes to it later show up here.
				this._ParameterListDictionary.Add(cadPathFileName, newParameterList);
			}
			else
			{
				// For a known key the stored list is refilled in place, keeping the instance that
				// earlier RetrieveParameterList callers hold.
				this._ParameterListDictionary[cadPathFileName].Clear();
				this._ParameterListDictionary[cadPathFileName].AddRange(newParameterList);
			}
		}

		public void AddToParameterList(string cadPathFileName, string parameterName)
		{
			if (!this._ParameterListDictionary.ContainsKey(cadPathFileName))
			{
				List<string> parameterNameList = new List<string>();
				parameterNameList.Add(parameterName);
				this._ParameterListDictionary.Add(cadPathFileName, parameterNameList);
			}
			else
			{
				this._ParameterListDictionary[cadPathFileName].Add(parameterName);
			}
		}

		public List<string> RetrieveParameterList(string cadPathFileName)
		{
			if (!this._ParameterListDictionary.ContainsKey(cadPathFileName))
			{
				// An unknown path gets an empty list registered here, so whatever the caller adds
				// to the returned list lands in the dictionary.
				List<string> parameterNameList = new List<string>();
				this._ParameterListDictionary.Add(cadPathFileName, parameterNameList);
				return parameterNameList;
			}
			else
			{
				return this._ParameterListDictionary[cadPathFileName];
			}
		}

		/// <summary>
		/// This function could use a lot of improvement but the purpose now is to "machineify"
		/// a parameter value for Rennetor. The current string is very limited and does not
		/// handle all values. Insert improved functionality as needed.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="precision"></param>
		/// <returns></returns>
		public static string CreateValueString(double value, int precision = 2)
		{
			// Make a machine readable format string, with the defined precision
			string machFormat = "{0:0.";
			// Precision 2 builds "{0:0.00}", so 3.14159 becomes "3.14"; string.Format uses the
			// current culture, so the separator may be a comma.
			for (int i = 0; i < precision; i++)
			{
				machFormat = machFormat + "0";
			}
			machFormat = machFormat + '}';

			return string.Format(machFormat, value);
		}

		public string GetFullCADFileName(string pathFileName)
		{
			string ext;
			string fileName = GetCADFileName(pathFileName, out ext);
			// Example: C:\parts\bracket.par gives bracket and par, which are joined again as
			// bracket.par.
			return fileName + '.' + ext;
		}

		public string GetCADFileName(string pathFileName)
		{
			string fileName = "";
			int startIdx = pathFileName.LastIndexOf(@"\");
			int endIdx = pathFileName.LastIndexOf(".");
			// Both a backslash and a dot are needed; a path with only forward slashes, or with no
			// dot, yields an empty string.
			if (startIdx != -1 && endIdx != -1)
			{
				fileName = pathFileName.Substring(startIdx + 1, endIdx - startIdx - 1);
			}
			return fileName;
		}

		public string GetFileNameWithExtension(string fullPathFileName)
		{
			// Search for the family name of the component file
			int startIdx = fullPathFileName.LastIndexOf(@"\");
			if (startIdx != -1)
			{
				return fullPathFileName.Substring(startIdx + 1);
			}
			// No backslash, so try forward slash
			startIdx = fullPathFileName.LastIndexOf(@"/");
			if (startIdx != -1)
			{
				return fullPathFileName.Substring(startIdx + 1);
			}
			// Something is wrong. Return input
			return fullPathFileName;
		}

		public string GetCADFileName(string pathFileName, out string ext)
		{
			string fileName = "";
			int startIdx = pathFileName.LastIndexOf(@"\");
			int endIdx = pathFileName.LastIndexOf(".");
			if (startIdx != -1 && endIdx != -1)
			{
				fileName = pathFileName.Substring(startIdx + 1, endIdx - startIdx - 1);
			}
			// The extension is set even when the name check failed; with no dot, endIdx is -1 and
			// ext becomes the whole input.
			ext = pathFileName.Substring(endIdx + 1);
			return fileName;
		}

		public void ClearParameterList(string pathFileName)
		{
			if (this._ParameterListDictionary.ContainsKey(pathFileName))
			{
				// The key is kept, so RetrieveParameterList later returns this same emptied list
				// instead of making a new one.
				this._ParameterListDictionary[pathFileName].Clear();
			}
		}

	}
}
