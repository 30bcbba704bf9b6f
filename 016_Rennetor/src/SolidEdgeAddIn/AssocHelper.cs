/*
 * Saves and loads the association map with BinaryFormatter and supplies the dictionary it is built
 * from: PersistentIdDictionary keys its values by persistent-id byte arrays, compared by content
 * through ByteArrayComparer. Loading routes every type name through FormatterBinder. Lookups
 * through Retrieve set the matched flags that RemoveUnMacthed later prunes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Rennetor.SolidEdgeAddIn
{
    public static class AssocHelper
    {
        public static void StoreAssocMap(String filename, AssocGlobalMap assocGlobalMap)
        {
            if (!File.Exists(filename))
                File.Delete(filename);

            // FileMode.Create truncates an existing file, so each store replaces the whole
            // previous map.
            using (FileStream file = new FileStream(filename, FileMode.Create))
            {
                BinaryFormatter formatter = new BinaryFormatter();

                formatter.Serialize(file, assocGlobalMap);

                file.Close();
            }
        }


        public static AssocGlobalMap GetAssocMap(String filename)
        {
            FileInfo fInfo = new FileInfo(filename);

            // A missing or zero-length file gives a fresh, empty map instead of a deserialization
            // error.
            if (!fInfo.Exists || (fInfo.Length < 1))
            {
                return new AssocGlobalMap();
            }

            using (FileStream file = File.OpenRead(filename))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Limits the types the stream may name to those FormatterBinder maps; any other
                // name throws SerializationException.
                formatter.Binder = new FormatterBinder();

                AssocGlobalMap assocGlobalMap = (AssocGlobalMap)formatter.Deserialize(file);

                file.Close();

                return assocGlobalMap;
            }
        }
    }


    [Serializable]
    public class PersistentIdDictionary<TVALUE>
    {
        public int Count
        {
            get { return _refDictionary.Count; }
        }

        private Dictionary<byte[], TVALUE> _refDictionary;

        public PersistentIdDictionary()
        {
            _refDictionary = new Dictionary<byte[], TVALUE>(new ByteArrayComparer());
        }

        public TVALUE Retrieve(Array persistentId)
        {
            TVALUE retVal;
            // Keys must be byte arrays, since any other Array makes this cast throw
            // InvalidCastException; values must implement IAssocBase for the cast below.
            if (_refDictionary.TryGetValue((byte[])persistentId, out retVal))
            {
                ((IAssocBase)retVal).SetIsMatched(true);
                return retVal;
            }

            return default(TVALUE);
        }

        /// <summary>
        /// Collects keys first because removing from a Dictionary while enumerating it throws;
        /// returns the number of entries removed, which is zero when all were matched.
        /// </summary>
        public int RemoveUnMacthed()
        {
            List<Array> removalList = new List<Array>();

            foreach (var item in _refDictionary)
            {
                if (((IAssocBase)item.Value).GetIsMatched() == false)
                {
                    removalList.Add(item.Key);
                }
            }

            if (removalList.Count > 0)
            {
                foreach (var item in removalList)
                {
                    _refDictionary.Remove((byte[])item);
                }
            }

            return removalList.Count;
        }

        public void Add(Array key, TVALUE refToAdd)
        {
            // The indexer overwrites an existing key instead of throwing as Dictionary.Add would.
            _refDictionary[(byte[])key] = refToAdd;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _refDictionary.GetEnumerator();
        }
    }

    [Serializable]
    public class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] arr1, byte[] arr2)
        {
            if (arr1.Length != arr2.Length)
                return false;

            for (int i = 0; i < arr1.Length; i++)
            {
                if (arr1[i] != arr2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Folds the bytes as hash*3 xor byte, wrapping on overflow; for {1, 2}: 0*3^1 = 1, then
        /// 1*3^2 = 1, so the hash is 1. Equal arrays always hash equally, as Equals requires.
        /// </summary>
        public int GetHashCode(byte[] arr)
        {
            int hash = 0;
            foreach (byte b in arr)
            {
                hash = (hash * 3) ^ b;
            }

            return hash;
        }
    }
}
