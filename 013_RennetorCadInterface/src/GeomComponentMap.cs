/*
 * Collects Inventor surface bodies for one key context into GeomBodyMap entries, each holding the
 * body's reference keys, transform, and its faces, edges and vertices. GeomComponentMap keeps
 * those entries in insertion order for enumeration. Alongside them it keeps a dictionary of the
 * underlying native bodies, keyed by native id plus persistent id and adding each key once.
 * Assembly bodies arrive as proxies with their occurrence, and part bodies arrive directly;
 * GeomNativeObject holds the native body in either case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

using Rennetor.CadInterface;

using Inventor;

namespace Rennetor.CadInterface
{
    public class GeomComponentMap:IEnumerable<GeomBodyMap>
    {
        /// <summary>
        /// Reference-key context passed to every GetReferenceKey call made for bodies added here.
        /// </summary>
        public int m_iKeyContext { get; set; }
        public Dictionary<string, GeomNativeObject> m_dictNativeBodies { get; set; }
        private List<GeomBodyMap> _geomBodyMaps;

        public GeomComponentMap(int iKeyContext)
        {
            m_iKeyContext = iKeyContext;
            _geomBodyMaps = new List<GeomBodyMap>();
            m_dictNativeBodies = new Dictionary<string, GeomNativeObject>();
        }

        //pass in ComponentOccurrence to get transformation (for assemblies)
        //if ComponentOccurrence is null, simply get Identity Matrix
        //pass (int) _application.GeometryIntent.Context
        public void Add(SurfaceBodyProxy objSB, ComponentOccurrence co)
        {
            GeomBodyMap geomBodyMap = new GeomBodyMap(objSB, m_iKeyContext, co);
            _geomBodyMaps.Add(geomBodyMap);

            //using native body does not return a transient body handle.
            //proxy body is needed to get transient body handle
            //and this is what is used by the client-side visualiser.
            //however -proxy body does not give persistent geometry. the native body does!
            //that is why proxybody is used to find visualisation selections.
            //and nativebody is used to find faces/edges/vertices
            string strPersistentId = geomBodyMap.PersistentId;
            // A duplicate key is skipped, so a native body that appears twice keeps its first
            // GeomNativeObject, while _geomBodyMaps still records both entries.
            if (m_dictNativeBodies.ContainsKey(geomBodyMap.NativeId+strPersistentId) == false)
            {
                m_dictNativeBodies.Add(geomBodyMap.NativeId + strPersistentId, new GeomNativeObject(objSB));
            }
        }

        public void Add(SurfaceBody objSB)
        {
            // In part context NativeId equals PersistentId, so the dictionary key is the base64
            // key written twice.
            GeomBodyMap geomBodyMap = new GeomBodyMap(objSB, m_iKeyContext);
            _geomBodyMaps.Add(geomBodyMap);

            string strPersistentId = geomBodyMap.PersistentId;
            if (m_dictNativeBodies.ContainsKey(geomBodyMap.NativeId+strPersistentId) == false)
            {
                m_dictNativeBodies.Add(geomBodyMap.NativeId + strPersistentId, new GeomNativeObject(objSB));
            }
        }

        public IEnumerator<GeomBodyMap> GetEnumerator()
        {
            return _geomBodyMaps.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

    }

    public class GeomBodyMap
    {
        public string PersistentId { get; set; }
        public Matrix Transformation { get; set; }
        public string NativeId { get; set; }
        public SurfaceBody body { get; set; }
        public List<object> faces { get; set; }
        public List<object> edges { get; set; }
        public List<object> vertices { get; set; }

        //assembly context
        public GeomBodyMap(SurfaceBodyProxy objSB, int keycontext, ComponentOccurrence co)
        {
            //keycontext IMPORTANT!!! otherwise body looses colour info!!!
            //e.g InventorComServer.Application._intent.Context
            byte[] oContextData = new byte[0];
            // GetReferenceKey fills the byte array passed by ref. Base64 turns it into a string
            // that can serve as a dictionary key and be compared by value.
            objSB.GetReferenceKey(ref oContextData, keycontext);
            PersistentId = Convert.ToBase64String(oContextData);

            byte[] nativeKey = new byte[0];
            objSB.NativeObject.GetReferenceKey(ref nativeKey, keycontext);
            NativeId = Convert.ToBase64String(nativeKey);
            // Appending the definition document's InternalName means the same native key from two
            // different part documents gives two different NativeId strings.
            if (co != null)
            {
                Document doc = (Document)co.Definition.Document;
                NativeId +=  doc.InternalName;
            }

            Transformation = co != null ? co.Transformation : ((Inventor.Application)objSB.Application).TransientGeometry.CreateMatrix();


            // body is the proxy itself viewed as a SurfaceBody, whereas GeomNativeObject for the
            // same proxy holds its NativeObject.
            body = objSB as SurfaceBody;

            //new implementation
            faces = new List<object>(objSB.Faces.Count);
            edges = new List<object>(objSB.Edges.Count);
            vertices = new List<object>(objSB.Vertices.Count);

            // Faces, edges and vertices are copied into lists in the body's own enumeration order,
            // so later code can index or iterate them without going back to the COM collections.
            foreach (Face f in objSB.Faces)
            {
                faces.Add(f);
            }
            foreach (Edge e in objSB.Edges)
            {
                edges.Add(e);
            }
            foreach (Vertex v in objSB.Vertices)
            {
                vertices.Add(v);
            }

        }

        //part context
        public GeomBodyMap(SurfaceBody objSB, int keycontext)
        {
            //keycontext IMPORTANT!!! otherwise body looses colour info!!!
            //e.g InventorComServer.Application._intent.Context
            byte[] oContextData = new byte[0];
            objSB.GetReferenceKey(ref oContextData, keycontext);
            PersistentId = Convert.ToBase64String(oContextData);
            NativeId = PersistentId;

            //new implementation
            faces = new List<object>();
            edges = new List<object>();
            vertices = new List<object>();

            foreach (Face f in objSB.Faces)
            {
                faces.Add(f);
            }
            foreach (Edge e in objSB.Edges)
            {
                edges.Add(e);
            }
            foreach (Vertex v in objSB.Vertices)
            {
                vertices.Add(v);
            }

            body = objSB;

        }
    }

    public class GeomNativeObject
    {
        public SurfaceBody body { get; set; }

        public GeomNativeObject(SurfaceBodyProxy objSB)
        {
            // For a proxy, the stored body is its NativeObject, which is the body the proxy refers
            // to.
            body = objSB.NativeObject;
        }

        public GeomNativeObject(SurfaceBody objSB)
        {
            body = objSB;

        }
    }
}
