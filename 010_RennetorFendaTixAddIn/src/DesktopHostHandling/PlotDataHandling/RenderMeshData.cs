/*
 * Holds one mesh piece as a flat coordinate list and element index lists, with each element list
 * paired to a parallel list giving the domain id of every element; MeshPlotData merges several
 * such pieces. Each element setter replaces its whole list and tags all of its elements with one
 * domain id, while coordinates can be either replaced or appended.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class RenderMeshData
    {
        public List<double> Coordinates { get; private set; }
        public Dictionary<string, List<double>> Data { get; private set; }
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

        /// <summary>
        /// TimeCreated takes the local clock at construction; every list starts null until it is
        /// set.
        /// </summary>
        public RenderMeshData()
        {
            TimeCreated = DateTime.Now;
        }

        /// <summary>
        /// Copies the array into a new list on the first call and appends on later calls, so
        /// repeated calls build one growing list; SetCoordinates instead discards what was there.
        /// </summary>
        public void AddCoordinates(double[] coordinates)
        {
            if (Coordinates == null)
            {
                Coordinates = new List<double>(coordinates);
            }
            else
            {
                Coordinates.AddRange(coordinates);
            }
        }

        public void SetCoordinates(double[] coordinates)
        {
            Coordinates = new List<double>(coordinates);
        }

        /// <summary>
        /// Each edge takes two indices, so the entity count is edges.Length / 2 with integer
        /// division: 6 indices give 3 copies of domainId, and a stray seventh index gets none. Any
        /// earlier edges and their ids are replaced, not merged.
        /// </summary>
        public void SetEdges(int domainId, int[] edges)
        {
            Edges = new List<int>(edges);
            EdgesEntities = Enumerable.Repeat(domainId, edges.Length / 2).ToList();
        }

        /// <summary>
        /// Three indices per triangle: 9 indices give 3 entity entries of domainId.
        /// </summary>
        public void SetTriangleIndices(int domainId, int[] triangles)
        {
            Triangles = new List<int>(triangles);
            TrianglesEntities =  Enumerable.Repeat(domainId, triangles.Length / 3).ToList();
        }

        /// <summary>
        /// Four indices per quadrilateral: 8 indices give 2 entity entries.
        /// </summary>
        public void SetQuadIndices(int domainId, int[] quadrilaterals)
        {
            Quadrilaterals = new List<int>(quadrilaterals);
            QuadrilateralsEntities = Enumerable.Repeat(domainId, quadrilaterals.Length / 4).ToList();
        }

        /// <summary>
        /// Compares this piece against a merged MeshPlotData using the same size-then-coordinate
        /// checks as MeshPlotData.IsMeshesSame. Coordinates must be set before the call, since its
        /// Count is read directly.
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
