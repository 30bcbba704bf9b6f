/*
 * Keeps the configuration settings XML on a DataStorage element of the document, under the schema
 * fetched once in the constructor. GetSynchronizationDataStorage picks the first DataStorage
 * carrying an entity of that schema. WriteSynchronizationSettings reuses that element or creates
 * one, ReadSynchronizationSettings returns its string, and Clear deletes the element. Writes and
 * deletes change the document, so they need an open transaction; Dispose releases the held schema.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils.ExtensibleStorageHandling
{
    class SynchronizationSettingsStorage : IDisposable
    {
        #region Fields

        /// <summary>
        /// Schema
        /// </summary>
        private Schema synchronizationSettingsSchema;

        #endregion

        #region Properties
        
        /// <summary>
        /// Logger object
        /// </summary>
        public ILogger Logger { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public SynchronizationSettingsStorage(ILogger logger)
        {
            this.Logger = logger;

            // The schema is held for lookups, reads and DeleteEntity. Dispose releases it and
            // nulls the field, after which the instance should not be used.
            this.synchronizationSettingsSchema = SynchronizationSettingsSchema.GetSchema();
        }

        #endregion

        /// <summary>
        /// Stores the synchronizations settings in the data storage element
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <param name="data">data to store</param>
        public void WriteSynchronizationSettings(Document document, string data)
        {
            // An existing storage that carries this schema is reused, so repeated writes keep a
            // single DataStorage element for the settings.
            DataStorage settingsStorage = this.GetSynchronizationDataStorage(document);

            if (settingsStorage == null)
            {
                settingsStorage = DataStorage.Create(document);
            }

            // GetSchema hands back, through Lookup, the same registered schema that the field
            // holds.
            Entity entity = new Entity(SynchronizationSettingsSchema.GetSchema());
            entity.Set<string>(SynchronizationSettingsSchema.fieldName, data);

            // SetEntity overwrites any earlier entity of this schema on the element, so each write
            // replaces the whole XML string.
            settingsStorage.SetEntity(entity);
        }

        /// <summary>
        /// Retrieves the synchronization settings from the data storage element
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <param name="storedData">Data in data storage element</param>
        /// <returns>true if operation succeeds, false otherwise</returns>
        public bool ReadSynchronizationSettings(Document document, out string storedData)
        {
            // storedData stays null on every false return.
            storedData = null;

            DataStorage settingsStorage = this.GetSynchronizationDataStorage(document);

            // A missing storage is logged and reported as false instead of throwing, which callers
            // treat as no configurations stored.
            if (settingsStorage == null)
            {
                this.Logger.Log("Failed to retrieve DataStorage");
                return false;
            }

            Entity entity = settingsStorage.GetEntity(this.synchronizationSettingsSchema);
            if (!entity.IsValid())
            {
                this.Logger.Log(string.Format("Failed to retrieve entity: {0} in schema: {1} in DataStorage", 
                    SynchronizationSettingsSchema.fieldName, this.synchronizationSettingsSchema.SchemaName));
                return false;
            }

            // read the data from revit file
            storedData = entity.Get<string>(SynchronizationSettingsSchema.fieldName);
            
            return true;
        }

        /// <summary>
        /// Deletes the DataStorage element stored in the document
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <returns>true if operation succeeds, false otherwise</returns>
        public bool Clear(Document document)
        {
            DataStorage synchronizationSettingsStorage = GetSynchronizationDataStorage(document);
            if (synchronizationSettingsStorage != null)
            {
                // Returns DeleteEntity's result, yet the element is deleted regardless, taking any
                // other entities it carried with it.
                bool retValue = synchronizationSettingsStorage.DeleteEntity(synchronizationSettingsSchema);
                document.Delete(synchronizationSettingsStorage.Id);
                return retValue;
            }
            
            // When no storage is found, the settings count as already cleared and true is
            // returned.
            return true;
        }

        /// <summary>
        /// Retrieves the DataStorage element containing the synchronization settings
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <returns>DataStorage element if found, null otherwise</returns>
        private DataStorage GetSynchronizationDataStorage(Document document)
        {
            FilteredElementCollector fec = new FilteredElementCollector(document);
            var collector = fec.OfClass(typeof(DataStorage));

            // Scans every DataStorage in the document and returns the first one with a valid
            // entity of this schema; any further ones are never read, written or cleared.
            foreach (DataStorage dataStorage in collector)
            {
                var entity = dataStorage.GetEntity(this.synchronizationSettingsSchema);
                if (entity.IsValid())
                {
                    return dataStorage;
                }
            }

            return null;
        }

        /// <summary>
        /// Free up used resources.
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose call do nothing.
            if (this.synchronizationSettingsSchema != null)
            {
                this.synchronizationSettingsSchema.Dispose();
                this.synchronizationSettingsSchema = null;
            }
        }
    }
}
