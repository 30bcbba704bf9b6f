/*
 * Keeps an ordered list of selected parameter names for each CAD file path, and supplies string
 * helpers for file names and numeric values. All list methods share _ParameterListDictionary,
 * keyed by the path string exactly as given, so one file written under two different paths gets
 * two separate lists. ParameterWrapper carries one parameter's name, value and unit for reporting.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.CadInterface.CADParameters
{
    public class CADParameterHandler : IParameterListHandler
    {
        protected Dictionary<string, List<string>> _ParameterListDictionary;

        public CADParameterHandler()
        {
            _ParameterListDictionary = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Removes only the first occurrence of the name; unknown paths are ignored.
        /// </summary>
        public void RemoveFromParameterList(string cadPathFileName, string parameterName)
        {
            if (_ParameterListDictionary.ContainsKey(cadPathFileName) && _ParameterListDictionary[cadPathFileName] != null)
            {
                _ParameterListDictionary[cadPathFileName].Remove(parameterName);
            }
        }

        /// <summary>
        /// Compares element by element in order, so the same names in a different order count as
        /// different.
        /// </summary>
        public bool ParameterListEquals( List<string> list1, List<string> list2 )
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }

            int count = list1.Count;

            for (int i = 0; i < count; i++)
            {
                if (list1[i] != list2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The target gets an independent copy, so later edits to one list do not affect the other.
        /// A missing source yields an empty list, and an existing target entry is replaced.
        /// </summary>
        public void CopyParameterList(string oldPathFileName, string newPathFileName)
        {
            if (!_ParameterListDictionary.ContainsKey(oldPathFileName))
            {
                _ParameterListDictionary[newPathFileName] = new List<string>();
            }
            else
            {
                _ParameterListDictionary[newPathFileName] = new List<string>(_ParameterListDictionary[oldPathFileName]);
            }
        }

        /// <summary>
        /// A new path stores the caller's list itself. For an existing path, the stored list is
        /// refilled in place, so references already returned by RetrieveParameterList stay current.
        /// The reference check prevents clearing the list when the caller passes that same
        /// instance, which would leave it empty before AddRange.
        /// </summary>
        public void SaveParameterNameList(List<string> newParameterList, string cadPathFileName)
        {
            if (!_ParameterListDictionary.ContainsKey(cadPathFileName))
            {
                _ParameterListDictionary.Add(cadPathFileName, newParameterList);
            }
            else if (!ReferenceEquals(_ParameterListDictionary[cadPathFileName], newParameterList))
            {
                _ParameterListDictionary[cadPathFileName].Clear();
                _ParameterListDictionary[cadPathFileName].AddRange(newParameterList);
            }
        }

        /// <summary>
        /// Names are not checked for duplicates, so adding a name twice stores it twice.
        /// </summary>
        public void AddToParameterList(string cadPathFileName, string parameterName)
        {
            if (!_ParameterListDictionary.ContainsKey(cadPathFileName))
            {
                List<string> parameterNameList = new List<string>();
                parameterNameList.Add(parameterName);
                _ParameterListDictionary.Add(cadPathFileName, parameterNameList);
            }
            else
            {
                _ParameterListDictionary[cadPathFileName].Add(parameterName);
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. For an unknown path it first stores an empty
        /// list, so callers can add to it directly.
        /// </summary>
        public List<string> RetrieveParameterList(string cadPathFileName)
        {
            if (!_ParameterListDictionary.ContainsKey(cadPathFileName))
            {
                List<string> list = new List<string>();
                _ParameterListDictionary.Add(cadPathFileName, list);
                return list;
            }
            else
            {
                return _ParameterListDictionary[cadPathFileName];
            }
        }

        /// <summary>
        /// Builds a custom format with precision zeros after the point. Precision 2 gives
        /// "{0:0.00}", so 3.14159 becomes "3.14", using the current culture's decimal separator.
        /// </summary>
        public static string CreateValueString(double value, int precision = 2)
        {
            string finalPrintString = "{0:0.";

            for (int i = 0; i < precision; i++)
            {
                finalPrintString += "0";
            }

            finalPrintString += "}";

            return string.Format(finalPrintString, value);
        }

        /// <summary>
        /// Rebuilds "name.ext" from GetCADFileName. "C:\models\part.ipt" gives "part.ipt", but a
        /// path with no backslash loses the name, so "part.ipt" gives ".ipt".
        /// </summary>
        public string GetFullCADFileName(string pathFileName)
        {
            string extension = "";
            string fileName = GetCADFileName(pathFileName, out extension);
            return fileName + "." + extension;
        }


        /// <summary>
        /// Returns the text between the last backslash and the last dot. Returns "" when there is
        /// no backslash or the dot comes before it; forward slashes are not recognised.
        /// </summary>
        public string GetCADFileName(string pathFileName)
        {
            string fileName = "";
            int startFileName = pathFileName.LastIndexOf("\\");
            int endFileName = pathFileName.LastIndexOf(".");
            if (startFileName != -1 && endFileName > startFileName)
            {
                fileName = pathFileName.Substring(startFileName + 1, endFileName - startFileName - 1);
            }

            return fileName;
        }

        /// <summary>
        /// Returns everything after the last backslash, falling back to the last forward slash, or
        /// the input unchanged when neither occurs.
        /// </summary>
        public string GetFileNameWithExtension(string fullPathFileName)
        {
            int startFileName;

            startFileName = fullPathFileName.LastIndexOf("\\");
            if (startFileName != -1)
            {
                return fullPathFileName.Substring(startFileName + 1);
            }
            else
            {
                startFileName = fullPathFileName.LastIndexOf("/");
                if (startFileName != -1)
                {
                    return fullPathFileName.Substring(startFileName + 1);
                }
                else
                {
                    return fullPathFileName;
                }
            }
        }

        public string GetCADFileName(string pathFileName, out string ext)
        {
            string fileName = "";
            int startFileName = pathFileName.LastIndexOf("\\");
            int endFileName = pathFileName.LastIndexOf(".");
            if (startFileName != -1 && endFileName > startFileName)
            {
                fileName = pathFileName.Substring(startFileName + 1, endFileName - startFileName - 1);
            }

            // ext is taken after the last dot whenever that dot lies past the last backslash, even
            // if fileName stays empty. With no dot, ext is "".
            ext = endFileName > startFileName ? pathFileName.Substring(endFileName + 1) : "";

            return fileName;
        }

        /// <summary>
        /// Empties the list but keeps the entry, so the same list instance stays in place for
        /// holders of it.
        /// </summary>
        public void ClearParameterList(string pathFileName)
        {
            if (_ParameterListDictionary.ContainsKey(pathFileName))
            {
                _ParameterListDictionary[pathFileName].Clear();
            }
        }

        public class ParameterWrapper : IEquatable<ParameterWrapper>
        {
            private string name;

            private string value;

            private string unit;

            private bool matched;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public string Value
            {
                get { return value; }
                set { this.value = value; }
            }

            public bool Matched
            {
                get { return matched; }
                set { matched = value; }
            }

            public string Unit
            {
                get { return unit; }
                set { unit = value; }
            }

            /// <summary>
            /// Compares Name only, so wrappers that differ in value or unit are still equal.
            /// </summary>
            public bool Equals(ParameterWrapper x)
            {
                return Name == x.Name;
            }

            public ParameterWrapper(string name, string value, string unit)
            {
                this.name = name;
                this.value = value;
                matched = false;
                this.unit = unit;
            }
        }
    }
}
