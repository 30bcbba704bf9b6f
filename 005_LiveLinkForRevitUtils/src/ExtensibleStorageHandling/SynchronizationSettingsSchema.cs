/*
 * Supplies the extensible-storage schema that holds the configuration settings XML: one public
 * string field named data under ExtensibleStorageHandler.VendorId. Its GUID and name differ from
 * those of the common settings schema, so the two strings can be told apart in a document.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace LiveLinkForRevitUtils.ExtensibleStorageHandling
{
    class SynchronizationSettingsSchema
    {
        /// <summary>
        /// Schema Identifier
        /// </summary>
        private static readonly Guid schemaIdentifier = new Guid("{87764091-16B3-49D4-95B7-DC32EF970631}");

        /// <summary>
        /// Schema name
        /// </summary>
        private static readonly string schemaName = "SynchronizationSettingsSchema";

        /// <summary>
        /// Schema field name
        /// </summary>
        internal static string fieldName = "data";

        /// <summary>
        /// Schema field documentation
        /// </summary>
        private static readonly string fieldDocumentation = "Synchronization settings";

        /// <summary>
        /// Method to construct GetSyncSettings the schema.
        /// This method looks up an existing schema and returns it if found.
        /// If not, the schema is created.
        /// </summary>
        /// <returns>an instance of the schema</returns>
        public static Schema GetSchema()
        {
            // Only the GUID is matched. When a schema is found it is returned unchanged, and the
            // name and field settings below are ignored.
            Schema schema = Schema.Lookup(schemaIdentifier);
            if (schema != null)
            {
                return schema;
            }

            // Reached only while no schema with this GUID is registered. After Finish, later calls
            // get the registered schema from Lookup, so every SynchronizationSettingsStorage
            // instance works with the same schema.
            SchemaBuilder builder = new SchemaBuilder(schemaIdentifier);

            // allow anyone to read the object
            builder.SetReadAccessLevel(AccessLevel.Public);

            // allow anyone to write the object
            builder.SetWriteAccessLevel(AccessLevel.Public);

            // vendor id of the schema
            builder.SetVendorId(ExtensibleStorageHandler.VendorId);

            // create a field to store xml string under
            FieldBuilder fieldBuilder = builder.AddSimpleField(fieldName, typeof(string));
            fieldBuilder.SetDocumentation(fieldDocumentation);

            builder.SetSchemaName(schemaName);

            // register the schema object with Revit
            schema = builder.Finish();

            return schema;
        }
    }
}
