/*
 * Writes a pair of files for each body recorded under one context in the current association
 * dictionary: a SAT geometry file and a text file with a header, entity labels and selection data.
 * Both paths are added to the caller's list for later zipping. OutputBodiesToFiles walks context,
 * then component, then body, and resolves each stored reference key back to a live Inventor
 * object. It then decides whether the body counts as changed and calls WriteBodyToSatFile and
 * WriteBodyToTxtFile. An unchanged body gets an empty SAT file and a text file carrying only its
 * bodyMinLabel; a changed body gets the faceted geometry and the full entity string.
 */
using Rennetor.CadInterface.Selections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Rennetor.CadInterface.Associativity
{
    internal class SaveGeometryToSatAndTxt
    {
        /// <summary>
        /// Save bodies to sat and txt files as rquired by RENNETOR CAD Import Module
        /// </summary>
        public static void OutputBodiesToFiles(Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary, Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary, Dictionary<object, List<int>> nonManifoldEdges, GeomContextDataDictionary currentGeomContextDataDictionary, GeomContextDataDictionary previousGeomContextDataDictionary, Inventor.Document document, byte[] contextData, int keyContext, string filePath, List<string> fileNames, bool keepAssocBetweenSessions)
        {
            // GenerateEntityIdString overwrites this for each body through its out parameter
            // before it is read.
            bool bodychanged = true;
            // Nothing is written when the current dictionary is null or has no entry for this
            // context key.
            if (currentGeomContextDataDictionary != null && currentGeomContextDataDictionary.ContainsKey(contextData))
            {
                foreach ( GeomComponentDictionary geomComponentDictionary in currentGeomContextDataDictionary[contextData])
                {
                    foreach (byte[] componentId in geomComponentDictionary.Keys)
                    {
                        Inventor.ComponentOccurrence componentOccurrence = null;
                        object context = null;
                        // The component key is resolved in the given document. A null result
                        // leaves componentOccurrence null and uses the placeholder transform text.
                        object componentObj = InventorUtil.GetObjectFromReferenceKey(document, componentId, contextData, keyContext, out context);
                        string transformationString;
                        if (componentObj != null)
                        {
                            componentOccurrence = componentObj as Inventor.ComponentOccurrence;
                            // The resolved object must be a ComponentOccurrence, since the as-cast
                            // result is dereferenced directly.
                            transformationString = InventorUtil.TransformToString(componentOccurrence.Transformation, document);
                        }
                        else
                        {
                            transformationString = "Transform: None";
                        }

                        foreach (GeomBodyDictionary geomBodyDictionary in geomComponentDictionary[componentId])
                        {
                            foreach (byte[] bodyId in geomBodyDictionary.Keys)
                            {
                                context = null;
                                // A body whose key no longer resolves, or that is neither a body
                                // nor a body proxy, produces no files.
                                object pObj = InventorUtil.GetObjectFromReferenceKey(document, bodyId, contextData, keyContext, out context);
                                if (pObj != null)
                                {
                                    Inventor.SurfaceBody surfaceBody = null;
                                    Inventor.SurfaceBodyProxy surfaceBodyProxy = null;
                                    // For a proxy, the native body supplies the geometry while the
                                    // proxy itself is kept, because the non-manifold lookups and
                                    // the entity-id generation use the proxy when there is one.
                                    if (pObj is Inventor.SurfaceBodyProxy)
                                    {
                                        surfaceBody = ((Inventor.SurfaceBodyProxy)pObj).NativeObject;
                                        surfaceBodyProxy = pObj as Inventor.SurfaceBodyProxy;
                                    }
                                    else
                                    {
                                        surfaceBody = pObj as Inventor.SurfaceBody;
                                    }
                                    if (surfaceBody != null)
                                    {
                                        // The reset is written into the stored entity dictionary,
                                        // so it also changes the file name and InstanceID below
                                        // and any later save of this dictionary.
                                        if (document as Inventor.PartDocument != null && geomBodyDictionary[bodyId].BodyNumber != 0 && geomBodyDictionary.Keys.Count == 1) //we modify the body number of the part document to 0, because if not, importing to rennetor would throw an unexplained error
                                        {
                                            geomBodyDictionary[bodyId].BodyNumber = 0;
                                        }
                                        string bodyMinLabel = "";
                                        // Returns the label text for the body and, through out
                                        // parameters, whether the body changed and its
                                        // bodyMinLabel; the decisions below start from that
                                        // result.
                                        StringBuilder entityBuilder = CADAssocHelper.GenerateEntityIdString(currentGeomContextDataDictionary, document, surfaceBodyProxy, surfaceBody, componentOccurrence, keyContext, contextData, out bodychanged, out bodyMinLabel, keepAssocBetweenSessions); //Also store the entity, the first time the body is seen
                                        // Example: filePath "out/model" with BodyNumber 2 gives
                                        // the base name "out/model_2", later suffixed with .sat
                                        // and .txt.
                                        string bodyFileName = filePath + "_" + geomBodyDictionary[bodyId].BodyNumber;
                                        //If multiple sectors and not saved
                                        //As of from now, we are going to rebuilt the entire body, namely, including the shells that were not changed, because for some reason, some simulations did not work if saved individually
                                        if ((surfaceBody != null && surfaceBody.FaceShells.Count > 1 && !bodychanged) || (surfaceBodyProxy != null && surfaceBodyProxy.FaceShells.Count > 1 && !bodychanged))
                                        {
                                            bodychanged = true;
                                        }
                                        //Before saving all we need to check if the non manifold edges were detected manually
                                        if (!bodychanged)
                                        {
                                            // Only a body still considered unchanged is checked
                                            // for non-manifold edges. If GetManifold returns
                                            // false, the body is treated as changed, so its full
                                            // geometry and labels are written.
                                            if (surfaceBodyProxy != null)
                                            {
                                                Dictionary<int, Dictionary<int, List<int>>> surfaceBodyNonManifoldFaceEdgeDictionary = new Dictionary<int, Dictionary<int, List<int>>>();
                                                List<int> nonManifoldEdgeList = new List<int>();
                                                // Edges recorded for this proxy, if any, are passed
                                                // into the check. The face-edge groups dictionary
                                                // must hold an entry for the same key, because its
                                                // indexer throws otherwise.
                                                if (nonManifoldEdges.ContainsKey(surfaceBodyProxy))
                                                {
                                                    nonManifoldEdgeList.AddRange(nonManifoldEdges[surfaceBodyProxy]);
                                                }

                                                // The face-edge output is discarded here; only the
                                                // boolean result is used.
                                                if (!InventorUtil.GetManifold(surfaceBodyFaceEdgeGroupsDictionary[surfaceBodyProxy], nonManifoldEdgeList, out surfaceBodyNonManifoldFaceEdgeDictionary))
                                                {
                                                    bodychanged = true;
                                                }
                                            }
                                            else
                                            {
                                                Dictionary<int, Dictionary<int, List<int>>> surfaceBodyNonManifoldFaceEdgeDictionary = new Dictionary<int, Dictionary<int, List<int>>>();
                                                List<int> nonManifoldEdgeList = new List<int>();
                                                // Same check, keyed by the native body when there is
                                                // no proxy.
                                                if (nonManifoldEdges.ContainsKey(surfaceBody))
                                                {
                                                    nonManifoldEdgeList.AddRange(nonManifoldEdges[surfaceBody]);
                                                }

                                                if (!InventorUtil.GetManifold(surfaceBodyFaceEdgeGroupsDictionary[surfaceBody], nonManifoldEdgeList, out surfaceBodyNonManifoldFaceEdgeDictionary))
                                                {
                                                    bodychanged = true;
                                                }
                                            }
                                        }
                                        // Example: a single-shell body that is reported unchanged
                                        // and passes GetManifold keeps false and takes the
                                        // empty-file branch. A body with two face shells always
                                        // arrives here as changed.
                                        if (bodychanged)
                                        {
                                            //Save all shells, with only the changed shell having labels
                                            WriteBodyToSatFile(surfaceBody, bodyFileName + ".sat");
                                            // bodyMinLabel is passed as null because a changed
                                            // body writes the full entity string instead of the
                                            // unchanged-id line.
                                            WriteBodyToTxtFile(document, surfaceBody, surfaceBodyProxy, bodyFileName + ".txt", transformationString, geomBodyDictionary[bodyId], entityBuilder, bodychanged, null);
                                        }
                                        else
                                        {
                                            //Save empty file
                                            File.WriteAllText(bodyFileName + ".sat", "");
                                            //Save empty file with labels
                                            WriteBodyToTxtFile(document, surfaceBody, surfaceBodyProxy, bodyFileName + ".txt", transformationString, geomBodyDictionary[bodyId], entityBuilder, bodychanged, bodyMinLabel);
                                        }
                                        //save file names, to be zipped later
                                        fileNames.Add(bodyFileName + ".sat");
                                        // Both names are added in either branch, including when
                                        // the SAT file was written empty.
                                        fileNames.Add(bodyFileName + ".txt");

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Write geometry sat file
        /// </summary>
        private static void WriteBodyToSatFile(Inventor.SurfaceBody surfaceBody, string fileName)
        {
            // A body with no faces produces no SAT file at all, not even an empty one.
            if (surfaceBody.Faces.Count == 0)
            {
                return;
            }

            //Do not call UpdateBody. Do not want changes to be made to Body by default.

            //Get alternate body that represents the actual geometry of the body in Inventor
            Inventor.SurfaceBody alternateSurfaceBody = surfaceBody.get_AlternateBody(Inventor.SurfaceBodyRepresentationEnum.kFaceting);

            //Generate a sat file
            alternateSurfaceBody.DataIO.WriteDataToFile("ACIS SAT with TransientKeys", fileName);
        }

        /// <summary>
        /// Write geometry txt file according to RENNETOR CAD interface requirements
        /// </summary>
        private static void WriteBodyToTxtFile(Inventor.Document document, Inventor.SurfaceBody surfaceBody, Inventor.SurfaceBodyProxy surfaceBodyProxy, string fileName, string transformationData, GeomEntityDictionary body, StringBuilder entityString, bool bodychanged, string bodyMinLabel)
        {
            // Example: transform text "Transform: None" and BodyNumber 0 give "Transform:
            // None\r\nInstanceID: AAA0\r\n". The same string is also handed to the selection
            // generators.
            string instanceIdString = transformationData + "\r\nInstanceID: AAA" + body.BodyNumber + "\r\n";
            string documentName="";
            // The full document name is preferred and InternalName is the fallback. The chosen
            // name is the key looked up in the selection document dictionaries below.
            if (!String.IsNullOrEmpty(document.FullDocumentName))
            {
                documentName = document.FullDocumentName;
            }
            else
            {
                documentName = document.InternalName;
            }
            try
            {
                // A StreamWriter opened on a path creates the file or overwrites an existing one,
                // so each call rewrites the whole text file.
                using (StreamWriter outputFile = new StreamWriter(fileName))
                {
                    // Header order is fixed: version, length unit, transform and instance id, then
                    // either the unchanged-body line or the entity labels, then any selections.
                    outputFile.WriteLine("Version: 1");
                    outputFile.WriteLine("LengthUnit: cm");
                    outputFile.Write(instanceIdString);
                    if (!bodychanged)
                    {
                        outputFile.WriteLine("UnchangedBodyId: " + bodyMinLabel);
                    }
                    else
                    {
                        outputFile.Write(entityString);
                    }
                    //Custom Selections For each body

                    //Handle scenario when proeperty window is opened and Generate selections are made
                    if (SelectionUI.m_SelectionDialog != null && !SelectionUI.m_SelectionDialog.IsDisposed)
                    {
                        // While the selection dialog is open, its checkbox decides material
                        // selections and the in-memory SelectionUI.documentDictionary supplies
                        // custom selections for this document name.
                        if (SelectionUI.m_SelectionDialog.GenerateMaterialSelectionsCheckBox.Checked)
                        {
                            outputFile.Write(MaterialSelections.GetMaterialSelection(document, surfaceBody, instanceIdString, body.BodyNumber, entityString.ToString()));
                            outputFile.Write(Environment.NewLine);
                        }
                        outputFile.Write(CustomSelections.GetCustomSelection(document, surfaceBody, surfaceBodyProxy, instanceIdString, body.BodyNumber, entityString.ToString(), body, SelectionUI.documentDictionary, documentName));
                    }
                    else
                    {
                        // The dialog was created but is now disposed. In-memory settings for this
                        // document take precedence; otherwise the selection data stored with the
                        // document is loaded.
                        if (SelectionUI.m_SelectionDialog != null && SelectionUI.m_SelectionDialog.IsDisposed)
                        {
                            if (SelectionUI.documentDictionary.Count != 0 && SelectionUI.documentDictionary.ContainsKey(documentName))
                            {
                                if (SelectionUI.documentDictionary[documentName].GenerateMaterialSelections)
                                {
                                    outputFile.Write(MaterialSelections.GetMaterialSelection(document, surfaceBody, instanceIdString, body.BodyNumber, entityString.ToString()));
                                    outputFile.Write(Environment.NewLine);
                                }
                                outputFile.Write(CustomSelections.GetCustomSelection(document, surfaceBody, surfaceBodyProxy, instanceIdString, body.BodyNumber, entityString.ToString(), body, SelectionUI.documentDictionary, documentName));
                            }
                            else
                            {
                                // Every entry in the loaded dictionary is written, each under its
                                // own document name, not only the entry for the current document.
                                DocumentDictionary documentDictionaryFromFile = Utils.RetrieveDocumentDictionaryFromFile(document);
                                if (documentDictionaryFromFile != null && documentDictionaryFromFile.Count != 0)
                                {
                                    foreach (string documentFullName in documentDictionaryFromFile.Keys)
                                    {
                                        if (documentDictionaryFromFile[documentFullName].GenerateMaterialSelections)
                                        {
                                            outputFile.Write(MaterialSelections.GetMaterialSelection(document, surfaceBody, instanceIdString, body.BodyNumber, entityString.ToString()));
                                            outputFile.Write(Environment.NewLine);
                                        }
                                        Utils.GetSelectionObjectFromReferenceKey(documentDictionaryFromFile[documentFullName], document.ReferenceKeyManager); //If the document dictionary is retrieved from the file, we need to populate all the selections under the current document name in order to avoid a document dictionary that will overwrites previous entries in the file
                                        outputFile.Write(CustomSelections.GetCustomSelection(document, surfaceBody, surfaceBodyProxy, instanceIdString, body.BodyNumber, entityString.ToString(), body, documentDictionaryFromFile, documentFullName));
                                    }
                                }
                                else //Write material selections
                                {
                                    // When no stored selections exist, material selections are
                                    // written without checking any flag.
                                    outputFile.Write(MaterialSelections.GetMaterialSelection(document, surfaceBody, instanceIdString, body.BodyNumber, entityString.ToString()));
                                    outputFile.Write(Environment.NewLine);
                                }
                            }
                        }
                        else if ((SelectionUI.m_SelectionDialog == null && SelectionUI.documentDictionary.Count == 0) || (SelectionUI.m_SelectionDialog == null && SelectionUI.documentDictionary.Count > 0 && !SelectionUI.documentDictionary.ContainsKey(documentName)))
                        {
                            // This covers a dialog that was never created when there is no
                            // in-memory entry for this document, and falls back to stored
                            // selections as above. With no dialog and an existing in-memory entry,
                            // neither branch runs and no selection text is written.
                            DocumentDictionary documentDictionaryFromFile = Utils.RetrieveDocumentDictionaryFromFile(document);
                            if (documentDictionaryFromFile != null && documentDictionaryFromFile.Count != 0)
                            {
                                foreach (string documentFullName in documentDictionaryFromFile.Keys)
                                {
                                    if (documentDictionaryFromFile[documentFullName].GenerateMaterialSelections)
                                    {
                                        outputFile.Write(MaterialSelections.GetMaterialSelection(document, surfaceBody, instanceIdString, body.BodyNumber, entityString.ToString()));
                                        outputFile.Write(Environment.NewLine);
                                    }
                                    Utils.GetSelectionObjectFromReferenceKey(documentDictionaryFromFile[documentFullName], document.ReferenceKeyManager);
                                    outputFile.Write(CustomSelections.GetCustomSelection(document, surfaceBody, surfaceBodyProxy, instanceIdString, body.BodyNumber, entityString.ToString(), body, documentDictionaryFromFile, documentFullName));
                                }
                            }
                            else //Write material selections
                            {
                                outputFile.Write(MaterialSelections.GetMaterialSelection(document, surfaceBody, instanceIdString, body.BodyNumber, entityString.ToString()));
                                outputFile.Write(Environment.NewLine);
                            }
                        }
                    }
                    outputFile.Close();
                }
            }
            catch (Exception)
            {
                // Any exception from writing or from selection generation reaches the caller
                // unchanged; the using block has already closed the writer.
                throw;
            }
        }
    }
}
