/*
 * Stand-in for the Solid Edge geometry type library (SolidEdgeGeometry): a body with its faces,
 * edges and vertices. Each has an ID within the body (as in the exported Parasolid file) and a
 * persistent id that stays the same for the life of the object, kept in memory.
 */
using System;
using SolidEdgeFramework;

namespace SolidEdgeGeometry
{
    public enum FeatureTopologyQueryTypeConstants { igQueryAll }
    // The add-in passes these as cast numbers only.
    public enum GNTTypePropertyConstants { }

    public abstract class TopologyEntity
    {
        protected TopologyEntity(int id) { ID = id; PersistentId = Guid.NewGuid().ToByteArray(); }
        public int ID { get; private set; }
        public Array PersistentId { get; private set; }
    }

    public class Face : TopologyEntity { internal Face(int id) : base(id) { } }
    public class Edge : TopologyEntity { internal Edge(int id) : base(id) { } }
    public class Vertex : TopologyEntity { internal Vertex(int id) : base(id) { } }
    public class Faces : SeCollection<Face> { }
    public class Edges : SeCollection<Edge> { }
    public class Vertices : SeCollection<Vertex> { }

    public class Body
    {
        readonly Faces _faces = new Faces();
        readonly Edges _edges = new Edges();
        readonly Vertices _vertices = new Vertices();

        /// <summary>A body of the given numbers of faces, edges and vertices, numbered in that order from 1.</summary>
        public Body(string name, int faceCount, int edgeCount, int vertexCount)
        {
            Name = name;
            Visible = true;
            PersistentId = Guid.NewGuid().ToByteArray();
            int id = 0;
            for (int i = 0; i < faceCount; i++) _faces.Add(new Face(++id));
            for (int i = 0; i < edgeCount; i++) _edges.Add(new Edge(++id));
            for (int i = 0; i < vertexCount; i++) _vertices.Add(new Vertex(++id));
        }

        public string Name { get; private set; }
        public bool Visible { get; set; }
        public Array PersistentId { get; private set; }
        public object get_Faces(FeatureTopologyQueryTypeConstants QueryType) { return _faces; }
        public object get_Edges(FeatureTopologyQueryTypeConstants QueryType) { return _edges; }
        public object Vertices { get { return _vertices; } }
    }
}
