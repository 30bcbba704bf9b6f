/*
 * A serializable dictionary from selection name to a list of SelectionEntityObject entries, with
 * two option flags and a document name. The Add overloads create a selection's list on first use
 * and otherwise append only entries not already present. The Remove overloads take one entry out
 * of an existing selection. GetObjectData writes the options, the name, the count and each
 * name-list pair as Item0, Item1 and so on. The deserialization constructor keeps the
 * SerializationInfo it receives in infoSaved.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Rennetor.CadInterface.Selections
{
    [Serializable]
    public class SelectionsDictionary : Dictionary<string, List<SelectionEntityObject>>, ISerializable
    {
        /// <summary>
        /// Set only by the deserialization constructor, and holds the SerializationInfo passed to
        /// it.
        /// </summary>
        public SerializationInfo infoSaved;

        public SelectionsDictionary() : base()
        {
        }

        /// <summary>
        /// Starts the dictionary with one selection holding one wrapped entity.
        /// </summary>
        public SelectionsDictionary(string selectionName, Object selectionEntity)
        {
            Add(selectionName, selectionEntity);
        }

        public SelectionsDictionary(string selectionName, SelectionEntityObject selectionEntityObject)
        {
            Add(selectionName, selectionEntityObject);
        }

        protected SelectionsDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            infoSaved = info;
        }

        public bool m_GenerateMaterialSelections;
        public bool m_SaveSelectionListInInvFile;
        public string m_DocumentName = "";

        public bool GenerateMaterialSelections
        { 
            get { return m_GenerateMaterialSelections; }
            set { m_GenerateMaterialSelections = value; }
        }

        public bool SaveSelectionListInInvFile
        {
            get { return m_SaveSelectionListInInvFile; }
            set { m_SaveSelectionListInInvFile = value; }
        }

        public string DocumentName
        { 
            get { return m_DocumentName; }
            set { m_DocumentName = value; }
        }    

        /// <summary>
        /// Overridden with an empty body, so Dictionary's own step after deserialization does not
        /// run.
        /// </summary>
        public override void OnDeserialization(object sender)
        {
        }

        /// <summary>
        /// Two selections give SelectionsCount 2 and the entries Item0 and Item1, in enumeration
        /// order. Each pair is passed with its runtime type.
        /// </summary>
        public override void GetObjectData(SerializationInfo si, StreamingContext ctxt)
        {
            si.AddValue("GenerateMaterialSelections", GenerateMaterialSelections); 
            si.AddValue("SaveSelectionListInInvFile", SaveSelectionListInInvFile); 
            si.AddValue("DocumentName", DocumentName); 
            si.AddValue("SelectionsCount", this.Count);

            int i = 0;
            foreach (KeyValuePair<string, List<SelectionEntityObject>> tr in this)
            {
                si.AddValue(String.Format("Item{0}", i), tr, tr.GetType());
                i++;
            }        
        }

        /// <summary>
        /// Wraps selectionEntity in a new SelectionEntityObject. When the selection already exists,
        /// the entity is skipped if any entry holds the same reference, because == on object
        /// compares references.
        /// </summary>
        public void Add(string selectionName, Object selectionEntity)
        {
            if (!ContainsKey(selectionName))
            {
                SelectionEntityObject selectionEntityObject = new SelectionEntityObject() { entity = selectionEntity };

                List<SelectionEntityObject> entities = new List<SelectionEntityObject>();
                entities.Add(selectionEntityObject);
                base.Add(selectionName, entities);
            }
            else
            {
                bool selectionEntityAlreadyAdded = false;
                foreach (SelectionEntityObject entity in this[selectionName])
                {
                    if (entity.entity == selectionEntity)
                    {
                        selectionEntityAlreadyAdded = true;
                        break;
                    }
                }
                if (!selectionEntityAlreadyAdded)
                {
                    SelectionEntityObject selectionEntityObject = new SelectionEntityObject() { entity = selectionEntity };
                    this[selectionName].Add(selectionEntityObject);
                }
            }
        }

        /// <summary>
        /// Duplicates are judged by List.Contains, which means by SelectionEntityObject's Equals
        /// and not by the entity each entry wraps.
        /// </summary>
        public void Add(string selectionName, SelectionEntityObject selectionEntityObject)
        {
            if (!ContainsKey(selectionName))
            {
                List<SelectionEntityObject> entities = new List<SelectionEntityObject>();
                entities.Add(selectionEntityObject);
                base.Add(selectionName, entities);
            }
            else
            {
                if (!this[selectionName].Contains(selectionEntityObject))
                {
                    this[selectionName].Add(selectionEntityObject);                
                }
            }
        }

        /// <summary>
        /// Creates an empty list for a new name and leaves an existing selection untouched.
        /// </summary>
        public void Add(string selectionName)
        {
            if (!ContainsKey(selectionName))
            {
                List<SelectionEntityObject> entities = new List<SelectionEntityObject>();
                base.Add(selectionName, entities);
            }
        }

        /// <summary>
        /// Removes at most the first entry whose entity is the same reference. A missing
        /// selectionName makes the indexer throw KeyNotFoundException.
        /// </summary>
        public void Remove(string selectionName, Object selectionEntity)
        {
            List<SelectionEntityObject> entities = this[selectionName];
            SelectionEntityObject entityToRemove = null;
            foreach (SelectionEntityObject entity in entities)
            {
                if (entity.entity == selectionEntity)
                {
                    entityToRemove = entity;
                    break;
                }
            }
            if (entityToRemove != null)
            {
                this[selectionName].Remove(entityToRemove);
            }
        }

        /// <summary>
        /// List.Remove drops the first equal entry and does nothing if none matches; the selection
        /// name itself must exist, or the indexer throws.
        /// </summary>
        public void Remove(string selectionName, SelectionEntityObject selectionEntityObject)
        {
            this[selectionName].Remove(selectionEntityObject);
        }
    }
}
