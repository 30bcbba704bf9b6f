// *** Serialize-Deserialize Selections ***
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using Inventor;
using Rennetor.CadInterface.Associativity;


namespace Rennetor.CadInterface.Selections
{
    /// <summary>
    /// Reads and writes DocumentDictionary data with BinaryFormatter. On read, the deserialized
    /// object is not used as it comes back; the dictionary is rebuilt by hand from the
    /// SerializationInfo that each deserialized object keeps in infoSaved.
    /// </summary>
    class SerializeDeserializeSelections
    {
        /// <summary>
        /// Deserialize the Selections saved
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static DocumentDictionary GetDocumentDictionary(Stream stream)
        {
            DocumentDictionary documentDictionary = null;

            // The stream has to be a MemoryStream, or this cast throws before the try is reached.
            // The using block disposes the caller's stream when the method returns.
            using (MemoryStream memoryStorage = (MemoryStream)stream)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Types met during Deserialize are resolved through the CustomFormatter binder.
                formatter.Binder = new CustomFormatter();
                DocumentDictionary deserializedDictionary = new DocumentDictionary();
                // This is set before the try, so a failure in Deserialize returns this empty
                // dictionary rather than null.
                documentDictionary = new DocumentDictionary();
                try
                {
                    // Rewinds the stream so reading starts at the beginning, even if the caller
                    // left the position at the end after writing to it.
                    memoryStorage.Position = 0;

                    deserializedDictionary = (DocumentDictionary)formatter.Deserialize(memoryStorage);
                    // Only the raw SerializationInfo of the top-level object is used here; the
                    // entries are rebuilt one by one from it.
                    documentDictionary = AddDeserializedDataToDocumentDictionary(deserializedDictionary.infoSaved);
                }
                catch (Exception)
                {
                }
            }

            return documentDictionary;
        }


