/*
 * Records the faces, edges and vertices of Inventor surface bodies in a GeomContextDataDictionary,
 * nested by context data, component id, body id and entity reference key. For each entity it
 * stores the live transient key beside an earlier one, so later code can tell which entities
 * stayed, were re-identified or are new. Add is the entry point: it derives the component id,
 * passes the plain body or the body proxy to one of two parallel update methods, and then advances
 * the static body counter. The update methods match live entities against a previous dictionary
 * when that dictionary has entries. Otherwise they seed earlier keys from an AssocGlobalMap or
 * from attributes read through AssocAttribTranslator. GenerateEntityIdString reads one body's
 * entries back as text and reports whether they changed, and ResetBodyNumberCounter restarts the
 * numbering that newly recorded bodies receive.
 */
using System;
using System.Text;
using System.Linq;
using Inv = Inventor;
using System.Collections.Generic;

namespace Rennetor.CadInterface.Associativity
{
    /// <summary>
    /// Every member is static, and the only state kept between calls is m_BodyNumber, so all
    /// callers in the process draw from one counter whatever dictionaries they write into.
    /// </summary>
    internal class CADAssocHelper
    {
        /// <summary>
        /// Body number given to bodies that have no earlier record. The update methods read it
        /// before Add increments it, so after a reset the first body added is numbered 0, the
        /// second 1, and so on. A call that returns early because keyContext is -1 does not advance
        /// it.
        /// </summary>
        private static int m_BodyNumber;

        /// <summary>
        /// Sets the counter back to 0 so that the next body passed to Add is stored with number 0.
        /// Because the field is static, the reset affects every later Add call.
        /// </summary>
        public static void ResetBodyNumberCounter()
        {
            m_BodyNumber = 0;
        }

        /// <summary>
        /// Records one body under the component it belongs to and advances the body counter. The
        /// object-keyed dictionaries passed in act as outputs: the update methods add face-to-edge
        /// groups and non-manifold edge lists keyed by the body or proxy object. When both
        /// surfaceBody and surfaceBodyProxy are given, the plain body is used. When neither is
        /// given, nothing is recorded, but the counter still advances.
        /// </summary>
        public static void Add(Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary,
                                Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary,
                                Dictionary<object, List<int>> nonManifoldEdges,
                                GeomContextDataDictionary currentGeomContextDataDictionary,
                                GeomContextDataDictionary previousGeomContextDataDictionary,
                                Byte[] contextData,
                                int keyContext,
                                Inv.ComponentOccurrence co,
                                Inv.SurfaceBodyProxy surfaceBodyProxy,
                                Inv.SurfaceBody surfaceBody,
                                Inv.Document document,
                                bool keepAssocBetweenSessions,
                                AssocAttribTranslator assocAttribTranslator,
                                AssocGlobalMap assocGlobalMap)
        {
            Byte[] componentId = new byte[0];
            // The key manager of the passed document is what the update methods use to turn stored
            // reference keys back into live faces, edges and vertices, and to load serialized
            // contexts.
            Inv.ReferenceKeyManager keyManager = document.ReferenceKeyManager;
            // A key context of -1 means no reference keys can be produced. The method returns
            // before touching any dictionary or the body counter.
            if (keyContext == -1)
                return;
            // A body inside an occurrence is filed under the occurrence's reference key in
            // keyContext. A body without an occurrence is filed under the fixed one-byte id {1},
            // so all such bodies share one component slot and are told apart only by body id.
            // GenerateEntityIdString builds the component id the same way, so its lookup reaches
            // the slot written here.
            if (co != null)
            {
                co.GetReferenceKey(ref componentId, keyContext);
            }
            else
            {
                componentId = new byte[1] { 1 };
            }

            // The plain body is checked first. A proxy is used only when no plain body is
            // supplied.
            if (surfaceBody != null)
            {
                UpdateGeomContextDataDictionaryWithSurfaceBody(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, currentGeomContextDataDictionary, previousGeomContextDataDictionary, contextData, componentId, keyContext, keyManager, surfaceBody, assocAttribTranslator, assocGlobalMap);
            }
            else
            {
                if (surfaceBodyProxy != null)
                {
                    UpdateGeomContextDataDictionaryWithSurfaceBodyProxy(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, currentGeomContextDataDictionary, previousGeomContextDataDictionary, contextData, componentId, keyContext, keyManager, surfaceBodyProxy, assocAttribTranslator, assocGlobalMap);
                }
            }
            // The counter is incremented after the update, so the update saw this body's own
            // number. For example, after a reset the first body is stored with 0 and leaves the
            // counter at 1.
            m_BodyNumber++;
        }

        /// <summary>
        /// Lists the stored entities of one body from currentGeomContextDataDictionary, which Add
        /// must already have filled for the same context data, component and body. Each face, edge
        /// and vertex becomes a line "TypeId: current, previous, current" of transient keys.
        /// bodychanged starts from the body's stored BodyChanged flag and turns true when any
        /// listed entity's previous key differs from its current key. bodyMinLabel names the
        /// smallest current transient key, preferring vertices, then edges, then faces.
        /// </summary>
        public static StringBuilder GenerateEntityIdString(GeomContextDataDictionary currentGeomContextDataDictionary, Inv.Document doc, Inv.SurfaceBodyProxy surfaceBodyProxy, Inv.SurfaceBody surfaceBody, Inv.ComponentOccurrence co, int keyContext, Byte[] contextData, out bool bodychanged, out string bodyMinLabel, bool keepAssocBetweenSessions)
        {
            StringBuilder returnValue = new StringBuilder();

            // Without a key context no lookup is possible. The method reports the body as changed
            // and returns an empty listing and an empty label.
            if (keyContext == -1)
            {
                bodychanged = true;
                bodyMinLabel = "";
                return returnValue;
            }

            // Out parameters need a value on every path. These defaults hold until the lookup and
            // the comparisons below change them.
            bodychanged = false;
            bodyMinLabel = "";
            byte[] componentId = new byte[0];
            byte[] bodyId = new byte[0];
            GeomEntityDictionary geomEntityDictionary = null;


            // Same component id rule as in Add, so the lookup targets the slot that Add wrote.
            if (co != null)
            {
                co.GetReferenceKey(ref componentId, keyContext);
            }
            else
            {
                componentId = new byte[1] { 1 };
            }

            // Here the proxy is checked first, and the body id is its reference key in keyContext.
            // Without a proxy, the plain body's key is used.
            if (surfaceBodyProxy != null)
            {
                surfaceBodyProxy.GetReferenceKey(ref bodyId, keyContext);
            }
            else
            {
                surfaceBody.GetReferenceKey(ref bodyId, keyContext);
            }
            if (componentId.Length != 0)
            {
                // The lookup goes through CADAssocHandler.RetrieveGeomEntityDictionary, using the
                // context, component and body keys together.
                geomEntityDictionary = CADAssocHandler.RetrieveGeomEntityDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId);
            }

            // BodyChanged is set by SetBodyChanged when a reconcile pass in the update methods
            // found a change in entity count that keyless entities do not account for.
            bodychanged = geomEntityDictionary.BodyChanged;

            // There is one map per entity type. When two stored entries share a current key, the
            // first one met is kept and later ones are ignored.
            Dictionary<int, int> vertexDictionary = new Dictionary<int, int>(); // currentTransientKey / previousTransientKey
            Dictionary<int, int> edgeDictionary = new Dictionary<int, int>();
            Dictionary<int, int> faceDictionary = new Dictionary<int, int>();

            Inv.ReferenceKeyManager keyManager = doc.ReferenceKeyManager;

            // Entries are split by EntityType. Any type value other than face, edge or vertex is
            // ignored.
            foreach (byte[] entityId in geomEntityDictionary.Keys)
            {
                if (geomEntityDictionary[entityId].EntityType == EntityObject.FACE)
                {
                    if (!faceDictionary.ContainsKey(geomEntityDictionary[entityId].CurrentTransientKey))
                        faceDictionary.Add(geomEntityDictionary[entityId].CurrentTransientKey, geomEntityDictionary[entityId].PreviousTransientKey);
                }
                else if (geomEntityDictionary[entityId].EntityType == EntityObject.EDGE)
                {
                    if (!edgeDictionary.ContainsKey(geomEntityDictionary[entityId].CurrentTransientKey))
                        edgeDictionary.Add(geomEntityDictionary[entityId].CurrentTransientKey, geomEntityDictionary[entityId].PreviousTransientKey);
                }
                else if (geomEntityDictionary[entityId].EntityType == EntityObject.VERTEX)
                {
                    if (!vertexDictionary.ContainsKey(geomEntityDictionary[entityId].CurrentTransientKey))
                        vertexDictionary.Add(geomEntityDictionary[entityId].CurrentTransientKey, geomEntityDictionary[entityId].PreviousTransientKey);
                }
            }

