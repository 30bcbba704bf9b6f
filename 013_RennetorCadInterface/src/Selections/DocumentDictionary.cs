/*
 * Stores selections by document name: each key maps to a SelectionsDictionary holding that
 * document's named selections and their entities. The Add overloads create the inner dictionary
 * the first time a document name is used and forward to it afterwards. The class writes its own
 * serialization entries instead of the base dictionary's.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Rennetor.CadInterface.Selections
{
    [Serializable]
    public class DocumentDictionary : Dictionary<string, SelectionsDictionary>, ISerializable
    {
        /// <summary>
        /// Holds the SerializationInfo given to the deserialization constructor, so its values stay
        /// available after construction.
        /// </summary>
        public System.Runtime.Serialization.SerializationInfo infoSaved;
        public DocumentDictionary() : base()
        {
        }

        public DocumentDictionary(string documentName, string selectionName, object selectionEntity)
            : base()
        {
            this.Add(documentName, selectionName, selectionEntity);
        }

        // The special constructor is used to deserialize values.
        protected DocumentDictionary(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            this.infoSaved = info;
        }

        /// <summary>
        /// The empty override means the base Dictionary's own post-deserialization step does not
        /// run; the received data remains in infoSaved.
        /// </summary>
        public override void OnDeserialization(object sender)
        {
        }

        /// <summary>
        /// Writes DocumentCount, then one entry per document named Item0, Item1 and so on in
        /// enumeration order. Each entry holds the key and its SelectionsDictionary as one
        /// KeyValuePair; base.GetObjectData is not called.
        /// </summary>
        public override void GetObjectData(SerializationInfo si, StreamingContext ctxt)
        {
            si.AddValue("DocumentCount", Count);
            int i = 0;
            foreach (KeyValuePair<string, SelectionsDictionary> kvp in this)
            {
                si.AddValue(String.Format("Item{0}", i), kvp,  typeof(KeyValuePair<string, SelectionsDictionary>));
                i++;
            }   
        }

        /// <summary>
        /// A repeated document name goes to the existing inner dictionary rather than to
        /// Dictionary.Add, which would throw on a duplicate key.
        /// </summary>
        public void Add(string documentName, string selectionName, object selectionEntity)
        {
            if (!this.ContainsKey(documentName))
            {
                SelectionsDictionary selectionEntities =
                    new SelectionsDictionary(selectionName, selectionEntity);

                base.Add(documentName, selectionEntities);
            }
            else
            {
                base[documentName].Add(selectionName, selectionEntity);
            }
        }

        public void Add(string documentName, string selectionName, SelectionEntityObject selectionEntityObject)
        {
            if (!this.ContainsKey(documentName))
            {
                SelectionsDictionary selectionEntities =
                    new SelectionsDictionary(selectionName, selectionEntityObject);

                base.Add(documentName, selectionEntities);
            }
            else
            {
                base[documentName].Add(selectionName, selectionEntityObject);
            }
        }

        /// <summary>
        /// Registers a selection name that has no entity yet.
        /// </summary>
        public void Add(string documentName, string selectionName)
        {
            if (!this.ContainsKey(documentName))
            {
                SelectionsDictionary selectionEntities =
                    new SelectionsDictionary();
                selectionEntities.Add(selectionName);

                base.Add(documentName, selectionEntities);
            }
            else
            {
                base[documentName].Add(selectionName);
            }
        }
        
        /// <summary>
        /// Indexes the document directly, so an unknown documentName throws KeyNotFoundException.
        /// </summary>
        public void Remove(string documentName, string selectionName, object selectionEntity)
        {
            base[documentName].Remove(selectionName, selectionEntity);
        }
    }
}
