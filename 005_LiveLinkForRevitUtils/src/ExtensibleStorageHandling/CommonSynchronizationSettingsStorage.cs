/*
 * Keeps the common synchronization settings string on a DataStorage element of the document, using
 * the schema fetched once in the constructor. GetSynchronizationDataStorage finds the first
 * DataStorage that carries an entity of that schema. Writing reuses that element or creates a new
 * one, reading returns its string, and Clear deletes the element. Writing and clearing change the
 * document, so both need an open transaction; Dispose releases the held schema.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils.ExtensibleStorageHandling
{
    class CommonSynchronizationSettingsStorage : IDisposable
    {
        #region Fields

        /// <summary>
        /// Schema
        /// </summary>
        private Schema commonSynchronizationSettingsSchema;
        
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
        public CommonSynchronizationSettingsStorage(ILogger logger)
        {
            this.Logger = logger;

            // The schema is held for entity lookups, reads and DeleteEntity. Dispose releases it
            // and sets the field to null, after which the instance should not be used.
            this.commonSynchronizationSettingsSchema = CommonSynchronizationSettingsSchema.GetSchema();
        }

        #endregion

        /// <summary>
        /// Stores the synchronizations settings in the data storage element
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <param name="data">data to store</param>
        public void WriteSynchronizationSettings(Document document, string data)
        {
            // At most one storage is written: an existing one that carries this schema is reused,
            // so repeated writes don't add DataStorage elements.
            DataStorage settingsStorage = this.GetSynchronizationDataStorage(document);

            if (settingsStorage == null)
            {
                settingsStorage = DataStorage.Create(document);
            }

            // GetSchema returns, through Lookup, the same registered schema that the field holds.
            Entity entity = new Entity(CommonSynchronizationSettingsSchema.GetSchema());
            entity.Set<string>(CommonSynchronizationSettingsSchema.fieldName, data);

            // SetEntity replaces any earlier entity of this schema on the element, so each write
            // overwrites the whole string.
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

            // A missing storage is logged and reported as false rather than thrown, so callers
            // read it as nothing stored.
            if (settingsStorage == null)
            {
                this.Logger.Log("Failed to retrieve DataStorage");
                return false;
            }

            Entity entity = settingsStorage.GetEntity(this.commonSynchronizationSettingsSchema);
            if (!entity.IsValid())
            {
                this.Logger.Log(string.Format("Failed to retrieve entity: {0} in schema: {1} in DataStorage", 
                    CommonSynchronizationSettingsSchema.fieldName, this.commonSynchronizationSettingsSchema.SchemaName));
                return false;
            }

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
                // The result is DeleteEntity's result, but the element is deleted either way,
                // which also removes any other entities it carried.
                bool retValue = synchronizationSettingsStorage.DeleteEntity(commonSynchronizationSettingsSchema);
                document.Delete(synchronizationSettingsStorage.Id);
                return retValue;
            }

            // When there is no storage, the settings count as already cleared and true is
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

            // Scans every DataStorage in the document and returns the first one carrying a valid
            // entity of this schema; if several do, the others are never read, written or cleared.
            foreach (DataStorage dataStorage in collector)
            {
                var entity = dataStorage.GetEntity(this.commonSynchronizationSettingsSchema);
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
            if (this.commonSynchronizationSettingsSchema != null)
            {
                this.commonSynchronizationSettingsSchema.Dispose();
                this.commonSynchronizationSettingsSchema = null;
            }
        }
    }
}