            // For example, a face with current key 12 and previous key 7 yields "FaceId: 12, 7,
            // 12" and sets bodychanged. Entities written without a match carry previous key -1, so
            // any new entity also marks the body changed. Entries matched directly by transient
            // key store equal keys and leave the flag alone.
            foreach (int key in faceDictionary.Keys)
            {
                returnValue.AppendFormat("{0}Id: {1}, {2}, {3}\r\n", "Face", key, faceDictionary[key], key);
                // The flag is only ever raised in these loops, never cleared, so a single
                // differing entity is enough.
                if (key != faceDictionary[key])
                    bodychanged = true;
            }
            // Same listing and comparison for edges, appended after all faces.
            foreach (int key in edgeDictionary.Keys)
            {
                returnValue.AppendFormat("{0}Id: {1}, {2}, {3}\r\n", "Edge", key, edgeDictionary[key], key);
                if (key != edgeDictionary[key])
                    bodychanged = true;
            }
            // Vertices come last, so the text always runs faces, then edges, then vertices.
            foreach (int key in vertexDictionary.Keys)
            {
                returnValue.AppendFormat("{0}Id: {1}, {2}, {3}\r\n", "Vertex", key, vertexDictionary[key], key);
                if (key != vertexDictionary[key])
                    bodychanged = true;
            }


            // For example, vertex keys {9, 5, 14} give "BodyMinVertex$5", and the method returns.
            // Edges are used only when the body has no vertex entries, and faces only when it also
            // has no edge entries.
            if (vertexDictionary.Count != 0)
            {
                bodyMinLabel = "BodyMinVertex$" + vertexDictionary.Keys.Min();
                return returnValue;
            }
            if (edgeDictionary.Count != 0)
            {
                bodyMinLabel = "BodyMinEdge$" + edgeDictionary.Keys.Min();
                return returnValue;
            }
            if (faceDictionary.Count != 0)
            {
                bodyMinLabel = "BodyMinFace$" + faceDictionary.Keys.Min();
                return returnValue;
            }

            // Reached only when all three maps are empty. The label then stays empty, and
            // bodychanged keeps the stored flag.
            return returnValue;
        }

        /// <summary>
        /// Rebuilds links to an earlier session from the association data in assocGlobalMap. It
        /// finds the stored body whose decoded persistent id equals bodyId under CustomComparer and
        /// takes that body's Label as the old body number. For every stored face, edge and vertex
        /// of that body, it binds the saved reference key back to live objects and maps each live
        /// object's transient key to the stored transient key. Stored entities that fail to bind
        /// are skipped. When no stored body matches, all three maps come back empty and
        /// oldBodyNumber is -1.
        /// </summary>
        public static void RetrieveMappingBetweenCurrentAndPreviousTransientKeysAndRetrievePreviousBodyNumberFromAssocGlobalMap(AssocGlobalMap assocGlobalMap, GeomContextDataDictionary currentGeomContextDataDictionary, byte[] contextData, byte[] componentId, byte[] bodyId, Inv.ReferenceKeyManager referenceKeyManager, out Dictionary<int, int> faceNewOldTransientKeyDictionary, out Dictionary<int, int> edgeNewOldTransientKeyDictionary, out Dictionary<int, int> vertexNewOldTransientKeyDictionary, out int oldBodyNumber)
        {
            // These variables are reused across all three entity loops. Each iteration sets them
            // again before reading them.
            object retrievedEntity = null;
            object nContext = null;
            int oldtransientKey = -1;

            // Every stored body is scanned. The loop does not stop at the first match.
            PersistentIdList<AssocBodyLabel> assocBodyLabelList = assocGlobalMap._assocBodies;

            CustomComparer customComparer = new CustomComparer();

            faceNewOldTransientKeyDictionary = new Dictionary<int, int>();
            edgeNewOldTransientKeyDictionary = new Dictionary<int, int>();
            vertexNewOldTransientKeyDictionary = new Dictionary<int, int>();
            // A value of -1 tells the caller that no stored body matched, so it numbers the body
            // from m_BodyNumber instead.
            oldBodyNumber = -1;

            foreach (AssocBodyLabel assocBody in assocBodyLabelList)
            {
                // Stored ids are Base64 text. Decoding them gives raw bytes that can be compared
                // with the live bodyId.
                byte[] persistentId = System.Convert.FromBase64String(assocBody.GetPersistentId());

                // If several stored bodies match, the last one's Label wins. Each transient-key
                // map keeps the first old key recorded for a live key, because later additions
                // skip keys that are already present.
                if (customComparer.Equals(persistentId, bodyId))
                {
                    oldBodyNumber = assocBody.Label;  // save the old body number
                    var facesList = assocBody.Faces;  // Get AssocFaces

                    foreach (AssocEntity assocface in facesList)
                    {
                        // Captured before binding, because every live entity that this one stored
                        // key resolves to receives this same old key.
                        oldtransientKey = assocface.TransientKey;
                        nContext = null;
                        byte[] faceId = System.Convert.FromBase64String(assocface.GetPersistentId());
                        try
                        {
                            // Each stored entity carries its own serialized context. Loading it
                            // gives the context handle in which its persistent id is bound. Any
                            // exception from loading or binding leaves retrievedEntity null, so
                            // that entity is skipped and the scan continues.
                            int key = referenceKeyManager.LoadContextFromArray(ref assocface.oContextData);
                            retrievedEntity = referenceKeyManager.BindKeyToObject(ref faceId, key, out nContext);
                        }
                        catch (Exception)
                        {
                            retrievedEntity = null;
                        }

                        // A stored key can bind to a collection, and every member then maps to the
                        // one stored key. For example, stored face key 4 binding to live faces 10
                        // and 11 yields 10→4 and 11→4.
                        if (retrievedEntity is Inv.ObjectCollection)
                        {
                            foreach (object fPairFaceObj in (Inv.ObjectCollection)retrievedEntity)
                            {
                                Inv.Face fPairFace = fPairFaceObj as Inv.Face;

                                if (!faceNewOldTransientKeyDictionary.ContainsKey(fPairFace.TransientKey))
                                {
                                    faceNewOldTransientKeyDictionary.Add(fPairFace.TransientKey, oldtransientKey);
                                }
                            }
                            continue;
                        }
                        else
                        {
                            // A single bound object is mapped one to one. A null result from a
                            // failed bind adds nothing.
                            if (retrievedEntity != null)
                            {
                                Inv.Face fPairFace = retrievedEntity as Inv.Face;

                                if (!faceNewOldTransientKeyDictionary.ContainsKey(fPairFace.TransientKey))
                                {
                                    faceNewOldTransientKeyDictionary.Add(fPairFace.TransientKey, oldtransientKey);
                                }
                            }
                        }
                    }


                    // Edges go through the same bind-and-map steps and fill the edge map. The list
                    // variable from the face loop is reused to hold them.
                    facesList = assocBody.Edges;

                    foreach (AssocEntity assocedge in facesList)
                    {
                        oldtransientKey = assocedge.TransientKey;
                        nContext = null;
                        byte[] edgeId = System.Convert.FromBase64String(assocedge.GetPersistentId());
                        try
                        {
                            int key = referenceKeyManager.LoadContextFromArray(ref assocedge.oContextData);
                            retrievedEntity = referenceKeyManager.BindKeyToObject(ref edgeId, key, out nContext);
                        }
                        catch (Exception)
                        {
                            retrievedEntity = null;
                        }

                        if (retrievedEntity is Inv.ObjectCollection)
                        {
                            foreach (object fPairEdgeObj in (Inv.ObjectCollection)retrievedEntity)
                            {
                                Inv.Edge fPairEdge = fPairEdgeObj as Inv.Edge;

                                // As for faces, a live edge already mapped keeps its first old
                                // key.
                                if (!edgeNewOldTransientKeyDictionary.ContainsKey(fPairEdge.TransientKey))
                                {
                                    edgeNewOldTransientKeyDictionary.Add(fPairEdge.TransientKey, oldtransientKey);
                                }
                            }
                            continue;
                        }
                        else
                        {
                            if (retrievedEntity != null)
                            {
                                Inv.Edge fPairEdge = retrievedEntity as Inv.Edge;

                                if (!edgeNewOldTransientKeyDictionary.ContainsKey(fPairEdge.TransientKey))
                                {
                                    edgeNewOldTransientKeyDictionary.Add(fPairEdge.TransientKey, oldtransientKey);
                                }
                            }
                        }
                    }


                    // Vertices come last, with the same steps, and fill the vertex map.
                    facesList = assocBody.Vertices;

                    foreach (AssocEntity assocvertex in facesList)
                    {
                        oldtransientKey = assocvertex.TransientKey;
                        nContext = null;
                        byte[] vertexId = System.Convert.FromBase64String(assocvertex.GetPersistentId());
                        try
                        {
                            int key = referenceKeyManager.LoadContextFromArray(ref assocvertex.oContextData);
                            retrievedEntity = referenceKeyManager.BindKeyToObject(ref vertexId, key, out nContext);
                        }
                        catch (Exception)
                        {
                            retrievedEntity = null;
                        }

                        if (retrievedEntity is Inv.ObjectCollection)
                        {
                            foreach (object fPairVertexObj in (Inv.ObjectCollection)retrievedEntity)
                            {
                                Inv.Vertex fPairVertex = fPairVertexObj as Inv.Vertex;

                                if (!vertexNewOldTransientKeyDictionary.ContainsKey(fPairVertex.TransientKey))
                                {
                                    vertexNewOldTransientKeyDictionary.Add(fPairVertex.TransientKey, oldtransientKey);
                                }
                            }
                            continue;
                        }
                        else
                        {
                            if (retrievedEntity != null)
                            {
                                Inv.Vertex fPairVertex = retrievedEntity as Inv.Vertex;

                                if (!vertexNewOldTransientKeyDictionary.ContainsKey(fPairVertex.TransientKey))
                                {
                                    vertexNewOldTransientKeyDictionary.Add(fPairVertex.TransientKey, oldtransientKey);
                                }
                            }
                        }
                    }

                }
            }
            // After the scan, HiddenEntities on the current dictionary is set to the fixed value
            // "legacy50", whether or not a stored body matched.
            currentGeomContextDataDictionary.HiddenEntities = "legacy50";
        }

