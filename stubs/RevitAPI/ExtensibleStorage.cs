// Stand-in for Revit's extensible storage (Autodesk.Revit.DB.ExtensibleStorage), which needs
// Revit itself: schemas of typed fields, registered for the session, and entities that hold
// their values on an element.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> s_schemas = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid, string name, Dictionary<string, Type> fields)
        {
            GUID = guid;
            SchemaName = name;
            Fields = fields;
            lock (s_schemas)
            {
                s_schemas[guid] = this;
            }
        }

        public Guid GUID { get; }
        public string SchemaName { get; }

        internal Dictionary<string, Type> Fields { get; }

        public static Schema Lookup(Guid guid)
        {
            lock (s_schemas)
            {
                return s_schemas.GetValueOrDefault(guid);
            }
        }
    }

    public class SchemaBuilder
    {
        private readonly Guid m_guid;
        private readonly Dictionary<string, Type> m_fields = new Dictionary<string, Type>();
        private string m_name;

        public SchemaBuilder(Guid guid)
        {
            m_guid = guid;
        }

        public void SetSchemaName(string name)
        {
            m_name = name;
        }

        public void AddSimpleField(string fieldName, Type fieldType)
        {
            m_fields.Add(fieldName, fieldType);
        }

        public Schema Finish() => new Schema(m_guid, m_name, m_fields);
    }

    public class Entity
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public void Set<T>(string fieldName, T value)
        {
            if (Schema.Fields.GetValueOrDefault(fieldName) != typeof(T))
            {
                throw new ArgumentException("The schema has no field " + fieldName + " of that type.");
            }
            m_values[fieldName] = value;
        }

        /// <summary>
        /// A field that was never set throws KeyNotFoundException here, where a Revit entity gives
        /// the field's default value.
        /// </summary>
        public T Get<T>(string fieldName) => (T)m_values[fieldName];
    }
}
