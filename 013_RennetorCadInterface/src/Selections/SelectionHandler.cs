/*
 * Stores, clears and reads back a block of selection bytes in a private storage named "InvSel"
 * inside an Inventor document, and merges, copies and checks per-document selection dictionaries
 * in memory. The save, clear and load methods all use the storage name "InvSel" and the stream
 * name "InvSelStr", so a load finds only what a save or clear wrote under those same names. The
 * save copies a caller's Stream into the COM stream, and the load hands the stored bytes back in a
 * new MemoryStream. Each COM storage and stream these methods obtain is released in a finally
 * block. The dictionary methods work on DocumentDictionary values whose entries, indexed by
 * document name, are SelectionsDictionary objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Inventor;

namespace Rennetor.CadInterface.Selections
{
    /// <summary>
    /// Groups the persistence of selections in an Inventor document's private storage with the
    /// in-memory merging, copying and checking of selection dictionaries.
    /// </summary>
    public class SelectionHandler
    {
        private Inventor.Application m_InventorApplication;

        public SelectionHandler(Inventor.Application inventorApplication)
        {
            m_InventorApplication = inventorApplication;
        }

        /// <summary>
        /// Copies the whole of fileStream, starting from position 0, into the document's
        /// "InvSelStr" stream and commits it. Returns false when the document is null or when the
        /// storage or stream can't be obtained. fileStream is closed in both the try and the
        /// finally, so the caller can't reuse it after this call.
        /// </summary>
        public bool SaveSelectionsToInventorFile(Document topLevelDocument, Stream fileStream)
        {
            System.Runtime.InteropServices.ComTypes.IStream iStream = null;
            IStorage storage = null;

            try
            {
                if (topLevelDocument != null) // Top level document is sometimes closed in memory before being saved... (IESTART.ipt for example)
                {
                    // The result is cast to the COM IStorage interface so that CreateStream and
                    // Commit can be called on it; a null result ends the save with false.
                    storage = (IStorage)topLevelDocument.GetPrivateStorage("InvSel", true); // We create the storage for our stream
                    if (storage == null)
                    {
                        return false;
                    }

                    // Uses the stream name that LoadSelectionsFromInventorFile opens, so renaming
                    // it here alone would stop loading from finding the data.
                    storage.CreateStream("InvSelStr", 0x1012, 0, 0, out iStream); // and create the stream itself

                    if (iStream == null)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                byte[] arrayOfBytesInFile = new byte[0];

                // Convert file stream to byte array
                List<byte> fileByteList = new List<byte>();
                // Rewinding first stores the full contents even if the caller left the position at
                // the end after writing.
                fileStream.Position = 0;

                int count;
                // Reads one byte per pass for Length passes; a -1 (end of stream) is skipped
                // rather than added, so the array can be shorter than Length but never longer. For
                // a 3-byte stream the loop runs with count 0, 1 and 2 and yields three bytes.
                for (count = 0; count < fileStream.Length; count++)
                {
                    int currentByte = fileStream.ReadByte();
                    if (currentByte != -1)
                    {
                        fileByteList.Add(Convert.ToByte(currentByte));
                    }
                }

                arrayOfBytesInFile = fileByteList.ToArray();
                fileStream.Close();

                // We save rennetor selections data in the Inventor file
                IntPtr ptr = IntPtr.Zero;
                // The last argument is a null pointer, so the number of bytes written is not
                // reported back.
                iStream.Write(arrayOfBytesInFile, arrayOfBytesInFile.Length, ptr);
                // The stream is committed before its parent storage so that the storage commit
                // carries the newly written bytes.
                iStream.Commit((int)tagSTGC.STGC_OVERWRITE);
                storage.Commit(tagSTGC.STGC_OVERWRITE);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Releasing the runtime callable wrappers here frees the COM references on every
                // path, including the early returns inside the try.
                if (iStream != null)
                {
                    if (Marshal.IsComObject(iStream)) Marshal.ReleaseComObject(iStream);
                    iStream = null;
                }
                if (storage != null)
                {
                    if (Marshal.IsComObject(storage)) Marshal.ReleaseComObject(storage);
                    storage = null;
                }
                fileStream.Close();
            }

            return true;
        }

        /// <summary>
        /// Recreates the "InvSelStr" stream in the document's "InvSel" storage and writes the
        /// encoded contents of fileByteList into it, so a later load reads this in place of the
        /// earlier selections. Returns false for a null document or when the storage or stream
        /// can't be obtained. Unlike the save, it has no input stream to close.
        /// </summary>
        public bool ClearSelectionsInInventorFile(Document topLevelDocument)
        {
            System.Runtime.InteropServices.ComTypes.IStream iStream = null;
            IStorage storage = null;

            try
            {
                if (topLevelDocument != null) // Top level document is sometimes closed in memory before being saved... (IESTART.ipt for example)
                {
                    storage = (IStorage)topLevelDocument.GetPrivateStorage("InvSel", true); // We create the storage for our stream
                    if (storage == null)
                    {
                        return false;
                    }

                    // Uses the same storage and stream names as the save and the load, so a later
                    // load reads what this writes.
                    storage.CreateStream("InvSelStr", 0x1012, 0, 0, out iStream); // and create the stream itself

                    if (iStream == null)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                string fileByteList = "";

                // ASCII encoding turns the string into the byte array that IStream.Write takes.
                Encoding ascii = Encoding.ASCII;
                Byte[] encodedBytes = ascii.GetBytes(fileByteList);

                IntPtr ptr = IntPtr.Zero;
                iStream.Write(encodedBytes, encodedBytes.Length, ptr);
                // Stream first, then storage, in the same commit order as the save.
                iStream.Commit((int)tagSTGC.STGC_OVERWRITE);
                storage.Commit(tagSTGC.STGC_OVERWRITE);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (iStream != null)
                {
                    if (Marshal.IsComObject(iStream)) Marshal.ReleaseComObject(iStream);
                    iStream = null;
                }
                if (storage != null)
                {
                    if (Marshal.IsComObject(storage)) Marshal.ReleaseComObject(storage);
                    storage = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the whole "InvSelStr" stream of the document's "InvSel" storage into a new
        /// MemoryStream. It returns false when the storage or stream is absent or when any call
        /// throws, which includes a null document; in those cases stream is still a valid, empty
        /// MemoryStream. On success the bytes are written from position 0 and Position is left at
        /// the end, so a reader must rewind it first.
        /// </summary>
        public bool LoadSelectionsFromInventorFile(Document topLevelDocument, out Stream stream)
        {
            System.Runtime.InteropServices.ComTypes.IStream iStream = null;
            System.Runtime.InteropServices.ComTypes.STATSTG iStats = new System.Runtime.InteropServices.ComTypes.STATSTG();
            IStorage storage = null;
            // Assigned before anything can fail, so the out parameter is set on every return path,
            // the false returns included.
            stream = new MemoryStream();

            byte[] byteArrayRead;
            byteArrayRead = new byte[0];

            try
            {
                // Checking first gives a plain false for documents that hold no saved selections.
                // GetPrivateStorage is then called with false, unlike in the save.
                if (!topLevelDocument.HasPrivateStorage("InvSel"))
                    return false;
                storage =  (IStorage)topLevelDocument.GetPrivateStorage("InvSel", false);
                if ( storage == null)
                    return false;
                storage.OpenStream("InvSelStr", (IntPtr)0, 18, 0, out iStream);
                if ( iStream == null)
                    return false;
                // Stat fills cbSize with the stream length, and that length sizes the read buffer;
                // for example, a 120-byte stream gives a 120-element array that is filled by one
                // Read call.
                iStream.Stat(out iStats, 0);
                byteArrayRead = new byte[iStats.cbSize];
                iStream.Read(byteArrayRead, byteArrayRead.Length, IntPtr.Zero);
                iStream.Commit(8); // STGC_CONSOLIDATE
                stream.Position = 0;
                // Copies the bytes one at a time into the MemoryStream that the caller receives.
                foreach (byte byteElt in byteArrayRead)
                    stream.WriteByte(byteElt);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (iStream != null)
                {
                    if (Marshal.IsComObject(iStream)) Marshal.ReleaseComObject(iStream);
                    iStream = null;
                }
                if (storage != null)
                {
                    if (Marshal.IsComObject(storage)) Marshal.ReleaseComObject(storage);
                    storage = null;
                }
            }
        }

        /// <summary>
        /// Merges every selection of every document in loadedDocumentDictionary under the single
        /// key activeDocumentName of newDocumentDictionary, whatever name it was loaded under. A
        /// loaded entity is added unless that selection of the active document already holds an
        /// entity of the same Inventor object type that compares equal to it. After each loaded
        /// document, its GenerateMaterialSelections and SaveSelectionListInInvFile flags are copied
        /// onto the active entry, so when several documents are loaded the last one enumerated
        /// decides them.
        /// </summary>
        public void AddLoadedSelectionsToActiveDocumentDictionary(DocumentDictionary newDocumentDictionary, DocumentDictionary loadedDocumentDictionary, string activeDocumentName)
        {
            // Set when a match is found and reset after each loaded entity is handled, so one
            // match never suppresses the next entity.
            bool alreadyExistingEntity = false;
            SelectionsDictionary selectionsLoadedFromFile;
            // GetProperty binding lets InvokeMember read the Type property of the late-bound COM
            // entities without casting them first.
            BindingFlags bindingFlags = System.Reflection.BindingFlags.GetProperty;

            foreach (string docName in loadedDocumentDictionary.Keys)
            {
                selectionsLoadedFromFile = loadedDocumentDictionary[docName];
                foreach (string selectionName in selectionsLoadedFromFile.Keys)
                {
                    foreach (SelectionEntityObject selectionEntityObject in selectionsLoadedFromFile[selectionName])
                    {
                        // When the active document or this selection name has no entry yet, there
                        // is nothing to compare against, and the else branch adds the entity
                        // directly.
                        if (newDocumentDictionary.ContainsKey(activeDocumentName) && newDocumentDictionary[activeDocumentName].ContainsKey(selectionName))
                        {
                            foreach (SelectionEntityObject selectionDocEntityObject in newDocumentDictionary[activeDocumentName][selectionName])
                            {
                                // A null entity keeps the enum's default value, so two null
                                // entities count as the same type and reach the switch.
                                ObjectTypeEnum entityTypeDocument = default(ObjectTypeEnum);
                                if (selectionDocEntityObject.entity != null)
                                {
                                    entityTypeDocument = (ObjectTypeEnum)selectionDocEntityObject.entity.GetType().InvokeMember("Type", bindingFlags, null, selectionDocEntityObject.entity, null);
                                }
                                ObjectTypeEnum entityTypeSelection = default(ObjectTypeEnum);
                                if (selectionEntityObject.entity != null)
                                {
                                    entityTypeSelection = (ObjectTypeEnum)selectionEntityObject.entity.GetType().InvokeMember("Type", bindingFlags, null, selectionEntityObject.entity, null);
                                }
                                // Entities of different object types are never treated as
                                // duplicates.
                                if (entityTypeDocument == entityTypeSelection)
                                {
                                    switch (entityTypeDocument)
                                    {
                                        case ObjectTypeEnum.kFaceObject:
                                            // == on these interface types compares object
                                            // references, so a match means the two entries hold
                                            // the same wrapper object.
                                            if ((Face)selectionDocEntityObject.entity == (Face)selectionEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kFaceProxyObject:
                                            if ((FaceProxy)selectionEntityObject.entity == (FaceProxy)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kEdgeObject:
                                            if ((Edge)selectionEntityObject.entity == (Edge)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kEdgeProxyObject:
                                            if ((EdgeProxy)selectionEntityObject.entity == (EdgeProxy)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kVertexObject:
                                            if ((Vertex)selectionEntityObject.entity == (Vertex)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kVertexProxyObject:
                                            if ((VertexProxy)selectionEntityObject.entity == (VertexProxy)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kPartFeatureObject:
                                            if ((PartFeature)selectionEntityObject.entity == (PartFeature)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kSurfaceBodyObject:
                                            if ((SurfaceBody)selectionEntityObject.entity == (SurfaceBody)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kSurfaceBodyProxyObject:
                                            if ((SurfaceBodyProxy)selectionEntityObject.entity == (SurfaceBodyProxy)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kComponentOccurrenceObject:
                                            if ((ComponentOccurrence)selectionEntityObject.entity == (ComponentOccurrence)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kComponentOccurrenceProxyObject:
                                            if ((ComponentOccurrenceProxy)selectionEntityObject.entity == (ComponentOccurrenceProxy)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kAssemblyComponentDefinitionObject:
                                            if ((AssemblyComponentDefinition)selectionEntityObject.entity == (AssemblyComponentDefinition)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        case ObjectTypeEnum.kPartComponentDefinitionObject:
                                            if ((PartComponentDefinition)selectionEntityObject.entity == (PartComponentDefinition)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                        default:
                                            if ((PartFeature)selectionEntityObject.entity == (PartFeature)selectionDocEntityObject.entity)
                                                alreadyExistingEntity = true;
                                            break;
                                    }
                                }
                            }
                            // Runs only after comparing against every entity already in the
                            // selection; for example, a loaded face that matches the second of
                            // three existing faces is skipped.
                            if (!alreadyExistingEntity)
                            {
                                newDocumentDictionary.Add(activeDocumentName, selectionName, selectionEntityObject);
                            }
                            else
                                alreadyExistingEntity = false;
                        }
                        else
                        {
                            newDocumentDictionary.Add(activeDocumentName, selectionName, selectionEntityObject);
                        }
                    }
                }
                // The flags are copied only once the active entry exists, which it does as soon as
                // any loaded entity has been added under it.
                if (newDocumentDictionary.ContainsKey(activeDocumentName))
                {
                    // Copy the selections options
                    newDocumentDictionary[activeDocumentName].GenerateMaterialSelections = loadedDocumentDictionary[docName].GenerateMaterialSelections;
                    newDocumentDictionary[activeDocumentName].SaveSelectionListInInvFile = loadedDocumentDictionary[docName].SaveSelectionListInInvFile;
                }
            }
        }

        /// <summary>
        /// Returns false as soon as any entity in any selection of documentName is null or throws
        /// when one of its properties is read, and returns true otherwise. Faces, edges, vertices
        /// and their proxies are probed through TransientKey. Component definitions and
        /// occurrences, plain or proxy, are probed through SurfaceBodies. Other object types pass
        /// without a probe.
        /// </summary>
        public bool TestIntegrityOfActiveDocumentSelections(DocumentDictionary documentDictionary, string documentName)
        {
            ObjectTypeEnum entityType;
            BindingFlags bindingFlags = System.Reflection.BindingFlags.GetProperty;

            // The saved selections could refer to now outdated object shave (if referring to geometry or features)
            // Check tha the copy process did not do anything unexpected

            foreach (string selectionName in documentDictionary[documentName].Keys)
            {
                foreach (SelectionEntityObject selectionEntityObject in documentDictionary[documentName][selectionName])
                {
                    // An entity whose reference key no longer binds to an object was read back without one
                    if (selectionEntityObject.entity == null)
                    {
                        return false;
                    }
                    // The entity's Inventor type decides which property read serves as the probe.
                    entityType = (ObjectTypeEnum)selectionEntityObject.entity.GetType().InvokeMember("Type", bindingFlags, null, selectionEntityObject.entity, null);
                    switch (entityType)
                    {
                        case ObjectTypeEnum.kFaceObject:
                            {
                                int key;

                                try
                                {
                                    // The value itself is discarded; only whether reading it
                                    // throws matters, and a throw fails the whole check.
                                    key = ((Face)selectionEntityObject.entity).TransientKey;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kFaceProxyObject:
                            {
                                int key;
                                try
                                {
                                    key = ((FaceProxy)selectionEntityObject.entity).TransientKey;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kEdgeObject:
                            {
                                int key;
                                try
                                {
                                    key = ((Edge)selectionEntityObject.entity).TransientKey;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kEdgeProxyObject:
                            {
                                int key;
                                try
                                {
                                    key = ((EdgeProxy)selectionEntityObject.entity).TransientKey;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kVertexObject:
                            {
                                int key;
                                try
                                {
                                    key = ((Vertex)selectionEntityObject.entity).TransientKey;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kVertexProxyObject:
                            {
                                int key;
                                try
                                {
                                    key = ((VertexProxy)selectionEntityObject.entity).TransientKey;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kAssemblyComponentDefinitionObject:
                            {
                                SurfaceBodies asmBodies;
                                try
                                {
                                    // Reading SurfaceBodies serves the same purpose for
                                    // definitions and occurrences, whose transient key is not read
                                    // here.
                                    asmBodies = ((AssemblyComponentDefinition)selectionEntityObject.entity).SurfaceBodies;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kPartComponentDefinitionObject:
                            {
                                SurfaceBodies partBodies;
                                try
                                {
                                    partBodies = ((PartComponentDefinition)selectionEntityObject.entity).SurfaceBodies;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kComponentOccurrenceObject:
                            {
                                SurfaceBodies surfBodies;
                                try
                                {
                                    surfBodies = ((ComponentOccurrence)selectionEntityObject.entity).SurfaceBodies;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                        case ObjectTypeEnum.kComponentOccurrenceProxyObject:
                            {
                                SurfaceBodies surfBodies;
                                try
                                {
                                    surfBodies = ((ComponentOccurrenceProxy)selectionEntityObject.entity).SurfaceBodies;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds to target, under documentName, a new SelectionEntityObject for each entry of each
        /// source selection. Each new object carries over entity, EntityId, ContextData,
        /// DocumentGuid, transientKey and SelectionEntityType. Nothing happens when source lacks
        /// documentName or holds no selections for it. Existing target entries are not cleared
        /// first, so the copies are added alongside them.
        /// </summary>
        public void CopyDocumentDictionary(DocumentDictionary source, DocumentDictionary target, string documentName)
        {
            if (source.ContainsKey(documentName))
            {
                SelectionsDictionary sourceSelections = source[documentName];
                if (sourceSelections.Keys.Count > 0)
                {
                    foreach (string key in sourceSelections.Keys)
                    {
                        // Empty selections are still created in target through the name-only Add,
                        // so a selection with no entities survives the copy.
                        if (sourceSelections[key].Count > 0)
                        {
                            foreach (SelectionEntityObject selEltObject in sourceSelections[key])
                            {
                                // A fresh object per entry means that later assignments to the
                                // target entries' fields do not change the source entries.
                                target.Add(documentName, key, new SelectionEntityObject() { entity = selEltObject.entity, EntityId = selEltObject.EntityId, ContextData = selEltObject.ContextData, DocumentGuid = selEltObject.DocumentGuid, transientKey = selEltObject.transientKey, SelectionEntityType = selEltObject.SelectionEntityType });
                            }
                        }
                        else
                            target.Add(documentName, key);

                        // Copy the selections options
                        target[documentName].GenerateMaterialSelections = source[documentName].GenerateMaterialSelections;
                        // The options are set inside the key loop, so they are written once per
                        // selection, with the same values each time.
                        target[documentName].SaveSelectionListInInvFile = source[documentName].SaveSelectionListInInvFile;
                    }
                }
            }
        }

    }
}
