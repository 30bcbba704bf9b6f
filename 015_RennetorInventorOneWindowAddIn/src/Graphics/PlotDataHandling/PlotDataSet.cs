using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Inventor;

namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
    /// <summary>
    /// This class holds all the information about a data set that is plotted in Inventor. In addition,
    /// it typically holds the RENNETOR plot data points as well.
    /// </summary>
    /// 
    internal class PlotDataSet
    {
        #region Enums

        public enum PlotSources
        {
            // ReSharper disable once InconsistentNaming
            PlotExport,
            PlotDataFile,
        }


        public enum PlotTypes
        {
            // ReSharper disable once InconsistentNaming
            NotSpecified,
            
            Arrow3D,
            Comet3D, 
            Contour3D,
            Contour3D_TriangleData,
            CoordSys3D,
            Edge3D, 
            Edge3DTube,
            Edge3DRibbon,
            MaxMin3D,
            Mesh3D,
            Mesh3D_TriangleData,
            Mesh3D_Lines,
            Mesh3D_Points,
            Interactive,
            Isosurface,
            IsosurfaceInteractive,
            Principal3D,
            Sphere3D,
            Slice,
            Surface3D,
            Volume3D
        }


        /// <summary>
        /// Representation type describes how the plot data is formatted.
        /// </summary>
        public enum Representations
        {
            TriangleData,
            Vectors,
            Lines,
            Scalars,
            Mesh,
            Points
        }


       

        #endregion Enums


        #region Properties

        /// <summary>
        /// The plot data
        /// </summary>
        /// <value>The plot data.</value>
        public IPlotData PlotData { get; private set; }

        /// <summary>
        /// The plot file
        /// </summary>
        /// <value>The plot file.</value>
        public string PlotFile { get; private set; }

        /// <summary>
        /// The plot feature id 
        /// </summary>
        /// <value>The plot feature id.</value>
        public string PlotFeatureId { get; private set; }

        /// <summary>
        /// Specifies the plot type.
        /// </summary>
        /// <value>The plot type.</value>
        public PlotTypes PlotType { get; private set; }

        /// <summary>
        /// Specifies the plot representation. 
        /// </summary>
        /// <value>The representation.</value>
        public Representations Representation { get; private set; }


        /// <summary>
        /// Specifies the plot source, currently either Model exchange or File exchange.
        /// </summary>
        /// <value>The plot source.</value>
        public PlotSources PlotSource { get; private set; }


        /// <summary>
        /// The name of the color table.
        /// <remarks>
        /// If empty, a single color is used in the visualization.
        /// </remarks>
        /// </summary>
        /// <value>The name of the color table.</value>
        public string ColorTableName { get; set; }

        /// <summary>
        /// Specifies the range to which values are mapped on the color table. If set to NULL,
        /// the range from DataRange is used instead.
        /// </summary>
        /// <value>The range of the color.</value>
        public double[] ColorRange { get; set; }

       
        public double[] DataRange { get; set; }

        /// <summary>
        /// A plain text description of the plot set, e.g. "Surface". 
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; private set; }



        /// <summary>
        /// For convenience when removing plots. This is an unknown type and can hold different kind of graphics objects.
        /// </summary>
        /// <value>The created graphics object.</value>
        public object CreatedGraphicsObject { get; set; }


        /// <summary>
        /// True if the object should be selectable. 
        /// </summary>
        /// <value><c>true</c> if this instance is selectable; otherwise, <c>false</c>.</value>
        public bool Selectable { get; set; }


        /// <summary>
        /// This controls the graphics object label that appears in the Browser.
        /// </summary>
        /// <value>The label.</value>
        public string Label { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is reverse color table.
        /// </summary>
        /// <value><c>true</c> if this instance is reverse color table; otherwise, <c>false</c>.</value>
        public bool isReverseColorTable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is symmetric color table.
        /// </summary>
        /// <value><c>true</c> if this instance is symmetric color table; otherwise, <c>false</c>.</value>
        public bool isSymmetricColorTable { get; set; }

        /// <summary>
        /// Gets or sets the color intervals.
        /// </summary>
        /// <value>The color intervals.</value>
        public double[,] ColorIntervals { get; set; }

        /// <summary>
        /// Gets or sets the iso levels
        /// </summary>
        /// <value>The Iso Levels</value>
        public double[] IsoLevels { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is continuos.
        /// </summary>
        /// <value><c>true</c> if this instance is continuos; otherwise, <c>false</c>.</value>
        public bool isContinuos { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Inventor legend should be displayed or not.
        /// </summary>
        /// <value><c>true</c> if show legend; otherwise, <c>false</c>.</value>
        public bool ShowLegend { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is color set.
        /// </summary>
        /// <value><c>true</c> if this instance is color set; otherwise, <c>false</c>.</value>
        public bool isColorSet { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the amount of data (the numbers) on a surface is 
        /// sufficient to fill out the full color range. 
        /// </summary>
        /// <value><c>true</c> if automatic color range; otherwise, <c>false</c>.</value>
        public bool AutomaticColorRange { get; set; }

        /// <summary>
        /// When true, the full data range is used.
        /// </summary>
        /// <value><c>true</c> if automatic data range; otherwise, <c>false</c>.</value>
        public bool AutomaticDataRange { get; set; }

        /// <summary>
        /// True if the plot is based on a Mesh in RENNETOR. 
        /// </summary>
        /// <value><c>true</c> if RENNETOR mesh plot; otherwise, <c>false</c>.</value>
        public bool MeshPlot { get; set; }

        /// <summary>
        /// Specifies that this is a solution data plot and that the data types Ex, Ey, Ez, Sx, Sy, Sz, Vx, Vy and Vz, should
        /// be present.
        /// </summary>
        /// <value>The data types.</value>
        public string[] DataTypes { get; set; }

        /// <summary>
        /// For mesh plots. If true, the edges must be split into two lines as we 
        /// can only have one normal per edge. 
        /// </summary>
        /// <value><c>true</c> if this instance is edges split; otherwise, <c>false</c>.</value>
        public bool ReIndexedTriangles { get; set; }


        /// <summary>
        /// Uniform color specified on the RGB format 0xRRGGBB, or null if not uniform color.
        /// </summary>
        /// <value>The color set.</value>
        public int? UniformColor { get; set; }


        /// <summary>
        /// Automatic scale (for vector plots only)
        /// </summary>
        /// <value>The automatic scale.</value>
        public double AutomaticScale { get; set; }

        /// <summary>
        /// If true, skip this plot, for example if there is no data. 
        /// </summary>
        /// <value><c>true</c> if skip plot; otherwise, <c>false</c>.</value>
        public bool SkipPlot { get; set; }
        #endregion Properties


        /// <summary>
        /// Convenience method for the Graphics library. 
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="plotID">The plot identifier.</param>
        /// <param name="groups">The groups.</param>
        /// <param name="dataTypes">The data types.</param>
        /// <param name="data">The data.</param>
        /// <param name="dataBounds">The data bounds.</param>
        /// <param name="dataSetBounds">The data set bounds.</param>
        /// <param name="dataElementIndices">The data element indices.</param>
        /// <param name="dataVerticesGroup">The data vertices group.</param>
        /// <param name="normalsIndexMap">The normals index map.</param>
        /// <param name="normalsGroups">The normals groups.</param>
        /// <returns>List&lt;PlotDataSet&gt;.</returns>
        public static List<PlotDataSet> CreatePlotDataSets(string objectType, string plotID, string groups, string[] dataTypes, List<double[][]> data, List<double[,]> dataBounds, double[,] dataSetBounds,
            List<int[,]> dataElementIndices, List<double[,]> dataVerticesGroup, List<int[]> normalsIndexMap = null, List<float[,]> normalsGroups = null)
        {
            string gridType = objectType;
            var graphicsCache = new List<PlotDataSet>();

            int textureGroup = Convert.ToInt32(groups);

            double? selectColormax = null;
            double? selectColormin = null;

            for (int t = 0; t < textureGroup; t++)
            {
                objectType = gridType;
                var vertices = new List<double>(3 * dataVerticesGroup[t].GetLength(1));
                var tIndices = new List<int>(3 * dataElementIndices[t].GetLength(1));
                var groupData = new Dictionary<string, List<double>>();
                var groupDataBounds = new Dictionary<string, double[]>();
                var normals = (List<double>) null;
                var normalsIndices = (List<int>) null;
                var colorLimits = new[] {0.0,0.0};

                bool reindexedTriangles = false;

                for (int vert = 0; vert < dataVerticesGroup[t].GetLength(1); vert++)
                {
                    vertices.Add(dataVerticesGroup[t][0, vert]);
                    vertices.Add(dataVerticesGroup[t][1, vert]);
                    vertices.Add(dataVerticesGroup[t][2, vert]);
                }


                if (dataElementIndices[t].GetLength(0) == 3)
                {
                    if (objectType == "MGD_Edge3D") // double sided triangles needed since the normals cant be specified per edge!
                    {
                        tIndices = new List<int>(6 * dataElementIndices[t].GetLength(1));
                        for (int element = 0; element < dataElementIndices[t].GetLength(1); element++)
                        {
                            tIndices.Add(dataElementIndices[t][0, element] + 1);
                            tIndices.Add(dataElementIndices[t][1, element] + 1);
                            tIndices.Add(dataElementIndices[t][1, element] + 1);
                            tIndices.Add(dataElementIndices[t][2, element] + 1);
                            tIndices.Add(dataElementIndices[t][2, element] + 1);
                            tIndices.Add(dataElementIndices[t][0, element] + 1);
                        }
                        reindexedTriangles = true;
                    }
                    else
                    {
                        for (int element = 0; element < dataElementIndices[t].GetLength(1); element++)
                        {
                            tIndices.Add(dataElementIndices[t][0, element] + 1);
                            tIndices.Add(dataElementIndices[t][1, element] + 1);
                            tIndices.Add(dataElementIndices[t][2, element] + 1);
                        }
                    }

                    if (gridType == "MGD_Mesh3D")
                    {
                        objectType = "MGD_Mesh3D_TriangleData";
                    }

                    if (gridType == "MGD_Contour3D")
                    {
                        objectType = "MGD_Contour3D_TriangleData";
                    }
                }

                if (dataElementIndices[t].GetLength(0) == 2)
                {
                    for (int element = 0; element < dataElementIndices[t].GetLength(1); element++)
                    {
                        tIndices.Add(dataElementIndices[t][0, element] + 1);
                        tIndices.Add(dataElementIndices[t][1, element] + 1);
                    }

                    if (gridType == "MGD_Mesh3D")
                    {
                        objectType = "MGD_Mesh3D_Lines";
                    }
                }


                if (dataElementIndices[t].GetLength(0) == 1 && gridType == "MGD_Mesh3D")
                {
                    objectType = "MGD_Mesh3D_Points";
                }

              

                // handle the data here: 
                for (int dType = 0; dType < dataTypes.Length; dType++)
                {
                    string type = dataTypes[dType].ToString().Replace("MGD_", "");
                    // create a list of doubles and insert data into list
                    var temporaryData = new List<double>();
                    temporaryData.AddRange(data[t][dType]);

                    groupData.Add(type, temporaryData);

                    // insert Min and max values to 
                    var temporaryDataBounds = new List<double>();

                    for (int a = 0; a < dataBounds[t].GetLength(0); a++)
                    {
                        temporaryDataBounds.Add(dataBounds[t][a, dType]);
                    }

                    groupDataBounds.Add(type, temporaryDataBounds.ToArray());

                    // Inventor only interpolates colors - make sure that we get at least two distinct colores
                    if ((type.Equals("Color") || (type.Equals("IsoLevel") && !dataTypes.Contains("Color") && !dataTypes.Contains("MGD_Color"))))
                    {
                        double? lower = null;
                        double? upper = null;

                        for (int a = 0; a < dataBounds[t].GetLength(0); a++)
                        {
                            if (upper == null || dataBounds[t][a, dType] < upper)
                            {
                                upper = dataBounds[t][a, dType];
                            }

                            if (lower == null || dataBounds[t][a, dType] > lower)
                            {
                                lower = dataBounds[t][a, dType];
                            }
                        }

                        if (lower != null)
                        {
                            colorLimits = new[] { (double)upper, (double)lower };

                            if (selectColormax == null || upper < selectColormax)
                            {
                                selectColormax = upper;
                            }

                            if (selectColormin == null || lower > selectColormin)
                            {
                                selectColormin = lower;
                            }
                        }
                    }

                } // for dType



                var plotDataSet = new PlotDataSet(objectType, plotID, vertices, tIndices, dataSetBounds, normals,
                    normalsIndices, NormalBindingEnum.kPerVertexNormals, groupData, groupDataBounds, colorLimits, dataTypes);

                if (reindexedTriangles)
                {
                    plotDataSet.ReIndexedTriangles = true;
                }

                graphicsCache.Add(plotDataSet);
            }

            // Possibly join color limits
            if (selectColormin != null)
            {
                foreach (PlotDataSet plotData in graphicsCache)
                {
                    plotData.ColorRange = new[] { (double)selectColormax, (double)selectColormin };
                    plotData.DataRange = new[] { (double)selectColormax, (double)selectColormin };
                }
            }
            return graphicsCache;
        }





        readonly CultureInfo m_cultureInformation = new CultureInfo("en-US");


        /// <summary>
        /// Initializes a new instance of the <see cref="PlotDataSet"/> class from given data. 
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="plotID">The plot identifier.</param>
        /// <param name="coordinates">The coordinates.</param>
        /// <param name="indices">The indices.</param>
        /// <param name="dataSetBounds">The data set bounds.</param>
        /// <param name="normals">The normals.</param>
        /// <param name="normalsIndicies">The normals indicies.</param>
        /// <param name="normalsBinding">The normals binding.</param>
        /// <param name="data">The data.</param>
        /// <param name="dataBounds">The data bounds.</param>
        /// <param name="colorRange">Color range.</param>
        /// <param name="dataTypes">The data types (w or w/0 MGD_ prefix)</param>
        public PlotDataSet(
            string objectType, 
            string plotID, 
            IEnumerable<double> coordinates, 
            IEnumerable<int> indices, 
            double[,] dataSetBounds, 
            IEnumerable<double> normals = null, 
            IEnumerable<int> normalsIndicies = null,
            NormalBindingEnum normalsBinding = NormalBindingEnum.kPerVertexNormals,
            Dictionary<string,List<double>> data = null,
            Dictionary<string,double[]> dataBounds = null,
            double[] colorRange = null,
            string[] dataTypes = null)
        {
            SetRepresentationType(objectType.Replace("MGD_", ""), "TriangleData");
            if (dataTypes != null)
            {
                for (int ii = 0; ii < dataTypes.Length; ii++)
                {
                    dataTypes[ii] = dataTypes[ii].Replace("MGD_", "");
                }
            }

            MeshPlot = objectType.StartsWith("MGD_Mesh3D");
            ColorTableName = "";
            ColorRange = colorRange;
            DataTypes = dataTypes;

            
            try
            {
                switch (Representation)
                {
                    case Representations.TriangleData:
                        PlotData = new TrianglePlotData(coordinates, indices, normals, normalsIndicies, normalsBinding, data);
                        break;

                    case Representations.Vectors:
                        PlotData = new VectorPlotData(coordinates, data);
                        break;

                    case Representations.Lines:
                        PlotData = new LinePlotData(coordinates, indices, data);
                        break;

                    case Representations.Scalars:
                        PlotData = new ScalarPlotData(coordinates.ToArray(), data);
                        break;

                    case Representations.Points:
                        PlotData = new PointPlotData(coordinates.ToArray(), data);
                        break;

                    case Representations.Mesh:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                PlotFeatureId = plotID.ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        /// <summary>
        /// A plot data set of the geometry, of no particular plot type, named by its selection.
        /// </summary>
        public PlotDataSet(IPlotData plotData, Representations representations, string selectionName = "")
            : this(plotData, representations, PlotTypes.NotSpecified, selectionName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotDataSet"/> class from an existing DesktopHost plot. 
        /// </summary>
        /// <param name="plotData">The plot data.</param>
        /// <param name="representations">The representation type.</param>
        /// <param name="plotType">Type of the plot.</param>
        /// <param name="description">The description.</param>
        /// <param name="colorTableName">Name of the color table.</param>
        /// <param name="plotFeatureId">The plot feature id.</param>
        /// <param name="colorRange">Color range.</param>
        public PlotDataSet(IPlotData plotData, Representations representations, PlotTypes plotType, string description = "", string colorTableName = "", string plotFeatureId = "", double[] colorRange = null)
        {
            PlotData = plotData;
            Representation = representations;
            PlotType = plotType;
            Description = description;
            ColorTableName = colorTableName;
            PlotFeatureId = plotFeatureId.Length == 0 ? plotType.ToString() : plotFeatureId;
            ColorRange = colorRange;
        }


        /// <summary>
        /// Sets the type of the representation.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="representation">The representation.</param>
        public void SetRepresentationType(string description, string representation = "TriangleData")
        {
            Description = description;

            var plotType = PlotType;
            if (Enum.TryParse(description, false, out plotType))
            {
                PlotType = plotType;
                switch (PlotType)
                {

                    case PlotTypes.NotSpecified:
                        if (representation.Length > 0)
                        {
                            if (
                                Enum.GetNames(typeof(Representations))
                                                         .Contains(representation))
                                Representation =
                                    (Representations)Enum.Parse(typeof(Representations), representation);

                            else Representation = Representations.TriangleData;
                        }
                        break;

                    case PlotTypes.Arrow3D:
                        Representation = Representations.Vectors;
                        return;
                    case PlotTypes.Comet3D:
                        Representation = Representations.Scalars;
                        return;
                    case PlotTypes.Contour3D:
                        Representation = Representations.Lines;
                        return;
                    case PlotTypes.Contour3D_TriangleData:
                        Representation = Representations.TriangleData;
                        return;
                    case PlotTypes.CoordSys3D:
                        Representation = Representations.Vectors;
                        return;
                    case PlotTypes.Edge3D:
                        Representation = Representations.Lines;
                        return;
                    case PlotTypes.Edge3DTube:
                        Representation = Representations.Lines;
                        return;
                    case PlotTypes.Edge3DRibbon:
                        Representation = Representations.Lines;
                        return;
                    case PlotTypes.MaxMin3D:
                        Representation = Representations.Points;
                        return;
                    case PlotTypes.Mesh3D:
                        Representation = Representations.Mesh;
                        return;
                    case PlotTypes.Mesh3D_Points:
                        Representation = Representations.Points;
                        return;
                    case PlotTypes.Mesh3D_Lines:
                        Representation = Representations.Lines;
                        return;
                    case PlotTypes.Mesh3D_TriangleData:
                        Representation = Representations.TriangleData;
                        return;
                    case PlotTypes.Principal3D:
                        Representation = Representations.Vectors;
                        return;
                    case PlotTypes.Sphere3D:
                        Representation = Representations.Scalars;
                        return;
                    case PlotTypes.Slice:
                        Representation = Representations.TriangleData;
                        return;
                    case PlotTypes.Surface3D:
                        Representation = Representations.TriangleData;
                        return;
                    case PlotTypes.Volume3D:
                        Representation = Representations.TriangleData;
                        return;
                    case PlotTypes.Isosurface:
                        Representation = Representations.TriangleData;
                        return;

                    default:
                        PlotType = PlotTypes.NotSpecified;
                        if (representation.Length > 0)
                        {
                            if (
                                Enum.GetNames(typeof(Representations))
                                                         .Contains(representation))
                                Representation =
                                    (Representations)Enum.Parse(typeof(Representations), representation);

                            else Representation = Representations.TriangleData;
                        }
                        break;
                }
            }
            else
            {
                switch (description)
                {
                    case "Slice":
                        Representation = Representations.TriangleData;
                        PlotType = PlotTypes.Slice;
                        return;
                    case "Isosurface":
                        Representation = Representations.TriangleData;
                        PlotType = PlotTypes.Isosurface;
                        return;
                    case "Arrow volume":
                        Representation = Representations.Vectors;
                        PlotType = PlotTypes.Arrow3D;
                        return;
                    case "Surface":
                        Representation = Representations.TriangleData;
                        PlotType = PlotTypes.Surface3D;
                        return;
                    case "Line":
                        Representation = Representations.Lines;
                        PlotType = PlotTypes.Edge3D;
                        return;
                    case "Contour":
                        Representation = Representations.Lines;
                        PlotType = PlotTypes.Edge3D;
                        return;
                    case "Scatter volume":
                        Representation = Representations.Scalars;
                        PlotType = PlotTypes.Sphere3D;
                        return;
                    case "Streamline":
                        Representation = Representations.Lines;
                        PlotType = PlotTypes.Edge3D;
                        return;
                    case "Principal stress surface":
                        Representation = Representations.Vectors;
                        PlotType = PlotTypes.Principal3D;
                        return;
                    case "Mesh":
                        Representation = Representations.Mesh;
                        PlotType = PlotTypes.Mesh3D;
                        return;
                    case "Comet3D":
                        Representation = Representations.Vectors;
                        PlotType = PlotTypes.Comet3D;
                        return;
                    default:
                        PlotType = PlotTypes.NotSpecified;
                        if (representation.Length > 0)
                        {
                            if (
                                Enum.GetNames(typeof(Representations))
                                                         .Contains(representation))
                                Representation =
                                    (Representations)Enum.Parse(typeof(Representations), representation);
                            
                            else Representation = Representations.TriangleData;
                        }

                        break;
                }
            }
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="PlotDataSet"/> class from data stored in a file. 
        /// </summary>
        /// <param name="plotFile">The plot file.</param>
        /// <param name="plotSource">The plot source.</param>
        public PlotDataSet(string plotFile, PlotSources plotSource)    // File data
        {
        }




        public static List<double> ReadDataValues(string[] lines, ref int index, CultureInfo cultureInformation)
        {
            return new List<double>();
        }


        public static List<double> ReadCoordinates(string[] lines, ref int index, CultureInfo cultureInformation)
        {
            return new List<double>();
        }




        public static List<int> ReadElementIndexes(string[] lines, ref int index, CultureInfo cultureInformation)
        {
            return new List<int>();
        }


        static List<string> headersStartList = new List<string>
                                                   {
                                                       "% Dimension,",
                                                       "% Representation,",
                                                       "% Nodes,",
                                                       "% Elements,",
                                                       "% Description,",
                                                       "% Colortable,",
                                                       "% rangecolormin,",
                                                       "% rangecolormax,"
                                                   };
    }
}
