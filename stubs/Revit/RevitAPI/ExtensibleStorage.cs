// Stand-in for the Revit API (RevitAPI.dll): extensible storage. Schemas are registered for the
// session by GUID; entities live on the element they are set on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }

    public class Field
    {
        internal Field(string name, Type type) { FieldName = name; ValueType = type; }
        public string FieldName { get; }
        public Type ValueType { get; }
    }

    public class Schema : IDisposable
    {
        private static readonly Dictionary<Guid, Schema> registered = new Dictionary<Guid, Schema>();
        internal readonly List<Field> fields = new List<Field>();

        internal Schema(Guid guid, string name) { GUID = guid; SchemaName = name; }
        public Guid GUID { get; }
        public string SchemaName { get; }

        public static Schema Lookup(Guid guid)
        {
            lock (registered) return registered.TryGetValue(guid, out var s) ? s : null;
        }

        internal static Schema Register(Schema schema)
        {
            lock (registered)
            {
                if (registered.ContainsKey(schema.GUID)) throw new InvalidOperationException("A schema with this GUID is registered already.");
                registered[schema.GUID] = schema;
            }
            return schema;
        }

        public Field GetField(string fieldName) => fields.FirstOrDefault(f => f.FieldName == fieldName);
        public void Dispose() { }
    }

    public class FieldBuilder
    {
        internal readonly string name;
        internal readonly Type type;
        internal FieldBuilder(string name, Type type) { this.name = name; this.type = type; }
        public FieldBuilder SetDocumentation(string documentation) => this;
    }

    public class SchemaBuilder
    {
        private readonly Guid guid;
        private string name;
        private readonly List<FieldBuilder> fields = new List<FieldBuilder>();

        public SchemaBuilder(Guid guid) { this.guid = guid; }
        /// <summary>
        /// Access levels and the vendor id are ignored in this stub, so any caller can read and
        /// write every entity. Revit records them and refuses access to entities of restricted
        /// schemas from other add-ins.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) => this;
        public SchemaBuilder SetVendorId(string vendorId) => this;
        public SchemaBuilder SetSchemaName(string schemaName) { name = schemaName; return this; }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            var f = new FieldBuilder(fieldName, fieldType);
            fields.Add(f);
            return f;
        }

        public Schema Finish()
        {
            if (string.IsNullOrEmpty(name)) throw new InvalidOperationException("The schema has no name.");
            var s = new Schema(guid, name);
            s.fields.AddRange(fields.Select(f => new Field(f.name, f.type)));
            return Schema.Register(s);
        }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Schema Schema { get; }
        public bool IsValid() => Schema != null;

        public void Set<FieldType>(string fieldName, FieldType value) => Set(Schema.GetField(fieldName) ?? throw new ArgumentException("No such field: " + fieldName), value);

        public void Set<FieldType>(Field field, FieldType value)
        {
            if (field.ValueType != typeof(FieldType)) throw new ArgumentException("The value does not have the field's type.");
            values[field.FieldName] = value;
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            if (!IsValid()) throw new InvalidOperationException("The entity is not valid.");
            return values.TryGetValue(fieldName, out var v) ? (FieldType)v : default(FieldType);
        }

        public FieldType Get<FieldType>(Field field) => Get<FieldType>(field.FieldName);
    }
}
