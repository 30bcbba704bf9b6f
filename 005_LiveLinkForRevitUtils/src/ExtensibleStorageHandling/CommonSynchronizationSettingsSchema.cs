/*
 * Supplies the extensible-storage schema for the common synchronization settings: one public
 * string field named data, under the vendor id from ExtensibleStorageHandler. GetSchema registers
 * the schema on first use and afterwards returns the registered instance.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace LiveLinkForRevitUtils.ExtensibleStorageHandling
{
    class CommonSynchronizationSettingsSchema
    {
        /// <summary>
        /// Schema Identifier
        /// </summary>
        private static readonly Guid schemaIdentifier = new Guid("{34A39459-8711-4282-8CF5-D34740F64357}");

        /// <summary>
        /// Schema name
        /// </summary>
        private static readonly string schemaName = "CommonSynchronizationSettingsSchema";
        
        /// <summary>
        /// Schema field name
        /// </summary>
        internal static string fieldName = "data";

        /// <summary>
        /// Schema field documentation
        /// </summary>
        private static readonly string fieldDocumentation = "Common synchronization settings";

        /// <summary>
        /// Method to construct GetSyncSettings the schema.
        /// This method looks up an existing schema and returns it if found.
        /// If not, the schema is created.
        /// </summary>
        /// <returns>an instance of the schema</returns>
        public static Schema GetSchema()
        {
            // Lookup by the fixed GUID is what ties this code to entities already saved in
            // documents. A schema found here is returned as is, so the name, field and
            // documentation below take effect only when the schema is first built.
            Schema schema = Schema.Lookup(schemaIdentifier);
            if (schema != null)
            {
                return schema;
            }

            // Reached only while no schema with this GUID is registered; Finish registers it, so
            // later Lookup calls find it.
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
