/*
 * Merges one or more RenderMeshData pieces into a single mesh whose element index lists all refer
 * to one shared coordinate list, and regroups the merged elements by the entity id each element
 * carries. The constructor appends each piece's coordinates and shifts that piece's edge, triangle
 * and quadrilateral indices by the number of points already collected. Each entity list runs
 * parallel to its element list, so the per-entity methods pair the i-th entity id with the i-th
 * slice of element indices. IsMeshesSame checks list sizes and then coordinate values against
 * another merged mesh.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class MeshPlotData : IPlotData
    {
        /// <summary>
        /// Flat triples of point coordinates: point k occupies indices 3k to 3k+2, which is why
        /// point counts are taken as Count / 3.
        /// </summary>
        public List<double> Coordinates { get; set; }
        public Dictionary<string, List<double>> Data { get; set; }
        public List<int> Elements { get; set; }
        public List<double> Size { get; private set; }
        public List<double> Color { get; private set; }
        public List<int> Vertexes { get; private set; }
        public List<int> Triangles { get; private set; }
        public List<int> Edges { get; private set; }
        public List<int> Quadrilaterals { get; private set; }
        public List<int> Tetrahedrons { get; private set; }
        public List<int> Pyramids { get; private set; }
        public List<int> Prisms { get; private set; }
        public List<int> Hexahedrals { get; private set; }
        public List<int> VertexesEntities { get; private set; }
        public List<int> TrianglesEntities { get; private set; }
        public List<int> EdgesEntities { get; private set; } 
        public List<int> QuadrilateralsEntities { get; private set; }
        public List<int> TetrahedronsEntities { get; private set; }
        public List<int> PyramidsEntities { get; private set; }
        public List<int> PrismsEntities { get; private set; }
        public List<int> HexahedralsEntities { get; private set; }
        public DateTime TimeCreated { get; private set; }

        public bool IsRenderMesh
        {
            get { return m_isRenderMesh; }
            private set { m_isRenderMesh = value; }
        }

        private CultureInfo cultureInformation = new CultureInfo("en-US");

        private bool m_isRenderMesh;

        /// <summary>
        /// Edge, triangle and quadrilateral lists and their entity lists stay null unless at least
        /// one input piece has them; the other element kinds are not filled here. An empty input
        /// list yields an empty Coordinates list and null element lists.
        /// </summary>
        public MeshPlotData(List<RenderMeshData> renderMeshDatas)
        {
            IsRenderMesh = true;
            Coordinates = new List<double>();
            foreach (var renderMeshData in renderMeshDatas)
            {
                // The offset is read before this piece's coordinates are appended at the end of
                // the loop body. Example: if the first piece held 4 points (12 values), an edge
                // 0–1 of the second piece is stored as 4–5.
                int currentCoordinatesNumber = Coordinates.Count / 3;
                int indexOffset = currentCoordinatesNumber;
                if (renderMeshData.Edges != null)
                {
                    if (Edges == null)
                    {
                        Edges = new List<int>();
                    }

                    if (EdgesEntities == null)
                    {
                        EdgesEntities = new List<int>();
                    }

                    // Entity ids are appended together with the shifted indices, so entry i of
                    // EdgesEntities keeps describing the i-th edge, made of indices 2i and 2i+1,
                    // in the merged list.
                    Edges.AddRange(renderMeshData.Edges.Select(index => index + indexOffset));
                    EdgesEntities.AddRange(renderMeshData.EdgesEntities);
                }

                if (renderMeshData.Triangles != null)
                {
                    if (Triangles == null)
                    {
                        Triangles = new List<int>();
                    }

                    if (TrianglesEntities == null)
                    {
                        TrianglesEntities = new List<int>();
                    }

                    Triangles.AddRange(renderMeshData.Triangles.Select(index => index + indexOffset));
                    TrianglesEntities.AddRange(renderMeshData.TrianglesEntities);
                }

                if (renderMeshData.Quadrilaterals != null)
                {
                    if (Quadrilaterals == null)
                    {
                        Quadrilaterals = new List<int>();
                    }

                    if (QuadrilateralsEntities == null)
                    {
                        QuadrilateralsEntities = new List<int>();
                    }

                    Quadrilaterals.AddRange(renderMeshData.Quadrilaterals.Select(index => index + indexOffset));
                    QuadrilateralsEntities.AddRange(renderMeshData.QuadrilateralsEntities);
                }

                // Appended last so the next piece's offset counts this piece's points.
                Coordinates.AddRange(renderMeshData.Coordinates);
            }
        }

        /// <summary>
        /// Groups edge index pairs by entity id; the i-th entity owns Edges[2i] and Edges[2i+1].
        /// Example: EdgesEntities [7, 7, 9] with Edges [0,1, 1,2, 5,6] gives {7: [0,1,1,2], 9:
        /// [5,6]}. Returns an empty dictionary when EdgesEntities is null.
        /// </summary>
        public Dictionary<int, List<int>> GetEdgesPerEntities()
        {
            Dictionary<int, List<int>> edgesPerEntities = new Dictionary<int, List<int>>();
            for (int i = 0; i < (EdgesEntities?.Count ?? 0); i++)
            {
                int entityId = EdgesEntities[i];
                if (!edgesPerEntities.ContainsKey(entityId))
                {
                    edgesPerEntities.Add(entityId, new List<int>());
                }
                edgesPerEntities[entityId].AddRange(Edges.GetRange(i * 2, 2));
            }

            return edgesPerEntities;
        }

        /// <summary>
        /// Maps each entity id to one vertex index; when several vertices share an entity id, each
        /// later one overwrites the earlier, so only the last is kept. Returns an empty dictionary
        /// when VertexesEntities is null.
        /// </summary>
        public Dictionary<int, int> GetPointPerEntity()
        {
            Dictionary<int, int> pointsPerEntity = new Dictionary<int, int>();
            for (int i = 0; i < (VertexesEntities?.Count ?? 0); i++)
            {
                int entityId = VertexesEntities[i];
                pointsPerEntity[entityId] = Vertexes[i];
            }

            return pointsPerEntity;
        }

        /// <summary>
        /// Same grouping as GetEdgesPerEntities with three indices per triangle: the i-th entity
        /// owns Triangles[3i] to Triangles[3i+2]. TrianglesEntities must be non-null here, since
        /// its Count is read directly.
        /// </summary>
        public Dictionary<int, List<int>> GetTrianglesPerEntity()
        {
            Dictionary<int, List<int>> trianglesPerEntities = new Dictionary<int, List<int>>();
            for (int i = 0; i < TrianglesEntities.Count; i++)
            {
                int entityId = TrianglesEntities[i];
                if (!trianglesPerEntities.ContainsKey(entityId))
                {
                    trianglesPerEntities.Add(entityId, new List<int>());
                }
                trianglesPerEntities[entityId].AddRange(Triangles.GetRange(i * 3, 3));
            }

            return trianglesPerEntities;
        }

        /// <summary>
        /// Cheap checks come first: the sizes of the coordinate, edge, vertex and both entity
        /// lists, with a null list counted as size 0. Only then are coordinate values compared one
        /// by one. Triangle and quadrilateral lists are not part of the comparison.
        /// </summary>
        public bool IsMeshesSame(MeshPlotData meshPlotData)
        {
            if (Coordinates.Count != meshPlotData.Coordinates.Count)
            {
                return false;
            }

            if ((Edges?.Count ?? 0) != (meshPlotData.Edges?.Count ?? 0))
            {
                return false;
            }

            if ((Vertexes?.Count ?? 0) != (meshPlotData.Vertexes?.Count ?? 0))
            {
                return false;
            }

            if ((EdgesEntities?.Count ?? 0) != (meshPlotData.EdgesEntities?.Count ?? 0))
            {
                return false;
            }

            if ((VertexesEntities?.Count ?? 0) != (meshPlotData.VertexesEntities?.Count ?? 0))
            {
                return false;
            }

            // Exact double equality: coordinates that differ only by rounding make the meshes
            // count as different.
            for (int i = 0; i < Coordinates.Count; i++)
            {
                if (Coordinates[i] != meshPlotData.Coordinates[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
