using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;


namespace Rennetor.CadInterface.Associativity
{
    /// <summary>
    /// Equality Comparer for the Dictionaries
    /// </summary>
    [Serializable]
    public class CustomComparer : IEqualityComparer<byte[]>, ISerializable
    {
        internal System.Runtime.Serialization.SerializationInfo infoSaved;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomComparer()
        {

            
        }
        /// <summary>
        /// Constructor for deserialization using serializable interface.
        /// </summary>
        protected CustomComparer(SerializationInfo info, StreamingContext context)
        {
            this.infoSaved = info;
        }
        /// <summary>
        /// Compares two byte arrays for equality entry by entry.
        /// </summary>
        /// <param name="bodyId1">Template body id</param>
        /// <param name="bodyId2">Candidate body id</param>
        public bool Equals(byte[] bodyId1, byte[] bodyId2)
        {
            if (bodyId1 == null || bodyId2 == null)
            {
                return false;
            }

            if (bodyId2.Length != bodyId1.Length)
            {
                return false;
            }
            for (int i = 0; i < bodyId2.Length; i++)
            {
                if (bodyId2[i] != bodyId1[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Obtain sum of bytes in array
        /// </summary>
        public int GetHashCode(byte[] key)
        {
            int sum = 0;

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            foreach (byte b in key)
            {
                sum = sum + b;
            }
            return sum;
        }

        /// <summary>
        /// Populate info with serialized data.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {

        }
    }
}