        /// <summary>
        /// Fills previous keys for one body from attributes stored on Inventor objects. It only
        /// rewrites entries that are already in currentGeomContextDataDictionary, so it must run
        /// after the body's entities have been written. The body is bound from bodyId, and its
        /// attribute value becomes BodyNumber. Each entry's stored EntityId is bound, and the value
        /// read from that entity's attribute sets becomes its PreviousTransientKey. For proxies
        /// whose own attribute sets give -1, the native object's attribute sets are read instead.
        /// </summary>
        public static void ConvertAssocAttributesToContextDictionary(GeomContextDataDictionary currentGeomContextDataDictionary, AssocAttribTranslator assocAttribTranslator, byte[] contextData, byte[] componentId, byte[] bodyId, int keyContext, Inv.ReferenceKeyManager referenceKeyManager)
        {
            int bodyNumber = 0;
            // Walks every component dictionary under contextData and every body dictionary under
            // the component. It acts only on those that hold the given component and body.
            foreach (GeomComponentDictionary geomComponentDictionary in currentGeomContextDataDictionary[contextData])
            {
                if (geomComponentDictionary.ContainsKey(componentId))
                {
                    foreach (GeomBodyDictionary geomBodyDictionary in geomComponentDictionary[componentId])
                    {
                        if (geomBodyDictionary.ContainsKey(bodyId))
                        {
                            object bodyContext = null;
                            object body = null;

                            // If binding, the cast to SurfaceBody or the attribute read throws,
                            // bodyNumber becomes -1.
                            try
                            {
                                byte[] bodyKey = bodyId;
                                body = referenceKeyManager.BindKeyToObject(ref bodyKey, keyContext, out bodyContext);
                                bodyNumber = AssocAttribTranslator.GetAttrib(((Inv.SurfaceBody)body).AttributeSets);
                            }
                            catch (Exception)
                            {
                                bodyNumber = -1;
                            }

                            GeomEntityDictionary geomEntityDict = geomBodyDictionary[bodyId];

                            // A -1, whether from an exception or from GetAttrib, leaves the stored
                            // BodyNumber as it was instead of overwriting it.
                            if (bodyNumber != -1)
                                geomEntityDict.BodyNumber = bodyNumber;

                            // Declared outside the entity loop and reassigned in each typed branch
                            // before it is stored.
                            int transientKey = -1;

                            // Each stored entity is rebound in keyContext through its stored
                            // EntityId rather than its dictionary key. Entries with an empty
                            // dictionary key, and entries whose bind throws, leave body null. Such
                            // entries keep their PreviousTransientKey.
                            foreach (byte[] entityId in geomEntityDict.Keys)
                            {
                                bodyContext = null;
                                body = null;
                                byte[] key = entityId;

                                try
                                {
                                    if (key.Count()!=0)
                                    {
                                        byte[] entityKey = geomEntityDict[entityId].EntityId;
                                        body = referenceKeyManager.BindKeyToObject(ref entityKey, keyContext, out bodyContext);
                                    }
                                }
                                catch (Exception)
                                {
                                    transientKey = -1;
                                    body = null;
                                }

                                // The branch is chosen by the type of the bound object. The value
                                // read is stored even when it is still -1, so a vertex without the
                                // attribute ends up with previous key -1.
                                if (body is Inv.Vertex)
                                {
                                    transientKey = AssocAttribTranslator.GetAttrib(((Inv.Vertex)body).AttributeSets);

                                    // A proxy may carry no attribute of its own. In that case the
                                    // vertex it stands for, reached through NativeObject, is read
                                    // instead.
                                    if (transientKey == -1)
                                    {
                                        Inv.VertexProxy vertexProx = body as Inv.VertexProxy;

                                        if (vertexProx != null)
                                            transientKey = AssocAttribTranslator.GetAttrib(vertexProx.NativeObject.AttributeSets);
                                    }
                                    geomEntityDict[entityId].PreviousTransientKey = transientKey;
                                }
                                else
                                    if (body is Inv.Edge)
                                    {
                                        // Edges use the same read, with the proxy's native edge as
                                        // the fallback.
                                        transientKey = AssocAttribTranslator.GetAttrib(((Inv.Edge)body).AttributeSets);

                                        if (transientKey == -1)
                                        {
                                            Inv.EdgeProxy edgeProx = body as Inv.EdgeProxy;

                                            if (edgeProx != null)
                                                transientKey = AssocAttribTranslator.GetAttrib(edgeProx.NativeObject.AttributeSets);
                                        }
                                        geomEntityDict[entityId].PreviousTransientKey = transientKey;
                                    }
                                else
                                        if (body is Inv.Face)
                                        {
                                            // Faces use the same read. A bound object of any other
                                            // type changes nothing.
                                            transientKey = AssocAttribTranslator.GetAttrib(((Inv.Face)body).AttributeSets);

                                            if (transientKey == -1)
                                            {
                                                Inv.FaceProxy faceProx = body as Inv.FaceProxy;

                                                if (faceProx != null)
                                                    transientKey = AssocAttribTranslator.GetAttrib(faceProx.NativeObject.AttributeSets);
                                            }
                                            geomEntityDict[entityId].PreviousTransientKey = transientKey;
                                        }
                            }
                        }
                    }
                }
            }
            // Same fixed HiddenEntities value as on the global-map path. It is set even when no
            // entry under contextData matched.
            currentGeomContextDataDictionary.HiddenEntities = "legacy50";
        }


