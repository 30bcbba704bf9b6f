/*
 * Static entry points that keep two XML strings in the document's data storage. The first is the
 * configuration XML built from AssocHandler.Configurations; the second is a common XML whose
 * Configurations element lists one CreatedInVersion entry per plugin version that stored
 * configurations. Each public method wraps a private worker in its own Transaction when
 * useTransaction is true; otherwise it runs inside a transaction the caller has already opened.
 * Exceptions are logged through Logger and turned into a false result. Storing configurations also
 * records the current version, and clearing them removes that version again. Logger and
 * VersionHandler are static state shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;

using LiveLinkForRevitUtils.AssocHandling;

namespace LiveLinkForRevitUtils.ExtensibleStorageHandling
{
    public class ExtensibleStorageHandler
    {
        #region Properties

        /// <summary>
        /// Logger object
        /// </summary>
        public static ILogger Logger { get; set; }

        /// <summary>
        /// Version handler object
        /// </summary>
        public static IVersionHandler VersionHandler { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Vendor ID
        /// </summary>
        public static string VendorId = "CMPH";

        #endregion

        #region Extensible Storage Utils

        /// <summary>
        /// Writes data into one string field of the element, under the schema returned by
        /// GetSchema, inside a transaction this method opens itself, so the caller must not have
        /// one open. The finally block commits on both the success path and the logged-failure
        /// path.
        /// </summary>
        public static bool StoreStringInElement(Document document, Element element, Guid schemaIdentifier, string schemaName,
            string fieldName, string fieldDocumentation, string data)
        {

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Store data in document");
                try
                {
                    // construct / get the schema

                    Schema schema = GetSchema(schemaIdentifier, schemaName, fieldName, fieldDocumentation);

                    // set the data as a new extensible

                    Entity entity = new Entity(schema);
                    // The field is looked up by name on the returned schema; when that schema was
                    // already registered, fieldName must match the field it was first built with.
                    Field field = schema.GetField(fieldName);
                    entity.Set<string>(field, data);

                    // SetEntity replaces any entity of this schema already on the element.
                    element.SetEntity(entity);

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    return false;
                }
                finally
                {
                    transaction.Commit();
                }

                return true;
            }
        }

        /// <summary>
        /// Returns true with the stored string. It returns false with null when the element has no
        /// entity of the schema or when the read throws. The transaction is committed in every
        /// case, so the caller must not have one open.
        /// </summary>
        public static bool ReadStoredStringInElement(Document document, Element element, Guid schemaIdentifier, string schemaName,
            string fieldName, string fieldDocumentation, out string storedData)
        {
            using (Transaction transaction = new Transaction(document))
            {
                storedData = null;
                transaction.Start("Retrieve stored data in Element");

                try
                {
                    var extensibleEntity = element.GetEntity(GetSchema(schemaIdentifier, schemaName, fieldName, fieldDocumentation));
                    // An invalid entity means the element carries no data under this schema.
                    if (!extensibleEntity.IsValid())
                    {
                        Logger.Log(string.Format("Failed to retrieve entity: {0} in schema: {1} in Element: {2}",
                            fieldName, schemaName, element.Name));
                        return false;
                    }
                    storedData = extensibleEntity.Get<string>(fieldName);

                }
                catch (Exception ex)
                {
                    // retrieval failed,  This may be normal.
                    Logger.LogException(ex);
                    return false;

                }
                finally
                {
                    transaction.Commit();
                }

                return true;
            }
        }

        /// <summary>
        /// With useTransaction true, the method opens and commits its own transaction, committing
        /// in finally even after a logged failure. With false, the worker runs in the transaction
        /// the caller already has open. Both paths return false only when the worker throws.
        /// </summary>
        public static bool StoreSynchronizationSettings(Document document, bool useTransaction)
        {
            if (useTransaction)
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Store stored data in document");
                    try
                    {
                        StoreSynchronizationSettings(document);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        return false;
                    }
                    finally
                    {
                        transaction.Commit();
                    }

                    return true;
                }
            }
            
            try
            {
                StoreSynchronizationSettings(document);
                return true;    
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Serialises AssocHandler.Configurations through CreateConfigurationSettingsXml and writes
        /// the result to the settings storage, replacing the previous string. It then records the
        /// current version in the common storage. That step passes false because it runs inside the
        /// transaction already open, and its bool result is ignored, so a failed version record
        /// does not fail the store.
        /// </summary>
        private static void StoreSynchronizationSettings(Document document)
        {
            XElement root = AssocHandler.CreateConfigurationSettingsXml(AssocHandler.Configurations, VersionHandler);
            string data = root.ToString();
            SynchronizationSettingsStorage synchronizationSettingsStorage = new SynchronizationSettingsStorage(Logger);
            synchronizationSettingsStorage.WriteSynchronizationSettings(document, data);
            //  Add version to the common data storage
            AddVersionToCommonStorage(document, false);
        }

        /// <summary>
        /// Loads every stored configuration into AssocHandler.Configurations, keyed by Id. The
        /// dictionary is created if null, and entries already in it are kept. Returns false when
        /// there is no settings storage or when any step throws.
        /// </summary>
        public static bool ReadSynchronizationSettings(Document document, IDialogUtils dialogUtils)
        {
            // The transaction is disposed in the outer finally, after the inner finally has
            // committed it, so it is closed on every return path.
            Transaction transaction = new Transaction(document);
            try
            {
                string storedData = null;

                transaction.Start("Retrieve data in document");
                try
                {
                    // retrieve the data storage element in the document
                    SynchronizationSettingsStorage synchronizationSettingsStorage = new SynchronizationSettingsStorage(Logger);
                    bool funcResult = synchronizationSettingsStorage.ReadSynchronizationSettings(document, out storedData);
                    if (funcResult)
                    {                            
                        // Malformed stored text makes Parse throw; the catch below logs it and
                        // returns false before any configuration is added.
                        XElement root = XElement.Parse(storedData);
                        if (AssocHandler.Configurations == null)
                        {
                            AssocHandler.Configurations = new Dictionary<string, Configuration>();       
                        }

                        // Descendants matches Configuration elements at any depth of the stored
                        // XML.
                        foreach (XElement xmlConfiguration in root.Descendants("Configuration"))
                        {
                            Configuration configuration = new Configuration(xmlConfiguration);
                            // Each configuration's selected rooms are resolved to spatial elements
                            // of this document by unique id. The result of GetAdjacentBoundaries
                            // for them is attached before the configuration is registered.
                            List<SpatialElement> spatialElements = SpatialElementUtils.GetSpatialElementsByUniqueIds(document, configuration.Settings.SelectedRooms, true);
                            configuration.SpatialElementBoundaryAdjacency = SpatialElementUtils.GetAdjacentBoundaries(document, spatialElements);
                            // Add throws when the Id is already a key. E.g. reading twice without
                            // clearing the dictionary fails on the first configuration of the
                            // second read; that is logged and returns false. Entries added earlier
                            // in a failing loop stay in the dictionary.
                            AssocHandler.Configurations.Add(configuration.Id, configuration);
                        }
                    }
                    
                    return funcResult;
                }
                catch (Exception ex)
                {
                    // retrieval failed,  This may be normal.
                    Logger.LogException(ex);
                    return false;
                }
                finally
                {
                    transaction.Commit();
                }
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the common storage XML, takes the first Configurations element and compares each
        /// of its CreatedInVersion values through VersionHandler. The first positive comparison
        /// sets the flag and ends the scan. The flag is set to true only in that case; the sole
        /// place it is reset to false is the null-document branch.
        /// </summary>
        private static void DocumentContainsFutureVersionConfigurations(Document document, string storedData, ref bool containsFutureVersionsConfigurations)
        {
            // retrieve the data storage element in the document
            CommonSynchronizationSettingsStorage storage = new CommonSynchronizationSettingsStorage(Logger);
            bool funcResult = storage.ReadSynchronizationSettings(document, out storedData);
            // When the common storage is missing, no versions are recorded, so the flag keeps the
            // value it came in with.
            if (funcResult)
            {
                XDocument root = XDocument.Parse(storedData);
                if (root == null)
                {
                    containsFutureVersionsConfigurations = false;
                    return;
                }
                XElement xmlSettings = root.Descendants("Configurations").FirstOrDefault();
                IEnumerable<XElement> xmlDataList = null;
                if (xmlSettings != null)
                {
                    xmlDataList = xmlSettings.Descendants("CreatedInVersion");
                }
                // With a null VersionHandler nothing is compared, and the flag is left unchanged.
                if (xmlDataList != null && VersionHandler != null)
                {
                    try
                    {
                        foreach (XElement xmlCreatedInVersion in xmlDataList)
                        {
                            // Version accepts two to four dot-separated numbers. Any other text
                            // throws; the catch below logs it, and the remaining entries are not
                            // checked.
                            var version = new Version(xmlCreatedInVersion.Value);
                            // E.g. entries 1.0 and 2.0, where only 2.0 compares above the current
                            // version: the first entry is skipped, and the second sets the flag
                            // and breaks.
                            if (VersionHandler.CompareRennetorReleaseVersionAgainstCurrentVersion(version) > 0)
                            {
                                containsFutureVersionsConfigurations = true;
                                break;
                            }
                        }    
                            
                        
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }   
                }
            }
        }

        /// <summary>
        /// Returns true only when an entry from a newer version was found. False covers both "none
        /// found" and "an exception was logged". Without useTransaction, the caller's open
        /// transaction is used.
        /// </summary>
        public static bool DocumentContainsFutureVersionConfigurations(Document document, bool useTransaction)
        {
            string storedData = null;
            bool containsFutureVersionsConfigurations = false;
            if (useTransaction)
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Retrieve data in document");
                    try
                    {
                        DocumentContainsFutureVersionConfigurations(document, storedData, ref containsFutureVersionsConfigurations);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        return false;
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }    
            }
            else
            {
                try
                {
                    DocumentContainsFutureVersionConfigurations(document, storedData, ref containsFutureVersionsConfigurations);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    return false;
                }
            }

            return containsFutureVersionsConfigurations;
        }

        /// <summary>
        /// Reports whether a settings storage with a valid entity exists. The stored XML is read
        /// but never parsed, so its content does not affect the result.
        /// </summary>
        public static bool DocumentContainsConfigurations(Document document, bool useTransaction)
        {
            string storedData = null;
            var containsConfigurations = false;

            if (useTransaction)
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Retrieve data in document");
                    try
                    {
                        // retrieve the data storage element in the document
                        SynchronizationSettingsStorage synchronizationSettingsStorage =
                            new SynchronizationSettingsStorage(Logger);
                        bool funcResult =
                            synchronizationSettingsStorage.ReadSynchronizationSettings(document, out storedData);
                        containsConfigurations = funcResult;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        return false;
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }                
            }
            else
            {
                try
                {
                    // retrieve the data storage element in the document
                    SynchronizationSettingsStorage synchronizationSettingsStorage =
                        new SynchronizationSettingsStorage(Logger);
                    bool funcResult = synchronizationSettingsStorage.ReadSynchronizationSettings(document, out storedData);
                    containsConfigurations = funcResult;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    return false;
                }
            }

            return containsConfigurations;
        }

        /// <summary>
        /// Makes sure the common XML lists the current version under Configurations. If an entry
        /// already compares equal, the method returns true without writing. Otherwise a
        /// CreatedInVersion holding VersionHandler.CurrentVersion is appended and the whole XML is
        /// rewritten. XML without a Configurations element gets one added under its root. A
        /// document with no common storage gets a new one. With existing Configurations and a null
        /// VersionHandler, the method falls through to false.
        /// </summary>
        private static bool AddVersionToCommonStorage(Document document)
        {
            string storedData = null;
            
            CommonSynchronizationSettingsStorage storage = new CommonSynchronizationSettingsStorage(Logger);
            bool funcResult = storage.ReadSynchronizationSettings(document, out storedData);

            // extra cautious: always check for null
            if (funcResult)
            { 
                // Parse sits outside the try below, so malformed stored text throws out of this
                // method; the public wrapper logs it and returns false.
                XDocument root = XDocument.Parse(storedData);
                XElement xmlSettings = null;
                if (root != null)
                {
                    xmlSettings = root.Descendants("Configurations").FirstOrDefault();
                } 

                IEnumerable<XElement> xmlDataList = null;
                if (xmlSettings != null)
                {
                    xmlDataList = xmlSettings.Descendants("CreatedInVersion");
                    if (xmlDataList != null && VersionHandler != null)
                    {
                        try
                        {
                            foreach (XElement xmlCreatedInVersion in xmlDataList)
                            {
                                var version = new Version(xmlCreatedInVersion.Value);
                               
                                // An equal entry means this version is already recorded, so
                                // nothing is written; this keeps repeated stores from adding
                                // duplicate entries.
                                if (VersionHandler.CompareRennetorReleaseVersionAgainstCurrentVersion(version) == 0)
                                {
                                    return true;
                                }    
                            }

                            // E.g. entries 1.0 and 1.1 with a current version equal to neither:
                            // the loop ends without returning, a third CreatedInVersion holding
                            // CurrentVersion is appended, and the rewritten XML replaces the
                            // stored string.
                            XElement xmlNewVersion = new XElement("CreatedInVersion", VersionHandler.CurrentVersion);
                            xmlSettings.Add(xmlNewVersion);
                            string newData = root.ToString();
                            // The write replaces the whole common string and relies on the
                            // transaction the caller has open.
                            StoreCommonSynchronizationSettings(document, newData);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                        
                        return false;
                    }
                    if (xmlDataList == null && VersionHandler != null)
                    {
                        XElement xmlNewVersion = new XElement("CreatedInVersion", VersionHandler.CurrentVersion);
                        xmlSettings.Add(xmlNewVersion);

                        string newData = root.ToString();
                        StoreCommonSynchronizationSettings(document, newData);

                        return true;
                    }
                }
                else if (root != null)
                {
                    // handle corrupt xml, i.e. add settings storage
                    XElement xmlNewVersion = new XElement("CreatedInVersion", VersionHandler.CurrentVersion);
                    // Builds
                    // <Configurations><CreatedInVersion>CurrentVersion</CreatedInVersion></Configurations>
                    // and adds it under the existing root, so the rest of the stored XML is kept.
                    XElement xmlNewSettings = new XElement("Configurations", xmlNewVersion);
                    if (root.Root != null)
                    {
                        root.Root.Add(xmlNewSettings);
                    }
                    else
                    {
                        root.Add(xmlNewSettings);
                    }
                    string newData = root.ToString();
                    StoreCommonSynchronizationSettings(document, newData);

                    return true;
                }
            }
            else
            {
                // add a new common settings storage with Revit version recorded
                XDocument root = new XDocument();
                // A new common storage gets
                // <Root><Configurations><CreatedInVersion>CurrentVersion</CreatedInVersion></Configurations></Root>;
                // the Configurations element is the one the other methods find through
                // Descendants.
                XElement xmlNewVersion = new XElement("CreatedInVersion", VersionHandler.CurrentVersion);
                XElement xmlNewSettings = new XElement("Configurations", xmlNewVersion);
                root.Add(new XElement("Root", xmlNewSettings));
                string data = root.ToString();
                StoreCommonSynchronizationSettings(document, data);

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns the worker's result. A return inside try still runs finally, so the commit
        /// happens after the worker returns.
        /// </summary>
        public static bool AddVersionToCommonStorage(Document document, bool useTransaction)
        {
            if (useTransaction)
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Retrieve data in document");
                    try
                    {
                        return AddVersionToCommonStorage(document);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        return false;
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }    
            }
            
            try
            {
                return AddVersionToCommonStorage(document);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            } 
        }

        /// <summary>
        /// Removes every CreatedInVersion entry that compares equal to the current version, then
        /// rewrites the common storage even when nothing matched. A missing storage, a missing
        /// Configurations element or a null VersionHandler leaves the storage untouched. A bad
        /// version string throws before the rewrite, so nothing is written.
        /// </summary>
        private static void RemoveVersionFromCommonStorage(Document document)
        {
            string storedData = null;

            CommonSynchronizationSettingsStorage storage = new CommonSynchronizationSettingsStorage(Logger);
            bool funcResult = storage.ReadSynchronizationSettings(document, out storedData);

            // extra cautious: always check for null
            if (funcResult)
            {
                XDocument root = XDocument.Parse(storedData);
                if (root == null)
                {
                    return;
                }
                
                XElement xmlSettings = root.Descendants("Configurations").FirstOrDefault();
                if (xmlSettings == null)
                {
                    return;
                }

                IEnumerable<XElement> xmlDataList = null;
                if (xmlSettings != null)
                {
                    xmlDataList = xmlSettings.Descendants("CreatedInVersion");
                }
               
                if (xmlDataList != null && VersionHandler != null)
                {
                    try
                    {
                        // Matches are collected first and removed after the loop, because removing
                        // elements while Descendants is still being enumerated would disturb that
                        // enumeration.
                        List<XElement> xmlVersionsToRemove = new List<XElement>();
                        foreach (XElement xmlCreatedInVersion in xmlDataList)
                        {
                            var version = new Version(xmlCreatedInVersion.Value);

                            if (VersionHandler.CompareRennetorReleaseVersionAgainstCurrentVersion(version) == 0)
                            {
                                xmlVersionsToRemove.Add(xmlCreatedInVersion);

                            }
                        }
                        foreach (XElement xml in xmlVersionsToRemove)
                        {

                            xml.Remove();
                        }
                        StoreCommonSynchronizationSettings(document, root.ToString());
                        
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }   
                }
            }
        }

        /// <summary>
        /// Exceptions are only logged and there is no result, so a failed removal is invisible to
        /// callers.
        /// </summary>
        public static void RemoveVersionFromCommonStorage(Document document, bool useTransaction)
        {
            if (useTransaction)
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Retrieve data in document");
                    try
                    {
                        RemoveVersionFromCommonStorage(document);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }    
            }
            else
            {
                try
                {
                    RemoveVersionFromCommonStorage(document);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }   
            }
        }

        /// <summary>
        /// Writes through a new common storage instance, replacing the whole stored string.
        /// </summary>
        private static void StoreCommonSynchronizationSettings(Document document, string data)
        {
           
            CommonSynchronizationSettingsStorage storage = new CommonSynchronizationSettingsStorage(Logger);
            storage.WriteSynchronizationSettings(document, data);
        }

        /// <summary>
        /// Deletes the settings storage element, then drops the current version from the common
        /// storage. The result is the deletion result; if clearing throws, false is returned before
        /// the version step runs.
        /// </summary>
        public static bool ClearSynchronizationSettings(Document document, bool useTransaction)
        {
            bool retValue;
            if (useTransaction)
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Clear data in document");
                    try
                    {
                        SynchronizationSettingsStorage synchronizationSettingsStorage =
                            new SynchronizationSettingsStorage(Logger);
                        retValue = synchronizationSettingsStorage.Clear(document);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        return false;
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }
                
                // Runs after the first transaction has committed and been disposed, so it can open
                // its own; Revit allows only one open Transaction at a time.
                RemoveVersionFromCommonStorage(document, true);
                
                return retValue;   
            }

            try
            {
                // retrieve the data storage element in the document
                SynchronizationSettingsStorage synchronizationSettingsStorage = new SynchronizationSettingsStorage(Logger);
                retValue = synchronizationSettingsStorage.Clear(document);
                // Both steps share the caller's transaction. The version removal logs its own
                // exceptions, so it never changes retValue.
                RemoveVersionFromCommonStorage(document, false);
                return retValue;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Only the identifier decides which schema is returned. The name, field and documentation
        /// arguments apply only when no schema with that GUID is registered yet; Finish registers
        /// it for later lookups.
        /// </summary>
        private static Schema GetSchema(Guid schemaIdentifier, string schemaName, string fieldName, string fieldDocumentation)
        {
            Schema schema = Schema.Lookup(schemaIdentifier);
            if (schema != null)
            {
                return schema;
            }

            SchemaBuilder builder = new SchemaBuilder(schemaIdentifier);
            
            // allow anyone to read the object
            builder.SetReadAccessLevel(AccessLevel.Public);

            // allow anyone to write the object
            builder.SetWriteAccessLevel(AccessLevel.Public);

            // vendor id of the schema
            builder.SetVendorId(VendorId);

            // create a field to store xml string under
            FieldBuilder fieldBuilder = builder.AddSimpleField(fieldName, typeof(string));
            fieldBuilder.SetDocumentation(fieldDocumentation);

            builder.SetSchemaName(schemaName);

            // register the schema object with Revit
            schema = builder.Finish();

            return schema;
        }

        #endregion Extensible Storage Utils
    }
}
