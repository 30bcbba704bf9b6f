/*
 * Queries and updates model data through ModelDataCommand objects run on the main window's command
 * manager. Each public method names a command, attaches its arguments as named parameters, passes
 * it to getModelData and reads one typed field (IntegerValue, StringArray, FloatArray and so on)
 * from the returned NModelData. getModelData and setModelData hand the call to x.Player.Execute,
 * and the caller waits for the reply before reading it. The only state is the X instance given to
 * the constructor, which also supplies the MainWindow that every command is built for.
 */
using System;
using System.Linq;
using Rennetor.NData;
using Rennetor.Util;
using IxteTia.Bridge;

namespace IxteTia.XFiles
{
    public class XModelData
    {
        /// <summary>
        /// Source of both the player that runs commands and the MainWindow passed to every
        /// ModelDataCommand; it is readonly, so it is set once by the constructor and never
        /// reassigned.
        /// </summary>
        private readonly X x;
        public XModelData(X x)
        {
            this.x = x;
        }
        /// <summary>
        /// Runs a command only for its effect and discards the CommandAnswer. When x was set up by
        /// XPlayer.RunXFile, Player is that XPlayer, whose Execute invokes the delegate on the main
        /// window's dispatcher and then waits for the dispatcher to go idle before returning.
        /// </summary>
        protected void setModelData(ModelDataCommand command)
        {
            x.Player.Execute((Action)delegate
            {
                x.MainWindow.CommandManager.RunAndWait(command);
            });
        }

        /// <summary>
        /// Same route as setModelData, but keeps the reply. The delegate writes into the captured
        /// local answer, and Execute has returned before the last line runs, so answer holds the
        /// command's reply there; its TestData.ModelData is what every query below reads.
        /// </summary>
        protected NModelData getModelData(ModelDataCommand command)
        {
            CommandAnswer answer = null;
            x.Player.Execute((Action)delegate
            {
                answer = x.MainWindow.CommandManager.RunAndWait(command);
            });
            return answer.TestData.ModelData;
        }

        public int getSolutionVectorLength(string solTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getSolutionVectorLength");
            command.AddParameter("Solution", solTag);
            return getModelData(command).IntegerValue;
        }

        public string getSolutionSavePoint(string solTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getSolutionSavePoint");
            command.AddParameter("Solution", solTag);
            return getModelData(command).StringValue;
        }

        /// <summary>
        /// The reply's IntegerArray is returned as is, with no check on its length.
        /// </summary>
        public int[] getGeomEntityCount(string geomTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getGeomEntityCount");
            command.AddParameter("Geometry", geomTag);
            return getModelData(command).IntegerArray;
        }

        /// <summary>
        /// Sends no parameters: the command name alone selects the query.
        /// </summary>
        public int getViewSize()
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getViewSize");
            return getModelData(command).IntegerValue;
        }

