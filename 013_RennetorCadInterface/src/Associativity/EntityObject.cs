using System;
using System.Runtime.Serialization;

namespace Rennetor.CadInterface.Associativity
{
    /// <summary>
    /// Entity Object that contains key information so that properties can be transfered across sessions. By using internal indexes of hash tables, handling are tranlated to a unique key independent of hashing function.
    /// </summary>
    [Serializable]
    public class EntityObject : ISerializable
    {
        internal System.Runtime.Serialization.SerializationInfo infoSaved;

        private int m_PreviousTransientKey = -1;
        
        private int m_CurrentTransientKey = -1;

        private int m_EntityType = -1;
        private byte[] m_EntityId = new byte[0];
        
        public readonly static int VERTEX = 0;
        public readonly static int EDGE=1;
        public readonly static int FACE=2;



        /// <summary>
        /// Previous transient Key for the specified entityId
        /// </summary>
        public int PreviousTransientKey
        {
            get { return m_PreviousTransientKey; }
            set { m_PreviousTransientKey = value; }
        }

        /// <summary>
        /// Current transient Key for the specified entityId
        /// </summary>
        public int CurrentTransientKey
        {
            get { return m_CurrentTransientKey; }
            set { m_CurrentTransientKey = value; }
        }

        /// <summary>
        /// Entity Id as returned by sat with transient keys
        /// </summary>
        public byte[] EntityId
        {
            get { return m_EntityId; }
            set { m_EntityId = value; }
        }


        /// <summary>
        /// EntityType: Vertex, Edge or Face
        /// </summary>
        public int EntityType
        {
            get { return m_EntityType; }
            set { m_EntityType = value; }

        }

        /// <summary>
        /// Constructor
        /// </summary>
        public EntityObject() { }

        /// <summary>
        /// Constructor From value
        /// </summary>
        public EntityObject(byte[] entityId, int previousTransientKey, int currentTransientKey, int entityType)
        {
            this.PreviousTransientKey = previousTransientKey;
            this.CurrentTransientKey = currentTransientKey;
            this.EntityType = entityType;
            this.EntityId = entityId;
        }
        /// <summary>
        /// Constructor for deserialization using serializable interface.
        /// </summary>
        protected EntityObject(SerializationInfo info, StreamingContext context)
        {
            //Deserialization in GeomEntityDictionary
            this.infoSaved = info;
        }

        /// <summary>
        /// Implementation of ISerializable interface. Populates info object with the serialized data.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
        {
            info.AddValue("PreviousTransientKey", this.PreviousTransientKey);
            info.AddValue("CurrentTransientKey", this.CurrentTransientKey);
            info.AddValue("EntityType", this.EntityType);
            info.AddValue("EntityId", this.EntityId);
        }
    }
}
