/*
 * Turns line-based plot data into Inventor client graphics in three forms: tubes, flat ribbons and
 * plain lines. Tube and ribbon plotting first split the segment list into chains that run between
 * end or junction nodes, then sweep geometry along each chain; tubes also place a sphere at every
 * such node. The generated mesh replaces the data set's Coordinates, Elements, Color values and
 * Normals, so it is built only while CreatedGraphicsObject is null. When that object is already
 * set, only the coloring and drawing steps run. Line plotting instead passes coordinates and
 * indices directly to graphics data sets, with table or uniform coloring.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using stdole;
using Inventor;
using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using System.Windows.Media.Media3D;
using System.Linq.Expressions;
using System.Drawing.Drawing2D;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
	internal partial class GraphicsHandler : IDisposable
	{
		#region TubePlot

		/// <summary>
		/// Elements holds pairs of node numbers, while Coordinates, "Radius" and "Color" hold one
		/// entry per node, addressed with the node number minus 1.
		/// </summary>
		internal void PlotTubeData(PlotDataSet plotDataSet, ColorTable colorTable, Document document)
		{
			if (plotDataSet.CreatedGraphicsObject == null)
			{
				var elements = plotDataSet.PlotData.Elements;
				// Adjacency lists are indexed directly by node number, so there are max+1 slots,
				// and slot 0 stays empty for 1-based input.
				int numberOfNodes = elements.Max() + 1;
				var nodeIndices = new List<List<int>>(numberOfNodes);

				for (int index = 0; index < numberOfNodes; index++)
				{
					nodeIndices.Add(new List<int>());
				}
				for (int i = 0; i < elements.Count; i += 2)
				{
					nodeIndices[elements[i]].Add(elements[i + 1]);
					nodeIndices[elements[i + 1]].Add(elements[i]);
				}

				// Nodes of degree 1 (open ends) or of degree 3 and more (junctions) bound a chain;
				// degree-2 nodes lie inside one, and degree-0 slots are unused. A closed loop made
				// only of degree-2 nodes therefore yields no tube.
				var isLeafNode = new bool[nodeIndices.Count];
				for (int i = 0; i < nodeIndices.Count; i++)
				{
					if (nodeIndices[i].Count != 2 && nodeIndices[i].Count != 0)
					{
						isLeafNode[i] = true;
					}
				}

				var tubes = new List<List<int>>();
				for (int i = 0; i < nodeIndices.Count; i++)
				{
					if (isLeafNode[i] && nodeIndices[i] != null && nodeIndices[i].Count > 0)
					{
						// Iterates a copy because reaching this same node at the end of a chain
						// removes an entry from its list. The Contains check skips neighbors
						// removed that way, so a chain is not traced twice.
						foreach (int index in nodeIndices[i].ToList())
						{
							if (!nodeIndices[i].Contains(index)) continue;
							var tube = new List<int>();
							tube.Add(i);

							int j = i;
							int tempIndex = index;

							// Walks through degree-2 nodes, each time taking the neighbor that is
							// not the node just left. Each visited list is emptied, so no later
							// pass can start inside this chain.
							while (!isLeafNode[tempIndex])
							{
								int tIndex = tempIndex;
								tube.Add(tIndex);

								if (nodeIndices[tIndex][0] == j)
								{
									tempIndex = nodeIndices[tIndex][1];
								}
								else
								{
									tempIndex = nodeIndices[tIndex][0];
								}

								nodeIndices[tIndex] = new List<int>();
								j = tIndex;
							}
							tube.Add(tempIndex);

							// Removes the back edge at the far end so the chain is not traced
							// again in reverse from that node. Example: segments 1-2, 2-3 and 3-4
							// give ends 1 and 4, one tube [1, 2, 3, 4], and an empty list at node
							// 4.
							nodeIndices[tempIndex].Remove(j);
							tubes.Add(tube);
						}
						// remove start node
						nodeIndices[i] = new List<int>();
					}
				}

				int numberOfTubeSegments = 0;
				int numberOfTriangles = 0;
				foreach (var tube in tubes)
				{
					numberOfTubeSegments += tube.Count;
					// Each segment between two rings gets 12 quads of two triangles; these totals
					// only size the lists below.
					numberOfTriangles += (tube.Count - 1) * 12 * 2;
				}

				var tubeCoordinates = new List<double>(12 * 3 * numberOfTubeSegments);
				var indices = new List<int>(3 * numberOfTriangles);
				var tubeNormals = new List<double>(12 * 3 * numberOfTubeSegments);
				var tubeColors = new List<double>(12 * numberOfTubeSegments);

				Point3D[] points = new Point3D[12];
				Vector3D[] normals = new Vector3D[12];

				Vector3D localZ = new Vector3D(0, 0, 1);
				double cAngle = 2.0 * Math.PI / 12;
				// Template ring: 12 unit points around the Z axis in the XY plane, with normals
				// equal to the points and therefore radial.
				for (int i = 0; i < 12; i++)
				{
					points[i].X = Math.Sin(cAngle * i);
					points[i].Y = Math.Cos(cAngle * i);
					points[i].Z = 0;

					normals[i].X = points[i].X;
					normals[i].Y = points[i].Y;
					normals[i].Z = points[i].Z;
				}

				Point3D[] rotatedPoints = new Point3D[12];
				Vector3D[] rotatedNormals = new Vector3D[12];

				Vector3D prevSegmentVector = new Vector3D(0.0, 0.0, 1.0);
				Vector3D segmentVector = new Vector3D();
				Vector3D rotationAxis = new Vector3D();
				double angle = 0.0;

				Transform3DGroup transformGroup = new Transform3DGroup();
				RotateTransform3D rotation = new RotateTransform3D();
				AxisAngleRotation3D axisRotation = new AxisAngleRotation3D();
				rotation.Rotation = axisRotation;
				transformGroup.Children.Add(rotation);

				var radii = plotDataSet.PlotData.Data["Radius"];
				var colors = plotDataSet.PlotData.Data["Color"];
				int iCnt = 1;

				var coordinates = plotDataSet.PlotData.Coordinates;
				foreach (var tube in tubes)
				{
					// Every tube restarts from the untransformed ring facing the Z axis.
					for (int i = 0; i < 12; i++)
					{
						rotatedPoints[i] = points[i];
						rotatedNormals[i] = normals[i];
					}
					prevSegmentVector = localZ;

					for (int i = 0; i < tube.Count; i++)
					{
						// At the first node the ring is turned from Z onto the first segment by
						// the full angle. AngleBetween returns degrees, which is the unit
						// AxisAngleRotation3D.Angle takes.
						if (i == 0)
						{
							segmentVector.X = coordinates[(tube[1] - 1) * 3] - coordinates[(tube[0] - 1) * 3];
							segmentVector.Y = coordinates[(tube[1] - 1) * 3 + 1] - coordinates[(tube[0] - 1) * 3 + 1];
							segmentVector.Z = coordinates[(tube[1] - 1) * 3 + 2] - coordinates[(tube[0] - 1) * 3 + 2];

							rotationAxis = Vector3D.CrossProduct(prevSegmentVector, segmentVector);
							angle = Vector3D.AngleBetween(prevSegmentVector, segmentVector);
						}
						else if ((i) < tube.Count - 1)
						{
							// At an interior node the ring is turned by half the bend, emitted,
							// and turned by the same half again after emission. The emitted ring
							// therefore lies on the bisecting plane, and the next ring starts
							// aligned with the outgoing segment.
							prevSegmentVector.X = segmentVector.X;
							prevSegmentVector.Y = segmentVector.Y;
							prevSegmentVector.Z = segmentVector.Z;

							segmentVector.X = coordinates[(tube[i + 1] - 1) * 3] - coordinates[(tube[i] - 1) * 3];
							segmentVector.Y = coordinates[(tube[i + 1] - 1) * 3 + 1] - coordinates[(tube[i] - 1) * 3 + 1];
							segmentVector.Z = coordinates[(tube[i + 1] - 1) * 3 + 2] - coordinates[(tube[i] - 1) * 3 + 2];

							rotationAxis = Vector3D.CrossProduct(prevSegmentVector, segmentVector);
							var tempAngle = Vector3D.AngleBetween(prevSegmentVector, segmentVector);
							angle = tempAngle / 2.0;
						}
						else if (tube.Count == 2)
						{
							// a one-segment tube is already aligned; a longer one ends with the second half of its last bend
							angle = 0.0;
						}
						// Opposite directions give a zero cross product, so the X axis is
						// substituted to keep the rotation axis defined.
						if (angle == 180.0 && rotationAxis.Length == 0.0)
						{
							rotationAxis.X = 1;
							rotationAxis.Y = 0;
							rotationAxis.Z = 0;
						}

						axisRotation.Axis = rotationAxis;
						axisRotation.Angle = angle;

						// Transform works in place, so the ring accumulates every rotation applied
						// along this tube. At the last node of a tube with more than two nodes, no
						// branch above runs, and the axis and angle from the previous step are
						// applied once more.
						transformGroup.Transform(rotatedPoints);
						transformGroup.Transform(rotatedNormals);

						foreach (var point in rotatedPoints)
						{
							// Ring points are scaled by the node's radius and AutomaticScale and
							// then moved to the node. Normals keep unit length, and every ring
							// vertex takes the node's color.
							tubeCoordinates.Add(point.X * radii[tube[i] - 1] * plotDataSet.AutomaticScale + coordinates[(tube[i] - 1) * 3]);
							tubeCoordinates.Add(point.Y * radii[tube[i] - 1] * plotDataSet.AutomaticScale + coordinates[(tube[i] - 1) * 3 + 1]);
							tubeCoordinates.Add(point.Z * radii[tube[i] - 1] * plotDataSet.AutomaticScale + coordinates[(tube[i] - 1) * 3 + 2]);
							tubeColors.Add(colors[tube[i] - 1]);
						}
						foreach (var normal in rotatedNormals)
						{
							tubeNormals.Add(normal.X);
							tubeNormals.Add(normal.Y);
							tubeNormals.Add(normal.Z);
						}

						if (i != 0 && i < tube.Count - 1)
						{
							transformGroup.Transform(rotatedPoints);
							transformGroup.Transform(rotatedNormals);
						}
					}

					// Joins consecutive rings with 1-based vertex numbers: one ring occupies
					// iCnt..iCnt+11 and the next iCnt+12..iCnt+23. The k loop makes 11 quads, and
					// the two triangles after it close the seam between the ring's last and first
					// vertex.
					for (int i = 0; i < tube.Count - 1; i++)
					{
						for (int k = 0; k < 11; k++)
						{
							indices.Add(iCnt + k);
							indices.Add(iCnt + k + 1);
							indices.Add(iCnt + k + 12);

							indices.Add(iCnt + k + 1);
							indices.Add(iCnt + k + 12 + 1);
							indices.Add(iCnt + k + 12);
						}
						indices.Add(iCnt + 12 - 1);
						indices.Add(iCnt);
						indices.Add(iCnt + 24 - 1);

						indices.Add(iCnt);
						indices.Add(iCnt + 12);
						indices.Add(iCnt + 24 - 1);

						iCnt += 12;
					}

					// Skips the last ring of the tube, which only served as the far side of the
					// final strip. Example: rings at 1, 13 and 25 leave iCnt at 25 after the loop
					// and 37 here, the first vertex of the next tube.
					iCnt += 12;
				}

				var numberOfCoordinates = tubeCoordinates.Count / 3;
				var templateSurface = m_templateSurfacesHandler.GetTemplateSurface(TemplateSurfaceType.Sphere);
				// Reciprocal of the first template vertex's distance from the origin; it scales
				// the sphere template to unit radius before the node radius is applied.
				double normalX = 1.0 / Math.Sqrt(Math.Pow(templateSurface.Coordinates[0], 2)
												 + Math.Pow(templateSurface.Coordinates[1], 2)
												 + Math.Pow(templateSurface.Coordinates[2], 2));

				var tubeIndices = new List<int>();
				var sphereCoordinates = new List<double>();
				var sphereNormals = new List<double>();
				var sphereColors = new List<double>();
				var sphereCoords = new double[3];

				// Starts at 1 because node numbers are 1-based; each end or junction node gets a
				// sphere with that node's radius and color.
				for (int i = 1; i < isLeafNode.Length; i++)
				{
					if (isLeafNode[i])
					{
						sphereCoords[0] = coordinates[(i - 1) * 3];
						sphereCoords[1] = coordinates[(i - 1) * 3 + 1];
						sphereCoords[2] = coordinates[(i - 1) * 3 + 2];

						// Sphere vertices follow all tube vertices, so template indices are
						// shifted by the tube vertex count plus the sphere vertices already added.
						var indexOffset = numberOfCoordinates + (sphereCoordinates.Count / 3);
						tubeIndices.AddRange(templateSurface.VerexIndices.Select((index) => index + indexOffset));

						for (int j = 0; j < templateSurface.Coordinates.Length / 3; j++)
						{
							sphereCoordinates.Add(templateSurface.Coordinates[j * 3] * normalX
												  * plotDataSet.AutomaticScale * radii[i - 1] + sphereCoords[0]);

							sphereCoordinates.Add(templateSurface.Coordinates[j * 3 + 1] * normalX
												  * plotDataSet.AutomaticScale * radii[i - 1] + sphereCoords[1]);

							sphereCoordinates.Add(templateSurface.Coordinates[j * 3 + 2] * normalX
												  * plotDataSet.AutomaticScale * radii[i - 1] + sphereCoords[2]);
						}

						sphereNormals.AddRange(templateSurface.Normals);

						for (int j = 0; j < templateSurface.Coordinates.Length / 3; j++)
						{
							sphereColors.Add(colors[i - 1]);
						}
					}
				}

				tubeCoordinates.AddRange(sphereCoordinates);
				tubeNormals.AddRange(sphereNormals);
				indices.AddRange(tubeIndices);
				tubeColors.AddRange(sphereColors);

				// The mesh overwrites the original line data, which is why it is built only while
				// CreatedGraphicsObject is null.
				plotDataSet.PlotData.Data["Color"] = tubeColors;
				plotDataSet.PlotData.Coordinates = tubeCoordinates;
				plotDataSet.PlotData.Elements = indices;
				(plotDataSet.PlotData as LinePlotData).Normals = tubeNormals;
			}

			List<byte> colorsBytes = null;
			// With a color table, per-vertex values are mapped through ColorRange after the
			// reverse and symmetric flags are applied. Otherwise UniformColor, which must have a
			// value here, supplies one RGB triple.
			if (colorTable != null)
			{
				colorTable.ReverseColorTable(plotDataSet.isReverseColorTable);
				colorTable.SymmetricColorTable(plotDataSet.isSymmetricColorTable);
				colorsBytes = colorTable.GetColors(plotDataSet.PlotData.Data["Color"].ToArray(), plotDataSet.ColorRange).ToList();
			}
			else
			{
				var tempColor = System.Drawing.Color.FromArgb(plotDataSet.UniformColor.Value);
				byte[] tempColors = { tempColor.R, tempColor.G, tempColor.B };
				colorsBytes = tempColors.ToList();
			}

			// The mesh goes into a new node of the current render mode's client graphics, and the
			// returned object marks the data set as built.
			ClientGraphics graphics = m_clientGraphics[m_currentRenderMode];
			var grNode = graphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
			plotDataSet.CreatedGraphicsObject = CreateTriangles(grNode, plotDataSet.PlotData.Elements.ToArray(), plotDataSet.PlotData.Coordinates.ToArray(),
																(plotDataSet.PlotData as LinePlotData).Normals.ToArray(), colorsBytes, null);
			var grDataSets = m_graphicsDataSets[m_currentRenderMode];
		}
		#endregion // TubePlot

		#region RibbonPlot
		/// <summary>
		/// Draws a flat strip along each chain; chains are found as in PlotTubeData, but no spheres
		/// are added.
		/// </summary>
		internal void PlotRibbonData(PlotDataSet plotDataSet, ColorTable colorTable, Document document)
		{
			if (plotDataSet.CreatedGraphicsObject == null)
			{
				var elements = plotDataSet.PlotData.Elements;
				int numberOfNodes = elements.Max() + 1;
				var nodeIndices = new List<List<int>>(numberOfNodes);

				for (int index = 0; index < numberOfNodes; index++)
				{
					nodeIndices.Add(new List<int>());
				}
				for (int i = 0; i < elements.Count; i += 2)
				{
					nodeIndices[elements[i]].Add(elements[i + 1]);
					nodeIndices[elements[i + 1]].Add(elements[i]);
				}

				var isLeafNode = new bool[nodeIndices.Count];
				for (int i = 0; i < nodeIndices.Count; i++)
				{
					if (nodeIndices[i].Count != 2 && nodeIndices[i].Count != 0)
					{
						isLeafNode[i] = true;
					}
				}

				var tubes = new List<List<int>>();
				for (int i = 0; i < nodeIndices.Count; i++)
				{
					if (isLeafNode[i] && nodeIndices[i] != null && nodeIndices[i].Count > 0)
					{
						foreach (int index in nodeIndices[i])
						{
							var tube = new List<int>();
							tube.Add(i);

							int j = i;
							int tempIndex = index;

							while (!isLeafNode[tempIndex])
							{
								int tIndex = tempIndex;
								tube.Add(tIndex);

								if (nodeIndices[tIndex][0] == j)
								{
									tempIndex = nodeIndices[tIndex][1];
								}
								else
								{
									tempIndex = nodeIndices[tIndex][0];
								}

								nodeIndices[tIndex] = new List<int>();
								j = tIndex;
							}
							tube.Add(tempIndex);

							nodeIndices[tempIndex].Remove(j);
							tubes.Add(tube);
						}
						// remove start node
						nodeIndices[i] = new List<int>();
					}
				}

				int numberOfTubeSegments = 0;
				int numberOfTriangles = 0;
				foreach (var tube in tubes)
				{
					numberOfTubeSegments += tube.Count;
					numberOfTriangles += (tube.Count - 1) * 2 * 2;
				}

				var tubeCoordinates = new List<double>(2 * 3 * numberOfTubeSegments);
				var indices = new List<int>(3 * numberOfTriangles);
				var tubeNormals = new List<double>(2 * 3 * numberOfTubeSegments);
				var tubeColors = new List<double>(2 * numberOfTubeSegments);

				var scalingFactors = new double[2];
				for (int i = 0; i < 2; i++)
				{
					// Factors -1 and +1 put the two strip edges on opposite sides of the node.
					scalingFactors[i] = 2 * i - 1;
				}


				var radii = plotDataSet.PlotData.Data["Radius"];
				var colors = plotDataSet.PlotData.Data["Color"];
				int iCnt = 1;
				var coordinates = plotDataSet.PlotData.Coordinates;
				foreach (var tube in tubes)
				{
					for (int i = 0; i < tube.Count; i++)
					{
						for (int j = 0; j < 2; j++)
						{
							// Matrix11..13 hold the components of a per-node vector. Each node
							// yields two vertices at plus and minus that vector, times radius and
							// AutomaticScale, from its position.
							tubeCoordinates.Add(plotDataSet.PlotData.Data["Matrix11"][tube[i] - 1] * radii[tube[i] - 1] * plotDataSet.AutomaticScale * scalingFactors[j] + coordinates[(tube[i] - 1) * 3]);
							tubeCoordinates.Add(plotDataSet.PlotData.Data["Matrix12"][tube[i] - 1] * radii[tube[i] - 1] * plotDataSet.AutomaticScale * scalingFactors[j] + coordinates[(tube[i] - 1) * 3 + 1]);
							tubeCoordinates.Add(plotDataSet.PlotData.Data["Matrix13"][tube[i] - 1] * radii[tube[i] - 1] * plotDataSet.AutomaticScale * scalingFactors[j] + coordinates[(tube[i] - 1) * 3 + 2]);
							tubeColors.Add(colors[tube[i] - 1]);
						}
					}

					// Vertex pairs (iCnt, iCnt+1) and (iCnt+2, iCnt+3) form one quad of two
					// triangles; the k loop runs once. Example: a three-node chain has vertices
					// 1..6 and triangles (1,2,3), (2,4,3), (3,4,5) and (4,6,5).
					for (int i = 0; i < tube.Count - 1; i++)
					{
						for (int k = 0; k < 1; k++)
						{
							indices.Add(iCnt + k);
							indices.Add(iCnt + k + 1);
							indices.Add(iCnt + k + 2);

							indices.Add(iCnt + k + 1);
							indices.Add(iCnt + k + 2 + 1);
							indices.Add(iCnt + k + 2);
						}
						iCnt = iCnt + 2;
					}
					// Skips the chain's last vertex pair so the next chain starts on its own
					// vertices.
					iCnt = iCnt + 2;
				}

				plotDataSet.PlotData.Data["Color"] = tubeColors;
				plotDataSet.PlotData.Coordinates = tubeCoordinates;
				plotDataSet.PlotData.Elements = indices;
				(plotDataSet.PlotData as LinePlotData).Normals = tubeNormals;
			}

			List<byte> colorsBytes = null;
			if (colorTable != null)
			{
				colorTable.ReverseColorTable(plotDataSet.isReverseColorTable);
				colorTable.SymmetricColorTable(plotDataSet.isSymmetricColorTable);
				colorsBytes = colorTable.GetColors(plotDataSet.PlotData.Data["Color"].ToArray(), plotDataSet.ColorRange).ToList();
			}
			else
			{
				var tempColor = System.Drawing.Color.FromArgb(plotDataSet.UniformColor.Value);
				byte[] tempColors = { tempColor.R, tempColor.G, tempColor.B };
				colorsBytes = tempColors.ToList();
			}

			ClientGraphics graphics = m_clientGraphics[m_currentRenderMode];
			var grNode = graphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
			// Ribbon normals stay empty, and CreateTriangles receives null in their place.
			plotDataSet.CreatedGraphicsObject = CreateTriangles(grNode, plotDataSet.PlotData.Elements.ToArray(), plotDataSet.PlotData.Coordinates.ToArray(),
																null, colorsBytes, null);
		}
		#endregion // RibbonPlot

		/// <summary>
		/// Draws line data as is, without building new geometry. Both graphics targets default to
		/// those of the current render mode, non-line data returns at once, and any exception is
		/// shown in a message box rather than rethrown.
		/// </summary>
		internal void PlotLineData(PlotDataSet plotDataSet, ColorTable colorTable, Document document, ClientGraphics clientGraphics = null,
				GraphicsDataSets graphicsDataSets = null)
		{
			var coordinateSet = default(GraphicsCoordinateSet);
			var graphicsNode = default(GraphicsNode);
			try
			{
				LinePlotData lineData = plotDataSet.PlotData as LinePlotData;

				if (lineData == null) return;
				
				// Only a true Selectable is copied over; false leaves the line data's own value.
				if (plotDataSet.Selectable) lineData.Selectable = plotDataSet.Selectable;

				if (clientGraphics == null) clientGraphics = m_clientGraphics[m_currentRenderMode];
				
				if (graphicsDataSets == null) graphicsDataSets = m_graphicsDataSets[m_currentRenderMode];

				var coordinates = lineData.Coordinates;
				var elements = lineData.Elements;
				bool useIndicies = lineData.UseIndicies;
				var colors = new List<double>();
				// Per-vertex values come from "Color", otherwise from "IsoLevel", otherwise the
				// list stays empty.
				if (lineData.Data.ContainsKey("Color"))
				{
					colors = lineData.Data["Color"];
				}
				else if (lineData.Data.ContainsKey("IsoLevel"))
				{
					colors = lineData.Data["IsoLevel"];
				}

				coordinateSet = graphicsDataSets.CreateCoordinateSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
				graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
				graphicsNode.Selectable = lineData.Selectable;
				graphicsNode.DisplayName = lineData.DisplayName;

				// add to current selectable entities
				if (lineData.RennetorLabel != null && lineData.Selectable)
				{
					// Maps the label to this node id, replacing any earlier entry with the same
					// label.
					m_selectionHandler.CurrentSelectableEntities[lineData.RennetorLabel] = graphicsNode.Id;
				}

				// The interop expects coordinates as ref double[] and indices as ref int[]
				double[] coordinateArray = coordinates.ToArray();
				coordinateSet.PutCoordinates(ref coordinateArray);

				GraphicsIndexSet indexSet = null;
				// The index set is created in every branch, even when strips are drawn without it.
				indexSet = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
				int[] indexArray = elements.ToArray();
				indexSet.PutIndices(ref indexArray);

				object lineNode = null;
				if (colorTable != null)
				{
					var colorSet = graphicsDataSets.CreateColorSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);

					colorTable.ReverseColorTable(plotDataSet.isReverseColorTable);
					colorTable.SymmetricColorTable(plotDataSet.isSymmetricColorTable);
					// Without ColorRange the color set is created but left empty before drawing.
					if (plotDataSet.ColorRange != null)
					{
						byte[] colorArray = colorTable.GetColors(colors.ToArray(), plotDataSet.ColorRange);
						colorSet.PutColors(ref colorArray);
					}

					// Table-colored lines are always drawn with indices enabled.
					lineNode = DrawIndexedLines(graphicsNode, coordinateSet, indexSet, colorSet, true);
				}
				else
				{
					GraphicsColorSet colorSet = null;
					if (plotDataSet.UniformColor.HasValue)
					{
						var tempColor = System.Drawing.Color.FromArgb(plotDataSet.UniformColor.Value);
						byte[] tempColors = { tempColor.R, tempColor.G, tempColor.B };
						colorSet = graphicsDataSets.CreateColorSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
						colorSet.PutColors(ref tempColors);
					}

					// Strip drawing receives StripLengths instead of the index set; otherwise
					// UseIndicies is passed through to the indexed drawing.
					if (lineData.IsLineStrips)
					{
						lineNode = DrawStripLines(graphicsNode, coordinateSet, colorSet, lineData.StripLengths);
					}
					else
					{
						lineNode = DrawIndexedLines(graphicsNode, coordinateSet, indexSet, colorSet, useIndicies);
					}
				}
				// CreatedGraphicsObject is set only when drawing returned an object.
				if (lineNode != null) plotDataSet.CreatedGraphicsObject = lineNode;

			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
		}
	}
}
