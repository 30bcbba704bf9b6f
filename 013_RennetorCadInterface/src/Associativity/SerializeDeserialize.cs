/*
 * Saves and loads the association dictionaries as BinaryFormatter files. Saving serializes the
 * whole dictionary, whose layout comes from each type's GetObjectData. Loading deserializes with
 * CustomFormatter, which turns each saved dictionary and key-value pair into a shell object that
 * keeps its SerializationInfo. The loader then walks those infos level by level (context,
 * component, body, entity), reading count fields and the "Item{n}", "key" and "value" entries.
 * From these it builds a fresh dictionary. A missing or empty file yields an empty dictionary
 * instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace Rennetor.CadInterface.Associativity
{
    internal class SerializeDeserialize
    {
        /// <summary>
        /// Get ContextData Dictionary. Retrieved after clicking on out file to deserialize geometry
        /// </summary>
        public static GeomContextDataDictionary GetContextDataDictionary(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            // A missing or zero-length file is not an error; each loader returns a new empty
            // dictionary of its type.
            if (!fileInfo.Exists || fileInfo.Length < 1)
            {
                return new GeomContextDataDictionary();
            }

            GeomContextDataDictionary geomContextDataDictionary = null;
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder maps saved type names to local types. Key-value pair entries become
                // shells whose infoSaved holds the pair's fields.
                formatter.Binder = new CustomFormatter();
                GeomContextDataDictionary tempGeomContextDataDictionary = new GeomContextDataDictionary();
                geomContextDataDictionary = new GeomContextDataDictionary();

                // Any failure while reading or rebuilding is swallowed, and the empty dictionary
                // created above is returned instead.
                try
                {
                    // The deserialized object only carries infoSaved; its own entries are never
                    // filled, so the contents are rebuilt by walking that info.
                    tempGeomContextDataDictionary = (GeomContextDataDictionary)formatter.Deserialize(fileStream);
                    geomContextDataDictionary = AddDeserializedDataToGeomContextDataDictionary(tempGeomContextDataDictionary.infoSaved);
                }
                catch (Exception)
                {

                }
            }

            return geomContextDataDictionary;
        }

      

        /// <summary>
        /// Get Component Dictionary
        /// </summary>
        public static GeomComponentDictionary GetComponentDictionary(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists || fileInfo.Length < 1)
            {
                return new GeomComponentDictionary();
            }
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new CustomFormatter();
                // Unlike the context-data loader, this one has no try block, so a read or cast
                // failure propagates to the caller.
                GeomComponentDictionary tempGeomComponentDictionary = (GeomComponentDictionary)formatter.Deserialize(fileStream);
                fileStream.Close();
                return AddDeserializedDataToGeomComponentDictionary(tempGeomComponentDictionary.infoSaved);
            }
        }

        /// <summary>
        /// Get Body Dictionary
        /// </summary>
        public static GeomBodyDictionary GetBodyDictionary(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists || fileInfo.Length < 1)
            {
                return new GeomBodyDictionary();
            }
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new CustomFormatter();
                // Same pattern for bodies; a read or cast failure propagates.
                GeomBodyDictionary tempGeomBodyDictionary = (GeomBodyDictionary)formatter.Deserialize(fileStream);
                fileStream.Close();
                return AddDeserializedDataToGeomBodyDictionary(tempGeomBodyDictionary.infoSaved);
            }
        }

        /// <summary>
        /// Get Entity Dictionary
        /// </summary>
        public static GeomEntityDictionary GetEntityDictionary(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists || fileInfo.Length < 1)
            {
                return new GeomEntityDictionary();
            }
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new CustomFormatter();
                // Same pattern for entities; a read or cast failure propagates.
                GeomEntityDictionary tempGeomEntityDictionary = (GeomEntityDictionary)formatter.Deserialize(fileStream);
                fileStream.Close();
                return AddDeserializedDataToGeomEntityDictionary(tempGeomEntityDictionary.infoSaved);
            }
        }


    
        /// <summary>
        /// Save ContextData Dictionary. Geometry has been changed
        /// </summary>
        public static void SaveContextDataDictionary(string filename, GeomContextDataDictionary cadAssocDictionary)
        {
            if (!File.Exists(filename))
            {
                File.Delete(filename);
            }
            // FileMode.Create makes a new file or truncates an existing one, so the saved graph
            // replaces any previous content.
            using (FileStream fileStream = new FileStream(filename, FileMode.Create))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // No binder is needed for writing. Each type's GetObjectData writes its counts
                // plus Item0, Item1 and so on as key-value pairs, which is the layout the loaders
                // expect.
                binaryFormatter.Serialize(fileStream, cadAssocDictionary);
                fileStream.Close();
            }
        }

        /// <summary>
        /// Save Component Dictionary
        /// </summary>
        public static void SaveComponentDictionary(string filename, GeomComponentDictionary cadAssocDictionary)
        {
            if (!File.Exists(filename) )
            {
                File.Delete(filename);
            }
            using (FileStream fileStream = new FileStream(filename, FileMode.Create))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, cadAssocDictionary);
                fileStream.Close();
            }
        }

        /// <summary>
        /// Save Body Dictionary
        /// </summary>
        public static void SaveBodyDictionary(string filename, GeomBodyDictionary cadAssocDictionary)
        {
            if (!File.Exists(filename))
            {
                File.Delete(filename);
            }
            using (FileStream fileStream = new FileStream(filename, FileMode.Create))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, cadAssocDictionary);
                fileStream.Close();
            }
        }

        /// <summary>
        /// Save Entity Dictionary
        /// </summary>
        public static void SaveEntityDictionary(string filename, GeomEntityDictionary cadAssocDictionary)
        {
            if (!File.Exists(filename) )
            {
                File.Delete(filename);
            }
            using (FileStream fileStream = new FileStream(filename, FileMode.Create))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, cadAssocDictionary);
                fileStream.Close();
            }
        }


        /// <summary>
        /// Add deserialized info to ContextData Dictionary
        /// </summary>
        private static GeomContextDataDictionary AddDeserializedDataToGeomContextDataDictionary(SerializationInfo infoSaved)
        {
            // The helpers at each level fill these through out parameters, and all of them are
            // passed together to the innermost Add. Each entity is therefore stored with the keys
            // of its context, component and body.
            byte[] contextData = new byte[0];
            byte[] componentId = new byte[0];
            byte[] bodyId = new byte[0];

            GeomContextDataDictionary geomContextDataDictionary = new GeomContextDataDictionary();

            try
            {
                // These four fields are required. If any is missing, the outer catch returns the
                // dictionary holding only the values set before the failure.
                geomContextDataDictionary.HiddenEntities = infoSaved.GetString("HiddenEntities");
                geomContextDataDictionary.KeyContext = infoSaved.GetInt32("KeyContext");
                geomContextDataDictionary.RevisionId = infoSaved.GetString("RevisionId");
                geomContextDataDictionary.DocumentType = infoSaved.GetInt32("DocType");
                // DocumentGuid and ContextData are optional. A missing DocumentGuid becomes an
                // empty string and ContextData is not read; a missing ContextData keeps the GUID
                // already read.
                try
                {
                    geomContextDataDictionary.DocumentGuid = infoSaved.GetString("DocumentGuid");
                    geomContextDataDictionary.ContextData = (byte[])infoSaved.GetValue("ContextData", typeof(byte[]));
                }
                catch (Exception)
                {
                    geomContextDataDictionary.DocumentGuid = "";
                }

                // Context entries are stored as Item0 through Item{ContextCount-1}. A count of
                // zero skips the walk and leaves only the header fields.
                int contextCount = infoSaved.GetInt32("ContextCount");
                if (contextCount != 0)
                { // 0 is the number of previously serialized components. It is initialized to 0. 
                    for (int i = 0; i < contextCount; i++)
                    {
                        // Returns the component dictionaries stored for context i and sets
                        // contextData to that context's key.
                        GeomComponentDictionary[] componentDictionaryArray = getGeomComponentDictionaryList(infoSaved, i, out contextData);
                        foreach (GeomComponentDictionary geomComponentDictionaryItem in componentDictionaryArray)
                        {
                            // The stored array may contain null slots, which are skipped.
                            if (geomComponentDictionaryItem != null)
                            {
                                SerializationInfo itemInfoSaved = geomComponentDictionaryItem.infoSaved;
                                // The component dictionary's own info gives its entry count. Each
                                // entry j yields the body dictionaries under one component id.
                                int count = itemInfoSaved.GetInt32("ComponentCount");
                                if (count != 0)
                                { // 0 is the number of previously serialized components. It is initialized to 0. 
                                    for (int j = 0; j < count; j++)
                                    {
                                        GeomBodyDictionary[] bodyDictionaryArray = getGeomBodyDictionaryList(itemInfoSaved, j, out componentId);

                                        foreach (GeomBodyDictionary geomBodyDictionarItem in bodyDictionaryArray)
                                        {
                                            if (geomBodyDictionarItem != null)
                                            {
                                                SerializationInfo bodyInfoSaved = geomBodyDictionarItem.infoSaved;
                                                // A zero BodyCount needs no guard here; the loop
                                                // simply does not run.
                                                int bodyCount = bodyInfoSaved.GetInt32("BodyCount");
                                                for (int k = 0; k < bodyCount; k++)
                                                {
                                                    // Each body entry k becomes a fresh
                                                    // GeomEntityDictionary together with its body id.
                                                    GeomEntityDictionary entityDictionary = getGeomEntityDictionary(bodyInfoSaved, k, out bodyId);
                                                    foreach (byte[] entityKey in entityDictionary.Keys)
                                                    {
                                                        // Rebuilds through GeomContextDataDictionary.Add
                                                        // with all keys, the entity values and the body's
                                                        // BodyNumber. Example: one context, one component
                                                        // and one body with three entities give three Add
                                                        // calls that share the same contextData, componentId
                                                        // and bodyId.
                                                        geomContextDataDictionary.Add(contextData, componentId, bodyId, entityKey, entityDictionary[entityKey].EntityId, entityDictionary[entityKey].PreviousTransientKey, entityDictionary[entityKey].CurrentTransientKey, entityDictionary.BodyNumber, entityDictionary[entityKey].EntityType);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return geomContextDataDictionary;
        }

        /// <summary>
        /// Add deserialized info to Component Dictionary
        /// </summary>
        private static GeomComponentDictionary AddDeserializedDataToGeomComponentDictionary(SerializationInfo infoSaved)
        {
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            GeomComponentDictionary geomComponentDictionary = new GeomComponentDictionary();
            byte[] componentId = new byte[0];

            try
            {
                int count = infoSaved.GetInt32("ComponentCount");

                if (count != 0)
                { // 0 is the number of previously serialized components. It is initialized to 0. 
                    for (int j = 0; j < count; j++)
                    {
                        GeomBodyDictionary[] bodyDictionaryArray = getGeomBodyDictionaryList(infoSaved, j, out componentId);

                        foreach (GeomBodyDictionary geomBodyDictionarItem in bodyDictionaryArray)
                        {
                            if (geomBodyDictionarItem != null)
                            {
                                SerializationInfo bodyInfoSaved = geomBodyDictionarItem.infoSaved;
                                int bodyCount = bodyInfoSaved.GetInt32("BodyCount");
                                if (bodyCount != 0)
                                {
                                    for (int k = 0; k < bodyCount; k++)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            stopWatch.Stop();
            return geomComponentDictionary;
        }

        /// <summary>
        /// Add deserialized info to Body Dictionary
        /// </summary>
        private static GeomBodyDictionary AddDeserializedDataToGeomBodyDictionary(SerializationInfo infoSaved)
        {
            GeomBodyDictionary geomBodyDictionary = new GeomBodyDictionary();

            try
            {
                int count = infoSaved.GetInt32("BodyCount");

                if (count != 0)
                { // 0 is the number of previously serialized components. It is initialized to 0. 
                    for (int i = 0; i < count; i++)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return geomBodyDictionary;
        }

        /// <summary>
        /// Add deserialized info to entity Dictionary
        /// </summary>
        private static GeomEntityDictionary AddDeserializedDataToGeomEntityDictionary(SerializationInfo infoSaved)
        {
            GeomEntityDictionary geomEntityDictionary = new GeomEntityDictionary();
            byte[] bodyId = new byte[0];
            // Reads the pair saved as Item1 of the given info and discards its body id.
            geomEntityDictionary = getGeomEntityDictionary(infoSaved, 1, out bodyId);
            return geomEntityDictionary;
        }

        /// <summary>
        /// Get Component Dictionaries from info Saved
        /// </summary>
        private static GeomComponentDictionary[] getGeomComponentDictionaryList(SerializationInfo info, int index, out byte[] contexData)
        {
            GeomComponentDictionary[] componentList = new GeomComponentDictionary[0];

            // The binder gives the saved pair the type of its value, so the entry casts to
            // GeomComponentDictionary and its infoSaved carries the pair's key and value fields.
            GeomComponentDictionary tempGeomComponentDictionary = (GeomComponentDictionary)info.GetValue(string.Format("Item{0}", index), typeof(GeomComponentDictionary));
            SerializationInfo infoSaved = tempGeomComponentDictionary.infoSaved;
            // The pair's key is the context id, returned to the caller through the out parameter.
            contexData = (byte[])infoSaved.GetValue("key", typeof(byte[]));
            GeomComponentDictionary geomComponent = (GeomComponentDictionary)infoSaved.GetValue("value", typeof(GeomComponentDictionary));
            infoSaved = geomComponent.infoSaved;
            // The nested value's info holds its element array under _items, which is returned as
            // is.
            componentList = (GeomComponentDictionary[])infoSaved.GetValue("_items", typeof(GeomComponentDictionary[]));

            return componentList;
        }

        /// <summary>
        /// Get Body Dictionaries from info Saved
        /// </summary>
        private static GeomBodyDictionary[] getGeomBodyDictionaryList(SerializationInfo info, int index, out byte[] componentId)
        {
            GeomBodyDictionary[] bodyList = new GeomBodyDictionary[0];
            // Same unwrapping as for components: the pair shell, then its key as the component id,
            // then the value's _items array of body dictionaries.
            GeomBodyDictionary geomBody = (GeomBodyDictionary)info.GetValue(string.Format("Item{0}", index), typeof(GeomBodyDictionary));
            SerializationInfo infoSaved = geomBody.infoSaved;
            componentId = (byte[])infoSaved.GetValue("key", typeof(byte[]));
            GeomBodyDictionary geomBodyDictionary = (GeomBodyDictionary)infoSaved.GetValue("value", typeof(GeomBodyDictionary));
            infoSaved = geomBodyDictionary.infoSaved;
            bodyList = (GeomBodyDictionary[])infoSaved.GetValue("_items", typeof(GeomBodyDictionary[]));
            return bodyList;
        }

        /// <summary>
        /// Get Geometry Entity Dictionaries from info Saved
        /// </summary>
        private static GeomEntityDictionary getGeomEntityDictionary(SerializationInfo info, int index, out byte[] bodyId)
        {
            // The result is a new dictionary filled from the saved fields, not the deserialized
            // shell.
            GeomEntityDictionary geomEntityDictionary = new GeomEntityDictionary();
            // Item{index} is a body key-value pair; it binds to GeomEntityDictionary because its
            // type name contains that name.
            GeomEntityDictionary geomEntitity = (GeomEntityDictionary)info.GetValue(string.Format("Item{0}", index), typeof(GeomEntityDictionary));
            SerializationInfo infoSaved = geomEntitity.infoSaved;
            bodyId = (byte[])infoSaved.GetValue("key", typeof(byte[]));
            GeomEntityDictionary geomEntityDictionaryItem = (GeomEntityDictionary)infoSaved.GetValue("value", typeof(GeomEntityDictionary));
            infoSaved = geomEntityDictionaryItem.infoSaved;
            // BodyNumber and EntityCount come from the nested value written by
            // GeomEntityDictionary.GetObjectData.
            geomEntityDictionary.BodyNumber = infoSaved.GetInt32("BodyNumber");

            int entityCount = infoSaved.GetInt32("EntityCount");
            for (int j = 0; j < entityCount; j++)
            {
                // Each entity pair binds to EntityObject, so its shell's infoSaved holds key, the
                // entity context data, and value.
                EntityObject entityObject = (EntityObject)infoSaved.GetValue(string.Format("Item{0}", j), typeof(EntityObject));
                SerializationInfo entityInfoSaved = entityObject.infoSaved;
                byte[] entityKey = (byte[])entityInfoSaved.GetValue("key", typeof(byte[]));
                EntityObject entity = (EntityObject)entityInfoSaved.GetValue("value", typeof(EntityObject));
                entityInfoSaved = entity.infoSaved;
                // Reads the four fields that EntityObject.GetObjectData writes; a missing one
                // makes SerializationInfo throw SerializationException.
                int previousTransientKey = entityInfoSaved.GetInt32("PreviousTransientKey");
                int currentTransientKey = entityInfoSaved.GetInt32("CurrentTransientKey");
                int entityType = entityInfoSaved.GetInt32("EntityType");
                byte[] entityId = (byte[])entityInfoSaved.GetValue("EntityId", typeof(byte[]));
                // Keys compare by content through CustomComparer, so two saved entries with equal
                // bytes make Add throw ArgumentException.
                geomEntityDictionary.Add(entityKey, new EntityObject(entityId, previousTransientKey, currentTransientKey, entityType));
            }

            return geomEntityDictionary;
        }
    }
}
