/*
 * Builds the material record for one body. It finds the material of the part that owns the body,
 * then writes SelectionId, SelectionName, InstanceIDSel, SelectionLevel and BodySel lines in the
 * same layout CustomSelections uses. Without a material an empty builder is returned.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Rennetor.CadInterface.Selections
{
    internal class MaterialSelections
    {
        /// <summary>
        /// A non-empty instanceName supplies the digits written after AAA; otherwise bodyNumber
        /// does. entityString supplies the BodySel tag.
        /// </summary>
        public static StringBuilder GetMaterialSelection(Inventor.Document document, Inventor.SurfaceBody surfaceBody,
            string instanceName, int bodyNumber, string entityString)
        {
            StringBuilder selUni = new StringBuilder();

            Inventor.Material material = null;
            // If the source is a PartDocument, the host()-call doesn't exist, therefore we have to check if it is
            // one, if not we know it has to be the host
            Inventor.PartDocument partDoc = document as Inventor.PartDocument;
            if (partDoc == null)
            {
                // Outside a part document, the part is reached through the body's own component
                // definition. If that document is not a PartDocument, material stays null and
                // nothing is written.
                Inventor.ComponentDefinition compDef = surfaceBody.ComponentDefinition;
                Inventor.Document componentDoc = compDef.Document as Inventor.Document;
                if (componentDoc is Inventor.PartDocument)
                {
                    material = (componentDoc as Inventor.PartDocument).ComponentDefinition.Material;
                }
            }
            else
            {
                material = partDoc.ComponentDefinition.Material;
            }


            if (material != null)
            {
                // Remove the translated name part at the beginning of the InventorMaterial name
                Match match = Regex.Match(material.InternalName, @":(.+)");
                // For an InternalName such as 5:Steel, the group after the first colon gives Steel
                // and the digits before a colon give 5, so SelectionId becomes 5Steel. Without a
                // colon both parts are empty.
                string tmpString = match.Groups[1].Value;
                selUni.Append("SelectionId: ");
                Match match2 = Regex.Match(material.InternalName, @"(\d+):");
                selUni.Append(match2.Groups[1].Value.ToString());
                selUni.Append(tmpString);
                // Non-solid bodies get a .surface suffix on both the id and the name, so a surface
                // and a solid of the same material produce distinct records.
                if (!surfaceBody.IsSolid)
                    selUni.Append(".surface");
                selUni.Append(Environment.NewLine);
                selUni.Append("SelectionName: ");
                selUni.Append(tmpString);
                if (!surfaceBody.IsSolid)
                    selUni.Append(".surface");
                selUni.Append(Environment.NewLine);
                selUni.Append("InstanceIDSel: ");
                selUni.Append("AAA");
                // Null is not treated as empty here: it would reach Regex.Match, which throws
                // ArgumentNullException. An instanceName without AAA followed by digits adds
                // nothing after AAA.
                if (instanceName != "")
                    selUni.Append(
                        Regex.Match(instanceName, @"AAA(\d+)").Groups[1].Value.ToString());
                else
                    selUni.Append(bodyNumber);
                selUni.Append(Environment.NewLine);
                // Level 3 for a solid body and 2 otherwise, the same rule the custom selections
                // use.
                if (surfaceBody.IsSolid)
                    selUni.Append("SelectionLevel: 3");
                else
                    selUni.Append("SelectionLevel: 2");
                selUni.Append(Environment.NewLine);
                selUni.Append("BodySel: ");

                // Same minimum-id rule as CustomSelections.GetBodyMin: vertices first, then edges,
                // then faces. If entityString holds no id of any kind, BodySel is left empty.
                if (Regex.IsMatch(entityString, @"VertexId: (\d+)"))
                {
                    MatchCollection matchCollection = Regex.Matches(entityString, @"VertexId: (\d+)");
                    int minInt = Int32.Parse(matchCollection[0].Groups[1].Value);
                    for (int i = 1; i < matchCollection.Count; i++)
                    {
                        if (Int32.Parse(matchCollection[i].Groups[1].Value) < minInt)
                        {
                            minInt = Int32.Parse(matchCollection[i].Groups[1].Value);
                        }
                    }

                    selUni.Append("BodyMinVertex");
                    selUni.Append("$");
                    selUni.Append(minInt);
                }
                else if (Regex.IsMatch(entityString, @"EdgeId: (\d+)"))
                {
                    MatchCollection matchCollection = Regex.Matches(entityString, @"EdgeId: (\d+)");
                    int minInt = Int32.Parse(matchCollection[0].Groups[1].Value);
                    for (int i = 1; i < matchCollection.Count; i++)
                    {
                        if (Int32.Parse(matchCollection[i].Groups[1].Value) < minInt)
                        {
                            minInt = Int32.Parse(matchCollection[i].Groups[1].Value);
                        }
                    }

                    selUni.Append("BodyMinEdge");
                    selUni.Append("$");
                    selUni.Append(minInt);
                }
                else if (Regex.IsMatch(entityString, @"FaceId: (\d+)"))
                {
                    MatchCollection matchCollection = Regex.Matches(entityString, @"FaceId: (\d+)");
                    int minInt = Int32.Parse(matchCollection[0].Groups[1].Value);
                    for (int i = 1; i < matchCollection.Count; i++)
                    {
                        if (Int32.Parse(matchCollection[i].Groups[1].Value) < minInt)
                        {
                            minInt = Int32.Parse(matchCollection[i].Groups[1].Value);
                        }
                    }

                    selUni.Append("BodyMinFace");
                    selUni.Append("$");
                    selUni.Append(minInt);
                }
            }
            // The record ends without a trailing newline.
            return selUni;
        }
    }
}
