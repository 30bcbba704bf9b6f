/*
 * Routes renderer events from the mgdeventapi layer to a ManagedCommandsWrapper, but only for
 * events whose own target tag ends in "post_3d". A single static method tests the event's
 * RendererEventType against one value per block, downcasts the event to its matching class and
 * forwards its fields, often turned into strings or lists, to one wrapper method. Style events are
 * dispatched twice: first on the exact runtime type of StyleData, then on that payload's
 * SettingType enum. Fill failures and colour-table failures are written to the trace log. Other
 * plot-style failures are caught without a record, and plot-group-style failures reach the caller.
 */
using System;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using System.Linq;
using mgdeventapi;

namespace garlalia.ManagedRenderEvents
{
    #region PlotEvents Class
    /// <summary>
    /// PlotEvents has no fields, so HandlePlotEvents keeps no state between calls. Every effect it
    /// has goes through the wrapper passed in or through the trace log.
    /// </summary>
    public class PlotEvents
    {
        /// <summary>
        /// Returns nothing, so a caller learns the outcome only through the calls made on
        /// managedRenderDataEventsHandler. The blocks below are separate if statements, not an
        /// else-if chain, so each type test runs on every call that passes the tag filter. Within a
        /// block, a failed downcast or an unparsed setting type makes that block do nothing.
        /// </summary>
        public static void HandlePlotEvents(ManagedCommandsWrapper managedRenderDataEventsHandler,
                                            MgdRendererEvent mgdRendererEvent,
                                            string eventTargetTag)
        {
            // The suffix test reads mgdRendererEvent.EventTargetTag, not the eventTargetTag
            // argument. A tag such as "main_post_3d" passes, while "main_post_2d" returns at once
            // and no wrapper method is called.
            if (!mgdRendererEvent.EventTargetTag.EndsWith("post_3d")) return;
            #region CreatePlot Event
            // The enum test picks the block, and the cast below confirms the object really has the
            // matching class.
            if (MgdRendererEventType.CreatePlot.Equals(mgdRendererEvent.RendererEventType))
            {
                // The 'as' cast yields null instead of throwing when the object is not an
                // MgdEventCreatePlot. The null check then skips the event without any call.
                MgdEventCreatePlot createPlotEvent = mgdRendererEvent as MgdEventCreatePlot;
                if (createPlotEvent != null)
                {
                    // PlotID is passed unchanged, while PlotType is sent as the text that ToString
                    // gives for it.
                    managedRenderDataEventsHandler.CreatePlot(createPlotEvent.PlotID, createPlotEvent.PlotType.ToString());
                }
            }
            #endregion

            #region RemovePlotEvent
            if (MgdRendererEventType.RemovePlot.Equals(mgdRendererEvent.RendererEventType))
            {
                MgdEventRemovePlot removePlotEvent = mgdRendererEvent as MgdEventRemovePlot;
                if (removePlotEvent != null)
                {
                    // Only the plot id is forwarded. The wrapper gets no plot type or other data
                    // for a removal.
                    managedRenderDataEventsHandler.RemovePlot(removePlotEvent.PlotID);
                }
            }
            #endregion

            #region SceneAction

            // Of the scene actions tested here, only the clear action leads to a wrapper call.
            if (MgdRendererEventType.SceneAction.Equals(mgdRendererEvent.RendererEventType))
            {
                MgdEventSceneAction sceneActionEvent = mgdRendererEvent as MgdEventSceneAction;
                if (sceneActionEvent != null)
                {
                    if (MgdSceneActionType.MGD_SCENE_ACTION_CLEAR_SCENE.Equals(sceneActionEvent.SceneAction))
                    {
                        // Clears the scene named "main_post_3d" whatever target tag the event
                        // itself carried, as long as that tag passed the suffix filter at the top.
                        managedRenderDataEventsHandler.ClearScene("main_post_3d");
                    }
                    if (MgdSceneActionType.FilterScene.Equals(sceneActionEvent.SceneAction))
                    {
                    }
                    if (MgdSceneActionType.ZoomScene.Equals(sceneActionEvent.SceneAction))
                    {
                    }
                }
            }
            #endregion

            #region FillPlot Event

            // A fill event carries a whole plot's geometry: data type names, values, bounds,
            // element indices, vertex and normal groups and a normal index map. All of it goes to
            // one FillPlot call.
            if (MgdRendererEventType.FillPlot.Equals(mgdRendererEvent.RendererEventType))
            {
                MgdEventFillPlot fillPlotEvent = mgdRendererEvent as MgdEventFillPlot;
                if (fillPlotEvent != null)
                {
                    // Anything thrown while reading the event's properties, converting them or
                    // inside FillPlot is caught below and logged. A failed fill therefore does not
                    // stop the method or reach the caller.
                    try
                    {
                        #region Create datataset parameters
                        var dataTypesList = fillPlotEvent.DataTypes;
                        // Turns each data type into its name so the wrapper receives a plain
                        // string array, one entry per element of DataTypes and in the same order.
                        var dataTypes = dataTypesList.Select((dataType => dataType.ToString())).ToArray();

                        // These four collections are only read here; they are copied into lists
                        // where they are passed to FillPlot.
                        var datasetListElementIndices = fillPlotEvent.DatasetElementIndices;
                        var datasetListnormalIndexMap = fillPlotEvent.DatasetNormalIndexMap;
                        var datasetListNormalsGroup = fillPlotEvent.DatasetNormalsGroup;
                        var datasetListVerticesGroup = fillPlotEvent.DatasetVerticesGroup;

                        // Data and DataBounds are converted with ToList in the call below, while
                        // DatasetBounds is handed over as the event exposes it.
                        var dataList = fillPlotEvent.Data;
                        var dataBounds = fillPlotEvent.DataBounds;
                        var datasetBoundsList = fillPlotEvent.DatasetBounds;
                        #endregion

                        // Arguments go in a fixed order: object type, plot id and groups as
                        // strings, then type names, data, bounds, dataset bounds, element indices,
                        // vertex groups, normal index map and normal groups. ToList builds new
                        // lists, so the wrapper does not hold the event's own collections for
                        // those arguments. If any of those properties is null, ToList throws
                        // ArgumentNullException, which the catch logs.
                        managedRenderDataEventsHandler.FillPlot(fillPlotEvent.ObjectType.ToString(),
                                                                fillPlotEvent.PlotID.ToString(),
                                                                fillPlotEvent.Groups.ToString(),
                                                                dataTypes,
                                                                dataList.ToList(),
                                                                dataBounds.ToList(), 
                                                                datasetBoundsList,
                                                                datasetListElementIndices.ToList(),
                                                                datasetListVerticesGroup.ToList(),
                                                                datasetListnormalIndexMap.ToList(),
                                                                datasetListNormalsGroup.ToList());
                    }
                    catch (Exception ex)
                    {
                        // Concatenating the exception calls its ToString, so the trace entry holds
                        // the exception type, message and stack trace after the "FillPlot failed:
                        // " prefix.
                        System.Diagnostics.Trace.TraceError("FillPlot failed: " + ex);
                    }
                }
            }

            #endregion

            #region FillPlotInteractive
            // The interactive fill sends a reduced set, only element indices and vertex groups,
            // next to the same three identifying strings that FillPlot gets.
            if (MgdRendererEventType.FillPlotInteractive.Equals(mgdRendererEvent.RendererEventType))
            {
                MgdEventFillPlotInteractive fillPlotInteractiveEvent = mgdRendererEvent as MgdEventFillPlotInteractive;
                if (fillPlotInteractiveEvent != null)
                {
                    try
                    {
                        #region Create datataset parameters

                        var datasetListElementIndices = fillPlotInteractiveEvent.DatasetElementIndices;
                        var datasetListVerticesGroup = fillPlotInteractiveEvent.DatasetVerticesGroup;
                        #endregion

                        // ObjectType, PlotID and Groups are turned into strings exactly as in
                        // FillPlot, so both wrapper calls receive identifiers in the same form.
                        managedRenderDataEventsHandler.FillPlotInteractive(fillPlotInteractiveEvent.ObjectType.ToString(),
                                                                fillPlotInteractiveEvent.PlotID.ToString(),
                                                                fillPlotInteractiveEvent.Groups.ToString(),
                                                                datasetListElementIndices.ToList(),
                                                                datasetListVerticesGroup.ToList());
                    }
                    catch (Exception ex)
                    {
                        // Logged the same way as a FillPlot failure, with its own prefix so the
                        // two can be told apart in the trace.
                        System.Diagnostics.Trace.TraceError("FillPlotInteractive failed: " + ex);
                    }
                }
            }
            #endregion

            #region PlotStyle

            // A style event carries one StyleData payload. Seven exact-type tests follow, and each
            // one wraps its handling in its own try block.
            if (MgdRendererEventType.PlotStyle.Equals(mgdRendererEvent.RendererEventType))
            {
                MgdEventPlotStyle plotStyleEvent = mgdRendererEvent as MgdEventPlotStyle;
                if (plotStyleEvent != null)
                {
                    #region ColorTable data and type

                    // GetType().Equals compares exact runtime types, so a class derived from
                    // MgdPlotStyleDataColorTable would not match here. StyleData must be non-null,
                    // because GetType runs before any try block and a null would throw to the
                    // caller.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataColorTable)))
                    {
                        try
                        {
                            // The cast cannot fail after the exact type test above; the null check
                            // only guards against that.
                            MgdPlotStyleDataColorTable colorTableData = plotStyleEvent.StyleData as MgdPlotStyleDataColorTable;
                            if (colorTableData != null)
                            {
                                // Enum.GetUnderlyingType returns the integral type behind the enum
                                // of StyleType, and its ToString is the text parsed next.
                                var subType = Enum.GetUnderlyingType(plotStyleEvent.StyleType.GetType());

                                MgdPlotStyleType plotStyleType;
                                // When TryParse fails, the switch is skipped and SetColorTable
                                // below still runs.
                                if (Enum.TryParse(subType.ToString(), out plotStyleType))
                                {
                                    // Every listed style type only breaks, so this switch only
                                    // checks the value. A value outside the list throws before
                                    // SetColorTable is reached.
                                    switch (plotStyleType)
                                    {
                                        case MgdPlotStyleType.Pie: break;
                                        case MgdPlotStyleType.ParticleTrace: break;
                                        case MgdPlotStyleType.Point: break;
                                        case MgdPlotStyleType.MeshLine: break;
                                        case MgdPlotStyleType.MeshSurface: break;
                                        case MgdPlotStyleType.CometTrace: break;
                                        case MgdPlotStyleType.Volume: break;
                                        case MgdPlotStyleType.Arrow: break;
                                        case MgdPlotStyleType.Surface: break;
                                        default:
                                            // The throw is caught by the handler below, so an
                                            // unlisted style type means no colour table is set and
                                            // an error line is traced.
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }

                                // Sends the plot id, the table's name, whether it is continuous,
                                // and its colours in one call.
                                managedRenderDataEventsHandler.SetColorTable(plotStyleEvent.PlotID, colorTableData.Name, colorTableData.IsContinous, colorTableData.Colors);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logged with ex's full text, like the fill failures, unlike the other
                            // style blocks below.
                            System.Diagnostics.Trace.TraceError("SetColorTable failed: " + ex);
                        }
                    }

                    #endregion

                    #region PlotStyle Data and color or data range void value type

                    // A void payload carries only a setting type and no value; the setting alone
                    // chooses the action.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataVoid)))
                    {
                        try
                        {
                            MgdPlotStyleDataVoid voidData = plotStyleEvent.StyleData as MgdPlotStyleDataVoid;
                            if (voidData != null)
                            {
                                // The setting is turned into text and parsed back into the nested
                                // enum. Because TryParse also accepts digits, an undefined value
                                // such as 99 becomes "99", parses to 99 and falls to the default
                                // case.
                                var settingType = voidData.SettingType.ToString();
                                MgdPlotStyleDataVoid.MgdSettingType mgdSettingType;
                                if (Enum.TryParse(settingType, out mgdSettingType))
                                {
                                    switch (mgdSettingType)
                                    {
                                        // A colour range request with no value leads to no wrapper
                                        // call here. Explicit ranges arrive through the
                                        // double-array payload instead.
                                        case MgdPlotStyleDataVoid.MgdSettingType.ColorRange: break;
                                        case MgdPlotStyleDataVoid.MgdSettingType.MGD_AutomaticColorRange:
                                            // Both automatic cases call the same wrapper method
                                            // and differ only in the literal passed, "color" or
                                            // "data".
                                            managedRenderDataEventsHandler.EnableAutomaticRange("color");
                                            break;
                                        case MgdPlotStyleDataVoid.MgdSettingType.MGD_AutomaticDataRange:
                                            managedRenderDataEventsHandler.EnableAutomaticRange("data");
                                            break;
                                        default:
                                            // The empty catch below receives this exception, so an
                                            // unknown void setting changes nothing and leaves no
                                            // log entry.
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    #endregion

                    #region PlotStyle Data and Arrow type and value

                    // String payloads carry a SettingValue that is forwarded unchanged to the
                    // wrapper method matching the setting.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataString)))
                    {
                        try
                        {
                            MgdPlotStyleDataString StringData = plotStyleEvent.StyleData as MgdPlotStyleDataString;
                            if (StringData != null)
                            {
                                var settingType = StringData.SettingType.ToString();

                                MgdPlotStyleDataString.MgdSettingType mgdSettingType;
                                if (Enum.TryParse(settingType, out mgdSettingType))
                                {
                                    switch (mgdSettingType)
                                    {
                                        // ColorTable as a string setting is accepted but forwarded
                                        // nowhere. Colour tables take effect through the
                                        // MgdPlotStyleDataColorTable payload above.
                                        case MgdPlotStyleDataString.MgdSettingType.ColorTable: break;
                                        case MgdPlotStyleDataString.MgdSettingType.MGD_ArrowBase:
                                            managedRenderDataEventsHandler.SetArrowBase(StringData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataString.MgdSettingType.MGD_ArrowScalingType:
                                            managedRenderDataEventsHandler.SetArrowScalingType(StringData.SettingValue);
                                            break;
                                        // The plot title goes through SetTitle, the same wrapper
                                        // method the plot-group title uses further down.
                                        case MgdPlotStyleDataString.MgdSettingType.MGD_PlotTitle:
                                            managedRenderDataEventsHandler.SetTitle(StringData.SettingValue);
                                            break;
                                        default:
                                            // Caught by the empty handler below, like every other
                                            // style-block default, so the event is dropped without
                                            // a trace entry.
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    #endregion

                    #region PlotStyle Data and string array settings

                    // Every case in this switch only breaks, so a string-array payload never
                    // reaches the wrapper. Only an unlisted setting does anything, by throwing
                    // into the catch.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataStringArray)))
                    {
                        try
                        {
                            MgdPlotStyleDataStringArray StringArrayData = plotStyleEvent.StyleData as MgdPlotStyleDataStringArray;
                            if (StringArrayData != null)
                            {
                                var settingType = StringArrayData.SettingType.ToString();

                                MgdPlotStyleDataStringArray.MgdSettingType mgdSettingType;
                                if (Enum.TryParse(settingType, out mgdSettingType))
                                {
                                    switch (mgdSettingType)
                                    {
                                        case MgdPlotStyleDataStringArray.MgdSettingType.FieldTitles: break;
                                        case MgdPlotStyleDataStringArray.MgdSettingType.ColorLegend: break;
                                        case MgdPlotStyleDataStringArray.MgdSettingType.DimensionTitles: break;
                                        case MgdPlotStyleDataStringArray.MgdSettingType.ColorList: break;
                                        default:
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                        }
                    }
                    #endregion

                    #region PlotStyle Data and contour levels array
                    // Double-array payloads pass their whole SettingValue array to the wrapper. No
                    // length is checked here, so any range or level count rules are left to the
                    // wrapper.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataDoubleArray)))
                    {
                        try
                        {
                            MgdPlotStyleDataDoubleArray DoubleArrayData = plotStyleEvent.StyleData as MgdPlotStyleDataDoubleArray;
                            if (DoubleArrayData != null)
                            {
                                var settingType = DoubleArrayData.SettingType.ToString();

                                MgdPlotStyleDataDoubleArray.MgdSettingType mgdSettingType;
                                if (Enum.TryParse(settingType, out mgdSettingType))
                                {
                                    switch (mgdSettingType)
                                    {
                                        // MGD_Undefined is accepted quietly rather than being
                                        // treated as out of range.
                                        case MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_Undefined: break;
                                        case MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_ColorRange:
                                            // Colour range and data range go to separate wrapper
                                            // methods even though both take the same array type.
                                            managedRenderDataEventsHandler.SetColorRange(DoubleArrayData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_DataRange:
                                            managedRenderDataEventsHandler.SetDataRange(DoubleArrayData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_IsoLevels:
                                            // Iso levels are forwarded as the full array, one
                                            // entry per contour level as the event supplies them.
                                            managedRenderDataEventsHandler.SetIsoLevels(DoubleArrayData.SettingValue);
                                            break;
                                        default:
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                        }
                    }
                    #endregion

                    #region PlotStyle Data and boolean settings
                    // Boolean payloads toggle display options. Each handled setting passes
                    // SettingValue straight through, so false is forwarded as well and can switch
                    // an option off.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataBoolean)))
                    {
                        try
                        {
                            MgdPlotStyleDataBoolean boolData = plotStyleEvent.StyleData as MgdPlotStyleDataBoolean;
                            if (boolData != null)
                            {
                                var settingType = boolData.SettingType.ToString();

                                MgdPlotStyleDataBoolean.MgdSettingType mgdSettingType;
                                if (Enum.TryParse(settingType, out mgdSettingType))
                                {
                                    switch (mgdSettingType)
                                    {
                                        case MgdPlotStyleDataBoolean.MgdSettingType.AutoScaleAxis: break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.MGD_SymmetrizeColorTable:
                                            // Symmetrising and, further down, reversing the colour
                                            // table are separate wrapper calls, so each flag is
                                            // set on its own.
                                            managedRenderDataEventsHandler.SymmetricColorTable(boolData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.SpatialMesh: break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowMeshWireframe:
                                            // Wireframe and interior visibility are controlled
                                            // separately. Showing the interior maps to the
                                            // wrapper's ShowMeshFaces.
                                            managedRenderDataEventsHandler.ShowMeshWireFrame(boolData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowMeshInterior:
                                            managedRenderDataEventsHandler.ShowMeshFaces(boolData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowLegend:
                                            // Legend visibility follows the same pass-through of
                                            // SettingValue.
                                            managedRenderDataEventsHandler.ShowLegend(boolData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.DrawColorAggregates: break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.ColorArrowVectors: break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.ShowSolid: break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.MGD_ReverseColorTable:
                                            managedRenderDataEventsHandler.ReverseColorTable(boolData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataBoolean.MgdSettingType.AutoDataRange: break;
                                        default:
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                        }
                    }
                    #endregion

                    #region PlotStyle Data and integer settings
                    // Integer payloads mostly carry colours or selector codes. SettingValue is
                    // forwarded without range checks.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataInteger)))
                    {
                        try
                        {
                            MgdPlotStyleDataInteger integerData = plotStyleEvent.StyleData as MgdPlotStyleDataInteger;
                            if (integerData != null)
                            {
                                var settingType = integerData.SettingType.ToString();

                                MgdPlotStyleDataInteger.MgdSettingType mgdSettingType;
                                if (Enum.TryParse(settingType, out mgdSettingType))
                                {
                                    switch (mgdSettingType)
                                    {
                                        case MgdPlotStyleDataInteger.MgdSettingType.ArrowRelativeCutoff: break;
                                        // ColorByColorTable and MGD_Color both call SetSolidColor
                                        // with the integer, so the wrapper cannot tell which
                                        // setting produced the call.
                                        case MgdPlotStyleDataInteger.MgdSettingType.ColorByColorTable:
                                            managedRenderDataEventsHandler.SetSolidColor(integerData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.UsingColorAggregates: break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.DrawAggregatesWireframe: break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.DrawAggregatesSurfaces: break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.DrawAggregatesEdges: break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.MGD_Color:
                                            managedRenderDataEventsHandler.SetSolidColor(integerData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.ColumnPosition: break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.ArrowColor: break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.FilterRange: break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.MGD_MeshColorSource:
                                            // The mesh colour source integer is forwarded as is;
                                            // what each number selects is decided by the wrapper.
                                            managedRenderDataEventsHandler.SetMeshColorSource(integerData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataInteger.MgdSettingType.MGD_WireframeColor:
                                            // The wireframe colour has its own wrapper method,
                                            // apart from the solid colour used above.
                                            managedRenderDataEventsHandler.SetWireFrameColor(integerData.SettingValue);
                                            break;
                                        default:
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                        }
                    }
                    #endregion

                    #region PlotStyle Data and double settings
                    // Double payloads carry one number. Four different settings here, arrow scale,
                    // mesh scale, mesh displacement and mesh offset, all end up in
                    // SetAutomaticScale.
                    if (plotStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotStyleDataDouble)))
                    {
                        try
                        {
                            MgdPlotStyleDataDouble doubleData = plotStyleEvent.StyleData as MgdPlotStyleDataDouble;
                            if (doubleData != null)
                            {
                                var settingType = doubleData.SettingType.ToString();

                                MgdPlotStyleDataDouble.MgdSettingType mgdSettingType;
                                if (Enum.TryParse(settingType, out mgdSettingType))
                                {
                                    switch (mgdSettingType)
                                    {
                                        case MgdPlotStyleDataDouble.MgdSettingType.ArrowRelativeNorm: break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.MGD_ArrowLogRange:
                                            // The arrow log range is the only arrow setting in
                                            // this switch with its own wrapper method.
                                            managedRenderDataEventsHandler.SetArrowLogRange(doubleData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.MGD_ArrowScale:
                                            managedRenderDataEventsHandler.SetAutomaticScale(doubleData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.MGD_CometTailScale:
                                            // The comet tail scale goes to its own wrapper method
                                            // and is not merged into SetAutomaticScale.
                                            managedRenderDataEventsHandler.SetCometTailScale(doubleData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.ArrowHeadScale: break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.ArrowLength: break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.MeshScale:
                                            managedRenderDataEventsHandler.SetAutomaticScale(doubleData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.MeshDisplacement:
                                            managedRenderDataEventsHandler.SetAutomaticScale(doubleData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.MeshOffset:
                                            managedRenderDataEventsHandler.SetAutomaticScale(doubleData.SettingValue);
                                            break;
                                        case MgdPlotStyleDataDouble.MgdSettingType.RelativeSize: break;
                                        default:
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                        }
                    }
                    #endregion
                }
            }
            #endregion

            #region PlotGroupStyle event
            // Unlike the plot-style blocks, these group-style blocks have no try/catch. An
            // unlisted setting's ArgumentOutOfRangeException, or a null StyleData, therefore
            // reaches the caller of HandlePlotEvents.
            if (MgdRendererEventType.PlotGroupStyle.Equals(mgdRendererEvent.RendererEventType))
            {
                MgdEventPlotGroupStyle plotGroupStyleEvent = mgdRendererEvent as MgdEventPlotGroupStyle;
                if (plotGroupStyleEvent != null)
                {
                    #region PlotGroupStyleDataString
                    // The same exact-type test as for plot styles: only an object whose runtime
                    // type is exactly MgdPlotGroupStyleDataString enters here.
                    if (plotGroupStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotGroupStyleDataString)))
                    {
                        MgdPlotGroupStyleDataString groupStringData = plotGroupStyleEvent.StyleData as MgdPlotGroupStyleDataString;
                        if (groupStringData != null)
                        {
                            var settingType = groupStringData.SettingType.ToString();

                            MgdPlotGroupStyleDataString.MgdSettingType mgdSettingType;
                            if (Enum.TryParse(settingType, out mgdSettingType))
                            {
                                switch (mgdSettingType)
                                {
                                    // The stream marker settings are accepted and ignored; only
                                    // the group title is forwarded.
                                    case MgdPlotGroupStyleDataString.MgdSettingType.StreamMarkerStyle: break;
                                    case MgdPlotGroupStyleDataString.MgdSettingType.StreamplotMarker: break;
                                    case MgdPlotGroupStyleDataString.MgdSettingType.StreamMarker: break;
                                    case MgdPlotGroupStyleDataString.MgdSettingType.StreamPlotMarkerStyle: break;
                                    case MgdPlotGroupStyleDataString.MgdSettingType.StreamInitStyle: break;
                                    case MgdPlotGroupStyleDataString.MgdSettingType.PlotGroupTitle:
                                        // The group title and the plot title share SetTitle, so
                                        // whichever arrives last is what the wrapper holds.
                                        managedRenderDataEventsHandler.SetTitle(groupStringData.SettingValue);
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                    }
                    #endregion

                    #region PlotGroupStyleDataVoid
                    // Void group settings carry no value and act purely as commands.
                    if (plotGroupStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotGroupStyleDataVoid)))
                    {
                        MgdPlotGroupStyleDataVoid groupVoidData = plotGroupStyleEvent.StyleData as MgdPlotGroupStyleDataVoid;
                        if (groupVoidData != null)
                        {
                            var settingType = groupVoidData.SettingType.ToString();

                            MgdPlotGroupStyleDataVoid.MgdSettingType mgdSettingType;
                            if (Enum.TryParse(settingType, out mgdSettingType))
                            {
                                switch (mgdSettingType)
                                {
                                    case MgdPlotGroupStyleDataVoid.MgdSettingType.AddStreamMarker: break;
                                    case MgdPlotGroupStyleDataVoid.MgdSettingType.MGD_InteractiveClear:
                                        // The interactive clear takes no arguments and no plot id,
                                        // so its scope is whatever the wrapper applies it to.
                                        managedRenderDataEventsHandler.InteractiveClear();
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                    }
                    #endregion

                    #region MgdPlotGroupStyleDataDoubleMatrix     
                    // Matrix payloads hold point data for interactive drawing, and SettingValue is
                    // passed as a whole.
                    if (plotGroupStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotGroupStyleDataDoubleMatrix)))
                    {
                        MgdPlotGroupStyleDataDoubleMatrix groupDoubleMatrixData = plotGroupStyleEvent.StyleData as MgdPlotGroupStyleDataDoubleMatrix;
                        if (groupDoubleMatrixData != null)
                        {
                            var settingType = groupDoubleMatrixData.SettingType.ToString();

                            MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType mgdSettingType;
                            if (Enum.TryParse(settingType, out mgdSettingType))
                            {
                                switch (mgdSettingType)
                                {
                                    case MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType.UpdateStreamMarker: break;
                                    case MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType.MGD_InteractiveLinePoints:
                                        // Line points and plain points go to separate wrapper
                                        // methods, each receiving the full matrix unchanged.
                                        managedRenderDataEventsHandler.InteractiveLinePoints(groupDoubleMatrixData.SettingValue);
                                        break;
                                    case MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType.MGD_InteractivePoints:
                                        managedRenderDataEventsHandler.InteractivePoints(groupDoubleMatrixData.SettingValue);
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                    }
                    #endregion

                    #region MgdPlotGroupStyleDataDouble
                    // A single double in a group style; only the solid fraction of the interactive
                    // line is forwarded.
                    if (plotGroupStyleEvent.StyleData.GetType().Equals(typeof(MgdPlotGroupStyleDataDouble)))
                    {
                        MgdPlotGroupStyleDataDouble groupDoubleData = plotGroupStyleEvent.StyleData as MgdPlotGroupStyleDataDouble;
                        if (groupDoubleData != null)
                        {
                            var settingType = groupDoubleData.SettingType.ToString();

                            MgdPlotGroupStyleDataDouble.MgdSettingType mgdSettingType;
                            if (Enum.TryParse(settingType, out mgdSettingType))
                            {
                                switch (mgdSettingType)
                                {
                                    case MgdPlotGroupStyleDataDouble.MgdSettingType.MGD_InteractiveLineSolidFraction:
                                        // The fraction is passed without clamping, so any bounds
                                        // on it are left to the wrapper.
                                        managedRenderDataEventsHandler.InteractiveLineSolidFraction(groupDoubleData.SettingValue);
                                        break;
                                    case MgdPlotGroupStyleDataDouble.MgdSettingType.StreamMarkerScale: break;
                                    default:
                                        // The throw propagates out of HandlePlotEvents, because no
                                        // catch surrounds the group-style blocks.
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }
        #endregion
    }
}
