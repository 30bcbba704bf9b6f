/*
 * Provides static helpers for Inventor data. TransformToString prints a 4x4 matrix with its
 * translation in the document's length units. GetObjectFromReferenceKey binds a stored reference
 * key back to a model object. GetManifold and VisitFaces split face groups into domains that are
 * connected through shared edges. GetManifold calls VisitFaces once per domain, and both mutate
 * the caller's face-group dictionary: they remove merged groups and append edges to the group each
 * domain starts from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using Inventor;


namespace Rennetor.CadInterface.Associativity
{
    class InventorUtil
    {
        /// <summary>
        /// Returns "Transform: None" for a null matrix, otherwise all 16 entries joined by commas.
        /// The flat array is read row by row. For rows 0 to 2 the fourth entry (index r*4+3) is
        /// treated as translation and converted from centimetres, Inventor's internal length unit,
        /// into the document's length units. The rotation entries and the last row (indices 12 to
        /// 15) are written unconverted. For example, in a millimetre document a translation entry
        /// of 2.5 is written as 25.
        /// </summary>
        public static string TransformToString(Inventor.Matrix transform, Inventor.Document document)
        {
            string tr;

            if (transform == null)
            {
                tr = "Transform: None";
            }
            else
            {
                double[] tData = new double[16];
                transform.GetMatrixData(ref tData);
                tr = "Transform: ";
                UnitsOfMeasure uom = document.UnitsOfMeasure;
                UnitsTypeEnum unitsType = uom.LengthUnits;

                for (int r = 0; r < 3; r++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        tr = tr + tData[r * 4 + c];
                        tr += ",";
                    }
                    double tmp = uom.ConvertUnits(tData[r * 4 + 3], "cm", unitsType);
                    tr = tr + tmp;
                    tr += ",";
                }
                tr = tr + tData[12];
                tr += ",";
                tr = tr + tData[13];
                tr += ",";
                tr = tr + tData[14];
                tr += ",";
                tr = tr + tData[15];
            }
            return tr;
        }


        /// <summary>
        /// Asks the document's ReferenceKeyManager to resolve refKey in the given key context and
        /// returns the bound object with its match type. Any exception from binding is caught and
        /// reported as null for both the object and MatchType.
        /// </summary>
        public static object GetObjectFromReferenceKey(Inventor.Document oDoc, byte[] refKey, byte[] contextData, int keyContext, out object MatchType)
        {
           try
            {
                return oDoc.ReferenceKeyManager.BindKeyToObject(ref refKey, keyContext, out MatchType);
            }
            catch (Exception)
            {
                MatchType = null;
                return null;
            }
        }

        /// <summary>
        /// Splits face groups (key to list of edge numbers) into domains. Each domain starts at the
        /// first remaining key, and VisitFaces absorbs the groups reachable through edges not in
        /// nonManifoldEdges. The absorbed keys are then removed, and the next remaining key starts
        /// a new domain, until the input dictionary is empty. Returns true only when there is
        /// exactly one domain and the last VisitFaces call succeeded. Example: {1:[10,11],
        /// 2:[11,12], 3:[20]} gives domain 0 = groups 1 and 2 (joined by edge 11) and domain 1 =
        /// group 3, and returns false.
        /// </summary>
        public static bool GetManifold(Dictionary<int, List<int>> faceGroupsDictionary, List<int> nonManifoldEdges, out Dictionary<int, Dictionary<int, List<int>>> domainDictionary)
        {

            bool visited = false;
            int firstKeyIndex = 1;
            List<int> visitedkeys = new List<int>();

            // The seed is the first key in enumeration order. With an empty dictionary the seed
            // stays 1 and the lookup below throws KeyNotFoundException.
            foreach (int faceGroup in faceGroupsDictionary.Keys)
            {
                firstKeyIndex = faceGroup;
                break;
            }

            visitedkeys.Add(firstKeyIndex);

            // -1 marks a seed group with no edges. Such a group becomes a domain on its own
            // without calling VisitFaces.
            int edgeNumber = -1;
            if (faceGroupsDictionary[firstKeyIndex].Count != 0)
            {
                edgeNumber = faceGroupsDictionary[firstKeyIndex][0];
            }

            domainDictionary = new Dictionary<int, Dictionary<int, List<int>>>();
            List<int> valList = new List<int>();

            int domainCount = -1;

            if (visited == false)
            {
                while (faceGroupsDictionary.Keys.Count != 0)
                {
                    domainCount++;

                    if (!domainDictionary.ContainsKey(domainCount))
                    {
                        Dictionary<int, List<int>> tempdomainDictionary = new Dictionary<int, List<int>>();
                        valList = new List<int>();
                        // The seed's edge list is copied here, so edges that VisitFaces later
                        // appends to the seed's own list do not appear in the domain's entry for
                        // the seed.
                        valList.AddRange(faceGroupsDictionary[firstKeyIndex]);
                        tempdomainDictionary.Add(firstKeyIndex, valList);
                        domainDictionary.Add(domainCount, tempdomainDictionary);
                    }

                    if (edgeNumber != -1)
                    {
                        // visited is overwritten for each domain, so the returned value reflects
                        // only the last domain that had edges.
                        visited = VisitFaces(domainDictionary, faceGroupsDictionary, visitedkeys, edgeNumber, 0, nonManifoldEdges, domainCount, firstKeyIndex, 0);
                    }

                    foreach (int vkey in visitedkeys)
                    {
                        if (faceGroupsDictionary.ContainsKey(vkey))
                        {
                            faceGroupsDictionary.Remove(vkey);
                        }
                    }

                    visitedkeys.Clear();

                    foreach (int fkey in faceGroupsDictionary.Keys)
                    {
                        visitedkeys.Add(fkey);
                        edgeNumber = faceGroupsDictionary[fkey].Count != 0 ? faceGroupsDictionary[fkey][0] : -1;
                        firstKeyIndex = fkey;
                        break;
                    }
                }
            }

            if (domainDictionary.Keys.Count != 1)
            {
                visited = false;
            }

            return visited;
        }

        /// <summary>
        /// Grows the group initialFaceGroupNumber by reading its edge list like a queue at position
        /// loopCount. Each pass takes the current edge and finds the first unvisited group
        /// containing it, unless the edge is non-manifold. That group is recorded under
        /// domainIndex, its edges are appended to the initial group's list without duplicates, and
        /// it is removed. The loop ends when the read position passes the end of the list. Returns
        /// true when one group is left. Example: seed [10,11] with group 2 = [11,12]: edge 10 finds
        /// nothing, edge 11 merges group 2 into [10,11,12], edge 12 finds nothing, then the list is
        /// exhausted.
        /// </summary>
        public static bool VisitFaces(Dictionary<int, Dictionary<int, List<int>>> domainDictionary, Dictionary<int, List<int>> faceGroupsDictionary, List<int> visitedFaceGroups, int edgeNumber, int index, List<int> nonManifoldEdges, int domainIndex, int initialFaceGroupNumber, int numberOfTimesExecuted)
        {
            bool visited = false;
            int loopCount = 0;

            while (visited == false)
            {
                loopCount++;

                if (faceGroupsDictionary.Keys.Count == 1)
                {
                    visited = true;
                }

                int currKeyValue = initialFaceGroupNumber;

                foreach (int key in faceGroupsDictionary.Keys)
                {
                    if (!visitedFaceGroups.Contains(key))
                    {
                        if (faceGroupsDictionary[key].Contains(edgeNumber) && (!nonManifoldEdges.Contains(edgeNumber)))
                        {
                            visitedFaceGroups.Add(key);
                            currKeyValue = key;
                            break;
                        }
                    }

                }

                if (currKeyValue != initialFaceGroupNumber)
                {

                    if (domainDictionary.ContainsKey(domainIndex))
                    {
                        domainDictionary[domainIndex].Add(currKeyValue, faceGroupsDictionary[currKeyValue]);
                    }
                    foreach (int faces in faceGroupsDictionary[currKeyValue])
                    {
                        if (!faceGroupsDictionary[initialFaceGroupNumber].Contains(faces))
                        {
                            faceGroupsDictionary[initialFaceGroupNumber].Add(faces);
                        }
                    }

                    faceGroupsDictionary.Remove(currKeyValue);
                }

                // Because merged edges are appended, the list can keep growing while loopCount
                // reads through it.
                if (faceGroupsDictionary[initialFaceGroupNumber].Count > loopCount)
                {
                    edgeNumber = faceGroupsDictionary[initialFaceGroupNumber][loopCount];
                }
                else
                {
                    break;
                }

            }

            if (faceGroupsDictionary.Keys.Count > 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
