using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Rennetor.CadInterface.Associativity
{
    /// <summary>
    /// Dictionary of Entities. Key is array of bytes corresponding internally to hash value. Value is EntityObject that represents our object.
    /// It inherits from the Dictionary class. Moreover It is serializable.
    /// </summary>
    [Serializable]
    public class GeomEntityDictionary : Dictionary<byte[], EntityObject>, ISerializable, IDeserializationCallback
    {
        private int m_BodyNumber = -1;
        private bool m_Bodychanged = false;
        internal System.Runtime.Serialization.SerializationInfo infoSaved;


        /// <summary>
        /// Geometry body Number
        /// </summary>
        public int BodyNumber
        {
            get { return m_BodyNumber; }
            set { m_BodyNumber = value; }
        }
        /// <summary>
        /// Obsolete. Was used for geometry body association between sessions for Adaptive Higher Order FACET Representation.
        /// </summary>
        public bool BodyChanged
        {
            get { return m_Bodychanged; }
            set { m_Bodychanged = value; }
        }

        /// <summary>
        /// COnstructor
        /// </summary>
        public GeomEntityDictionary():base(new CustomComparer())
        {}

        /// <summary>
        /// Constructor
        /// </summary>
        public GeomEntityDictionary(byte[] entityContextData, byte[] entityId, int previousTransientKey, int currentTransientKey, int bodyNumber, int entityType)
            :base( new CustomComparer())
        {

            this.Add(entityContextData, new EntityObject(entityId, previousTransientKey, currentTransientKey, entityType));
            if (bodyNumber!=-1)
            {
                BodyNumber = bodyNumber;
            }
        }

        /// <summary>
        /// Constructor for deserialization using serializable interface.
        /// </summary>
        protected GeomEntityDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.infoSaved = info;
        }

        /// <summary>
        /// Dummy OnDeserialization Implementation
        /// </summary>
        public override void OnDeserialization(object sender)
        {

        }

        /// <summary>
        /// Implementation of ISerializable interface. Populates info object with the serialized data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info,StreamingContext context)
        {
            info.AddValue("BodyNumber", this.BodyNumber);
            info.AddValue("EntityCount", this.Count);
            int index = 0;
            foreach (KeyValuePair<byte[], EntityObject> item in this)
            {
                info.AddValue(string.Format("Item{0}", index), item, typeof(KeyValuePair<byte[], EntityObject>));
                index++;
            }
        }
    }
}