        /// <summary>
        /// AddParameter's return value accepts further AddParameter calls, which lets the three
        /// keys be chained in one statement.
        /// </summary>
        public string[] getGeomSelection(string geom, string feature, string input)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getGeomSelection");
            command.AddParameter("Geometry", geom).AddParameter("Feature", feature).AddParameter("Input", input);
            return getModelData(command).StringArray;
        }

        public bool isAllgeomSelection(string selection)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "isAllgeomSelection");
            command.AddParameter("Selection", selection);
            return getModelData(command).BooleanValue;
        }

        /// <summary>
        /// ToArray builds a new outer array from DoubleDoubleArray; the inner double arrays are the
        /// same objects the reply holds.
        /// </summary>
        public double[][] getGeomVertexCoordOfMesh(string mesh)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getGeomVertexCoordOfMesh");
            command.AddParameter("Mesh", mesh);
            return getModelData(command).DoubleDoubleArray.ToArray();
        }


        /// <summary>
        /// Both overloads send the command name getActiveListSizeOfCapeOpenFeature; this one sends
        /// no Feature parameter, while the next one adds featureTag under that key.
        /// </summary>
        public int getActiveListSizeOfCapeOpenFeature()
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getActiveListSizeOfCapeOpenFeature");
            return getModelData(command).IntegerValue;
        }

        public int getActiveListSizeOfCapeOpenFeature(string featureTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getActiveListSizeOfCapeOpenFeature");
            command.AddParameter("Feature", featureTag);
            return getModelData(command).IntegerValue;
        }

        public string getDatasetOperationID(string dataSet)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getDatasetOperationID");
            command.AddParameter("Dataset", dataSet);
            return getModelData(command).StringValue;
        }

        /// <summary>
        /// Declared to return object, yet the value is the reply's StringValue, so callers receive
        /// a string typed as object.
        /// </summary>
        public object getPostOperationID(string resultTag, string featureTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPostOperationID");
            command.AddParameter("Result", resultTag).AddParameter("Feature", featureTag);
            return getModelData(command).StringValue;
        }

        public string[] getNumericalFeatureOperationDescription(String numerical)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getNumericalFeatureOperationDescription");
            command.AddParameter("Numerical", numerical);
            return getModelData(command).StringArray;
        }

        /// <summary>
        /// The one-argument form sends only the Result key; the two-argument form below adds
        /// Feature under the same command name.
        /// </summary>
        public string generateKeyResultFeature(string tag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "generateKeyResultFeature");
            command.AddParameter("Result", tag);
            return getModelData(command).StringValue;
        }

        public string generateKeyResultFeature(string tagResult, string tagFeature)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "generateKeyResultFeature");
            command.AddParameter("Result", tagResult);
            command.AddParameter("Feature", tagFeature);
            return getModelData(command).StringValue;
        }

        /// <summary>
        /// outersolnum is sent as an int under the key SolutionNumber; the reply is read as
        /// DoubleArray.
        /// </summary>
        public double[] getDatasetSolTListReal(string dataSet, int outersolnum)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getDatasetSolTListReal");
            command.AddParameter("Dataset", dataSet);
            command.AddParameter("SolutionNumber", outersolnum);
            return getModelData(command).DoubleArray;
        }

        /// <summary>
        /// getPostRenderDataLength, getPostRenderDataNGroups, getPostRenderData,
        /// getPostRenderDataBoundingBox and getPostRenderDataMinMax all address a plot by the
        /// PlotGroup and Plot keys; the last four add Index, and getPostRenderData and
        /// getPostRenderDataMinMax add InfoType and GroupIndex as well.
        /// </summary>
        public int getPostRenderDataLength(string pgTag, string plotTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPostRenderDataLength");
            command.AddParameter("PlotGroup", pgTag);
            command.AddParameter("Plot", plotTag);
            return getModelData(command).IntegerValue;
        }

        /// <summary>
        /// Sends the same five keys in the same order as getPostRenderDataMinMax; only the command
        /// name differs, and both return the reply's FloatArray.
        /// </summary>
        public float[] getPostRenderData(string pgTag, string plotTag, int i, string infoType, int groupIndex)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPostRenderData");
            command.AddParameter("PlotGroup", pgTag);
            command.AddParameter("Plot", plotTag);
            command.AddParameter("Index", i);
            command.AddParameter("InfoType", infoType);
            command.AddParameter("GroupIndex", groupIndex);
            return getModelData(command).FloatArray;
        }

        public float[] getPostRenderDataBoundingBox(string pgTag, string plotTag, int i)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPostRenderDataBoundingBox");
            command.AddParameter("PlotGroup", pgTag);
            command.AddParameter("Plot", plotTag);
            command.AddParameter("Index", i);
            return getModelData(command).FloatArray;
        }

        public int getPostRenderDataNGroups(string pgTag, string plotTag, int i)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPostRenderDataNGroups");
            command.AddParameter("PlotGroup", pgTag);
            command.AddParameter("Plot", plotTag);
            command.AddParameter("Index", i);
            return getModelData(command).IntegerValue;
        }

        public float[] getPostRenderDataMinMax(string pgTag, string plotTag, int i, string infoType, int groupIndex)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPostRenderDataMinMax");
            command.AddParameter("PlotGroup", pgTag);
            command.AddParameter("Plot", plotTag);
            command.AddParameter("Index", i);
            command.AddParameter("InfoType", infoType);
            command.AddParameter("GroupIndex", groupIndex);
            return getModelData(command).FloatArray;
        }


        /// <summary>
        /// These three table queries send the key Geom, whereas getGeomEntityCount and
        /// getGeomSelection send Geometry. DoubleStringArray is turned into a string[][] with
        /// ToArray, giving a new outer array.
        /// </summary>
        public string[][] getMatrixErrorValueOfGeomFeature(string geomTag, string featureTag, string tableTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getMatrixErrorValueOfGeomFeature");
            command.AddParameter("Geom", geomTag);
            command.AddParameter("Feature", featureTag);
            command.AddParameter("Table", tableTag);
            return getModelData(command).DoubleStringArray.ToArray();
        }

        public string[][] getValueArrayOfGeomFeature(string geomTag, string featureTag, string tableTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getValueArrayOfGeomFeature");
            command.AddParameter("Geom", geomTag);
            command.AddParameter("Feature", featureTag);
            command.AddParameter("Table", tableTag);
            return getModelData(command).DoubleStringArray.ToArray();
        }

        public string[][] getUnitErrorValueOfGeomFeature(string geomTag, string featureTag, string tableTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getUnitErrorValueOfGeomFeature");
            command.AddParameter("Geom", geomTag);
            command.AddParameter("Feature", featureTag);
            command.AddParameter("Table", tableTag);
            return getModelData(command).DoubleStringArray.ToArray();
        }

        public string getPlotGroupAutoTitle(string pgTag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPlotGroupAutoTitle");
            command.AddParameter("PlotGroup", pgTag);
            return getModelData(command).StringValue;
        }


        /// <summary>
        /// The four study-feature queries send Study and Analysis, and the MultigridLevel variants
        /// add Level; the physics and geometry variants differ only in the command name.
        /// </summary>
        public string[] getPhysicsTagsOfStudyFeature(string study, string analysis)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPhysicsTagsOfStudyFeature");
            command.AddParameter("Study", study);
            command.AddParameter("Analysis", analysis);
            return getModelData(command).StringArray;
        }

        public string[] getPhysicsTagsOfMultigridLevelFeature(string study, string analysis, string level)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getPhysicsTagsOfMultigridLevelFeature");
            command.AddParameter("Study", study);
            command.AddParameter("Analysis", analysis);
            command.AddParameter("Level", level);
            return getModelData(command).StringArray;
        }

        public string[] getGeomTagsOfStudyFeature(string study, string analysis)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getGeomTagsOfStudyFeature");
            command.AddParameter("Study", study);
            command.AddParameter("Analysis", analysis);
            return getModelData(command).StringArray;
        }

        public string[] getGeomTagsOfMultigridLevelFeature(string study, string analysis, string level)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getGeomTagsOfMultigridLevelFeature");
            command.AddParameter("Study", study);
            command.AddParameter("Analysis", analysis);
            command.AddParameter("Level", level);
            return getModelData(command).StringArray;
        }

        /// <summary>
        /// Although it changes data, this goes through getModelData rather than setModelData, so
        /// the caller gets the reply's BooleanValue back. The whole bool[][] is sent as a single
        /// parameter value under Warnings.
        /// </summary>
        public bool setTableWarnings(string tag, bool[][] inputWarnings)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "setTableWarnings");
            command.AddParameter("Table", tag);
            command.AddParameter("Warnings", inputWarnings);
            return getModelData(command).BooleanValue;
        }

        /// <summary>
        /// Sends one row under NewRow and its position under RowIndex; rowIndex is not
        /// range-checked here.
        /// </summary>
        public bool setTableWarningRow(string tag, int rowIndex, bool[] newRow)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "setTableWarningRow");
            command.AddParameter("Table", tag);
            command.AddParameter("RowIndex", rowIndex);
            command.AddParameter("NewRow", newRow);
            return getModelData(command).BooleanValue;
        }

        /// <summary>
        /// Read counterpart of setTableWarnings; DoubleBooleanArray is turned into a new outer
        /// array with ToArray.
        /// </summary>
        public bool[][] getTableWarnings(string tag)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "getTableWarnings");
            command.AddParameter("Table", tag);
            return getModelData(command).DoubleBooleanArray.ToArray();
        }

        /// <summary>
        /// The three isResultFeatureEdited overloads share one command name and add pg, then plot,
        /// then attr; these keys are lowercase, unlike the capitalized keys used elsewhere in this
        /// class.
        /// </summary>
        public bool isResultFeatureEdited(string pg)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "isResultFeatureEdited");
            command.AddParameter("pg", pg);
            return getModelData(command).BooleanValue;
        }

        public bool isResultFeatureEdited(string pg, string plot)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "isResultFeatureEdited");
            command.AddParameter("pg", pg);
            command.AddParameter("plot", plot);
            return getModelData(command).BooleanValue;
        }

        public bool isResultFeatureEdited(string pg, string plot, string attr)
        {
            ModelDataCommand command = new ModelDataCommand(x.MainWindow, "isResultFeatureEdited");
            command.AddParameter("pg", pg);
            command.AddParameter("plot", plot);
            command.AddParameter("attr", attr);
            return getModelData(command).BooleanValue;
        }
    }
}