        /// <summary>
        /// Writes a new dictionary holding only the entry stored under oldDocumentName, so no other
        /// document's selections go into the stream. Writing starts at the stream's current
        /// position, and the stream is neither rewound nor closed here.
        /// </summary>
        public static void SaveDocumentDictionary(Stream stream, DocumentDictionary documentDictionary, String oldDocumentName, Document document)
        {
            DocumentDictionary tempDict = new DocumentDictionary();
            tempDict.Add(oldDocumentName, documentDictionary[oldDocumentName]);

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, tempDict);
        }

        /// <summary>
        /// Expects a "DocumentCount" value plus one "Item0" to "Item{n-1}" value per document. A
        /// count of 0 gives an empty dictionary. An exception at any point ends the loop and
        /// returns the documents added up to then.
        /// </summary>
        private static DocumentDictionary AddDeserializedDataToDocumentDictionary(SerializationInfo serializationInfo)
        {
            String documentName = "";
            DocumentDictionary documentDictionary = new DocumentDictionary();
            try
            {
                int documentCount = serializationInfo.GetInt32("DocumentCount");

                if (documentCount != 0)
                {
                    for (int ictx = 0; ictx < documentCount; ictx++)
                    {
                        SelectionsDictionary selectionsDictioanryObject = getSelectionsDictionaryList(serializationInfo, ictx, out documentName);
                        if (selectionsDictioanryObject != null)
                        {
                            documentDictionary.Add(documentName, selectionsDictioanryObject);
                        }

                    }
                }
            }
            catch (Exception)
            {

            }

            return documentDictionary;
        }

        /// <summary>
        /// Unpacks one document from two nested key/value levels. "Item{ictx}" holds a "key", which
        /// becomes documentName, and a "value" that carries the flags, DocumentName and the
        /// selections. Each selection is again a key/value pair whose value holds an "_items" array
        /// of entities. For example, ictx 2 reads "Item2", and a SelectionsCount of 3 then reads
        /// inner "Item0" to "Item2".
        /// </summary>
        private static SelectionsDictionary getSelectionsDictionaryList(SerializationInfo serializationInfo, int ictx, out String documentName)
        {

            SelectionsDictionary selectionsDictioanryObject = new SelectionsDictionary();


            SelectionsDictionary SelectionsdictionaryObject = (SelectionsDictionary)serializationInfo.GetValue("Item" + ictx, typeof(SelectionsDictionary));
            SerializationInfo mSelectionsdictionaryInfo = SelectionsdictionaryObject.infoSaved;

            // The outer key returned in documentName decides where the caller files the entry. It
            // can differ from the "DocumentName" field read below, which is stored on the object
            // itself.
            documentName = mSelectionsdictionaryInfo.GetString("key");

            SelectionsDictionary valSelectionsdictionaryObject = (SelectionsDictionary)mSelectionsdictionaryInfo.GetValue("value", typeof(SelectionsDictionary));
            mSelectionsdictionaryInfo = valSelectionsdictionaryObject.infoSaved;

            bool generateMaterialSelections = mSelectionsdictionaryInfo.GetBoolean("GenerateMaterialSelections");
            bool saveSelectionListInInvFile = mSelectionsdictionaryInfo.GetBoolean("SaveSelectionListInInvFile");
            String documentname = mSelectionsdictionaryInfo.GetString("DocumentName");

            int selectionCount = mSelectionsdictionaryInfo.GetInt32("SelectionsCount");
            for (int innerCtx = 0; innerCtx < selectionCount; innerCtx++)
            {
                SelectionEntityObject selectionDictionaryObject = (SelectionEntityObject)mSelectionsdictionaryInfo.GetValue("Item" + innerCtx, typeof(SelectionEntityObject));
                SerializationInfo mselectionDictionaryInfo = selectionDictionaryObject.infoSaved;
                string key = (string)mselectionDictionaryInfo.GetValue("key", typeof(String));
                SelectionEntityObject ValueSelectionDictionaryObject = (SelectionEntityObject)mselectionDictionaryInfo.GetValue("value", typeof(SelectionEntityObject));
                mselectionDictionaryInfo = ValueSelectionDictionaryObject.infoSaved;
                // Each non-null element of this array is restored as a new SelectionEntityObject
                // under the same selection name.
                SelectionEntityObject[] _items = (SelectionEntityObject[])mselectionDictionaryInfo.GetValue("_items", typeof(SelectionEntityObject[]));

                foreach (SelectionEntityObject selectionEntity in _items)
                {
                    // Null slots in "_items" are skipped, so only real entries are restored.
                    if (selectionEntity != null)
                    {
                        mselectionDictionaryInfo = selectionEntity.infoSaved;
                        byte[] EntityId = (byte[])mselectionDictionaryInfo.GetValue("EntityId", typeof(byte[]));
                        byte[] ContextData = (byte[])mselectionDictionaryInfo.GetValue("ContextData", typeof(byte[]));
                        String DocumentGuid = (String)mselectionDictionaryInfo.GetValue("DocumentGuid", typeof(String));
                        int SelectionEntityType = (int)mselectionDictionaryInfo.GetValue("SelectionEntityType", typeof(int));

                        // Only the four stored fields are restored and entity stays unset.
                        // GetSelectionObjectFromReferenceKey in Utils is what fills entity from
                        // EntityId and ContextData.
                        selectionsDictioanryObject.Add(key, new SelectionEntityObject { EntityId = EntityId, ContextData = ContextData, DocumentGuid = DocumentGuid, SelectionEntityType = SelectionEntityType });
                    }
                }

            }

            // The flags and the name are applied after all selections have been added.
            selectionsDictioanryObject.GenerateMaterialSelections = generateMaterialSelections;
            selectionsDictioanryObject.SaveSelectionListInInvFile = saveSelectionListInInvFile;
            selectionsDictioanryObject.DocumentName = documentname;

            return selectionsDictioanryObject;
        }

    }
}
