/*
 * Assigns integer labels to bodies identified by their byte-array persistent ids. Bodies exported
 * on their own go in one table, and bodies placed by an occurrence go in a separate table for each
 * occurrence id. Both paths draw labels from one shared counter, passed by ref into
 * AssocOccurrence, so labels stay unique across the whole map. Each entry carries a matched flag
 * that is not serialized: entries read back from a file start unmatched, each lookup marks its hit
 * as matched, and removeUnMatchedBodyMaps then drops the standalone body maps that no lookup
 * touched since loading.
 */
using System;
using System.Collections;
using SolidEdgeGeometry;

namespace Rennetor.SolidEdgeAddIn
{
    [Serializable]
    public class AssocGlobalMap
    {
        public int NextAvailableLabelEntity { get; set; }

        //OrigID to Label Conversion structures
        int _NextAvailableLabelBody;

        /// <summary>
        /// Holds the last body label handed out; labels are pre-incremented, so on a fresh map the
        /// first body gets 1.
        /// </summary>
        public int NextAvailableLabelBody
        {
            get { return _NextAvailableLabelBody; }
            set { _NextAvailableLabelBody = value; }
        }

        PersistentIdDictionary<AssocBodyMap> _assocBodyMaps;
        PersistentIdDictionary<AssocOccurrence> _assocOccurrenceMap;

        public AssocGlobalMap()
        {
            NextAvailableLabelEntity = 0;
            _NextAvailableLabelBody = 0;

            _assocBodyMaps = new PersistentIdDictionary<AssocBodyMap>();
            _assocOccurrenceMap = new PersistentIdDictionary<AssocOccurrence>();
        }

        /// <summary>
        /// Prunes only the standalone table; occurrence entries and the body maps inside them are
        /// kept. Call it after every current body has been looked up, or bodies still unmatched
        /// since loading are dropped.
        /// </summary>
        public void removeUnMatchedBodyMaps()
        {
            _assocBodyMaps.RemoveUnMacthed();
        }

        public bool IsEmpty()
        {
            return ((_assocBodyMaps.Count == 0) && (_assocOccurrenceMap.Count == 0));
        }

        /// <summary>
        /// Yields KeyValuePair&lt;byte[], AssocBodyMap&gt; entries of the standalone table only;
        /// bodies stored under occurrences are not enumerated.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _assocBodyMaps.GetEnumerator();
        }

        // Body of a document exported on its own
        public AssocBodyMap getBodyAssocMap(Body body)
        {
            return getBodyAssocMap(body, null);
        }

        // Body of a document, placed by the occurrence with the given persistent id (null: exported on its own).
        // A body not met before gets the next body label.
        public AssocBodyMap getBodyAssocMap(Body body, Array occurrencePersistentId)
        {
            // The occurrence entry is created on first use, and the shared counter is passed by
            // ref, so a new body there takes the next global label: for example, standalone body
            // 1, then occurrence body 2.
            if (occurrencePersistentId != null)
                return getAssocOccurrence(occurrencePersistentId).getBodyAssocMap(body.PersistentId, ref _NextAvailableLabelBody);

            // Retrieve also marks a found map as matched, which keeps it out of
            // removeUnMatchedBodyMaps.
            AssocBodyMap retVal = _assocBodyMaps.Retrieve(body.PersistentId);
            if (retVal != null)
                return retVal;

            return AddBodyAssocMap(body, null);
        }

        public AssocBodyMap AddBodyAssocMap(Body body, Array occurrencePersistentId)
        {
            // Always consumes a new label and replaces any map already stored under the same
            // persistent id, so callers should look up first, as getBodyAssocMap does.
            AssocBodyMap newBodyAssocMap = new AssocBodyMap(++_NextAvailableLabelBody);

            if (occurrencePersistentId != null)
                getAssocOccurrence(occurrencePersistentId).AddBodyAssocMap(body.PersistentId, newBodyAssocMap);
            else
                _assocBodyMaps.Add(body.PersistentId, newBodyAssocMap);

            return newBodyAssocMap;
        }

        AssocOccurrence getAssocOccurrence(Array occurrencePersistentId)
        {
            AssocOccurrence assocOccurrence = _assocOccurrenceMap.Retrieve(occurrencePersistentId);
            if (assocOccurrence == null)
            {
                assocOccurrence = new AssocOccurrence();
                _assocOccurrenceMap.Add(occurrencePersistentId, assocOccurrence);
            }
            return assocOccurrence;
        }
    }


    [Serializable]
    public abstract class AssocBase : IAssocBase
    {
        /// <summary>
        /// Not written to the file, so a deserialized object holds false here, because
        /// BinaryFormatter runs no constructor; only objects built in the current session start as
        /// matched.
        /// </summary>
        [NonSerialized]
        bool _isMatched;

        protected AssocBase()
        {
            _isMatched = true;
        }

        public bool GetIsMatched()
        {
            return _isMatched;
        }

        public void SetIsMatched(bool isMatched)
        {
            _isMatched = isMatched;
        }
    }

    [Serializable]
    public class AssocEntity : AssocBase
    {
        public int Label { get; set; }

        public AssocEntity(int label)
        {
            Label = label;
        }
    }

    [Serializable]
    public class AssocOccurrence : AssocBase
    {
        PersistentIdDictionary<AssocBodyMap> _AssocBodyMaps;
        public AssocOccurrence()
        {
            _AssocBodyMaps = new PersistentIdDictionary<AssocBodyMap>();
        }

        public void AddBodyAssocMap(Array persistentId, AssocBodyMap newBodyAssocMap)
        {
            _AssocBodyMaps.Add(persistentId, newBodyAssocMap);
        }

        public AssocBodyMap getBodyAssocMap(Array persistentId, ref int bodyLabelCount)
        {
            AssocBodyMap retVal = _AssocBodyMaps.Retrieve(persistentId);

            if (retVal != null)
                return retVal;
            else
            {
                // Increments the caller's counter in place, keeping occurrence labels in step with
                // AssocGlobalMap's body labels.
                retVal = new AssocBodyMap(++bodyLabelCount);
                _AssocBodyMaps.Add(persistentId, retVal);
                return retVal;
            }

        }
    }

    [Serializable]
    public class AssocBodyMap : AssocEntity
    {
        public PersistentIdDictionary<AssocEntity> Faces { get; set; }
        public PersistentIdDictionary<AssocEntity> Edges { get; set; }
        public PersistentIdDictionary<AssocEntity> Vertices { get; set; }

        public AssocBodyMap(int label)
            : base(label)
        {
            Faces = new PersistentIdDictionary<AssocEntity>();
            Edges = new PersistentIdDictionary<AssocEntity>();
            Vertices = new PersistentIdDictionary<AssocEntity>();
        }


    }
}
