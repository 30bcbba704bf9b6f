/*
 * Maps a body id to that body's entity dictionary, comparing byte-array keys by content through
 * CustomComparer, so separate arrays with the same bytes act as one key. Writing stores BodyCount
 * and each entry as a key-value pair under Item0, Item1 and so on. Loading does not refill the
 * dictionary itself; it keeps the SerializationInfo in infoSaved for SerializeDeserialize to walk.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Rennetor.CadInterface.Associativity
{
    /// <summary>
    /// Maps body hash id to geomEntityDictionary
    /// </summary>
    [Serializable]
    public class GeomBodyDictionary : Dictionary<byte[], GeomEntityDictionary>, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Set only by the deserialization constructor; it holds the saved entries, because the
        /// empty OnDeserialization override leaves the base dictionary unfilled on load.
        /// </summary>
        internal System.Runtime.Serialization.SerializationInfo infoSaved;

        /// <summary>
        /// Constructor
        /// </summary>
        public GeomBodyDictionary():base(new CustomComparer())
        {

        }
       /// <summary>
       /// Constructor
       /// </summary>
        public GeomBodyDictionary(byte[] bodyId, byte[] entityContextData, byte[] entityId, int previousTransientKey, int currentTransientKey, int bodyNumber, int entityType)
            :base(new CustomComparer())
        {
            this.Add(bodyId, entityContextData, entityId, previousTransientKey, currentTransientKey, bodyNumber, entityType);
        }

       /// <summary>
       /// Constructor
       /// </summary>
        public GeomBodyDictionary(byte[] bodyId, GeomEntityDictionary geomEntityDictionary) : base(new CustomComparer())
        {
            this.Add(bodyId, geomEntityDictionary);
        }

        /// <summary>
        /// Constructor for deserialization using serializable interface.
        /// </summary>
        protected GeomBodyDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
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
        public override void GetObjectData(SerializationInfo si, StreamingContext ctxt)
        {
            // Example: two bodies give BodyCount 2 plus Item0 and Item1. The pair type is named
            // explicitly so that its value type name reaches the binder when reading.
            si.AddValue("BodyCount", this.Count);
            int index = 0;
            foreach (KeyValuePair<byte[], GeomEntityDictionary> item in this)
            {
                si.AddValue(string.Format("Item{0}", index), item, typeof(KeyValuePair<byte[], GeomEntityDictionary>));
                index++;
            }
        }

        /// <summary>
        /// Add value to Geom body dictionary
        /// </summary>
        public void Add(byte[] bodyId, byte[] entityContextData, byte[] entityId, int previousTransientKey, int currentTransientKey, int bodyNumber, int entityType)
        {
            // A new body id gets a fresh entity dictionary holding this one entity. For a known
            // id, the entity under entityContextData is added or replaced and the body number is
            // updated, but -1 leaves the stored number unchanged. Keys match by bytes, not by hash
            // alone: {1,2} and {2,1} both hash to 3 yet stay separate bodies.
            if (!this.ContainsKey(bodyId))
            {
                this.Add(bodyId, new GeomEntityDictionary(entityContextData, entityId, previousTransientKey, currentTransientKey, bodyNumber, entityType));
            }
            else
            {
                this[bodyId][entityContextData] = new EntityObject(entityId, previousTransientKey, currentTransientKey, entityType);
                if (bodyNumber != -1)
                {
                    this[bodyId].BodyNumber = bodyNumber;
                }
            }
        }
    }
}
