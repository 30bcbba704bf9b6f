/*
 * Stores associativity records in a nested, serializable lookup. Context data maps to a list of
 * GeomComponentDictionary. Each of those maps a component id to a list of GeomBodyDictionary, and
 * each body entry maps entity context data to an EntityObject. Every level is keyed by byte arrays
 * through a CustomComparer. The Add overloads walk down the levels, creating missing entries or
 * overwriting the entity at the bottom. GeomContextDataDictionary also carries document-level
 * fields (guid, revision, key context, hidden entities, document type) that are serialized
 * alongside the entries.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace Rennetor.CadInterface.Associativity
{
    [Serializable()]
    class GeomContextDataDictionary : Dictionary<byte[], List<GeomComponentDictionary>>, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Holds the SerializationInfo passed to the deserialization constructor, so the values
        /// written by GetObjectData can be read from it afterwards.
        /// </summary>
        public SerializationInfo infoSaved;

        public string DocumentGuid
        {
            get { return _documentGuid; }
            set { _documentGuid = value; }
        }

        public byte[] ContextData
        {
            get { return _contextData; }
            set { _contextData = value; }
        }

        public string HiddenEntities
        {
            get { return _hiddenEntities; }
            set { _hiddenEntities = value; }
        }

        public int KeyContext
        {
            get
            {
                return _keyContext;
            }
            set { _keyContext = value; }
        }

        public string RevisionId
        {
            get { return _revisionId; }
            set { _revisionId = value; }
        }

        public int DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; }
        }

        private string _documentGuid = "";
        private byte[] _contextData = new byte[0];
        private string _hiddenEntities = "";
        private int _keyContext;
        private string _revisionId = "";
        private int _documentType = PARTDOCUMENT;

        public static readonly int PARTDOCUMENT = 0;
        public static readonly int ASSEMBLYDOCUMENT = 1;

        /// <summary>
        /// Every constructor gives the base a new CustomComparer, so all byte-array key lookups at
        /// this level go through that comparer rather than the dictionary's default.
        /// </summary>
        public GeomContextDataDictionary()
        : base(new CustomComparer()) { }

        public GeomContextDataDictionary(byte[] contextData, List<GeomComponentDictionary> geomComponentDictionaries)
        : base(new CustomComparer()) { this.Add(contextData, geomComponentDictionaries); }

        public GeomContextDataDictionary(byte[] contextData, byte[] componentId, byte[] bodyId, byte[] entityContextData, byte[] entityId, int previousTransientKey,
            int currentTransientKey, int bodynumber, int entityType)
            : base(new CustomComparer())
        {
            Add(contextData, componentId, bodyId, entityContextData, entityId, previousTransientKey, currentTransientKey, bodynumber, entityType);
        }

        //For serialization.
        protected GeomContextDataDictionary(SerializationInfo info, StreamingContext context)
        : base(info, context)
        {
            infoSaved = info;
        }

        //Override this for custom serialization.
        public override void GetObjectData(SerializationInfo si, StreamingContext ctxt)
        {
            // Writes the document fields under fixed names, with the document type stored as
            // "DocType". It then writes ContextCount and one "Item{i}" entry per key/value pair,
            // numbered from 0; for example, two contexts produce Item0 and Item1 with ContextCount
            // 2. Code reading infoSaved must use these same names and the count.
            si.AddValue("HiddenEntities", this.HiddenEntities);
            si.AddValue("KeyContext", this.KeyContext);
            si.AddValue("RevisionId", this.RevisionId);
            si.AddValue("DocType", this.DocumentType);
            si.AddValue("DocumentGuid", this.DocumentGuid);
            si.AddValue("ContextData", this.ContextData);

            si.AddValue("ContextCount", this.Count);
            int i = 0;
            foreach (KeyValuePair<byte[], List<GeomComponentDictionary>> kvp in this)
            {
                si.AddValue(string.Format("Item{0}", i), kvp, typeof(KeyValuePair<byte[], List<GeomComponentDictionary>>));
                i++;
            }
        }
        public override void OnDeserialization(Object sender)
        {
        }

        /// <summary>
        /// Inserts one entity record. For a new contextData, a component dictionary holding the
        /// whole chain is created. Otherwise every component dictionary in the list that has
        /// componentId is updated. In each of its body dictionaries, the entity is set (replacing
        /// any entry with the same entityContextData) when bodyId exists, or a new body entry is
        /// added when it does not. On this path bodyNumber is used only for newly created body
        /// entries.
        /// </summary>
        public void Add(byte[] contextData, byte[] componentId, byte[] bodyId, byte[] entityContextData, byte[] entityId, int previousTransientKey,
            int currentTransientKey, int bodyNumber, int entityType)
        {
            bool matched = false;
            if (!this.ContainsKey(contextData))
            {
                GeomComponentDictionary newGeomComponentDictionary = new GeomComponentDictionary();
                newGeomComponentDictionary.Add(componentId, bodyId, entityContextData, entityId, previousTransientKey, currentTransientKey, bodyNumber, entityType);
                List<GeomComponentDictionary> geomComponentDictionaries = new List<GeomComponentDictionary>();
                geomComponentDictionaries.Add(newGeomComponentDictionary);
                this.Add(contextData, geomComponentDictionaries);
            }
            else
            {
                foreach (GeomComponentDictionary geomComponentDictionary in this[contextData])
                {
                    if (geomComponentDictionary.ContainsKey(componentId))
                    {
                        matched = true;
                        foreach (GeomBodyDictionary geomBodyDictionary in geomComponentDictionary[componentId])
                        {
                            if (geomBodyDictionary.ContainsKey(bodyId))
                            {
                                if (geomBodyDictionary[bodyId].ContainsKey(entityContextData))
                                {
                                    geomBodyDictionary[bodyId][entityContextData] = new EntityObject(entityId, previousTransientKey, currentTransientKey, entityType);
                                }
                                else
                                {
                                    geomBodyDictionary[bodyId].Add(entityContextData, new EntityObject(entityId, previousTransientKey, currentTransientKey, entityType));
                                }
                            }
                            else
                            {
                                geomBodyDictionary.Add(bodyId, new GeomEntityDictionary(entityContextData, entityId, previousTransientKey, currentTransientKey, bodyNumber, entityType));
                            }
                        }
                    }
                }
                // matched becomes true once any component dictionary holds componentId. A new
                // component dictionary is appended only when none does.
                if (!matched)
                {
                    this[contextData].Add(new GeomComponentDictionary(componentId, bodyId, entityContextData, entityId,
                        previousTransientKey, currentTransientKey, bodyNumber, entityType));
                }
            }
        }

    }

    [Serializable()]
    class GeomComponentDictionary : Dictionary<byte[], List<GeomBodyDictionary>>, ISerializable, IDeserializationCallback
    {
        internal SerializationInfo infoSaved;

        public GeomComponentDictionary()
        : base(new CustomComparer()) { }

        public GeomComponentDictionary(byte[] componentId, List<GeomBodyDictionary> geomBodyDictionaries)
        : base(new CustomComparer()) { this.Add(componentId, geomBodyDictionaries); }

        /// <summary>
        /// Calls the Add overload that takes a single GeomBodyDictionary. Since the dictionary is
        /// still empty, that overload wraps the body dictionary in a new list.
        /// </summary>
        public GeomComponentDictionary(byte[] componentId, GeomBodyDictionary geomBodyDictionary)
        : base(new CustomComparer()) { Add(componentId, geomBodyDictionary); }

        public GeomComponentDictionary(byte[] componentId, byte[] bodyId, byte[] entityContextData, byte[] entityId, int previousTransientKey, int currentTransientKey, int bodyNumber, int entityType)
            : base(new CustomComparer())
        {
            Add(componentId, bodyId, entityContextData, entityId, previousTransientKey, currentTransientKey, bodyNumber, entityType);
        }

        //For serialization.
        protected GeomComponentDictionary(SerializationInfo info, StreamingContext context)
        : base(info, context)
        {
            infoSaved = info;
        }

        //Override this for custom serialization.
        public override void GetObjectData(SerializationInfo si, StreamingContext ctxt)
        {
            // Uses the same count-plus-Item{i} scheme as GeomContextDataDictionary, with the count
            // stored under ComponentCount.
            si.AddValue("ComponentCount", this.Count);
            int i = 0;
            foreach (KeyValuePair<byte[], List<GeomBodyDictionary>> kvp in this)
            {
                si.AddValue(string.Format("Item{0}", i), kvp, typeof(KeyValuePair<byte[], List<GeomBodyDictionary>>));
                i++;
            }
        }
        public override void OnDeserialization(Object sender)
        {
        }

        /// <summary>
        /// Adds a body dictionary under componentId. If the component already exists, the new
        /// dictionary is appended only when it shares no body key with any existing body
        /// dictionary. On the first shared key the search stops, and nothing is added or merged. An
        /// empty geomBodyDictionary has no keys to match, so it is always appended.
        /// </summary>
        public void Add(byte[] componentId, GeomBodyDictionary geomBodyDictionary)
        {
            if (!this.ContainsKey(componentId))
            {
                List<GeomBodyDictionary> geomBodyDictionaries = new List<GeomBodyDictionary>();
                geomBodyDictionaries.Add(geomBodyDictionary);
                this.Add(componentId, geomBodyDictionaries);
            }
            else
            {
                bool matched = false;
                foreach (GeomBodyDictionary existingGeomBodyDictionary in this[componentId])
                {
                    foreach (byte[] key in geomBodyDictionary.Keys)
                    {
                        // matched is reset to false on each missing key, and only a hit sets it
                        // true and breaks, so one shared key is enough to count as a match.
                        if (!existingGeomBodyDictionary.ContainsKey(key))
                        {
                            matched = false;
                        }
                        else
                        {
                            matched = true;
                            break;
                        }
                    }
                    if (matched)
                    {
                        break;
                    }
                }
                if (!matched)
                {
                    this[componentId].Add(geomBodyDictionary);
                }
            }
        }

        /// <summary>
        /// Sets one entity under componentId and bodyId. Only the first body dictionary holding
        /// bodyId is updated: the entity for entityContextData is added or replaced, and BodyNumber
        /// is overwritten unless bodyNumber is -1, which keeps the stored number. If no body
        /// dictionary holds bodyId, or the component is new, a new GeomBodyDictionary is created
        /// from the given values.
        /// </summary>
        public void Add(byte[] componentId, byte[] bodyId, byte[] entityContextData, byte[] entityId, int previousTransientKey,
            int currentTransientKey, int bodyNumber, int entityType)
        {

            if (!this.ContainsKey(componentId))
            {
                List<GeomBodyDictionary> geomBodyDictionaries = new List<GeomBodyDictionary>();

                geomBodyDictionaries.Add(new GeomBodyDictionary(bodyId, entityContextData, entityId, previousTransientKey, currentTransientKey, bodyNumber, entityType));
                Add(componentId, geomBodyDictionaries);
            }
            else
            {
                bool found = false;
                foreach (GeomBodyDictionary geomBodyDictionary in this[componentId])
                {
                    if (geomBodyDictionary.ContainsKey(bodyId))
                    {
                        found = true;
                        geomBodyDictionary[bodyId][entityContextData] = new EntityObject(entityId, previousTransientKey, currentTransientKey, entityType);
                        if (bodyNumber != -1)
                        {
                            geomBodyDictionary[bodyId].BodyNumber = bodyNumber;
                        }
                        break;
                    }
                }
                if (!found)
                {
                    this[componentId].Add(new GeomBodyDictionary(bodyId, entityContextData, entityId, previousTransientKey, currentTransientKey, bodyNumber, entityType));
                }
            }
        }
    }
}