        /// <summary>
        /// Records one plain body. It first walks the body's faces and their edges, collecting live
        /// faces, edges and vertices keyed by transient key, and fills the caller's face-to-edge
        /// and non-manifold dictionaries along the way. With a non-empty previous dictionary it
        /// reconciles in three passes: direct transient-key matches, then rebinding stored
        /// reference keys, then adding whatever is left with previous key -1. Without one, it
        /// writes every entity fresh and takes previous keys from the AssocGlobalMap or, failing
        /// that, from attributes.
        /// </summary>
        private static void UpdateGeomContextDataDictionaryWithSurfaceBody(Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary,
                                                                            Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary,
                                                                            Dictionary<object, List<int>> nonManifoldEdges,
                                                                            GeomContextDataDictionary currentGeomContextDataDictionary,
                                                                            GeomContextDataDictionary previousGeomContextDataDictionary,
                                                                            byte[] contextData,
                                                                            byte[] componentId,
                                                                            int keyContext,
                                                                            Inv.ReferenceKeyManager referenceKeyManager,
                                                                            Inv.SurfaceBody surfaceBody,
                                                                            AssocAttribTranslator assocAttribTranslator,
                                                                            AssocGlobalMap assocGlobalMap)
        {
            // Live entity count minus stored count for this body. It is later lowered by one for
            // each leftover entity that yields no reference key. A value of 0 at the end means
            // keyless entities account for the whole count change.
            int difference = 0;
            byte[] bodyId = new byte[0];
            // Pending sets holding live entities not yet written to the current dictionary. Each
            // pass removes what it writes, so whatever remains falls through to the next pass.
            Dictionary<int, Inv.Face> faceDictionary = new Dictionary<int, Inv.Face>();
            Dictionary<int, Inv.Edge> edgeDictionary = new Dictionary<int, Inv.Edge>();
            Dictionary<int, Inv.Vertex> vertexDictionary = new Dictionary<int, Inv.Vertex>();
            // bodyInContextDictionary records that the component existed in the previous data.
            // bodyHasBodyId records that this body existed under it. entitiesChanged records that
            // the live and stored counts differ.
            bool bodyInContextDictionary = false;
            bool bodyHasBodyId = false;
            bool entitiesChanged = false;

            // The face map uses Add rather than a guarded insert, so each face's transient key is
            // expected to be unique within the body.
            foreach (Inv.Face f in surfaceBody.Faces)
            {
                int faceTransientKey = f.TransientKey;
                faceDictionary.Add(faceTransientKey, f);

                foreach (Inv.Edge edge in f.Edges)
                {
                    // Edges whose geometry type is kUnknownCurve are left out of the edge map, the
                    // groups and the vertex map. The fresh-write paths below iterate
                    // surfaceBody.Edges directly and do not apply this filter.
                    if (edge.GeometryType != Inv.CurveTypeEnum.kUnknownCurve)
                    {
                        int edgeTransientKey = edge.TransientKey;

                        // An edge bounded by more than two faces is listed as non-manifold for
                        // this body. It is listed once per transient key, even though each
                        // adjacent face reaches it.
                        if (edge.Faces.Count > 2)
                        {
                            if (!nonManifoldEdges.ContainsKey(surfaceBody))
                            {
                                List<int> edgeList = new List<int>();
                                edgeList.Add(edgeTransientKey);
                                nonManifoldEdges.Add(surfaceBody, edgeList);
                            }
                            else
                            {
                                if (!nonManifoldEdges[surfaceBody].Contains(edgeTransientKey))
                                    nonManifoldEdges[surfaceBody].Add(edgeTransientKey);
                            }
                        }

                        // An edge shared by two faces is met twice. Only the first occurrence is
                        // stored.
                        if (!edgeDictionary.ContainsKey(edgeTransientKey))
                            edgeDictionary.Add(edgeTransientKey, edge);

                        // Groups are keyed by the body object, then by face transient key, and
                        // hold the face's edge keys in walk order. An edge shared by two faces
                        // appears in both lists: for example, edge 30 between faces 3 and 4 gives
                        // 3→[…,30] and 4→[…,30].
                        if (!surfaceBodyFaceEdgeGroupsDictionary.ContainsKey(surfaceBody))
                        {
                            Dictionary<int, List<int>> faceDict = new Dictionary<int, List<int>>();
                            List<int> edgeList = new List<int>();
                            edgeList.Add(edgeTransientKey);
                            faceDict.Add(faceTransientKey, edgeList);
                            surfaceBodyFaceEdgeGroupsDictionary.Add(surfaceBody, faceDict);
                        }
                        else
                        {
                            Dictionary<int, List<int>> faceDict = surfaceBodyFaceEdgeGroupsDictionary[surfaceBody];
                            if (!faceDict.ContainsKey(faceTransientKey))
                            {
                                List<int> edgeList = new List<int>();
                                edgeList.Add(edgeTransientKey);
                                faceDict.Add(faceTransientKey, edgeList);
                            }
                            else
                            {
                                // No duplicate check is made within a face's list. Each qualifying
                                // edge the face yields is appended.
                                faceDict[faceTransientKey].Add(edgeTransientKey);
                            }
                        }

                        // Vertices are gathered only as endpoints of edges that passed the
                        // curve-type check, with duplicates removed by transient key.
                        Inv.Vertex vertex = edge.StartVertex;
                        int startVertexTransientKey = vertex.TransientKey;

                        if (!vertexDictionary.ContainsKey(startVertexTransientKey))
                            vertexDictionary.Add(startVertexTransientKey, vertex);

                        vertex = edge.StopVertex;
                        int endVertexTransientKey = vertex.TransientKey;

                        if (!vertexDictionary.ContainsKey(endVertexTransientKey))
                            vertexDictionary.Add(endVertexTransientKey, vertex);
                    }
                }
            }

            // The body id is taken in keyContext after the walk. It is the body key for every
            // entry written below.
            surfaceBody.GetReferenceKey(ref bodyId, keyContext);

            // Reconcile branch: a previous dictionary with entries exists for comparison.
            if (previousGeomContextDataDictionary != null && previousGeomContextDataDictionary.Count != 0)
            {
                // Every component dictionary under this context is checked, not just the first.
                foreach (GeomComponentDictionary geomComponentDictionary in previousGeomContextDataDictionary[contextData])
                {
                    if (geomComponentDictionary.ContainsKey(componentId))
                    {
                        // Set as soon as the component exists in the previous data, even if this
                        // body does not. This keeps the component-level fallback below from
                        // writing the body a second time.
                        bodyInContextDictionary = true;

                        foreach (GeomBodyDictionary geomBodyDictionary in geomComponentDictionary[componentId])
                        {
                            if (geomBodyDictionary.ContainsKey(bodyId))
                            {
                                bodyHasBodyId = true;

                                // The stored entries for this body from the previous run.
                                GeomEntityDictionary geomEntityDict = geomBodyDictionary[bodyId];

                                // For example, 10 faces, 20 edges and 12 vertices give 42 live
                                // entities. With 40 stored, difference is 2 and entitiesChanged is
                                // set.
                                if (faceDictionary.Count + edgeDictionary.Count + vertexDictionary.Count != geomEntityDict.Count)
                                {
                                    difference = faceDictionary.Count + edgeDictionary.Count + vertexDictionary.Count - geomEntityDict.Count;
                                    entitiesChanged = true;
                                }

                                // Pass 1: a stored entry whose current transient key still names a
                                // live entity of the same type is copied over. It keeps its
                                // dictionary key, stored EntityId and body number, and both its
                                // previous and current key are set to that transient key. The type
                                // check keeps a face entry from matching an edge that has the same
                                // key number.
                                foreach (byte[] entityId in geomEntityDict.Keys)
                                {
                                    if (faceDictionary.ContainsKey(geomEntityDict[entityId].CurrentTransientKey) && geomEntityDict[entityId].EntityType == EntityObject.FACE)
                                    {
                                        currentGeomContextDataDictionary.Add(contextData, componentId, bodyId, entityId,
                                                                            geomEntityDict[entityId].EntityId,
                                                                            geomEntityDict[entityId].CurrentTransientKey, geomEntityDict[entityId].CurrentTransientKey,
                                                                            geomEntityDict.BodyNumber, EntityObject.FACE);
                                        // Removing the matched entity keeps later passes from
                                        // writing it a second time.
                                        faceDictionary.Remove(geomEntityDict[entityId].CurrentTransientKey);
                                    }
                                    else
                                        if (edgeDictionary.ContainsKey(geomEntityDict[entityId].CurrentTransientKey) && geomEntityDict[entityId].EntityType == EntityObject.EDGE)
                                        {
                                            currentGeomContextDataDictionary.Add(contextData, componentId, bodyId, entityId,
                                                                                geomEntityDict[entityId].EntityId,
                                                                                geomEntityDict[entityId].CurrentTransientKey, geomEntityDict[entityId].CurrentTransientKey,
                                                                                geomEntityDict.BodyNumber, EntityObject.EDGE);
                                            edgeDictionary.Remove(geomEntityDict[entityId].CurrentTransientKey);
                                        }
                                        else
                                            if (vertexDictionary.ContainsKey(geomEntityDict[entityId].CurrentTransientKey) && geomEntityDict[entityId].EntityType == EntityObject.VERTEX)
                                            {
                                                currentGeomContextDataDictionary.Add(contextData, componentId, bodyId, entityId,
                                                                                    geomEntityDict[entityId].EntityId,
                                                                                    geomEntityDict[entityId].CurrentTransientKey, geomEntityDict[entityId].CurrentTransientKey,
                                                                                    geomEntityDict.BodyNumber, EntityObject.VERTEX);
                                                vertexDictionary.Remove(geomEntityDict[entityId].CurrentTransientKey);
                                            }
                                }

                                // Pass 2 runs only while some live entities are still pending. It
                                // rebinds every stored entry, including those matched in pass 1.
                                // Their targets are already gone from the pending sets, so they
                                // add nothing.
                                if (faceDictionary.Count != 0 || edgeDictionary.Count != 0 || vertexDictionary.Count != 0)
                                {
                                    foreach (byte[] entityId in geomEntityDict.Keys)
                                    {
                                        object tempObj = null;
                                        object tempContext = null;
                                        // By default the stored key is bound in keyContext. When
                                        // the entry's dictionary key differs from its stored
                                        // EntityId under CustomComparer, the dictionary key is
                                        // loaded as context data and the resulting context is used
                                        // instead.
                                        int tempKeyContext = keyContext;
                                        byte[] entityKey = geomEntityDict[entityId].EntityId;

                                        if (!new CustomComparer().Equals(entityId, entityKey))
                                        {
                                            byte[] contextArray = entityId;
                                            tempKeyContext = referenceKeyManager.LoadContextFromArray(ref contextArray);
                                        }

                                        // A failed bind leaves tempObj null, and the entry is
                                        // skipped.
                                        try
                                        {
                                            tempObj = referenceKeyManager.BindKeyToObject(ref entityKey, tempKeyContext, out tempContext);
                                        }
                                        catch (System.Exception)
                                        {
                                            tempObj = null;
                                        }

                                        if (tempObj != null)
                                        {
                                            // When the result is a collection, every pending
                                            // member is written with the stored entry's transient
                                            // key as its previous key and the stored body number,
                                            // then removed so it is matched only once. For
                                            // example, stored face key 8 binding to live faces 15
                                            // and 16 records both with previous key 8, and
                                            // GenerateEntityIdString later reports them as
                                            // changed.
                                            var objColl = tempObj as Inv.ObjectCollection;

                                            if (objColl != null)
                                            {
                                                foreach (object o in objColl)
                                                {
                                                    if (o is Inv.Face)
                                                    {
                                                        if (faceDictionary.ContainsKey(((Inv.Face)o).TransientKey))
                                                        {
                                                            AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                                contextData,
                                                                                                componentId,
                                                                                                bodyId,
                                                                                                (Inv.Face)o,
                                                                                                geomEntityDict[entityId].CurrentTransientKey,
                                                                                                geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                            faceDictionary.Remove(((Inv.Face)o).TransientKey);
                                                        }
                                                    }
                                                    else if (o is Inv.Edge)
                                                    {
                                                        if (edgeDictionary.ContainsKey(((Inv.Edge)o).TransientKey))
                                                        {
                                                            AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                                contextData,
                                                                                                componentId,
                                                                                                bodyId,
                                                                                                (Inv.Edge)o,
                                                                                                geomEntityDict[entityId].CurrentTransientKey,
                                                                                                geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                            edgeDictionary.Remove(((Inv.Edge)o).TransientKey);
                                                        }
                                                    }
                                                    else if (o is Inv.Vertex)
                                                    {
                                                        if (vertexDictionary.ContainsKey(((Inv.Vertex)o).TransientKey))
                                                        {
                                                            AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                                contextData,
                                                                                                componentId,
                                                                                                bodyId,
                                                                                                (Inv.Vertex)o,
                                                                                                geomEntityDict[entityId].CurrentTransientKey,
                                                                                                geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                            vertexDictionary.Remove(((Inv.Vertex)o).TransientKey);
                                                        }
                                                    }
                                                }
                                                // The collection has been handled, so the loop moves
                                                // on to the next stored entry.
                                                continue;
                                            }
                                            else
                                            {
                                                // A single bound face, edge or vertex is matched the
                                                // same way if it is still pending. Other object
                                                // types are ignored.
                                                if (tempObj is Inv.Face)
                                                {
                                                    if (faceDictionary.ContainsKey(((Inv.Face)tempObj).TransientKey))
                                                    {
                                                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                            contextData,
                                                                                            componentId,
                                                                                            bodyId,
                                                                                            (Inv.Face)tempObj,
                                                                                            geomEntityDict[entityId].CurrentTransientKey,
                                                                                            geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                        faceDictionary.Remove(((Inv.Face)tempObj).TransientKey);
                                                    }
                                                }
                                                else if (tempObj is Inv.Edge)
                                                {
                                                    if (edgeDictionary.ContainsKey(((Inv.Edge)tempObj).TransientKey))
                                                    {
                                                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                            contextData,
                                                                                            componentId,
                                                                                            bodyId,
                                                                                            (Inv.Edge)tempObj,
                                                                                            geomEntityDict[entityId].CurrentTransientKey,
                                                                                            geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                        edgeDictionary.Remove(((Inv.Edge)tempObj).TransientKey);
                                                    }
                                                }
                                                else if (tempObj is Inv.Vertex)
                                                {
                                                    if (vertexDictionary.ContainsKey(((Inv.Vertex)tempObj).TransientKey))
                                                    {
                                                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                            contextData,
                                                                                            componentId,
                                                                                            bodyId,
                                                                                            (Inv.Vertex)tempObj,
                                                                                            geomEntityDict[entityId].CurrentTransientKey,
                                                                                            geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                        vertexDictionary.Remove(((Inv.Vertex)tempObj).TransientKey);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Pass 3: whatever is still pending is treated as new. It is
                                // written with previous key -1 and body number -1, and each entity
                                // that yields no reference key lowers difference by one.
                                foreach (Inv.Face f in faceDictionary.Values)
                                {
                                    if (!AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, f, -1, -1, keyContext))
                                        difference--;
                                }
                                foreach (Inv.Edge f in edgeDictionary.Values)
                                {
                                    if (!AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, f, -1, -1, keyContext))
                                        difference--;
                                }
                                foreach (Inv.Vertex f in vertexDictionary.Values)
                                {
                                    if (!AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, f, -1, -1, keyContext))
                                        difference--;
                                }

                                // For example, difference 2 with two leftover edges that have no
                                // reference key ends at 0, so the count change does not mark the
                                // body changed. If the counts matched at the start,
                                // entitiesChanged was never set.
                                if (difference == 0)
                                    entitiesChanged = false;

                                // The flag is set on the body's entries in the current dictionary,
                                // where GenerateEntityIdString reads it.
                                if (entitiesChanged)
                                    SetBodyChanged(currentGeomContextDataDictionary, contextData, componentId, bodyId);
                            }
                        }

                        // The component was known but held no entry for this body. Every face,
                        // edge and vertex of the body is written fresh with previous key -1 and
                        // the current counter as body number. The check runs after each component
                        // dictionary that holds componentId, and bodyHasBodyId stays true once any
                        // of them has held the body.
                        if (!bodyHasBodyId)
                        {
                            foreach (Inv.Face face in surfaceBody.Faces)
                                AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, -1, m_BodyNumber, keyContext);
                            foreach (Inv.Edge edge in surfaceBody.Edges)
                                AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, -1, m_BodyNumber, keyContext);
                            foreach (Inv.Vertex vertex in surfaceBody.Vertices)
                                AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, -1, m_BodyNumber, keyContext);
                        }
                    }
                }

                // The component was absent from the previous data altogether, so the body is
                // written fresh in the same way.
                if (!bodyInContextDictionary)
                {
                    foreach (Inv.Face face in surfaceBody.Faces)
                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, -1, m_BodyNumber, keyContext);
                    foreach (Inv.Edge edge in surfaceBody.Edges)
                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, -1, m_BodyNumber, keyContext);
                    foreach (Inv.Vertex vertex in surfaceBody.Vertices)
                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, -1, m_BodyNumber, keyContext);
                }
            }
            else
            {
                // No previous dictionary exists, so this is the first recording of the body in
                // this run. The maps stay empty unless the global map supplies links.
                Dictionary<int, int> faceNewOldTransientKeyDictionary = new Dictionary<int, int>();
                Dictionary<int, int> edgeNewOldTransientKeyDictionary = new Dictionary<int, int>();
                Dictionary<int, int> vertexNewOldTransientKeyDictionary = new Dictionary<int, int>();

                int oldBodyNumber = -1;

                // The global map is consulted only when it exists and carries context data.
                if ((assocGlobalMap != null) && (assocGlobalMap.oContextData.Count() != 0))
                {
                    RetrieveMappingBetweenCurrentAndPreviousTransientKeysAndRetrievePreviousBodyNumberFromAssocGlobalMap(assocGlobalMap,
                                                                                                                        currentGeomContextDataDictionary,
                                                                                                                        contextData,
                                                                                                                        componentId,
                                                                                                                        bodyId,
                                                                                                                        referenceKeyManager,
                                                                                                                        out faceNewOldTransientKeyDictionary,
                                                                                                                        out edgeNewOldTransientKeyDictionary,
                                                                                                                        out vertexNewOldTransientKeyDictionary,
                                                                                                                        out oldBodyNumber);
                }

                // For example, a matched stored body with Label 3 keeps number 3. With no match,
                // the body takes m_BodyNumber, such as 0 for the first body after a reset.
                int bodyNumberToSaveWith = (oldBodyNumber == -1) ? m_BodyNumber : oldBodyNumber;

                // Entities linked through the global map store the linked old key. All others
                // store -1.
                foreach (Inv.Face face in surfaceBody.Faces)
                {
                    if (faceNewOldTransientKeyDictionary.ContainsKey(face.TransientKey))
                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, faceNewOldTransientKeyDictionary[face.TransientKey], bodyNumberToSaveWith, keyContext);
                    else
                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, -1, bodyNumberToSaveWith, keyContext);
                }
                foreach (Inv.Edge edge in surfaceBody.Edges)
                {
                    if (edgeNewOldTransientKeyDictionary.ContainsKey(edge.TransientKey))
                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, edgeNewOldTransientKeyDictionary[edge.TransientKey], bodyNumberToSaveWith, keyContext);
                    else
                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, -1, bodyNumberToSaveWith, keyContext);
                }
                foreach (Inv.Vertex vertex in surfaceBody.Vertices)
                {
                    if (vertexNewOldTransientKeyDictionary.ContainsKey(vertex.TransientKey))
                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, vertexNewOldTransientKeyDictionary[vertex.TransientKey], bodyNumberToSaveWith, keyContext);
                    else
                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, -1, bodyNumberToSaveWith, keyContext);
                }

                // Attributes are the fallback source. They are used only when no global map with
                // context data exists and the translator reports a highest label other than 0. The
                // conversion then overwrites the body number and previous keys just written, and
                // its condition excludes the global-map branch, so the two sources never both feed
                // one body.
                if (((assocGlobalMap == null) && (assocAttribTranslator != null) && (assocAttribTranslator.GetHighestLabel() != 0))
                    ||
                    ((assocGlobalMap != null) && (assocGlobalMap.oContextData.Count() == 0) && (assocAttribTranslator != null) && (assocAttribTranslator.GetHighestLabel() != 0)))
                {
                    ConvertAssocAttributesToContextDictionary(currentGeomContextDataDictionary, assocAttribTranslator, contextData, componentId, bodyId, keyContext, referenceKeyManager);
                }
            }
            referenceKeyManager = null;
        }

        /// <summary>
        /// Same steps as the plain-body version, applied to a body proxy. Entities come from the
        /// proxy's own collections, the group and non-manifold dictionaries are keyed by the proxy
        /// object, and the body id is the proxy's reference key in keyContext.
        /// </summary>
        private static void UpdateGeomContextDataDictionaryWithSurfaceBodyProxy(Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary,
                                                                                Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary,
                                                                                Dictionary<object, List<int>> nonManifoldEdges,
                                                                                GeomContextDataDictionary currentGeomContextDataDictionary,
                                                                                GeomContextDataDictionary previousGeomContextDataDictionary,
                                                                                byte[] contextData,
                                                                                byte[] componentId,
                                                                                int keyContext,
                                                                                Inv.ReferenceKeyManager referenceKeyManager,
                                                                                Inv.SurfaceBodyProxy surfaceBodyProxy,
                                                                                AssocAttribTranslator assocAttribTranslator,
                                                                                AssocGlobalMap assocGlobalMap)
        {
            // Same bookkeeping as the plain-body version: live count minus stored count, lowered
            // for each leftover that has no reference key.
            int difference = 0;
            byte[] bodyId = new byte[0];
            Dictionary<int, Inv.Face> faceDictionary = new Dictionary<int, Inv.Face>();
            Dictionary<int, Inv.Edge> edgeDictionary = new Dictionary<int, Inv.Edge>();
            Dictionary<int, Inv.Vertex> vertexDictionary = new Dictionary<int, Inv.Vertex>();
            bool bodyInContextDictionary = false;
            bool bodyHasBodyId = false;
            bool entitiesChanged = false;

            // Walks the proxy's faces. Edges, vertices and groups are collected as in the
            // plain-body version, with kUnknownCurve edges left out.
            foreach (Inv.Face f in surfaceBodyProxy.Faces)
            {
                int faceTransientKey = f.TransientKey;
                faceDictionary.Add(faceTransientKey, f);

                foreach (Inv.Edge edge in f.Edges)
                {
                    if (edge.GeometryType != Inv.CurveTypeEnum.kUnknownCurve)
                    {
                        int edgeTransientKey = edge.TransientKey;

                        // Non-manifold edges are recorded under the proxy object, once per
                        // transient key.
                        if (edge.Faces.Count > 2)
                        {
                            if (!nonManifoldEdges.ContainsKey(surfaceBodyProxy))
                            {
                                List<int> edgeList = new List<int>();
                                edgeList.Add(edgeTransientKey);
                                nonManifoldEdges.Add(surfaceBodyProxy, edgeList);
                            }
                            else
                            {
                                if (!nonManifoldEdges[surfaceBodyProxy].Contains(edgeTransientKey))
                                    nonManifoldEdges[surfaceBodyProxy].Add(edgeTransientKey);
                            }
                        }

                        if (!edgeDictionary.ContainsKey(edgeTransientKey))
                            edgeDictionary.Add(edgeTransientKey, edge);

                        // Face-to-edge groups are keyed by the proxy object, then by face
                        // transient key.
                        if (!surfaceBodyFaceEdgeGroupsDictionary.ContainsKey(surfaceBodyProxy))
                        {
                            Dictionary<int, List<int>> faceDict = new Dictionary<int, List<int>>();
                            List<int> edgeList = new List<int>();
                            edgeList.Add(edgeTransientKey);
                            faceDict.Add(faceTransientKey, edgeList);
                            surfaceBodyFaceEdgeGroupsDictionary.Add(surfaceBodyProxy, faceDict);
                        }
                        else
                        {
                            Dictionary<int, List<int>> faceDict = surfaceBodyFaceEdgeGroupsDictionary[surfaceBodyProxy];
                            if (!faceDict.ContainsKey(faceTransientKey))
                            {
                                List<int> edgeList = new List<int>();
                                edgeList.Add(edgeTransientKey);
                                faceDict.Add(faceTransientKey, edgeList);
                            }
                            else
                            {
                                faceDict[faceTransientKey].Add(edgeTransientKey);
                            }
                        }

                        // Endpoints of qualifying edges, with duplicates removed by transient key.
                        Inv.Vertex vertex = edge.StartVertex;
                        int startVertexTransientKey = vertex.TransientKey;

                        if (!vertexDictionary.ContainsKey(startVertexTransientKey))
                            vertexDictionary.Add(startVertexTransientKey, vertex);

                        vertex = edge.StopVertex;
                        int endVertexTransientKey = vertex.TransientKey;

                        if (!vertexDictionary.ContainsKey(endVertexTransientKey))
                            vertexDictionary.Add(endVertexTransientKey, vertex);
                    }
                }
            }

            // The proxy's reference key is the body id for every entry written below.
            surfaceBodyProxy.GetReferenceKey(ref bodyId, keyContext);

            // Reconcile branch, with the same three passes as the plain-body version.
            if (previousGeomContextDataDictionary != null && previousGeomContextDataDictionary.Count != 0)
            {
                foreach (GeomComponentDictionary geomComponentDictionary in previousGeomContextDataDictionary[contextData])
                {
                    if (geomComponentDictionary.ContainsKey(componentId))
                    {
                        // The component is known, which suppresses the component-level fallback.
                        bodyInContextDictionary = true;

                        foreach (GeomBodyDictionary geomBodyDictionary in geomComponentDictionary[componentId])
                        {
                            if (geomBodyDictionary.ContainsKey(bodyId))
                            {
                                bodyHasBodyId = true;

                                GeomEntityDictionary geomEntityDict = geomBodyDictionary[bodyId];

                                // Live minus stored count. For example, 42 live and 45 stored
                                // gives -3, and pass 3 can only lower it further.
                                if (faceDictionary.Count + edgeDictionary.Count + vertexDictionary.Count != geomEntityDict.Count)
                                {
                                    difference = faceDictionary.Count + edgeDictionary.Count + vertexDictionary.Count - geomEntityDict.Count;
                                    entitiesChanged = true;
                                }

                                // Pass 1: direct transient-key matches of the same type are copied
                                // with equal previous and current keys.
                                foreach (byte[] entityId in geomEntityDict.Keys)
                                {
                                    if (faceDictionary.ContainsKey(geomEntityDict[entityId].CurrentTransientKey) && geomEntityDict[entityId].EntityType == EntityObject.FACE)
                                    {
                                        currentGeomContextDataDictionary.Add(contextData, componentId, bodyId, entityId,
                                                                            geomEntityDict[entityId].EntityId,
                                                                            geomEntityDict[entityId].CurrentTransientKey, geomEntityDict[entityId].CurrentTransientKey,
                                                                            geomEntityDict.BodyNumber, EntityObject.FACE);
                                        faceDictionary.Remove(geomEntityDict[entityId].CurrentTransientKey);
                                    }
                                    else
                                        if (edgeDictionary.ContainsKey(geomEntityDict[entityId].CurrentTransientKey) && geomEntityDict[entityId].EntityType == EntityObject.EDGE)
                                        {
                                            currentGeomContextDataDictionary.Add(contextData, componentId, bodyId, entityId,
                                                                                geomEntityDict[entityId].EntityId,
                                                                                geomEntityDict[entityId].CurrentTransientKey, geomEntityDict[entityId].CurrentTransientKey,
                                                                                geomEntityDict.BodyNumber, EntityObject.EDGE);
                                            edgeDictionary.Remove(geomEntityDict[entityId].CurrentTransientKey);
                                        }
                                        else
                                            if (vertexDictionary.ContainsKey(geomEntityDict[entityId].CurrentTransientKey) && geomEntityDict[entityId].EntityType == EntityObject.VERTEX)
                                            {
                                                currentGeomContextDataDictionary.Add(contextData, componentId, bodyId, entityId,
                                                                                    geomEntityDict[entityId].EntityId,
                                                                                    geomEntityDict[entityId].CurrentTransientKey, geomEntityDict[entityId].CurrentTransientKey,
                                                                                    geomEntityDict.BodyNumber, EntityObject.VERTEX);
                                                vertexDictionary.Remove(geomEntityDict[entityId].CurrentTransientKey);
                                            }
                                }

                                // Pass 2: rebind stored keys while any live entity is still
                                // pending.
                                if (faceDictionary.Count != 0 || edgeDictionary.Count != 0 || vertexDictionary.Count != 0)
                                {
                                    foreach (byte[] entityId in geomEntityDict.Keys)
                                    {
                                        object tempObj = null;
                                        object tempContext = null;
                                        int tempKeyContext = keyContext;
                                        byte[] entityKey = geomEntityDict[entityId].EntityId;

                                        // The context is chosen as in the plain-body version: the
                                        // dictionary key is loaded as context when it differs from
                                        // EntityId.
                                        if (!new CustomComparer().Equals(entityId, entityKey))
                                        {
                                            byte[] contextArray = entityId;
                                            tempKeyContext = referenceKeyManager.LoadContextFromArray(ref contextArray);
                                        }

                                        try
                                        {
                                            tempObj = referenceKeyManager.BindKeyToObject(ref entityKey, tempKeyContext, out tempContext);
                                        }
                                        catch (System.Exception)
                                        {
                                            tempObj = null;
                                        }

                                        // Collections spread the stored key over all pending
                                        // members, and single objects are matched one to one.
                                        if (tempObj != null)
                                        {
                                            var objColl = tempObj as Inv.ObjectCollection;

                                            if (objColl != null)
                                            {
                                                foreach (object o in objColl)
                                                {
                                                    if (o is Inv.Face)
                                                    {
                                                        if (faceDictionary.ContainsKey(((Inv.Face)o).TransientKey))
                                                        {
                                                            AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                                contextData,
                                                                                                componentId,
                                                                                                bodyId,
                                                                                                (Inv.Face)o,
                                                                                                geomEntityDict[entityId].CurrentTransientKey,
                                                                                                geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                            faceDictionary.Remove(((Inv.Face)o).TransientKey);
                                                        }
                                                    }
                                                    else if (o is Inv.Edge)
                                                    {
                                                        if (edgeDictionary.ContainsKey(((Inv.Edge)o).TransientKey))
                                                        {
                                                            AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                                contextData,
                                                                                                componentId,
                                                                                                bodyId,
                                                                                                (Inv.Edge)o,
                                                                                                geomEntityDict[entityId].CurrentTransientKey,
                                                                                                geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                            edgeDictionary.Remove(((Inv.Edge)o).TransientKey);
                                                        }
                                                    }
                                                    else if (o is Inv.Vertex)
                                                    {
                                                        if (vertexDictionary.ContainsKey(((Inv.Vertex)o).TransientKey))
                                                        {
                                                            AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                                contextData,
                                                                                                componentId,
                                                                                                bodyId,
                                                                                                (Inv.Vertex)o,
                                                                                                geomEntityDict[entityId].CurrentTransientKey,
                                                                                                geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                            vertexDictionary.Remove(((Inv.Vertex)o).TransientKey);
                                                        }
                                                    }
                                                }
                                                continue;
                                            }
                                            else
                                            {
                                                if (tempObj is Inv.Face)
                                                {
                                                    if (faceDictionary.ContainsKey(((Inv.Face)tempObj).TransientKey))
                                                    {
                                                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                            contextData,
                                                                                            componentId,
                                                                                            bodyId,
                                                                                            (Inv.Face)tempObj,
                                                                                            geomEntityDict[entityId].CurrentTransientKey,
                                                                                            geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                        faceDictionary.Remove(((Inv.Face)tempObj).TransientKey);
                                                    }
                                                }
                                                else if (tempObj is Inv.Edge)
                                                {
                                                    if (edgeDictionary.ContainsKey(((Inv.Edge)tempObj).TransientKey))
                                                    {
                                                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                            contextData,
                                                                                            componentId,
                                                                                            bodyId,
                                                                                            (Inv.Edge)tempObj,
                                                                                            geomEntityDict[entityId].CurrentTransientKey,
                                                                                            geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                        edgeDictionary.Remove(((Inv.Edge)tempObj).TransientKey);
                                                    }
                                                }
                                                else if (tempObj is Inv.Vertex)
                                                {
                                                    if (vertexDictionary.ContainsKey(((Inv.Vertex)tempObj).TransientKey))
                                                    {
                                                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary,
                                                                                            contextData,
                                                                                            componentId,
                                                                                            bodyId,
                                                                                            (Inv.Vertex)tempObj,
                                                                                            geomEntityDict[entityId].CurrentTransientKey,
                                                                                            geomEntityDict.BodyNumber,
                                                                                            keyContext);
                                                        vertexDictionary.Remove(((Inv.Vertex)tempObj).TransientKey);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Pass 3: leftovers are written as new with -1, and difference is
                                // lowered for each one that has no key.
                                foreach (Inv.Face f in faceDictionary.Values)
                                {
                                    if (!AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, f, -1, -1, keyContext))
                                        difference--;
                                }
                                foreach (Inv.Edge f in edgeDictionary.Values)
                                {
                                    if (!AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, f, -1, -1, keyContext))
                                        difference--;
                                }
                                foreach (Inv.Vertex f in vertexDictionary.Values)
                                {
                                    if (!AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, f, -1, -1, keyContext))
                                        difference--;
                                }

                                // A difference of 0 clears entitiesChanged.
                                if (difference == 0)
                                    entitiesChanged = false;

                                // The change flag is set on the current dictionary's entries for
                                // this body.
                                if (entitiesChanged)
                                    SetBodyChanged(currentGeomContextDataDictionary, contextData, componentId, bodyId);
                            }
                        }

                        // The body is unknown under a known component, so all proxy entities are
                        // written fresh with the counter's number.
                        if (!bodyHasBodyId)
                        {
                            foreach (Inv.Face face in surfaceBodyProxy.Faces)
                                AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, -1, m_BodyNumber, keyContext);
                            foreach (Inv.Edge edge in surfaceBodyProxy.Edges)
                                AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, -1, m_BodyNumber, keyContext);
                            foreach (Inv.Vertex vertex in surfaceBodyProxy.Vertices)
                                AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, -1, m_BodyNumber, keyContext);
                        }
                    }
                }

                // The component is unknown, so the same fresh write is made.
                if (!bodyInContextDictionary)
                {
                    foreach (Inv.Face face in surfaceBodyProxy.Faces)
                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, -1, m_BodyNumber, keyContext);
                    foreach (Inv.Edge edge in surfaceBodyProxy.Edges)
                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, -1, m_BodyNumber, keyContext);
                    foreach (Inv.Vertex vertex in surfaceBodyProxy.Vertices)
                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, -1, m_BodyNumber, keyContext);
                }
            }
            else
            {
                // First recording: links come from the global map when it has context data.
                Dictionary<int, int> faceNewOldTransientKeyDictionary = new Dictionary<int, int>();
                Dictionary<int, int> edgeNewOldTransientKeyDictionary = new Dictionary<int, int>();
                Dictionary<int, int> vertexNewOldTransientKeyDictionary = new Dictionary<int, int>();

                int oldBodyNumber = -1;

                if ((assocGlobalMap != null) && (assocGlobalMap.oContextData.Count() != 0))
                {
                    RetrieveMappingBetweenCurrentAndPreviousTransientKeysAndRetrievePreviousBodyNumberFromAssocGlobalMap(assocGlobalMap,
                                                                                                                        currentGeomContextDataDictionary,
                                                                                                                        contextData,
                                                                                                                        componentId,
                                                                                                                        bodyId,
                                                                                                                        referenceKeyManager,
                                                                                                                        out faceNewOldTransientKeyDictionary,
                                                                                                                        out edgeNewOldTransientKeyDictionary,
                                                                                                                        out vertexNewOldTransientKeyDictionary,
                                                                                                                        out oldBodyNumber);
                }

                // The stored label is used when a body matched, otherwise the current counter.
                int bodyNumberToSaveWith = (oldBodyNumber == -1) ? m_BodyNumber : oldBodyNumber;

                // Linked entities keep their old key, and the others get -1.
                foreach (Inv.Face face in surfaceBodyProxy.Faces)
                {
                    if (faceNewOldTransientKeyDictionary.ContainsKey(face.TransientKey))
                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, faceNewOldTransientKeyDictionary[face.TransientKey], bodyNumberToSaveWith, keyContext);
                    else
                        AddFaceToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, face, -1, bodyNumberToSaveWith, keyContext);
                }
                foreach (Inv.Edge edge in surfaceBodyProxy.Edges)
                {
                    if (edgeNewOldTransientKeyDictionary.ContainsKey(edge.TransientKey))
                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, edgeNewOldTransientKeyDictionary[edge.TransientKey], bodyNumberToSaveWith, keyContext);
                    else
                        AddEdgeToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, edge, -1, bodyNumberToSaveWith, keyContext);
                }
                foreach (Inv.Vertex vertex in surfaceBodyProxy.Vertices)
                {
                    if (vertexNewOldTransientKeyDictionary.ContainsKey(vertex.TransientKey))
                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, vertexNewOldTransientKeyDictionary[vertex.TransientKey], bodyNumberToSaveWith, keyContext);
                    else
                        AddVertexToGeomContextDataDictionary(currentGeomContextDataDictionary, contextData, componentId, bodyId, vertex, -1, bodyNumberToSaveWith, keyContext);
                }

                // Attribute fallback, under the same condition as in the plain-body version, which
                // excludes the global-map branch.
                if (((assocGlobalMap==null) && (assocAttribTranslator != null) && (assocAttribTranslator.GetHighestLabel() != 0)) 
                    ||
                    ((assocGlobalMap != null) && (assocGlobalMap.oContextData.Count() == 0) && (assocAttribTranslator != null) && (assocAttribTranslator.GetHighestLabel() != 0)))
                {
                    ConvertAssocAttributesToContextDictionary(currentGeomContextDataDictionary, assocAttribTranslator, contextData, componentId, bodyId, keyContext, referenceKeyManager);
                }
            }
            referenceKeyManager = null;
        }

        /// <summary>
        /// Sets BodyChanged on this body in every body dictionary, under every component dictionary
        /// that holds componentId for contextData. Each such body dictionary is indexed by bodyId
        /// directly, so it relies on the entries written by the update pass just run.
        /// </summary>
        private static void SetBodyChanged(GeomContextDataDictionary currentGeomContextDataDictionary,
                                            byte[] contextData,
                                            byte[] componentId,
                                            byte[] bodyId)
        {
            foreach (GeomComponentDictionary geomComponentDictionary in currentGeomContextDataDictionary[contextData])
            {
                if (geomComponentDictionary.ContainsKey(componentId))
                {
                    foreach (GeomBodyDictionary geomBodyDictionary in geomComponentDictionary[componentId])
                    {
                        geomBodyDictionary[bodyId].BodyChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one face entry. It returns true when an entry was written and false when no
        /// reference key could be made, which the pass-3 loops use to adjust difference.
        /// </summary>
        private static bool AddFaceToGeomContextDataDictionary(GeomContextDataDictionary geomContextDataDictionary,
                                                                    byte[] contextData,
                                                                    byte[] componentId,
                                                                    byte[] bodyId,
                                                                    Inv.Face face,
                                                                    int oldTransientKey,
                                                                    int bodyNumber,
                                                                    int keyContext)
        {
            // Starts empty, so a failed GetReferenceKey leaves a zero-length key.
            byte[] faceId = new byte[0];
            // Any exception from GetReferenceKey is swallowed. The empty key then leads to the
            // false return, and nothing is written.
            try
            {
                face.GetReferenceKey(ref faceId, keyContext);
            }
            catch (Exception)
            {
            }
            if ((faceId).Count() != 0)
            {
                // The reference key serves as both the dictionary key and the stored EntityId.
                // This is why the reconcile pass binds an entry in keyContext when the two are
                // equal. oldTransientKey and the live transient key are stored as previous and
                // current.
                geomContextDataDictionary.Add(contextData, componentId, bodyId, faceId, faceId,
                                                oldTransientKey,
                                                face.TransientKey,
                                                bodyNumber, EntityObject.FACE);
                faceId = null;
                return true;
            }
            faceId = null;
            return false;
        }
        /// <summary>
        /// Edge counterpart of the face writer, with the same steps and the entry stored as EDGE.
        /// </summary>
        private static bool AddEdgeToGeomContextDataDictionary(GeomContextDataDictionary geomContextDataDictionary,
                                                                    byte[] contextData,
                                                                    byte[] componentId,
                                                                    byte[] bodyId,
                                                                    Inv.Edge edge,
                                                                    int oldTransientKey,
                                                                    int bodyNumber,
                                                                    int keyContext)
        {
            byte[] edgeId = new byte[0];
            try
            {
                edge.GetReferenceKey(ref edgeId, keyContext);
            }
            catch (Exception)
            {
            }
            // An empty key means nothing is written and the method returns false.
            if ((edgeId).Count() != 0)
            {
                // Key doubles as dictionary key and EntityId, as for faces.
                geomContextDataDictionary.Add(contextData, componentId, bodyId, edgeId, edgeId,
                                                oldTransientKey,
                                                edge.TransientKey,
                                                bodyNumber, EntityObject.EDGE);
                edgeId = null;
                return true;
            }
            edgeId = null;
            return false;
        }
        /// <summary>
        /// Vertex counterpart of the face writer, stored as VERTEX.
        /// </summary>
        private static bool AddVertexToGeomContextDataDictionary(GeomContextDataDictionary geomContextDataDictionary,
                                                                    byte[] contextData,
                                                                    byte[] componentId,
                                                                    byte[] bodyId,
                                                                    Inv.Vertex vertex,
                                                                    int oldTransientKey,
                                                                    int bodyNumber,
                                                                    int keyContext)
        {
            byte[] vertexId = new byte[0];
            try
            {
                vertex.GetReferenceKey(ref vertexId, keyContext);
            }
            catch (Exception)
            {
            }

            // Same rule: only a non-empty reference key produces an entry.
            if ((vertexId).Count() != 0)
            {
                geomContextDataDictionary.Add(contextData, componentId, bodyId, vertexId, vertexId,
                                                oldTransientKey,
                                                vertex.TransientKey,
                                                bodyNumber, EntityObject.VERTEX);
                vertexId = null;
                return true;
            }
            vertexId = null;
            return false;
        }
    }

}
