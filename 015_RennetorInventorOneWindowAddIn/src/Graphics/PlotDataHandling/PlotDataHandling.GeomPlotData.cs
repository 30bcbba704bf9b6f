/*
 * Builds renderable geometry for one labelled model from flat coordinate arrays: points become one
 * cross-style point set, edges become line sets coloured 65 and triangles become triangle sets
 * coloured 165. After construction, callers pass index maps, identities and domain dictionaries
 * through the three setters. MapEntities then uses BoundaryMap, EdgeMap and PointMap to stamp
 * one-based labels and display names onto faces, edges and points, so SetMaps must come first. The
 * Create methods wrap the stored plot data into PlotDataSet objects, either one set per face or
 * edge or joined into one. CreateBodiesTrianglePlotDataSets merges faces per solid using
 * SolidsToSheetDomainGeomIdentities and DomainMap.
 */
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Inventor;
using System;
using System.Collections.Generic;
using System.Linq;
using Rennetor.InventorOneWindowAddIn.Common;

namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
	class GeomPlotData
	{
		public string Label { get; private set; }
		public PointPlotData Points { get; private set; }
		public List<LinePlotData> Edges { get; private set; }
		public List<TrianglePlotData> Faces { get; private set; }
		public List<int> PointIdentities { get; private set; }
		public List<int> FaceIdentities { get; private set; }
		public List<int> EdgeEntities { get; private set; }
		public List<int> PointMap { get; private set; }
		public List<int> DomainMap { get; private set; }
		public List<int> EdgeMap { get; private set; }
		public List<int> BoundaryMap { get; private set; }

		/// <summary>
		/// Each dictionary is keyed by an int and lists related geometry identities. They start
		/// empty, so CreateBodiesTrianglePlotDataSets returns an empty list if SetDomains was never
		/// called.
		/// </summary>
		public Dictionary<int, List<int>> PointDomainGeomIdentities = new Dictionary<int, List<int>>();
		public Dictionary<int, List<int>> CurvesDomainGeomIdentities = new Dictionary<int, List<int>>();
		public Dictionary<int, List<int>> SheetsDomainGeomIdentities = new Dictionary<int, List<int>>();
		public Dictionary<int, List<int>> SolidsToSheetDomainGeomIdentities = new Dictionary<int, List<int>>();

		/// <summary>
		/// Single-block constructor: each non-null array yields at most one plot object. A null
		/// array leaves the matching property null, and the Create methods then add nothing for it.
		/// </summary>
		public GeomPlotData(string label, double[] points, double[] edgeCoordinates, int[] edgeIndices, double[] triangleVertexes, int[] triangleIndices, double[] normals = null)
		{
			Label = label;
			if (points != null)
			{
				Points = new PointPlotData(points, null, PointRenderStyleEnum.kCrossPointRenderStyle);
			}
			if (edgeCoordinates != null)
			{
				// There is one colour value per coordinate component. For 4 points (12 doubles), n
				// is 4 and the RGB list holds 12 copies of 65.
				int n = edgeCoordinates.Length / 3;
				List<double> red = new List<double>(n * 3);
				red.AddRange(Enumerable.Repeat(65d, n * 3));
				// edgeIndices are kept as Elements, but the line set is flagged with UseIndicies
				// false.
				Edges = new List<LinePlotData> { new LinePlotData(edgeCoordinates, edgeIndices, new Dictionary<string, List<double>>() { { "RGB", red } }) { UseIndicies = false } };

			}
			if (triangleVertexes != null)
			{
				int n = triangleVertexes.Length / 3;
				List<double> green = new List<double>(n * 3);
				green.AddRange(Enumerable.Repeat(165d, n * 3));
				Faces = new List<TrianglePlotData>
				{
					new TrianglePlotData(triangleVertexes,triangleIndices,null,null, NormalBindingEnum.kPerVertexNormalBinding, new Dictionary<string,List<double>>(){{"RGB", green}})
				};
			}
		}

		/// <summary>
		/// Per-entity constructor: each array in edgeCoordinates becomes its own LinePlotData and
		/// each triangle array its own TrianglePlotData. List position i therefore matches Edges[i]
		/// or Faces[i], which MapEntities and CreateBodiesTrianglePlotDataSets index by.
		/// triangleIndicies and sheetNormals need at least as many entries as triangleVertexes, or
		/// the indexing below throws.
		/// </summary>
		public GeomPlotData(string label, double[] points, List<double[]> edgeCoordinates, List<double[]> triangleVertexes, List<int[]> triangleIndicies, List<double[]> sheetNormals)
		{
			Label = label;

			if (points != null)
			{
				Points = new PointPlotData(points, null, PointRenderStyleEnum.kCrossPointRenderStyle);
			}

			if (edgeCoordinates != null)
			{
				Edges = new List<LinePlotData>();
				foreach (double[] edgeCoordinateArray in edgeCoordinates)
				{
					int n = edgeCoordinateArray.Length / 3;
					List<double> red = new List<double>(n * 3);
					red.AddRange(Enumerable.Repeat(65d, n * 3));
					var linePlotdataIndices = Enumerable.Range(1, n / 3);
					Edges.Add(new LinePlotData(edgeCoordinateArray, linePlotdataIndices, new Dictionary<string, List<double>>() { { "RGB", red } }) { UseIndicies = false });
				}
			}
			if (triangleVertexes != null)
			{
				Faces = new List<TrianglePlotData>();

				for (int i = 0; i < triangleVertexes.Count; i++)
				{
					IEnumerable<double> vertexes = triangleVertexes[i];

					// Shifts every triangle index up by one, so 0,1,2 becomes 1,2,3.
					IEnumerable<int> indexes = triangleIndicies[i].Select(index => index + 1);

					double[] normal = sheetNormals[i];

					int n = triangleVertexes[i].Length / 3;
					List<double> green = new List<double>(n * 3);
					green.AddRange(Enumerable.Repeat(165d, 3));
					Faces.Add(
					new TrianglePlotData(vertexes, indexes, null, null, NormalBindingEnum.kPerFaceNormalBinding, new Dictionary<string, List<double>>() { { "RGB", green } })
					);

				}
			}
		}

		/// <summary>
		/// Stores the given list references as they are. MapEntities reads BoundaryMap, EdgeMap and
		/// PointMap whenever Faces, Edges or Points exist, and CreateBodiesTrianglePlotDataSets
		/// reads DomainMap.
		/// </summary>
		public void SetMaps(List<int> pointMap, List<int> domainMap, List<int> edgeMap, List<int> boundaryMap)
		{
			PointMap = pointMap;
			DomainMap = domainMap;
			EdgeMap = edgeMap;
			BoundaryMap = boundaryMap;
		}

		public void SetIdentities(List<int> pointIdentities, List<int> faceIdentities, List<int> edgeIdentities)
		{
			PointIdentities = pointIdentities;
			FaceIdentities = faceIdentities;
			EdgeEntities = edgeIdentities;
		}

		/// <summary>
		/// Replaces the initial empty dictionaries. The values of solidsAdjacentSheets are later
		/// used as indices into Faces.
		/// </summary>
		public void SetDomains(Dictionary<int, List<int>> pointDomainGeomIdentities, Dictionary<int, List<int>> curvesDomainGeomIdentities, Dictionary<int, List<int>> sheetsDomainGeomIdentities, Dictionary<int, List<int>> solidsAdjacentSheets)
		{
			PointDomainGeomIdentities = pointDomainGeomIdentities;
			CurvesDomainGeomIdentities = curvesDomainGeomIdentities;
			SheetsDomainGeomIdentities = sheetsDomainGeomIdentities;
			SolidsToSheetDomainGeomIdentities = solidsAdjacentSheets;
		}

		/// <summary>
		/// Labels are applied only where a map's length equals the count of the matching entities;
		/// otherwise that group is skipped without notice. Each map entry is shifted by one, so
		/// BoundaryMap[i] = 4 gives Faces[i] the suffix 5.
		/// </summary>
		public void MapEntities()
		{
			if (Faces != null && BoundaryMap.Count == Faces.Count)
			{
				for (int i = 0; i < Faces.Count; i++)
				{
					int boundaryMapIndex = BoundaryMap[i] + 1;
					Faces[i].RennetorLabel = Common.Utils.GetRennetorLabel(EntityType.Face) + boundaryMapIndex;
					Faces[i].DisplayName = Common.Utils.GetEntityIdentifierString(EntityType.Face) + boundaryMapIndex;
				}
			}

			if (Edges != null && EdgeMap.Count == Edges.Count)
			{
				for (int i = 0; i < Edges.Count; i++)
				{
					int edgeIndex = EdgeMap[i] + 1;
					Edges[i].RennetorLabel = Common.Utils.GetRennetorLabel(EntityType.Edge) + edgeIndex;
					Edges[i].DisplayName = Common.Utils.GetEntityIdentifierString(EntityType.Edge) + edgeIndex;
				}
			}

			// Points are counted as coordinate triples. For example, 9 doubles mean 3 points,
			// which need a PointMap of length 3.
			if (Points != null && PointMap.Count == Points.Coordinates.Count / 3)
			{
				Points.DisplayNames = new string[PointMap.Count];
				Points.RennetorLabels = new string[PointMap.Count];
				for (int i = 0; i < PointMap.Count; i++)
				{
					int vertexIndex = PointMap[i] + 1;

					Points.RennetorLabels[i] = Rennetor.InventorOneWindowAddIn.Common.Utils.GetRennetorLabel(EntityType.Point) + vertexIndex;
					Points.DisplayNames[i] = Rennetor.InventorOneWindowAddIn.Common.Utils.GetEntityIdentifierString(EntityType.Point) + vertexIndex;
				}
			}
		}



		/// <summary>
		/// Default output: the point set first, then every edge and every face as separate data
		/// sets.
		/// </summary>
		internal List<PlotDataSet> CreatePlotDataSets()
		{
			List<PlotDataSet> dataSets = new List<PlotDataSet>();

			dataSets.AddRange(CreatePointPlotDataSets());
			dataSets.AddRange(CreateLinePlotDataSets(joinEdges: false));
			dataSets.AddRange(CreateTrianglePlotDataSets(joinFaces: false));
			return dataSets;
		}

		internal List<PlotDataSet> CreatePointPlotDataSets()
		{
			List<PlotDataSet> dataSets = new List<PlotDataSet>();

			if (Points != null)
			{
				dataSets.Add(
					new PlotDataSet(Points, PlotDataSet.Representations.Points)
				);
			}
			return dataSets;
		}

		/// <summary>
		/// With joinEdges, all edges are concatenated into one LinePlotData. With useStrips,
		/// StripLengths records each edge's point count; edges of 6 and 9 doubles give [2, 3].
		/// </summary>
		internal List<PlotDataSet> CreateLinePlotDataSets(bool joinEdges = false, bool useStrips = false)
		{
			List<PlotDataSet> dataSets = new List<PlotDataSet>();

			if (Edges != null)
			{
				if (!joinEdges)
				{
					dataSets.AddRange(Edges.Select(edges => new PlotDataSet(edges, PlotDataSet.Representations.Lines, selectionName: "RenderGeomEdges")));
				}
				else
				{
					List<double> coordinates = new List<double>();
					List<double> data = new List<double>();
					List<int> transitions = new List<int>();
					foreach (LinePlotData edges in Edges)
					{
						coordinates.AddRange(edges.Coordinates);
						// Each edge must carry an "RGB" entry in Data, which both constructors
						// set.
						data.AddRange(edges.Data["RGB"]);
						if (useStrips)
						{
							transitions.Add(edges.Coordinates.Count / 3);
						}
					}
					// The joined set has no elements, and UseIndicies is false.
					LinePlotData joinedEdges = new LinePlotData(coordinates: coordinates, indicies: Enumerable.Empty<int>(),
						data: new Dictionary<string, List<double>>() { { "RGB", data } }) { UseIndicies = false, IsLineStrips = useStrips, StripLengths = transitions };
					dataSets.Add(new PlotDataSet(joinedEdges, PlotDataSet.Representations.Lines, selectionName: "RenderGeomEdges"));
				}
			}

			return dataSets;
		}

		internal List<PlotDataSet> CreateTrianglePlotDataSets(bool joinFaces = false)
		{

			List<PlotDataSet> dataSets = new List<PlotDataSet>();

			if (Faces != null)
			{
				if (!joinFaces)
				{
					dataSets.AddRange(Faces.Select(faces => new PlotDataSet(faces, PlotDataSet.Representations.TriangleData, selectionName: "RenderGeomFaces")));
				}
				else
				{
					List<TrianglePlotData> joinedTriangles = new List<TrianglePlotData>();

					List<double> coordinates = new List<double>();
					List<int> elements = new List<int>();
					foreach (TrianglePlotData faces in Faces)
					{
						// Offsets each face's indices past the vertices already collected. After a
						// first face with 4 vertices, nprev is 4, and index 1 of the second face
						// becomes 5.
						int nprev = coordinates.Count / 3;
						coordinates.AddRange(faces.Coordinates);
						elements.AddRange(faces.Elements.Select(index => index + nprev));
					}
					int n = coordinates.Count / 3;
					List<double> green = new List<double>(n * 3);
					green.AddRange(Enumerable.Repeat(165d, n * 3));
					joinedTriangles.Add(
					new TrianglePlotData(coordinates, elements, null, null, NormalBindingEnum.kPerFaceNormalBinding, new Dictionary<string, List<double>>() { { "RGB", green } })
					);
					dataSets.AddRange(joinedTriangles.Select(bodyFaces => new PlotDataSet(bodyFaces, PlotDataSet.Representations.TriangleData, selectionName: "RenderGeomBody")));
				}

			}
			return dataSets;
		}


		/// <summary>
		/// Builds one joined triangle set per solid key. Keys index DomainMap and values index
		/// Faces, so an out-of-range entry throws. The display name and label carry DomainMap[key]
		/// + 1.
		/// </summary>
		internal List<PlotDataSet> CreateBodiesTrianglePlotDataSets()
		{
			List<PlotDataSet> dataSets = new List<PlotDataSet>();

			List<TrianglePlotData> joinedTriangles = new List<TrianglePlotData>();

			foreach (var pairs in SolidsToSheetDomainGeomIdentities)
			{
				List<double> coordinates = new List<double>();
				List<int> elements = new List<int>();
				int domainIndex = DomainMap[pairs.Key] + 1;
				foreach (int index in pairs.Value)
				{
					int nprev = coordinates.Count / 3;
					coordinates.AddRange(Faces[index].Coordinates);
					elements.AddRange(Faces[index].Elements.Select(elementIndex => elementIndex + nprev));
				}
				int n = coordinates.Count / 3;
				List<double> green = new List<double>(n * 3);
				green.AddRange(Enumerable.Repeat(165d, n * 3));
				joinedTriangles.Add(
					new TrianglePlotData(coordinates, elements, null, null, NormalBindingEnum.kPerFaceNormalBinding, new Dictionary<string, List<double>>() { { "RGB", green } })
					{ DisplayName = Common.Utils.GetEntityIdentifierString(EntityType.Domain) + domainIndex, RennetorLabel = Common.Utils.GetRennetorLabel(EntityType.Domain) + domainIndex });
			}

			dataSets.AddRange(joinedTriangles.Select(bodyFaces => new PlotDataSet(bodyFaces, PlotDataSet.Representations.TriangleData, selectionName: "RenderGeomBody")));
			return dataSets;
		}
	}
}
