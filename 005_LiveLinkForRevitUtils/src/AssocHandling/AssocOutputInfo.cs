/*
 * Builds a text association mapping for one export: the constructor writes a header with a
 * per-process instance tag into AssociativityMapping, and each Write method overwrites the target
 * file with that header and may then append selection blocks built in SelectionMapping. The
 * selection data is read from the static AssocHandler, so the collections used are those of
 * whichever AssocSettings entry is current when a Write method runs. Each block starts with
 * SelectionId, SelectionName and InstanceIDSel lines followed by BodySel lines naming bodies.
 * SelectionMapping is not cleared between calls, so it keeps growing on the same instance.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public class AssocOutputInfo
    {
        /// <summary>
        /// Shared by all instances and never reset, so instance ids run 1, 2, 3 and so on within a
        /// process.
        /// </summary>
        private static int instanceCounter;
        private int instanceId;
        public StringBuilder AssociativityMapping { get; set; }
        public StringBuilder SelectionMapping { get; set; }
        public Dictionary<string, List<string>> compiledSelectionNameToInstanceIds {get;set;}
        
        /// <summary>
        /// version only changes the Version header line; the default is 2.
        /// </summary>
        public AssocOutputInfo(int version = 2)
        {
            AssociativityMapping = new StringBuilder();
            SelectionMapping = new StringBuilder();

            AddHeader(version);
        }

        private void AddHeader(int version)
        {
            AssociativityMapping.AppendLine("Version: " + version);

            AssociativityMapping.AppendLine(String.Format("LengthUnit: {0}", UnitHandler.GetCurrentUnitForSAT));
            AssociativityMapping.AppendLine("PrefixedAttribName: REVIT BREP TAG");
            AssociativityMapping.AppendLine("Transform: None");            
            // The first instance created gets id 1 and writes "InstanceID: AAA1"; every selection
            // block written by that instance repeats the same AAA1 tag in its InstanceIDSel line.
            instanceId = ++instanceCounter;
            AssociativityMapping.AppendLine("InstanceID: " + "AAA" + instanceId);
        }

        public void WriteSimplifiedRoomToFile(string filePath, bool appendSelections)
        {
            // WriteAllText replaces any existing file, so the header always comes first and
            // earlier file content is lost.
            File.WriteAllText(filePath, AssociativityMapping.ToString());
            if (appendSelections)
            {
                // Spatial elements sharing a SelectionName are merged into one selection block
                // whose key serves as both id and name.
                var spatialElementSelectionNames = AssocHandler.SpatialElementAssocInfos.Values.GroupBy(ses => ses.SelectionName);
                foreach (var selName in spatialElementSelectionNames)
                {
                    // Group keys come from SelectionName, so a null SelectionName forms its own
                    // group and prints as an empty value.
                    var selectionName = selName.Key;
                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", selectionName));
                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", selectionName)); 
                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                    foreach (var sea in selName)
                    {                        
                        foreach (BodyAssocInfo bodyAssocInfo in sea.BodyAssocInfos)
                        {
                            SelectionMapping.AppendLine(string.Format("BodySel: {0}", bodyAssocInfo.BodyName));
                            
                            // The face selection blocks sit inside the body loop, so an element
                            // with two bodies writes each of its face selections twice, once per
                            // body with that body's BodyId.
                            if (sea.FaceSelections.Count > 0)
                            {
                                foreach (var fSel in sea.FaceSelections)
                                {
                                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", fSel.Key));
                                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", fSel.Key)); 
                                    SelectionMapping.AppendLine("SelectionLevel: 2"); 
                                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                                    SelectionMapping.AppendLine(string.Format("BodyId: {0}", bodyAssocInfo.BodyName));
                                    // Aggregate starts from an empty string and puts a space
                                    // before every value, so face values 3 and 7 give " 3 7" and
                                    // the line reads "FaceSel:  3 7"; an empty list gives just
                                    // "FaceSel: ".
                                    SelectionMapping.AppendLine("FaceSel: " + fSel.Value.Aggregate("", (values, next) => string.Format("{0} {1}", values, next)));
                                }
                            }
                        }
                    }
                }
              
                // Energy openings, energy surfaces and surfaces follow in that order, each grouped
                // by SelectionName but written with body lines only and no face selections.
                var eosSelectionNames = AssocHandler.EnergyOpeningAssocInfos.Values.GroupBy(eos => eos.SelectionName);
                foreach (var selName in eosSelectionNames)
                {
                    var selectionName = selName.Key;
                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", selectionName));
                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", selectionName)); 
                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                    foreach (var eos in selName)
                    {                        
                        foreach (BodyAssocInfo bodyAssocInfo in eos.BodyAssocInfos)
                        {
                            SelectionMapping.AppendLine(string.Format("BodySel: {0}", bodyAssocInfo.BodyName));
                        }
                    }
                }                

                var essSelectionNames = AssocHandler.EnergySurfaceAssocInfos.Values.GroupBy(ess => ess.SelectionName);
                foreach (var selName in essSelectionNames)
                {
                    var selectionName = selName.Key;
                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", selectionName));
                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", selectionName)); 
                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                    foreach (var ess in selName)
                    {                        
                        foreach (BodyAssocInfo bodyAssocInfo in ess.BodyAssocInfos)
                        {
                            SelectionMapping.AppendLine(string.Format("BodySel: {0}", bodyAssocInfo.BodyName));
                        }
                    }
                }
                
                var ssSelectionNames = AssocHandler.SurfaceAssocInfos.Values.GroupBy(ess => ess.SelectionName);
                foreach (var selName in ssSelectionNames)
                {
                    var selectionName = selName.Key;
                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", selectionName));
                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", selectionName)); 
                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                    foreach (var ss in selName)
                    {                        
                        foreach (BodyAssocInfo bodyAssocInfo in ss.BodyAssocInfos)
                        {
                            SelectionMapping.AppendLine(string.Format("BodySel: {0}", bodyAssocInfo.BodyName));
                        }
                    }
                }
                // Only the selection text is appended; when appendSelections is false the file
                // holds just the header.
                File.AppendAllText(filePath, SelectionMapping.ToString());
            }
        }

        /// <param name="elementsWithSelections"> Not parameterized bu type POCO, for backwards compatibility</param>
        public void WriteElementsToFile(string filePath, bool appendSelections, List<string> elementsWithSelections)
        {
            File.WriteAllText(filePath, AssociativityMapping.ToString());
            if (appendSelections)
            {
                // Keeps only elements whose UniqueId is in elementsWithSelections and groups them
                // by the second item of ElementType, which becomes the selection id and name; the
                // list must not be null when appendSelections is true, and an empty list yields no
                // blocks.
                var selectionNames =
                    AssocHandler.ElementAssocInfos.Values.Where(eai => elementsWithSelections.Contains(eai.UniqueId))
                        .GroupBy(es => es.ElementType.Item2);                
                foreach (var selName in selectionNames)
                {
                    var selectionName = selName.Key;
                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", selectionName));
                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", selectionName));  
                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                    foreach (var es in selName)
                    {
                        foreach (BodyAssocInfo bodyAssocInfo in es.BodyAssocInfos)
                        {
                            SelectionMapping.AppendLine(string.Format("BodySel: {0}", bodyAssocInfo.BodyName));
                        }
                    }
                }
                File.AppendAllText(filePath, SelectionMapping.ToString());
            }
        }

        /// <param name="elementsWithSelections"> Not parameterized bu type POCO, for backwards compatibility</param>
        public void WriteElementsToFile(string filePath, bool appendBoundarySelections, bool appendElementSelections, List<string> boundaryElementsWithSelections, List<string> elementsWithSelections)
        {
            // Boundary elements are written first, then the others, each filtered and grouped as
            // in the three-argument overload; an element in both lists, or a type present in both,
            // produces two blocks with the same SelectionId.
            File.WriteAllText(filePath, AssociativityMapping.ToString());
            if (appendBoundarySelections)
            {
                var selectionNames =
                    AssocHandler.ElementAssocInfos.Values.Where(eai => 
                        boundaryElementsWithSelections.Contains(eai.UniqueId))
                        .GroupBy(es => es.ElementType.Item2);                
                foreach (var selName in selectionNames)
                {
                    var selectionName = selName.Key;
                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", selectionName));
                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", selectionName));  
                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                    foreach (var es in selName)
                    {
                        foreach (BodyAssocInfo bodyAssocInfo in es.BodyAssocInfos)
                        {
                            SelectionMapping.AppendLine(string.Format("BodySel: {0}", bodyAssocInfo.BodyName));
                        }
                    }
                }                
            }
            if (appendElementSelections)
            {
                var selectionNames =
                    AssocHandler.ElementAssocInfos.Values.Where(eai => 
                        elementsWithSelections.Contains(eai.UniqueId))
                        .GroupBy(es => es.ElementType.Item2);                
                foreach (var selName in selectionNames)
                {
                    var selectionName = selName.Key;
                    SelectionMapping.AppendLine(string.Format("SelectionId: {0}", selectionName));
                    SelectionMapping.AppendLine(string.Format("SelectionName: {0}", selectionName));  
                    SelectionMapping.AppendLine(string.Format("InstanceIDSel: {0}", "AAA" + instanceId));
                    foreach (var es in selName)
                    {
                        foreach (BodyAssocInfo bodyAssocInfo in es.BodyAssocInfos)
                        {
                            SelectionMapping.AppendLine(string.Format("BodySel: {0}", bodyAssocInfo.BodyName));
                        }
                    }
                }                
            }
            // The file is appended to only when at least one flag is set, so with both false it
            // holds the header alone.
            if(appendBoundarySelections || appendElementSelections)
            {
                File.AppendAllText(filePath, SelectionMapping.ToString());
            }
        }

        /// <summary>
        /// Writes only the header, overwriting any existing file; no selection blocks are added
        /// here.
        /// </summary>
        public void WriteSimplifiedElementsToFile(string filePath, bool appendSelections)
        {
            File.WriteAllText(filePath, AssociativityMapping.ToString());
        }

        public enum LengthUnit
        {
            Feet,
            Millimeter,
        }
    }
}
