/*
 * Links live Inventor selections to stored data and back again. GetSelectionObjectReferenceKey
 * turns a face, edge, vertex, body, occurrence or feature into a reference key plus saved
 * key-context bytes; for a component definition it records the document's InternalName instead.
 * GetSelectionObjectFromReferenceKey, GetUpdatedEntityDictionary and UpdateDocumentDictionary
 * reverse this with LoadContextFromArray and BindKeyToObject, and the latter two re-key whatever
 * they bind. GetEntityType reduces Inventor object types to the SelectionEntityObject categories
 * used when storing and comparing. InitializeSelectionName builds dotted selection names, and
 * RetrieveDocumentDictionaryFromFile loads stored selections through the shared SelectionUI
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inventor;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

namespace Rennetor.CadInterface.Selections
{
    /// <summary>
    /// Static helpers only. The one place that touches shared state is
    /// RetrieveDocumentDictionaryFromFile, through SelectionUI.m_SelectionHandler and
    /// BidirectionalHandler.m_inventorApplication.
    /// </summary>
    public class Utils
    {

        /// <summary>
        /// Gets Reference key either by featurename for PartFeature or entity object for other geometries  
        /// </summary>
        /// <param name="entityObject"></param>
        /// <param name="referenceKeyManager"></param>
        /// <returns></returns>
        public static Byte[] GetSelectionObjectReferenceKey(object entityObject, ReferenceKeyManager referenceKeyManager, out Byte[] contextData, out String documentGuid)
        {
            // Type is read late-bound because entityObject arrives as a plain object. This read is
            // outside any try, so an object with no Type property makes the call throw. The
            // returned key and contextData belong together: the key can only be bound again after
            // contextData has been reloaded with LoadContextFromArray.
            ObjectTypeEnum entityObjectType = (ObjectTypeEnum)(entityObject.GetType().InvokeMember("Type", BindingFlags.GetProperty, null, entityObject, null));

            // documentGuid is filled only for component definitions. An empty value is how
            // GetSelectionObjectFromReferenceKey tells geometry entries apart from document-level
            // ones.
            documentGuid = "";

            // Any PartFeature is handled here, before the switch, whatever its Type value is.
            if (entityObject is PartFeature)
            {
                Byte[] pRefKeyVar = new Byte[0];
                contextData = new Byte[0];

                // A fresh key context is created on every call and saved to bytes right after the
                // key is taken, so each stored key carries its own context.
                int contextID = referenceKeyManager.CreateKeyContext();

                try
                {
                    ((PartFeature)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                    referenceKeyManager.SaveContextToArray(contextID, ref contextData);

                }
                catch (Exception)
                {
                }

                // If GetReferenceKey or SaveContextToArray throws, the empty arrays set above are
                // returned. The loaders below branch on whether ContextData is empty.
                return pRefKeyVar;

            }

            // Each geometry case below repeats the PartFeature steps; only the cast differs.
            switch (entityObjectType)
            {
                case ObjectTypeEnum.kFaceObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((Face)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);

                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                // Proxy variants take their key through the proxy object, so the key refers to the
                // geometry as seen in its assembly occurrence.
                case ObjectTypeEnum.kFaceProxyObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((FaceProxy)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;

                    }
                case ObjectTypeEnum.kEdgeObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];
                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            //- Get reference key from edge
                            ((Edge)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            //- Retrieve context data from reference key
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                case ObjectTypeEnum.kEdgeProxyObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];
                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((EdgeProxy)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                case ObjectTypeEnum.kVertexObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((Vertex)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                case ObjectTypeEnum.kVertexProxyObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((VertexProxy)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }


                        return pRefKeyVar;
                    }
                case ObjectTypeEnum.kSurfaceBodyObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((SurfaceBody)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                case ObjectTypeEnum.kSurfaceBodyProxyObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((SurfaceBodyProxy)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                case ObjectTypeEnum.kComponentOccurrenceObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((ComponentOccurrence)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                case ObjectTypeEnum.kComponentOccurrenceProxyObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            ((ComponentOccurrenceProxy)entityObject).GetReferenceKey(ref pRefKeyVar, contextID);
                            referenceKeyManager.SaveContextToArray(contextID, ref contextData);
                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                // Component definitions get no reference key. Both arrays stay empty and the
                // owning document's InternalName goes into documentGuid instead.
                case ObjectTypeEnum.kPartComponentDefinitionObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            PartComponentDefinition partDef = entityObject as PartComponentDefinition;
                            // This cast throws if Document is not a PartDocument; the catch then
                            // leaves documentGuid empty.
                            PartDocument partDocument = (PartDocument)partDef.Document;

                            documentGuid = partDocument.InternalName;

                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }
                // Same as the part case, for an assembly's definition and its AssemblyDocument.
                case ObjectTypeEnum.kAssemblyComponentDefinitionObject:
                    {
                        Byte[] pRefKeyVar = new Byte[0];
                        contextData = new Byte[0];

                        int contextID = referenceKeyManager.CreateKeyContext();

                        try
                        {
                            AssemblyComponentDefinition partDef = entityObject as AssemblyComponentDefinition;
                            AssemblyDocument partDocument = (AssemblyDocument)partDef.Document;

                            documentGuid = partDocument.InternalName;

                        }
                        catch (Exception)
                        {
                        }

                        return pRefKeyVar;
                    }

                // Any other type returns two empty arrays and an empty documentGuid. The loaders
                // treat such an entry as one with nothing to bind.
                default:
                    {
                        contextData = new Byte[0];
                        return new Byte[0];
                    }
            }
        }


        /// <summary>
        /// Gets the entity objects from reference key from SelectionsList 
        /// </summary>
        /// <param name="selectionsDictionary"></param>
        /// <param name="referenceKeyManager"></param>
        public static void GetSelectionObjectFromReferenceKey(SelectionsDictionary selectionsDictionary, ReferenceKeyManager referenceKeyManager)
        {
            // Entries to drop are gathered here and removed only after the inner loop, so the
            // collection being enumerated is not changed during enumeration.
            List<SelectionEntityObject> armEntityObjectList = new List<SelectionEntityObject>();

            foreach (String armSelection in selectionsDictionary.Keys)
            {
                foreach (SelectionEntityObject selectionEntityObject in selectionsDictionary[armSelection])
                {

                    Byte[] contextData = selectionEntityObject.ContextData;
                    object pEntityProxy = null;
                    object matchType = null;

                    // Three kinds of stored entry are told apart by their data. Non-empty
                    // ContextData means a geometry key. Otherwise, a non-empty DocumentGuid means
                    // a component definition. With both empty there is nothing to rebind.
                    if (contextData.Count() != 0)
                    {
                        // The context must be loaded from its bytes before BindKeyToObject can use
                        // it; the returned id ties the key to that context.
                        int contextID = referenceKeyManager.LoadContextFromArray(ref contextData);
                        Byte[] pRefKeyVar = selectionEntityObject.EntityId;

                        try
                        {
                            // A key that no longer resolves throws here. The entity is then left
                            // as it was, and the entry is kept.
                            pEntityProxy = referenceKeyManager.BindKeyToObject(ref pRefKeyVar, contextID, out matchType);
                        }
                        catch (Exception)
                        {
                            pEntityProxy = null;
                        }

                        if (pEntityProxy != null)
                        {
                            selectionEntityObject.entity = pEntityProxy;
                        }
                    }
                    //for document referece key 
                    else if (selectionEntityObject.DocumentGuid.Length != 0)
                    {
                        // The application is reached through the key manager, so no separate
                        // application reference is needed here.
                        Inventor.Application application = (Inventor.Application)referenceKeyManager.Application;

                        // A document entry only resolves when the active document is the one it
                        // was stored for. An entry from another document stays unbound but is
                        // kept.
                        if (application.ActiveDocument.InternalName == selectionEntityObject.DocumentGuid)
                        {
                            // The entity becomes the definition of the active part or assembly,
                            // which is the same kind of object GetSelectionObjectReferenceKey
                            // recorded by GUID.
                            if (application.ActiveDocument is PartDocument)
                            {
                                PartComponentDefinition partDef = ((PartDocument)application.ActiveDocument).ComponentDefinition;
                                selectionEntityObject.entity = partDef;
                            }
                            else if (application.ActiveDocument is AssemblyDocument)
                            {
                                AssemblyComponentDefinition assemblyDef = ((AssemblyDocument)application.ActiveDocument).ComponentDefinition;
                                selectionEntityObject.entity = assemblyDef;
                            }
                        }
                    }
                    else if (selectionEntityObject.entity == null
                        && selectionEntityObject.DocumentGuid.Length == 0
                        && selectionEntityObject.ContextData.Length == 0)
                    {
                        // Only entries with no key data, no GUID and no entity already attached
                        // are dropped.
                        armEntityObjectList.Add(selectionEntityObject);
                    }
                }

                // For example, a name holding a face entry, a definition entry and one entry with
                // every field empty keeps the first two; the third is removed through
                // selectionsDictionary.Remove.
                foreach (SelectionEntityObject obj in armEntityObjectList)
                {
                    selectionsDictionary.Remove(armSelection, obj);
                }

            }

        }


        /// <summary>
        /// Only the coarse category is compared. A stored FACE entry matches both a Face and a
        /// FaceProxy, and a PartFeature counts as FACE or BODY depending on how many surface bodies
        /// it has.
        /// </summary>
        public static bool CompareOutPutOfFeature(SelectionEntityObject entityObjectInDictionary, object newEntityObject, ObjectTypeEnum newEntityType)
        {
            if (entityObjectInDictionary.SelectionEntityType == GetEntityType(newEntityType, newEntityObject))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds a dotted name for a selected object; every returned name ends with the active
        /// document's DisplayName. documentName and documentDictionary are used only to number
        /// face, edge and vertex selections.
        /// </summary>
        public static string InitializeSelectionName(string documentName, Object selectSetObject, DocumentDictionary documentDictionary, Inventor.Application m_InventorApplication)
        {
            String selectionName = "";

            // For a feature, the occurrence path comes from the body of its first face. Inventor
            // collections are indexed from 1, hence partFaces[1].
            if (selectSetObject is PartFeature)
            {

                Faces partFaces = ((PartFeature)selectSetObject).Faces;

                // A feature with no faces cannot reach a body, so it is named
                // "FeatureName.DisplayName".
                if (partFaces.Count == 0)
                {
                    return ((PartFeature)selectSetObject).Name + "." + m_InventorApplication.ActiveDocument.DisplayName;
                }

                Face face = partFaces[1];

                Object surfaceBody = face.SurfaceBody;

                // A body that is not a proxy has no occurrence, so no occurrence names are added.
                if (!(surfaceBody is SurfaceBodyProxy))
                {
                    return ((PartFeature)selectSetObject).Name + "." + m_InventorApplication.ActiveDocument.DisplayName;
                }

                SurfaceBodyProxy surfaceBodyProxy = surfaceBody as SurfaceBodyProxy;

                List<String> ssOccurences = new List<String>();

                bool bWhileFlag = false;

                // The body proxy's parent is the occurrence that directly contains the feature.
                // Its name is kept separately in CompName, while the loop below collects only the
                // ancestors above it.
                ComponentOccurrence parentCompOccurence = (ComponentOccurrence)surfaceBodyProxy.Parent;
                String CompName = parentCompOccurence.Name;

                // Walks ParentOccurrence upward until it returns null at the top level, gathering
                // names from the innermost outward.
                while (!bWhileFlag)
                {
                    parentCompOccurence = parentCompOccurence.ParentOccurrence;
                    if (parentCompOccurence != null)
                    {
                        ssOccurences.Add(parentCompOccurence.Name);
                    }
                    else
                    {
                        bWhileFlag = true;
                    }
                }
                // Joins the ancestor names with dots; for example, ["SubAsm:1", "Frame:1"] becomes
                // "SubAsm:1.Frame:1".
                String ssOccuringName = "";
                foreach (String ssOccurenceName in ssOccurences)
                {
                    if (ssOccuringName != "")
                    {
                        ssOccuringName += "." + ssOccurenceName;
                    }
                    else
                    {
                        ssOccuringName = ssOccurenceName;
                    }
                }
                // Example: feature "Extrude1" in occurrence "Bolt:1" inside "SubAsm:1" of document
                // "Top" gives "Extrude1.Bolt:1.SubAsm:1.Top". Without ancestors it gives
                // "Extrude1.Bolt:1.Top".
                if (ssOccuringName.Length > 0)
                {
                    return ((PartFeature)selectSetObject).Name + "." + CompName + "." + ssOccuringName + "." + m_InventorApplication.ActiveDocument.DisplayName;
                }
                return ((PartFeature)selectSetObject).Name + "." + CompName + "." + m_InventorApplication.ActiveDocument.DisplayName;

            }
            else
            {

                // A body proxy is named like a feature: body name, its occurrence, that
                // occurrence's ancestors, then DisplayName.
                if (selectSetObject is SurfaceBodyProxy)
                {


                    List<String> ssOccurences = new List<String>();

                    bool bWhileFlag = false;

                    ComponentOccurrence parentCompOccurence = (ComponentOccurrence)((SurfaceBodyProxy)selectSetObject).Parent;

                    while (!bWhileFlag)
                    {
                        parentCompOccurence = parentCompOccurence.ParentOccurrence;
                        if (parentCompOccurence != null)
                        {
                            ssOccurences.Add(parentCompOccurence.Name);
                        }
                        else
                        {
                            bWhileFlag = true;
                        }
                    }
                    String ssOccuringName = "";
                    foreach (String ssOccurenceName in ssOccurences)
                    {
                        if (ssOccuringName != "")
                        {
                            ssOccuringName += "." + ssOccurenceName;
                        }
                        else
                        {
                            ssOccuringName = ssOccurenceName;
                        }
                    }
                    // With no ancestors the result is "Body.Occurrence.DisplayName"; otherwise it
                    // is "Body.Occurrence.Ancestors.DisplayName". If this test fails, execution
                    // falls through to the checks below with selectionName still empty.
                    if (((SurfaceBodyProxy)selectSetObject).Parent is ComponentOccurrence)
                    {
                        if (ssOccuringName.Length == 0)
                        {
                            return String.Format("{0}.{1}.{2}", ((SurfaceBodyProxy)selectSetObject).Name, ((ComponentOccurrence)((SurfaceBodyProxy)selectSetObject).Parent).Name, m_InventorApplication.ActiveDocument.DisplayName);
                        }
                        return String.Format("{0}.{1}.{2}.{3}", ((SurfaceBodyProxy)selectSetObject).Name, ((ComponentOccurrence)((SurfaceBodyProxy)selectSetObject).Parent).Name, ssOccuringName, m_InventorApplication.ActiveDocument.DisplayName);
                    }
                }
                else if (selectSetObject is ComponentOccurrence)
                {

                    List<String> ssOccurences = new List<String>();

                    bool bWhileFlag = false;

                    // For an occurrence, the walk starts at the occurrence itself. Its own name is
                    // therefore not in the ancestor list and is put in front separately.
                    ComponentOccurrence parentCompOccurence = (ComponentOccurrence)selectSetObject;

                    while (!bWhileFlag)
                    {
                        parentCompOccurence = parentCompOccurence.ParentOccurrence;
                        if (parentCompOccurence != null)
                        {
                            ssOccurences.Add(parentCompOccurence.Name);
                        }
                        else
                        {
                            bWhileFlag = true;
                        }
                    }
                    String ssOccuringName = "";
                    foreach (String ssOccurenceName in ssOccurences)
                    {
                        if (ssOccuringName != "")
                        {
                            ssOccuringName += "." + ssOccurenceName;
                        }
                        else
                        {
                            ssOccuringName = ssOccurenceName;
                        }
                    }
                    // For example, "Bolt:1" inside "SubAsm:1" gives "Bolt:1.SubAsm:1.DisplayName",
                    // while a top-level occurrence gives "Bolt:1.DisplayName".
                    if (ssOccuringName.Length > 0)
                    {
                        return ((ComponentOccurrence)selectSetObject).Name + "." + ssOccuringName + "." + m_InventorApplication.ActiveDocument.DisplayName;
                    }
                    return ((ComponentOccurrence)selectSetObject).Name + "." + m_InventorApplication.ActiveDocument.DisplayName;
                }
                else if (selectSetObject is SurfaceBody)
                {

                    // A body that is not a proxy has no occurrence path, so only its name is put
                    // in front.
                    return ((SurfaceBody)selectSetObject).Name + "." + m_InventorApplication.ActiveDocument.DisplayName;

                }
                else if (selectSetObject is Face)
                {

                    // Faces, edges and vertices get a base name here and a number added below.
                    selectionName = "FaceSelection";

                }
                else if (selectSetObject is Edge)
                {

                    selectionName = "EdgeSelection";

                }
                else if (selectSetObject is Vertex)
                {

                    selectionName = "VertexSelection";
                }

                // selectionName is set only for a face, edge or vertex. An empty name goes to the
                // pattern checks in the else branch.
                if (selectionName.Length != 0)
                {
                    // Counts up from 1 until "Base{n}.DisplayName" is not yet a key in this
                    // document's selections. Example: with FaceSelection1 and FaceSelection2
                    // already taken, n reaches 3 and the result is "FaceSelection3.DisplayName".
                    int nCounter = 1;
                    bool checkFlag = true;

                    while (checkFlag)
                    {
                        // If the document has no selections yet, the number 1 is used with no
                        // further checks.
                        if (documentDictionary.ContainsKey(documentName))
                        {
                            SelectionsDictionary selectionsDictionary = documentDictionary[documentName];

                            // The lookup uses the full name with its DisplayName suffix, the same
                            // form this method returns, so names handed out earlier are
                            // recognised.
                            if (!(selectionsDictionary.ContainsKey(selectionName + nCounter + "." + m_InventorApplication.ActiveDocument.DisplayName)))
                            {
                                selectionName = selectionName + nCounter;
                                checkFlag = false;
                            }
                            else
                            {
                                nCounter = nCounter + 1;
                            }
                        }
                        else
                        {
                            selectionName = selectionName + nCounter;
                            checkFlag = false;

                        }

                    }
                    return selectionName + "." + m_InventorApplication.ActiveDocument.DisplayName;
                }
                else
                {
                    // Occurrence patterns and their elements use their own names. Anything not
                    // handled above is named after the document alone.
                    if (selectSetObject is OccurrencePattern)
                    {

                        return ((OccurrencePattern)selectSetObject).Name + "." + m_InventorApplication.ActiveDocument.DisplayName;

                    }
                    else if (selectSetObject is OccurrencePatternElement)
                    {

                        return ((OccurrencePatternElement)selectSetObject).Name + "." + m_InventorApplication.ActiveDocument.DisplayName;
                    }
                    else
                    {
                        return m_InventorApplication.ActiveDocument.DisplayName;

                    }
                }
            }
        }

        /// <summary>
        /// Get the Document Name Using the application object 
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public static string GetDocumentName(Inventor.Application application)
        {
            // Uses FullDocumentName when it is non-empty and falls back to InternalName when it is
            // null or empty.
            if (!String.IsNullOrEmpty(application.ActiveDocument.FullDocumentName))
            {
                return application.ActiveDocument.FullDocumentName;
            }
            else
            {
                return application.ActiveDocument.InternalName;
            }
        }


        /// <summary>
        /// Returns what AssocAttribTranslator.GetAttrib reads from the entity's attribute sets. It
        /// returns -1 when the type is not a face, edge or vertex (plain or proxy), or when the
        /// entity has no attribute sets. objType must match entityObject's real type, or the cast
        /// in the chosen case throws.
        /// </summary>
        public static int RetrieveOldAttributeAssocInfo(ObjectTypeEnum objType, object entityObject)
        {
            int AssocInfo = -1;

            switch (objType)
            {
                case ObjectTypeEnum.kFaceObject:
                    if (((Face)entityObject).AttributeSets.Count != 0)
                    {
                        AssocInfo = AssocAttribTranslator.GetAttrib(((Face)entityObject).AttributeSets);
                    }

                    break;
                case ObjectTypeEnum.kFaceProxyObject:
                    if (((FaceProxy)entityObject).AttributeSets.Count != 0)
                    {
                        AssocInfo = AssocAttribTranslator.GetAttrib(((FaceProxy)entityObject).AttributeSets);
                    }
                    break;
                case ObjectTypeEnum.kEdgeObject:
                    if (((Edge)entityObject).AttributeSets.Count != 0)
                    {
                        AssocInfo = AssocAttribTranslator.GetAttrib(((Edge)entityObject).AttributeSets);
                    }
                    break;
                case ObjectTypeEnum.kEdgeProxyObject:
                    if (((EdgeProxy)entityObject).AttributeSets.Count != 0)
                    {
                        AssocInfo = AssocAttribTranslator.GetAttrib(((EdgeProxy)entityObject).AttributeSets);
                    }

                    break;
                case ObjectTypeEnum.kVertexObject:
                    if (((Vertex)entityObject).AttributeSets.Count != 0)
                    {
                        AssocInfo = AssocAttribTranslator.GetAttrib(((Vertex)entityObject).AttributeSets);
                    }

                    break;
                case ObjectTypeEnum.kVertexProxyObject:
                    if (((VertexProxy)entityObject).AttributeSets.Count != 0)
                    {
                        AssocInfo = AssocAttribTranslator.GetAttrib(((VertexProxy)entityObject).AttributeSets);
                    }
                    break;

                default:
                    AssocInfo = -1;
                    break;
            }
            return AssocInfo;
        }


    
        /// <summary>
        /// Loads the selections saved in a document's file. Returns null when
        /// LoadSelectionsFromInventorFile reports failure.
        /// </summary>
        public static DocumentDictionary RetrieveDocumentDictionaryFromFile(Document document)
        {

            DocumentDictionary documentDictionary = null;

            // This MemoryStream is replaced by the out argument of LoadSelectionsFromInventorFile
            // before anything reads it.
            Stream attribFile = new MemoryStream();

            SelectionHandler sHandler;

            // Reuses the handler kept on SelectionUI when there is one; otherwise a new handler is
            // built on the shared application object.
            if (SelectionUI.m_SelectionHandler == null)
            {
                sHandler = new SelectionHandler(BidirectionalHandler.m_inventorApplication);
            }
            else
            {
                sHandler = SelectionUI.m_SelectionHandler;
            }

            if (sHandler.LoadSelectionsFromInventorFile(document, out attribFile))
            {
                // The loaded stream is passed to SelectionUI.DeserializeSelections to rebuild the
                // dictionary.
                documentDictionary = SelectionUI.DeserializeSelections(attribFile);
            }

            // The stream is closed whether or not loading succeeded; the null check covers an out
            // value of null.
            if (attribFile != null)
            {
                attribFile.Close();
            }

            return documentDictionary;
        }

      

        /// <summary>
        /// Returns Selection Different types
        /// </summary>
        /// <param name="objType"></param>
        /// <returns></returns>
        internal static int GetEntityType(ObjectTypeEnum objType, object obj)
        {
            // The plain and proxy variants of each geometry map to one category. All occurrence,
            // derived-occurrence and pattern types map to COMPONENT. This lets
            // CompareOutPutOfFeature treat geometry selected in a part and the same geometry seen
            // through an assembly as the same kind.
            switch (objType)
            {
                case ObjectTypeEnum.kFaceObject:
                    return SelectionEntityObject.FACE;

                case ObjectTypeEnum.kFaceProxyObject:
                    return SelectionEntityObject.FACE;

                case ObjectTypeEnum.kEdgeObject:
                    return SelectionEntityObject.EDGE;

                case ObjectTypeEnum.kEdgeProxyObject:
                    return SelectionEntityObject.EDGE;

                case ObjectTypeEnum.kVertexObject:
                    return SelectionEntityObject.VERTEX;

                case ObjectTypeEnum.kVertexProxyObject:
                    return SelectionEntityObject.VERTEX;

                case ObjectTypeEnum.kSurfaceBodyObject:
                    return SelectionEntityObject.BODY;

                case ObjectTypeEnum.kSurfaceBodyProxyObject:
                    return SelectionEntityObject.BODY;

                case ObjectTypeEnum.kComponentOccurrenceObject:
                    return SelectionEntityObject.COMPONENT;

                case ObjectTypeEnum.kComponentOccurrenceProxyObject:
                    return SelectionEntityObject.COMPONENT;

                case ObjectTypeEnum.kDerivedComponentOccurrenceObject:
                    return SelectionEntityObject.COMPONENT;

                case ObjectTypeEnum.kDerivedComponentOccurrenceProxyObject:
                    return SelectionEntityObject.COMPONENT;

                case ObjectTypeEnum.kOccurrencePatternObject:
                    return SelectionEntityObject.COMPONENT;

                case ObjectTypeEnum.kOccurrencePatternOccurrenceProxyObject:
                    return SelectionEntityObject.COMPONENT;
                // Component definitions, which are stored by document GUID, map to OBJECT.
                case ObjectTypeEnum.kPartComponentDefinitionObject:
                    return SelectionEntityObject.OBJECT;
                case ObjectTypeEnum.kAssemblyComponentDefinitionObject:
                    return SelectionEntityObject.OBJECT;

                default:
                    // Types not listed are judged by the object itself. A PartFeature with exactly
                    // one surface body counts as FACE, and one with more than one counts as BODY;
                    // for example, 3 bodies gives BODY.
                    if (obj is PartFeature && ((PartFeature)obj).SurfaceBodies.Count == 1)
                    {
                        return SelectionEntityObject.FACE;
                    }
                    else if (obj is PartFeature && ((PartFeature)obj).SurfaceBodies.Count > 1)
                    {
                        return SelectionEntityObject.BODY;
                    }

                    // Anything else, including a PartFeature with no surface bodies, is UNKNOWN.
                    return SelectionEntityObject.UNKNOWN;

            }

        }


      
        /// <summary>
        /// Rebinds each stored entry against the given document and returns fresh entries with new
        /// reference keys, context bytes and categories. Entries that no longer bind are left out,
        /// and the input list is not changed.
        /// </summary>
        public static List<SelectionEntityObject> GetUpdatedEntityDictionary(Document document, List<SelectionEntityObject> selectionEntityObjectList)
        {
            List<SelectionEntityObject> tempList = new List<SelectionEntityObject>();
            foreach (SelectionEntityObject selectionEntityObject in selectionEntityObjectList)
            {
                Byte[] contextData = selectionEntityObject.ContextData;
                object pEntityProxy = null;
                object matchType = null;


                // Each entry's saved context is reloaded into this document's key manager before
                // its key is bound.
                int contextID = document.ReferenceKeyManager.LoadContextFromArray(ref contextData);
                Byte[] pRefKeyVar = selectionEntityObject.EntityId;

                try
                {
                    // A key that fails to bind throws, and that entry then adds nothing to the
                    // result.
                    pEntityProxy = document.ReferenceKeyManager.BindKeyToObject(ref pRefKeyVar, contextID, out matchType);
                }
                catch(Exception)
                {
                    pEntityProxy = null;
                }

                if (pEntityProxy != null)
                {
                    // A key can resolve to several objects at once. Each object becomes its own
                    // entry, so one stored entry may produce several.
                    if (pEntityProxy is ObjectCollection)
                    {
                        foreach (var obj in ((ObjectCollection)pEntityProxy))
                        {
                            string documentGuid;
                            Byte[] refKey = GetSelectionObjectReferenceKey(obj, document.ReferenceKeyManager, out contextData, out documentGuid);
                            // The key and context are generated again from the bound object rather
                            // than copied from the stored entry. The contextData variable is
                            // reused as the out target.
                            tempList.Add(new SelectionEntityObject { entity = obj, SelectionEntityType = GetEntityType((ObjectTypeEnum)obj.GetType().InvokeMember("Type", BindingFlags.GetProperty, null, obj, null), obj), ContextData = contextData, EntityId = refKey });
                        }
                    }
                    else
                    {

                        string documentGuid;
                        Byte[] refKey = GetSelectionObjectReferenceKey(pEntityProxy, document.ReferenceKeyManager, out contextData, out documentGuid);
                        tempList.Add(new SelectionEntityObject { entity = pEntityProxy, SelectionEntityType = GetEntityType((ObjectTypeEnum)pEntityProxy.GetType().InvokeMember("Type", BindingFlags.GetProperty, null, pEntityProxy, null), pEntityProxy), ContextData = contextData, EntityId = refKey });

                    }
                }

            }

            // Duplicates are removed by entity, using the dictionary's default equality for the
            // entity objects. The first entry for an object is kept and later ones are dropped, so
            // two stored keys that now resolve to the same face produce one entry.
            Dictionary<Object, SelectionEntityObject> tempDict = new Dictionary<Object, SelectionEntityObject>();

            List<SelectionEntityObject> tempRemoveList = new List<SelectionEntityObject>();

            foreach (SelectionEntityObject selectionEntity in tempList)
            {
                if (!tempDict.ContainsKey(selectionEntity.entity))
                {
                    tempDict.Add(selectionEntity.entity, selectionEntity);
                }
                else
                {
                    tempRemoveList.Add(selectionEntity);
                }

            }
            foreach (SelectionEntityObject duplicateEntity in tempRemoveList)
            {

                tempList.Remove(duplicateEntity);
            }
            return tempList;

        }

        /// <summary>
        /// Does the same rebinding as GetUpdatedEntityDictionary, but in place for every selection
        /// name stored under documentName in documentDictionary. Entries with empty ContextData,
        /// such as document-level entries, are kept as they are.
        /// </summary>
        public static void UpdateDocumentDictionary(Document document, DocumentDictionary documentDictionary, String documentName)
        {

            // The names are copied to a list first, so the loop below works from a fixed set of
            // names while each name's entries are rewritten.
            List<string> keysInDictionary = new List<string>();
            foreach (string key in documentDictionary[documentName].Keys)
            {
                keysInDictionary.Add(key);
            }

            foreach (string selectionName in keysInDictionary)
            {

                List<SelectionEntityObject> tempEntityList = new List<SelectionEntityObject>();
                List<SelectionEntityObject> selectionObjectList = new List<SelectionEntityObject>();
                // A copy of the entries is iterated, because the original list is cleared and
                // refilled at the end of this pass.
                selectionObjectList.AddRange(documentDictionary[documentName][selectionName]);

                foreach (SelectionEntityObject selectionObject in selectionObjectList)
                {
                    Byte[] contextData = selectionObject.ContextData;


                    // An entry with no saved context has nothing to rebind and is carried over
                    // unchanged.
                    if (contextData.Length == 0)
                    {
                        tempEntityList.Add(selectionObject);
                        continue;
                    }

                    object pEntityProxy = null;
                    object matchType = null;


                    // The context is reloaded into this document's key manager before the key is
                    // bound, as in GetUpdatedEntityDictionary.
                    int contextID = document.ReferenceKeyManager.LoadContextFromArray(ref contextData);
                    Byte[] pRefKeyVar = selectionObject.EntityId;

                    try
                    {
                        pEntityProxy = document.ReferenceKeyManager.BindKeyToObject(ref pRefKeyVar, contextID, out matchType);
                    }
                    catch(Exception)
                    {
                        pEntityProxy = null;
                    }

                    if (pEntityProxy != null)
                    {
                        // A collection result expands into one entry per object, as in
                        // GetUpdatedEntityDictionary.
                        if (pEntityProxy is ObjectCollection)
                        {
                            foreach (var obj in ((ObjectCollection)pEntityProxy))
                            {
                                string documentGuid;
                                Byte[] refKey = GetSelectionObjectReferenceKey(obj, document.ReferenceKeyManager, out contextData, out documentGuid);
                                tempEntityList.Add(new SelectionEntityObject { entity = obj, SelectionEntityType = GetEntityType((ObjectTypeEnum)obj.GetType().InvokeMember("Type", BindingFlags.GetProperty, null, obj, null), obj), ContextData = contextData, EntityId = refKey });
                            }
                        }
                        else
                        {
                            string documentGuid;
                            Byte[] refKey = GetSelectionObjectReferenceKey(pEntityProxy, document.ReferenceKeyManager, out contextData, out documentGuid);
                            tempEntityList.Add(new SelectionEntityObject { entity = pEntityProxy, SelectionEntityType = GetEntityType((ObjectTypeEnum)pEntityProxy.GetType().InvokeMember("Type", BindingFlags.GetProperty, null, pEntityProxy, null), pEntityProxy), ContextData = contextData, EntityId = refKey });

                        }
                    }

                }
                // Removes duplicates the same way, keeping the first entry per entity. Entries
                // carried over unchanged take part as well and are compared by their current
                // entity.
                Dictionary<Object, SelectionEntityObject> tempDict = new Dictionary<Object, SelectionEntityObject>();

                List<SelectionEntityObject> tempRemoveList = new List<SelectionEntityObject>();

                foreach (SelectionEntityObject selectionEntity in tempEntityList)
                {
                    if (!tempDict.ContainsKey(selectionEntity.entity))
                    {
                        tempDict.Add(selectionEntity.entity, selectionEntity);
                    }
                    else
                    {
                        tempRemoveList.Add(selectionEntity);
                    }

                }
                foreach (SelectionEntityObject duplicateEntity in tempRemoveList)
                {

                    tempEntityList.Remove(duplicateEntity);
                }

                // The existing list object is emptied and refilled rather than replaced, so every
                // holder of that list sees the new contents. Example: [document entry, face now
                // split into two, deleted edge] becomes [document entry, face A, face B].
                documentDictionary[documentName][selectionName].Clear();
                documentDictionary[documentName][selectionName].AddRange(tempEntityList);
            }
        }
    }
}
