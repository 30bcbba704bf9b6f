/*
 * Bridges the host's render events to Inventor client graphics: scene tags are mapped to render
 * modes, geometry and mesh data are turned into plot data sets and plotted, and an interactive cut
 * line with its cut plane is drawn into the Results graphics. The state for the interactive
 * graphics lives in one InteractiveFeature value, and the ids of everything it creates are kept in
 * ClientGraphicsHandler.ResultInteractionIDs so the next line draw can delete them. The cut point
 * needs its fraction set before the line points arrive, and the line must be drawn before the
 * plane, because the plane is added to the node the line creates. Subscribers to
 * ReattachPostInteraction are notified after these draws and after a Results scene connects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using Inventor;
using Rennetor.FendaTix.AddIn;
using System.Drawing;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Path = System.IO.Path;
using ToolTip = System.Windows.Forms.ToolTip;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
	partial class GraphicsHandler : IDisposable
	{
		internal enum RennetorRenderStyles
		{
			GeometrySelections=0
		}
		/// <summary>
		/// Keys for the per-mode client graphics and data set dictionaries; Draw is also what
		/// SceneTagToRenderMode returns for an unrecognised tag.
		/// </summary>
		public enum RenderMode
		{
			Geom,
			Mesh,
			Results,
			Draw
		}

		/// <summary>
		/// Normals set used for rendering data elements 
		/// </summary>
		public class NormalsSet
		{
			/// <summary>
			/// Graphics normal set. Contains the trio of normal values of specific coordinates (of GraphicsCoordinateSet). X,Y,Z
			/// </summary>
			public GraphicsNormalSet GraphicsNormalSet { get; private set; }
			/// <summary>
			/// Indices to coordinates and normals. Together form specific normal value on specific coordinate(point) on the model.
			/// Youa have a list of indices - concatenated mapping for each element - for example 0,1,2,2,1,3 for a 2D mesh 2 triangles.
			/// Last four numbers is for the square element, starts at element 3 in the coordinates system (0,1,2).
			/// Last is the upper left corner, second to last upper right, then lower left, then lower right. In other words the mapping of each of the 4 coordinates in the oordinate system.
			/// In addition, we have normal index set, which contains indexs of the normals in the set.
			/// In case of data, it could be the same or different than the coordinates index set. Binded to nodes usually. -But not for example for results in 2D axial symmetry model.
			/// </summary>
			public GraphicsIndexSet GraphicsNormalsIndexSet { get; private set; }
			/// <summary>
			/// Normal set of binding. Per face, by cell(element) or per point(nodes)
			/// </summary>
			public NormalBindingEnum NormalBinding { get; private set; }
			/// <summary>
			/// C'tor
			/// </summary>
			public NormalsSet(GraphicsNormalSet graphicsNormalSet, GraphicsIndexSet graphicsIndexSet, NormalBindingEnum normalBinding = NormalBindingEnum.kNodeNormalBinding)
			{
				GraphicsNormalSet = graphicsNormalSet;
				GraphicsNormalsIndexSet = graphicsIndexSet;
				NormalBinding = normalBinding;
			}
		}
		/// <summary>
		/// Static, so one dictionary is shared by every GraphicsHandler instance.
		/// </summary>
		public static Dictionary<RenderMode, DateTime> LastPlotCreations = new Dictionary<RenderMode, DateTime>();

		public delegate void ReattachPostInteractionHandler();
		/// <summary>
		/// The accessors forward to the br delegate, which this class invokes directly after
		/// drawing interaction graphics or connecting a Results scene.
		/// </summary>
		public event ReattachPostInteractionHandler ReattachPostInteraction
		{
			add { br += value; }
			remove { br -= value; }
		}
		/// <summary>
		/// If a line has been drawn and redraw is allowed, the line is rebuilt, and the plane too
		/// if one was drawn; otherwise subscribers are only notified. Each Draw method notifies
		/// subscribers itself, so they hear about every redraw either way.
		/// </summary>
		private void RedrawnInteractionGraphicsEvent()
		{
			if (m_interactiveFeature.allowRedraw && m_interactiveFeature.drawLine)
			{
				DrawInteractiveLine();
				if (m_interactiveFeature.drawPlane)
				{
					DrawInteractivePlane();
				}
				
			}
			else
			{
				if(br!=null)
				br();
			}
		}

		private void InteractivePointsCalled(double[,] pointData)
		{
		}

		/// <summary>
		/// lineData holds x, y, z in rows and the start and end points in columns. Three scaled
		/// points are built: start, the cut point at cutLineFraction along the line, and end. For
		/// example, start (0,0,0), end (10,0,0), fraction 0.25 and scalingFactor 100 give a cut
		/// point of (10*0.25 + 0*0.75)*100 = 250 on x.
		/// </summary>
		private void InteractiveLinePointsCalled(double[,] lineData)
		{
			m_interactiveFeature.lineCoords = new double[9];
			m_interactiveFeature.lineCoords[0] = lineData[0, 0]*scalingFactor;
			m_interactiveFeature.lineCoords[1] = lineData[1, 0]*scalingFactor;
			m_interactiveFeature.lineCoords[2] = lineData[2, 0]*scalingFactor;
			m_interactiveFeature.lineCoords[3] = (lineData[0, 1]*m_interactiveFeature.cutLineFraction +
			                                      lineData[0, 0]*(1.0 - m_interactiveFeature.cutLineFraction))*
			                                     scalingFactor;
			m_interactiveFeature.lineCoords[4] = (lineData[1, 1]*m_interactiveFeature.cutLineFraction +
			                                      lineData[1, 0]*(1.0 - m_interactiveFeature.cutLineFraction))*
			                                     scalingFactor;
			m_interactiveFeature.lineCoords[5] = (lineData[2, 1]*m_interactiveFeature.cutLineFraction +
			                                      lineData[2, 0]*(1.0 - m_interactiveFeature.cutLineFraction))*
			                                     scalingFactor;
			m_interactiveFeature.lineCoords[6] = lineData[0, 1] * scalingFactor;
			m_interactiveFeature.lineCoords[7] = lineData[1, 1] * scalingFactor;
			m_interactiveFeature.lineCoords[8] = lineData[2, 1] * scalingFactor;
			// Lets RedrawnInteractionGraphicsEvent rebuild the line on later redraws.
			m_interactiveFeature.allowRedraw = true;
			DrawInteractiveLine();
		}


		private void DrawInteractiveLine()
		{
			try
			{
				// Inventor index sets are 1-based, so {1,2} is the start-to-cut-point segment and
				// {2,3} is the cut-point-to-end segment.
				var dList = new[] {1, 2, 2, 3}.ToList();
				ClientGraphics clientGraphics = m_clientGraphics[RenderMode.Results];
				GraphicsDataSets graphicsDataSets = m_graphicsDataSets[RenderMode.Results];
				m_interactiveFeature.drawLine = true;
				// Removes the previous line and plane objects by id. Node ids live in the client
				// graphics and set ids live in the data sets, so a lookup in the wrong collection
				// is expected to fail and is ignored.
				foreach (int defineInteractionId in ClientGraphicsHandler.ResultInteractionIDs)
				{
					try
					{
						clientGraphics.ItemById[defineInteractionId].Delete();

					}
					catch (Exception)
					{
					}
					try
					{
						graphicsDataSets.ItemById[defineInteractionId].Delete();

					}
					catch (Exception)
					{
					}
					
				}
				// After this, the list holds only the ids created below and by
				// DrawInteractivePlane.
				ClientGraphicsHandler.ResultInteractionIDs.Clear();
				// Each new object's id is recorded so that the next call can delete it.
				int id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsCoordinateSet coordSet = graphicsDataSets.CreateCoordinateSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				// The plane drawn later is added to this node, so DrawInteractivePlane depends on
				// this method having run first.
				m_interactiveFeature.interactivePostGraphicsNode = clientGraphics.AddNode(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsIndexSet indexSet1 =
					graphicsDataSets.CreateIndexSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsIndexSet indexSet2 =
					graphicsDataSets.CreateIndexSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsColorSet colorSet =
					graphicsDataSets.CreateColorSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				coordSet.PutCoordinates(ref m_interactiveFeature.lineCoords);
				int[] firstIndices = dList.GetRange(0, 2).ToArray();
				indexSet1.PutIndices(ref firstIndices);
				int[] secondIndices = dList.GetRange(2, 2).ToArray();
				indexSet2.PutIndices(ref secondIndices);
				// There are three bytes per vertex, and the colour array has the same length as
				// lineCoords (9), so each of the three vertices is coloured red. The segment index
				// sets are reused as colour index sets.
				byte[] source = {255, 0, 0};
				var colorByteArray = new byte[m_interactiveFeature.lineCoords.Length];
				for (int i = 0; i < m_interactiveFeature.lineCoords.Length/3; i++)
				{
					Array.Copy(source, 0, colorByteArray, i*3, 3);
				}
				colorSet.PutColors(ref colorByteArray);
				// The first segment is drawn solid and the second, set further below, as a short
				// dashed line; both have weight 2 and show through the model.
				m_interactiveFeature.cutLine1stPoint = m_interactiveFeature.interactivePostGraphicsNode.AddLineGraphics();
				m_interactiveFeature.cutLine1stPoint.CoordinateSet = coordSet;
				m_interactiveFeature.cutLine1stPoint.CoordinateIndexSet = indexSet1;
				m_interactiveFeature.cutLine1stPoint.ColorSet = colorSet;
				m_interactiveFeature.cutLine1stPoint.ColorIndexSet = indexSet1;
				m_interactiveFeature.cutLine1stPoint.ColorBinding = ColorBindingEnum.kPerVertexColorBinding;
				m_interactiveFeature.cutLine1stPoint.BurnThrough = true;
				m_interactiveFeature.cutLine1stPoint.LineWeight = 2;
				m_interactiveFeature.cutLine2ndPoint = m_interactiveFeature.interactivePostGraphicsNode.AddLineGraphics();
				m_interactiveFeature.cutLine2ndPoint.CoordinateSet = coordSet;
				m_interactiveFeature.cutLine2ndPoint.CoordinateIndexSet = indexSet2;
				m_interactiveFeature.cutLine2ndPoint.ColorSet = colorSet;
				m_interactiveFeature.cutLine2ndPoint.ColorIndexSet = indexSet2;
				m_interactiveFeature.cutLine2ndPoint.ColorBinding = ColorBindingEnum.kPerVertexColorBinding;
				m_interactiveFeature.cutLine2ndPoint.BurnThrough = true;
				m_interactiveFeature.cutLine2ndPoint.LineWeight = 2;
				m_interactiveFeature.cutLine2ndPoint.LineType = LineTypeEnum.kShortDashLine;
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsIndexSet indexSet =
					graphicsDataSets.CreateIndexSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				// Round markers go on vertices 1 and 3, which are the start and end points but not
				// the cut point, and the depth priority keeps them drawn above the lines.
				int[] pointIndices = new[] {1, 3};
				indexSet.PutIndices(ref pointIndices);
				m_interactiveFeature.cutLinePoints = m_interactiveFeature.interactivePostGraphicsNode.AddPointGraphics();
				m_interactiveFeature.cutLinePoints.CoordinateIndexSet = indexSet;
				m_interactiveFeature.cutLinePoints.PointRenderStyle = PointRenderStyleEnum.kRoundPointRenderStyle;
				m_interactiveFeature.cutLinePoints.DepthPriority = 10;
				m_interactiveFeature.cutLinePoints.CoordinateSet = coordSet;
				m_interactiveFeature.cutLinePoints.BurnThrough = true;
				m_inventorApplication.ActiveView.Update();
				if (br!=null)
					br();

			}
			catch (Exception e)
			{
				// Failures are logged and not rethrown, so a partly built line may remain.
				LogHandler.LogException(e);
			}
		}

		/// <summary>
		/// Only stores the fraction; it takes effect at the next InteractiveLinePointsCalled. Clear
		/// resets it to 1.0, which puts the cut point on the end point.
		/// </summary>
		private void InteractiveLineSolidFractionCalled(double solidFraction)
		{
			m_interactiveFeature.cutLineFraction = solidFraction;
		}


		/// <summary>
		/// Only entry 1 of each list is read, and lists with fewer than two entries throw here
		/// outside any try. The 2xN index array is flattened column by column and shifted to
		/// 1-based, so columns (0,1),(1,2) become 1,2,2,3. The 3xN vertex array becomes x,y,z
		/// triples multiplied by scalingFactor.
		/// </summary>
		private void FillPlotInteractiveCalled(string objectType, string plotID, string groups, List<int[,]> dataElementIndices, List<double[,]> dataVerticesGroup)
		{
			m_interactiveFeature.planeIndices = new int[dataElementIndices[1].Length];
			int k = 0;
			for (int i = 0; i < dataElementIndices[1].Length/2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					m_interactiveFeature.planeIndices[k] = dataElementIndices[1][j, i] + 1;
					k++;
				}
			}
			m_interactiveFeature.planeVertices = new double[dataVerticesGroup[1].Length];
			k = 0;
			for ( int i = 0; i < dataVerticesGroup[1].Length / 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					m_interactiveFeature.planeVertices[k] = dataVerticesGroup[1][j, i] * scalingFactor;
					k++;
				}
			}
			DrawInteractivePlane();
		}

		/// <summary>
		/// Adds a green line primitive to the interaction node built by DrawInteractiveLine, using
		/// planeVertices and planeIndices. If that node is missing, the failure is logged. The new
		/// set ids join ResultInteractionIDs, and the primitive sits on the node, so both are
		/// removed at the next line draw.
		/// </summary>
		private void DrawInteractivePlane()
		{
			try
			{
				m_interactiveFeature.drawPlane = true;
				m_interactiveFeature.cutPlane = m_interactiveFeature.interactivePostGraphicsNode.AddLineGraphics();
				ClientGraphics clientGraphics = m_clientGraphics[RenderMode.Results];
				GraphicsDataSets graphicsDataSets = m_graphicsDataSets[RenderMode.Results];
				int id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsCoordinateSet coordSet = graphicsDataSets.CreateCoordinateSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsColorSet colorSet = graphicsDataSets.CreateColorSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				GraphicsIndexSet indexSet = graphicsDataSets.CreateIndexSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				id = this.ClientGraphicsHandler.GetFreeGraphicsDataSetId;
				coordSet = graphicsDataSets.CreateCoordinateSet(id);
				ClientGraphicsHandler.ResultInteractionIDs.Add(id);
				coordSet.PutCoordinates(ref m_interactiveFeature.planeVertices);
				indexSet.PutIndices(ref m_interactiveFeature.planeIndices);
				byte[] colorArray = {0, 255, 0};
				colorSet.PutColors(ref colorArray);
				m_interactiveFeature.cutPlane.ColorSet = colorSet;
				m_interactiveFeature.cutPlane.CoordinateSet = coordSet;
				m_interactiveFeature.cutPlane.ColorBinding = ColorBindingEnum.kPerFaceColorBinding;
				m_interactiveFeature.cutPlane.BurnThrough = true;
				m_interactiveFeature.cutPlane.LineWeight = 2;
				m_interactiveFeature.cutPlane.CoordinateIndexSet = indexSet;
				m_inventorApplication.ActiveView.Update();
				if (br != null)
					br();
			}
			catch (Exception e)
			{
				LogHandler.LogException(e);
			}
		}

		/// <summary>
		/// Deletes the four primitives and resets the fraction, then clears the flags so
		/// RedrawnInteractionGraphicsEvent will only notify subscribers. The node and data sets
		/// stay until DrawInteractiveLine next deletes them by id.
		/// </summary>
		private void InteractiveClearCalled()
		{
			try
			{
				m_interactiveFeature.Clear();
				m_interactiveFeature.allowRedraw = false;
				m_interactiveFeature.drawLine = false;
				m_interactiveFeature.drawPlane = false;
				m_inventorApplication.ActiveView.Update();
			}
			catch (Exception e)
			{
			}
		}


		public Control ControlForInvoking { get; set; }

		/// <summary>
		/// Creates event delegates and attaches them to the events
		/// </summary>
		private void AttachRenderEvents()
		{
			// Each slot is assigned rather than added to, so calling this again replaces the
			// handlers instead of stacking them. The two lambdas turn parameterless clear requests
			// into mode-specific Clear calls.
			RenderEvents.RenderMeshCollectionCommited = this.RenderMeshCollectionCommited;
			RenderEvents.NewRenderGeomCalled = NewRenderGeom;
			RenderEvents.SetOverlayMarkerCalled = SetOverlayMarkerCalled;
			RenderEvents.ClearSceneCalled = this.ClearScene;
			RenderEvents.FillPlotCalled = this.FillPlotCallled;
			RenderEvents.ClearAllCalled = this.ClearAll;
			RenderEvents.ClearMeshCalled = () => Clear(RenderMode.Mesh);
			RenderEvents.ClearPlotCalled = () => Clear(RenderMode.Results);
			RenderEvents.SetColorTableCalled = this.StoreColorDataInPlotDataSet;
			RenderEvents.SetTitleCalled = this.PlotTitle;
			RenderEvents.ConnectSceneCalled = this.ConnectScene;
			RenderEvents.InteractiveClearCalled = this.InteractiveClearCalled;
			RenderEvents.InteractivePointsCalled = this.InteractivePointsCalled;
			RenderEvents.InteractiveLinePointsCalled = this.InteractiveLinePointsCalled;
			RenderEvents.InteractiveLineSolidFractionCalled = this.InteractiveLineSolidFractionCalled;
			RenderEvents.FillPlotInteractiveCalled = this.FillPlotInteractiveCalled;

			RenderEvents.ReverseColorTableCalled = this.SetReverseColorTable;
			RenderEvents.SymmetrizeColorTableCalled = this.SetSymmetrizeColorTable;
			RenderEvents.ShowMeshWireFrameCalled = this.ShowMeshWireFrame;
			RenderEvents.ShowMeshFacesCalled = this.SetShowMeshFaces;
			RenderEvents.ShowLegendCalled = this.SetShowLegend;
			RenderEvents.SetSolidColorCalled = this.SetColor;
			RenderEvents.SetColorRangeCalled = this.SetColorRange;
			RenderEvents.SetMeshColorSourceCalled = this.SetMeshColorSource;
			RenderEvents.SetWireFrameColorCalled = this.SetWireFrameColor;
			RenderEvents.SetDataRangeCalled = this.SetDataRange;
			RenderEvents.SetIsoLevelsCalled = this.SetIsoLevels;
			RenderEvents.EnableAutomaticRangeCalled = this.EnableAutomaticRange;
			RenderEvents.SetAutomaticScaleCalled = this.SetAutomaticScale;
			RenderEvents.SetCometTailScaleCalled = this.SetCometTailScale;
			RenderEvents.SetArrowBaseCalled = this.SetArrowBase;
			RenderEvents.SetArrowScalingTypeCalled = this.SetArrowScalingType;
			RenderEvents.SetArrowLogRangeCalled = this.SetArrowLogRange;
		}

		private void SetOverlayMarkerCalled(string iconFilePath, int height, int width, int[] imageData, int dpi)
		{
			// The icons directory is looked up once and cached for later calls.
			if (m_iconsDirectory == null)
			{
				m_iconsDirectory = new DirectoryInfo(ResourceHandler.IconsFolder);
			}
			// iconFilePath is used as a search pattern, so several files can match, and each one
			// adds an image at the origin. Each bitmap is disposed once it has been added.
			foreach (var iconFile in m_iconsDirectory.GetFiles(iconFilePath)) 
			{
				using (var bmp = new Bitmap(iconFile.FullName)) 
				{
					AddImagePointGraphics(bmp, 0, 0, 0, new byte[3]);
				}
			}
		}

		/// <summary>
		/// Everything up to and including the first underscore is dropped before matching, so
		/// "abc_post_3d" becomes "post_3d" and maps to Results. A tag with no underscore gives
		/// IndexOf -1, which removes nothing, so "geom3d" matches as is. Unknown tags, and a null
		/// tag (whose exception is logged), give Draw.
		/// </summary>
		public static RenderMode SceneTagToRenderMode(string sceneTag)
		{
			var renderMode = RenderMode.Draw;
			try
			{
				// Searches for the index of the first "_" and removes the substring infront.
				// removing the prefix.
				switch (sceneTag.Remove(0, sceneTag.IndexOf("_", StringComparison.InvariantCulture) + 1))
				{
					case "mesh_3d":
						renderMode = RenderMode.Mesh;
						break;
					case "geom3d":
						renderMode = RenderMode.Geom;
						break;
					case "post_3d":
						renderMode = RenderMode.Results;
						break;
					case "draw_3d":
						renderMode = RenderMode.Draw;
						break;
				}
			}
			catch (Exception ex)
			{
				LogHandler.LogException(ex);
			}
			return renderMode;
		}


		/// <summary> Connects the inventor renderer to the RENNETOR 3d view
		/// </summary>
		private void ConnectScene(string sceneTag)
		{
			// Only Results scenes notify subscribers, which lets post interaction be reattached
			// after the results graphics are rebuilt.
			var mode = SceneTagToRenderMode(sceneTag);
			this.UpdateGraphics(mode);
			m_inventorApplication.ActiveView.Update();
			if (mode == RenderMode.Results)
			{
				if (br != null)
					br();
			}
		}
		/// <summary>
		/// Only Results graphics are cleared here; for the other modes this does nothing.
		/// </summary>
		private void ClearScene(string sceneTag)
		{
			var mode = SceneTagToRenderMode(sceneTag);
			switch (mode)
			{
				case RenderMode.Results:
					Clear(RenderMode.Results);
					break;
				case RenderMode.Geom:
				case RenderMode.Mesh:
				case RenderMode.Draw:
					// assume the geometry will be cleared elsewhere
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}


		/// <summary>
		/// The plot data is filled in stages (maps, identities, domains) before MapEntities links
		/// them. The scale factor is refreshed before the line data sets are plotted. The data is
		/// stored as CurrentGeomPlotData before PlotGeometry draws into the Geom client graphics.
		/// </summary>
		private void NewRenderGeom(string label, double[] points, List<double[]> edgeVertexes, List<double[]> triangleVertexes, List<int[]> triangleIndices, List<double[]> sheetNormals,
		List<int> pointMap, List<int> edgeMap, List<int> boundaryMap, List<int> domainMap,
		List<int> edgeIdentities, List<int> triangleIdentities,
		Dictionary<int, List<int>> pointDomainGeomIdentities, Dictionary<int, List<int>> curvesDomainGeomIdentities, Dictionary<int, List<int>> sheetsDomainGeomIdentities, Dictionary<int, List<int>> solidsAdjacentSheets)
		{
			try
			{
				GeomPlotData geomPlotData = new GeomPlotData(label, points, edgeVertexes, triangleVertexes, triangleIndices, sheetNormals);
				geomPlotData.SetMaps(pointMap, domainMap, edgeMap, boundaryMap);
				geomPlotData.SetIdentities(pointMap, triangleIdentities, edgeIdentities);
				geomPlotData.SetDomains(pointDomainGeomIdentities, curvesDomainGeomIdentities, sheetsDomainGeomIdentities, solidsAdjacentSheets);
				geomPlotData.MapEntities();
				this.UpdateScaleFactor();
				var plotDataSets = new List<PlotDataSet>();
				plotDataSets.AddRange(geomPlotData.CreateLinePlotDataSets(true, true));
				Plot(plotDataSets, RenderMode.Geom);
				this.CurrentGeomPlotData = geomPlotData;

				this.PlotGeometry(ClientGraphicsHandler.GetClientGraphics(RenderMode.Geom), false, true);
				m_inventorApplication.ActiveView.Update();
			}
			catch (Exception ex)
			{
				LogHandler.LogException(ex);
			}
		}
		/// <summary>
		/// The length unit string is parsed with invariant culture, and the scale becomes 100 times
		/// its value, so "0.1" gives 10. A value that fails to parse, or any exception, falls back
		/// to 100. The result is also mirrored into OneWindowAddin.M_CurrentScaleFactor.
		/// </summary>
		public void UpdateScaleFactor()
		{
			try
			{
				string lengthUnit = CsCommands.GetLengthUnitValue();
				double unitChoice = 1.0;
				if (double.TryParse(lengthUnit, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out unitChoice))
				{
					this.SetScaleFactor(100.0 * unitChoice);
					OneWindowAddin.M_CurrentScaleFactor = 100.0 * unitChoice;
				}
				else
				{
					this.SetScaleFactor(100.0);
					OneWindowAddin.M_CurrentScaleFactor = 100.0;
				}
			}
			catch (Exception E)
			{
				this.SetScaleFactor(100.0);
				OneWindowAddin.M_CurrentScaleFactor = 100.0;
			}
		}


		/// <summary>
		/// draw up mesh
		/// </summary>
		private void RenderMeshCollectionCommited(List<RenderMeshData> renderMeshDatas)
		{
			try
			{
				// All mesh pieces go into a single Mesh3D plot data set and are plotted in Mesh
				// mode. The current selection is then highlighted again if a selection handler
				// exists.
				MeshPlotData meshPlotData = new MeshPlotData(renderMeshDatas);
				var plotDataSets = new List<PlotDataSet>();
				plotDataSets.Add(new PlotDataSet(meshPlotData, PlotDataSet.Representations.Mesh,PlotDataSet.PlotTypes.Mesh3D, "", "", "", null));
				Plot(plotDataSets, RenderMode.Mesh);
				m_inventorApplication.ActiveView.Update();
				if(m_selectionHandler!=null)
					m_selectionHandler.HighlightSelected(0,null,false,-1,true);
			}
			catch (Exception ex)
			{
				LogHandler.LogException(ex);
			}
		}

		/// <summary>
		/// Converts the raw host arrays into plot data sets and passes them to FillPlotCalled,
		/// spelled with two l's; exceptions are not caught here.
		/// </summary>
		private void FillPlotCallled(string objectType, string plotID, string groups, string[] dataTypes, List<double[][]> data, List<double[, ]> dataBounds, double[, ] dataSetBounds, List<Int32[, ]> dataElementIndices, List<double[, ]> dataVerticesGroup, List<Int32[]> normalsIndexmap, List<Single[, ]> normalsGroups)
		{
			var plotDataSets = PlotDataSet.CreatePlotDataSets(objectType, plotID, groups, dataTypes, data, dataBounds, dataSetBounds, dataElementIndices, dataVerticesGroup, normalsIndexmap, normalsGroups);
			this.FillPlotCalled(plotDataSets);
		}
    }

    /// <summary>
    /// Being a struct, it is copied on assignment, so changes made through a copy do not reach the
    /// stored value.
    /// </summary>
    struct InteractiveFeature
    {
        public GraphicsNode interactivePostGraphicsNode;
        public PointGraphics cutLinePoints;
        public LineGraphics cutLine1stPoint;
        public LineGraphics cutLine2ndPoint;
        public LineGraphics cutPlane;
        /// <summary>
        /// Fraction of length of the post cut line. This value will position the 3D cut point in for the plane.
        /// </summary>
        public double cutLineFraction;
        /// <summary>
        /// Nine scaled values: the x,y,z of the start, cut and end points, in that order.
        /// </summary>
        public double[] lineCoords;
        /// <summary>
        /// 1-based index pairs, one pair per plane line segment.
        /// </summary>
        public int[] planeIndices;
        /// <summary>
        /// Scaled x,y,z triples for the plane's vertices.
        /// </summary>
        public double[] planeVertices;
        /// <summary>
        /// Set by DrawInteractiveLine; drawPlane is set by DrawInteractivePlane and allowRedraw by
        /// InteractiveLinePointsCalled, and InteractiveClearCalled clears all three.
        /// </summary>
        public bool drawLine;
        public bool drawPlane;
        public bool allowRedraw;
        /// <summary>
        /// Each delete has its own try so one failure does not stop the others. Before the first
        /// Clear or fraction message, cutLineFraction defaults to 0.0, which places the cut point
        /// on the start point.
        /// </summary>
        public void Clear()
        {
            try { if (cutLine1stPoint != null) cutLine1stPoint.Delete(); } catch (Exception) { }
            try { if (cutLine2ndPoint != null) cutLine2ndPoint.Delete(); } catch (Exception) { }
            try { if (cutPlane != null) cutPlane.Delete(); } catch (Exception) { }
            try { if (cutLinePoints != null) cutLinePoints.Delete(); } catch (Exception) { }
            cutLineFraction = 1.0;
        }
    }
}
