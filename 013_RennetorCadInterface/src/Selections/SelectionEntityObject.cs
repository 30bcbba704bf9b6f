/*
 * Describes one selected entity. The serialized part is an entity id and context data as byte
 * arrays, the owning document's GUID and a kind code from the constants below. The live entity
 * object and its transient key exist only in memory. Serialization goes through GetObjectData,
 * while deserialization only stores the SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Rennetor.CadInterface.Selections
{
    [Serializable]
    public class SelectionEntityObject : ISerializable
    {
        private byte[] m_EntityId = new byte[0];

        public byte[] EntityId
        {
            get
            {
                return this.m_EntityId;
            }
            set
            {
                this.m_EntityId = value;
            }
        }

        private byte[] m_ContextData = new byte[0];

        public byte[] ContextData
        {
            get
            {
                return this.m_ContextData;
            }
            set
            {
                this.m_ContextData = value;
            }
        }

        private string m_DocumentGuid = "";

        public string DocumentGuid
        {
            get
            {
                return this.m_DocumentGuid;
            }
            set
            {
                this.m_DocumentGuid = value;
            }
        }

        /// <summary>
        /// Kind codes for SelectionEntityType; UNKNOWN, -1, is the default.
        /// </summary>
        public static readonly int UNKNOWN = -1;
        public static readonly int VERTEX = 0;
        public static readonly int EDGE = 1;
        public static readonly int FACE = 2;
        public static readonly int BODY = 3;
        public static readonly int COMPONENT = 4;
        public static readonly int OBJECT = 5;


        private int m_SelectionEntityType = SelectionEntityObject.UNKNOWN;

        public int SelectionEntityType
        {
            get
            {
                return this.m_SelectionEntityType;
            }
            set
            {
                this.m_SelectionEntityType = value;
            }
        }

        /// <summary>
        /// The live Inventor object that the selection helpers cast and compare. GetObjectData does
        /// not write it, so it is null after deserialization.
        /// </summary>
        [NonSerialized]
        public object entity;
        [NonSerialized]
        public int transientKey = UNKNOWN;
        internal System.Runtime.Serialization.SerializationInfo infoSaved;

        public SelectionEntityObject()
        {
        }

        /// <summary>
        /// Null arguments are stored as given, replacing the empty-array defaults.
        /// </summary>
        public SelectionEntityObject(byte[] entityId, byte[] contextData)
            : base()
        {
            this.EntityId = entityId;
            this.ContextData = contextData;
        }

        // The special constructor is used to deserialize values.
        protected SelectionEntityObject(SerializationInfo info, StreamingContext context)
        {
            // Only keeps the info. Every property keeps its default (empty arrays, empty GUID,
            // UNKNOWN) until something reads infoSaved.
            this.infoSaved = info;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Use the AddValue method to specify serialized values.
            info.AddValue("EntityId", this.EntityId);
            // Exactly four values are written, each under its property name; entity and
            // transientKey are not included.
            info.AddValue("ContextData", this.ContextData);
            info.AddValue("DocumentGuid", this.DocumentGuid);
            info.AddValue("SelectionEntityType", this.SelectionEntityType);
        }
    }
}
