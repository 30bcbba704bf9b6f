using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

using Rennetor.CadInterface;

using Inventor;


namespace Rennetor.CadInterface
{
    [Serializable]
    public class AssocGlobalMap
    {
        //Bodies
        public PersistentIdList<AssocBodyLabel> _assocBodies;

        //Context Data for assoccol
        public byte[] oContextData = new byte[0];
        
        //Next body label couter - increments
        public int nextBodyLabel { get; set; }

        //string model timestamp (in milliseconds since 1st Jan 70), to detect whether file modified
        private string _modelTimeStamp;
        public string ModelTimeStamp
        {
            get { return _modelTimeStamp; }
            set { _modelTimeStamp = value; }
        }

        //semicolon separated importkeys included as live virtual objects
        // that do not form part of any contextdata
        //[3]etc = hidden body keys, persistentid+"importkey"
        //[3:5] etc = hidden face/edge keys, bodyid+"importkey"+faceid/edgeid+"importkey"
        //[3:6:9] = hidden vertex keys, bodyid+"importkey"+edgeid+"importkey"+vertexid+"importkey"
        //ensures that when updating from post to post, we don't lose the hidden virtual
        //state of the object. when updating from CAD to RENNETOR, don't know which of these are
        //being used, if they have been removed - so keep track within the mapping and reset 
        //the associative object when updating RENNETOR.
        //will not cause public API issues as will only be populate when associative  model is exported.
        private string _hiddenEntities = "";
        public string HiddenEntities
        {
            get { return _hiddenEntities; }
            set { _hiddenEntities = value; }
        }

        public AssocGlobalMap()
        {
            nextBodyLabel = 0;
            _assocBodies = new PersistentIdList<AssocBodyLabel>();
        }

        public void getBodyAssocMap(string strPersistentId, 
                                    Inventor.Document oDoc, 
                                    int iKeyContext,
                                    int iOldBodyLabel, 
                                    out AssocBodyLabel objBodyLabel)
        {
            objBodyLabel = _assocBodies.Retrieve(strPersistentId, oDoc, iKeyContext);
            
            //no match found: create new one and add to geommapping
            if (objBodyLabel==null)
            {
                if (iOldBodyLabel==-1)
                {
                    objBodyLabel = new AssocBodyLabel(strPersistentId, nextBodyLabel=nextBodyLabel+1);
                }
                else
                {
                    objBodyLabel = new AssocBodyLabel(strPersistentId, iOldBodyLabel);
                }
                _assocBodies.Add(objBodyLabel);
            }
        }

    }

    [Serializable]

    public abstract class PersistentIdAssocBase : IKeyPersistentId
    {
        private string _persistentId;

        [NonSerialized()] private bool _isMatched;
        
        protected PersistentIdAssocBase(string persistentId)
        {
            _persistentId = persistentId;
            _isMatched = true;
        }
        
        public string GetPersistentId()
        {
            return _persistentId;
        }

        public void SetPersistentId(string persistentId)
        {
            _persistentId = persistentId;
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

    //used to store attributes of faces AND edges (and main vertices?)
    public class AssocEntity : PersistentIdAssocBase
    {
        //Context Data for assoccol, not used for attributes
        public byte[] oContextData = new byte[0];
        public int TransientKey { get; set; }

        public AssocEntity(byte[] contextData, string persistentId, int transientkey) : base(persistentId)
        {
            oContextData = contextData.Clone() as byte[];
            TransientKey = transientkey;
        }
    }

    [Serializable]
    
    //associative equivalent of Proxy Body, with labels for Bodies, Faces, Edges
    public class AssocBodyLabel : PersistentIdAssocBase
    {
        //Context Data for assoccol, not used for attributes
        public byte[] oContextData = new byte[0];

        //label is the same as old att['id']
        public int Label { get; set; }

        //labels for faces, edges, vertices
        public int nextFaceLabel { get; set; }
        public int nextEdgeLabel { get; set; }
        public int nextVertexLabel { get; set; }
        public PersistentIdList<AssocEntity> Faces { get; set; }
        public PersistentIdList<AssocEntity> Edges { get; set; }
        public PersistentIdList<AssocEntity> Vertices { get; set; }

        public AssocBodyLabel(string persistentId, int label) : base(persistentId)
        {
            Label = label;
            Faces = new PersistentIdList<AssocEntity>();
            Edges = new PersistentIdList<AssocEntity>();
            Vertices = new PersistentIdList<AssocEntity>();
            nextFaceLabel = 0;
            nextEdgeLabel = 0;
            nextVertexLabel = 0;
        }
    }

    [Serializable]
    public class PersistentIdList<T> : IEnumerable<T>
    {
        private List<T> _refList;

        public PersistentIdList()
        {
            _refList = new List<T>();
        }

        public T Retrieve(string strPersistentId, 
            Inventor.Document doc,
            int oKeyContext)
        {
            foreach (T theRef in _refList)
            {
                IKeyPersistentId localref = (IKeyPersistentId)theRef;
                //This check avoids general transient keys from being used and causing us to return the wrong object.
                //These keys can change at any point during processing so should not be included in the lookup.
                if (strPersistentId.Equals(localref.GetPersistentId()))
                {
                    localref.SetIsMatched(true);
                    return (T)localref;
                }
            }
            return default(T);
        }

        public void RemoveUnMatched()
        {
            List<T> toRemove = new List<T>();
            foreach (T theRef in _refList)
            {
                if (!((IKeyPersistentId)theRef).GetIsMatched())
                {
                    //remember object to remove at the end
                    toRemove.Add(theRef); 
                }
            }
            if (toRemove.Count > 0)
            {
                foreach (T theRef in toRemove)
                {
                    _refList.Remove(theRef);
                }
            }
        }

        public void Add(T refToAdd)
        {
            _refList.Add(refToAdd);
        }


        public IEnumerator<T> GetEnumerator()
        {
            return _refList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
