/*
 * Answers model queries for the LiveLink UI from one Revit Document that it owns and disposes.
 * View queries resolve a view by UniqueId and gather its rooms, levels, visible elements and their
 * category ids. Room queries list spatial elements with their levels, and GetElements maps chosen
 * rooms to windows, adjacent stairs and curtain elements. Configuration methods read and replace
 * the Configurations section of the shared AssocHandler XML, building it on first read. Preview
 * methods create temporary views, keep their PreviewControls in a list and later delete those
 * views from the document again.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils;
using System.Windows.Controls;
using System.IO;
using LiveLinkForRevitUtils.AssocHandling;
using System.Xml.Linq;
using Autodesk.Revit.DB.Architecture;

namespace RENNETOR.LiveLink.Revit.UI
{
    /// <summary>
    /// Implements IModelDataProvider
    /// </summary>
    public class IModelDataProviderImplementer :IModelDataProvider, IDisposable
    {
        /// <summary>
        /// Represents a model document.
        /// </summary>
        private readonly Document document;

        /// <summary>
        /// Plain holder filled by GetViewSettings; each list starts empty, so readers can enumerate
        /// it without null checks unless a setter assigned null.
        /// </summary>
        public class ViewContents : IViewContents
        {
            public List<int> CategoryIdsVisible
            {
                get { return categoryIdsVisible; }
                set { categoryIdsVisible = value; }
            }
            private List<int> categoryIdsVisible = new List<int>();
            public List<int> Levels
            {
                get { return levels; }
                set { levels = value; }
            }
            private List<int> levels = new List<int>();
            public List<string> VisibleElements
            {
                get { return visibleElements; }
                set { visibleElements = value; }
            }
            private List<string> visibleElements = new List<string>();
            public List<string> Rooms
            {
                get { return rooms; }
                set { rooms = value; }
            }
            private List<string> rooms = new List<string>();
        }

        /// <summary>
        /// Get View Contents.
        /// </summary>
        /// <param name="viewId">View id in the model document (m_sUniqueId in original dox).</param>
        public IViewContents GetViewSettings(string viewId)
        {
            // Returned even when the id is not a view, or the view is neither 3D nor a floor plan;
            // in those cases all four lists are empty.
            var viewContents = new ViewContents();
            try
            {
                // The string overload of GetElement looks the element up by UniqueId; an unknown
                // id gives null, which the as-cast below turns into the empty result.
                var curElement = document.GetElement(viewId);

                var isView = curElement as View;
                if (isView != null)
                {
                    if (isView.ViewType == ViewType.ThreeD)
                    {
                        var view3D = isView as View3D;
                        List<SpatialElement> visibles;
                        // Rooms are found from the camera eye position; a 3D view without
                        // orientation data yields an empty room list, which is still passed on
                        // below.
                        if (view3D.GetOrientation() != null &&
                                    view3D.GetOrientation().EyePosition != null)
                        {
                            visibles = SpatialElementUtils.GetSpatialElementsByXYZ(view3D, view3D.GetOrientation().EyePosition, true);
                        }
                        else
                        {
                            visibles = new List<SpatialElement>();
                        }
                        //Room Ids
                               var viewLevelIds = visibles.Select(se => se.LevelId.IntegerValue).ToList();
                        // Rooms are reported by UniqueId, while the level ids just above are
                        // integers taken from each room, so a level shared by two rooms appears
                        // twice in Levels.
                        var visibleUniqueIds = new List<string>(visibles.Select(se => se.UniqueId).ToList());
                        viewContents.Rooms.AddRange(visibleUniqueIds);
                        
                        // The result is read as key-value pairs: each key goes to
                        // CategoryIdsVisible and each value is a sequence of strings that is
                        // flattened into VisibleElements.
                        var visibleElements = ViewUtils.GetVisibleElementsInView(isView, visibles);

                        viewContents.VisibleElements.AddRange(visibleElements.SelectMany(veiv => veiv.Value));
                        viewContents.CategoryIdsVisible.AddRange(visibleElements.Select(veiv => veiv.Key));
                        viewContents.Levels.AddRange(viewLevelIds);
                    }
                    // A view has one ViewType, so at most one of the two branches fills the lists.
                    if(isView.ViewType == ViewType.FloorPlan)
                    {
                        // When the plan has no generating level, nothing is added and the contents
                        // stay empty.
                        var viewLevel = isView.GenLevel;
                        if (viewLevel != null)
                        {
                            // Rooms come from the plan's level rather than a camera position, and
                            // the plan's own level id is added once, unlike the per-room level ids
                            // of the 3D branch.
                            var visibles = SpatialElementUtils.GetSpatialElementsByLevel(isView.Document, viewLevel, true);
                            var visibleUniqueIds = new List<string>(visibles.Select(se => se.UniqueId).ToList());
                            ViewUtils.GetVisibleElementsInView(isView, visibles);
                        
                            viewContents.Rooms.AddRange(visibleUniqueIds);
                            var visibleElements = ViewUtils.GetVisibleElementsInView(isView, visibles);

                            viewContents.VisibleElements.AddRange(visibleElements.SelectMany(veiv => veiv.Value));
                            viewContents.CategoryIdsVisible.AddRange(visibleElements.Select(veiv => veiv.Key));
                            viewContents.Levels.Add(viewLevel.Id.IntegerValue);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return viewContents;

        }

        /// <summary>
        /// Lazy setup: on the first call the default configuration is requested and the association
        /// XML is built, and later calls reuse AssocHandler.XMLAssocInformation as it is. Returns
        /// the first Configurations element, or null if the XML has none.
        /// </summary>
        public XElement GetConfigurationNodes()
        {
            if (AssocHandler.XMLAssocInformation == null)
            {
                GetDefaultConfigurationNode();
                AssocHandler.CreateXmlAssocInformation();
            }
            return AssocHandler.XMLAssocInformation.Descendants("Configurations").FirstOrDefault();
        }

        /// <summary>
        /// Builds a fresh Configuration for each matching element under the Configurations node,
        /// keyed by its Id; two elements with the same Id make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public Dictionary<string, IConfiguration> GetConfigurations()
        {
            Dictionary<string, IConfiguration> retVal = new Dictionary<string, IConfiguration>();
            var node = GetConfigurationNodes();
            var confs = node.Descendants(Configuration.StringForConfiguration);
            Configuration newConfiguration;
            foreach (var configuration in confs)
            {
                newConfiguration = new Configuration(configuration);
                retVal.Add(newConfiguration.Id, newConfiguration);
            }
            return retVal;
        }

        /// <summary>
        /// Lists every floor plan view as a (UniqueId, Name) pair, in the order ViewUtils.GetViews
        /// returns them.
        /// </summary>
        public List<Tuple<string, string>> GetLevelViews()
        {
            List<Tuple<string, string>> levelUidName = new List<Tuple<string, string>>();

            var levelViews = ViewUtils.GetViews(document, ViewType.FloorPlan);
            foreach (View levelView in levelViews)
            {
                levelUidName.Add(new Tuple<string,string>(levelView.UniqueId, levelView.Name));
            }

            return levelUidName;
        }


        /// <summary>
        /// Same pairs as GetLevelViews, but for 3D views, keeping only those whose CanBePrinted is
        /// true.
        /// </summary>
        public List<Tuple<string, string>> GetThreeDimensionalViews()
        {
            var levelUidName = new List<Tuple<string, string>>();

            var levelViews = ViewUtils.GetViews(document, ViewType.ThreeD);
            foreach (View levelView in from levelView in levelViews
                                       where levelView.CanBePrinted
                                       select levelView)
            {
                levelUidName.Add(new Tuple<string, string>(levelView.UniqueId, levelView.Name));
            }

            return levelUidName;
        
        }

        public IModelDataProviderImplementer(Document document)
        {
            this.document = document;
        }

        // Holds PreviewControls; typed IDisposable so that this class loads where WPF is missing (Mono)
        private readonly List<IDisposable> previewControls = new List<IDisposable>();

        /// <summary>
        /// Builds a throw-away preview view and wraps it in a PreviewControl. The order matters:
        /// the configuration compiles its element set through the compiler before
        /// CreateViewForPreview shapes the view from those settings.
        /// </summary>
        UserControl IModelDataProvider.GetPreviewContent(IConfigurationSettings configurationSettings)
        {
            // A random file name serves as a view name that is unlikely to clash with existing
            // views.
            var viewName = Path.GetRandomFileName();
            View view = ViewUtils.GetView(viewName, document, ViewDetailLevel.Medium);
            IConfigurationSettingsElementsCompiler configurationSettingsElementsCompiler =
                new ConfigurationSettingsElementsCompiler(document);
            // Passed by ref, so CompileElementsForSynchronization may replace the compiler
            // instance.
            configurationSettings.CompileElementsForSynchronization(ref configurationSettingsElementsCompiler);
            ViewUtils.CreateViewForPreview(document, view, configurationSettings);
            // Returns null when no view could be made; otherwise the control is recorded so
            // DeletePreview can remove its view later.
            if (view != null)
            {
                PreviewControl previewContent = new PreviewControl(document, view.Id);
                previewControls.Add(previewContent);
                return previewContent;
            }
            return null;
        }

        /// <summary>
        /// Deletes each recorded preview view from the document and disposes its control, then
        /// empties the list, so a second call does nothing. The loop casts each entry to
        /// PreviewControl, the only type GetPreviewContent adds.
        /// </summary>
        public void DeletePreview()
        {
            foreach(PreviewControl previewControl in previewControls)
            {
                document.Delete(previewControl.ViewId);
                previewControl.Dispose();
            }
            previewControls.Clear();
        }



        /// <summary>
        /// Replaces the stored configurations with those in tempConfigurations.
        /// AssocHandler.XMLAssocInformation must already exist, as after GetConfigurationNodes, and
        /// must contain an element named by Configuration.StringForConfigurations.
        /// </summary>
        public void SetConfigurationNodes(XDocument tempConfigurations)
        {
            XElement configuration =
                AssocHandler.XMLAssocInformation.Descendants(Configuration.StringForConfigurations).FirstOrDefault();

            configuration.RemoveNodes();
            var nodes = tempConfigurations.Descendants(Configuration.StringForConfiguration);
            // LINQ to XML copies elements that already have a parent, so the nodes are cloned into
            // the stored XML and tempConfigurations stays intact.
            configuration.Add(nodes);
            // The in-memory dictionary is rebuilt from the same nodes so it matches the XML; two
            // nodes with the same Id make Add throw ArgumentException.
            AssocHandler.Configurations.Clear();
            Configuration newConfiguration;
            foreach (var configurationNode in nodes)
            {
                newConfiguration = new Configuration(configurationNode);
                AssocHandler.Configurations.Add(newConfiguration.Id, newConfiguration);
            }
        }


        /// <summary>
        /// The provider owns the document passed to its constructor and disposes it here, so the
        /// document must not be used elsewhere afterwards.
        /// </summary>
        public void Dispose()
        {
            var doc = document;
            if (doc != null)
            {
                doc.Dispose();
            }
        }

        /// <summary>
        /// Delegates to AssocHandler; GetConfigurationNodes calls this before creating the
        /// association XML.
        /// </summary>
        public XElement GetDefaultConfigurationNode()
        {
            XElement retVal = null;
            retVal = AssocHandler.GetDefaultConfiguration();
            return retVal;
        }


        public string GetDefaultConfigurationId()
        {
            return Configuration.DefaultConfigurationId;
        }

        /// <summary>
        /// Get all the spatial elements (rooms and possibly spaces - MEP rooms).
        /// </summary>
        /// <returns>A name-id list.</returns>
        public List<SpatialElementItem> GetRooms()
        {
            var rooms = new List<SpatialElementItem>();


            // Collects every SpatialElement in the document, so besides rooms the list can include
            // spaces and areas.
            FilteredElementCollector col = new FilteredElementCollector(document);
            col.OfClass(typeof(SpatialElement));
            var levels = new Dictionary<string, Level>();

            foreach (var element in col)
            {
                // An element whose LevelId does not resolve to a Level gets an empty level name
                // and UniqueId but keeps the raw LevelId integer.
                var level = document.GetElement(element.LevelId) as Level;
                var levelName = String.Empty;
                var levelUniqueId = String.Empty;
                if (level != null)
                {
                    levelName = level.Name;
                    levelUniqueId = level.UniqueId;
                    // Keyed by level name, so only the first Level seen for each name is kept.
                    if (!levels.ContainsKey(level.Name))
                        levels.Add(level.Name, level);
                }

                // Example: a room named "Kitchen" on level "Ground" yields an item with that name,
                // its UniqueId and integer id, the level's integer id, "Ground" and the level's
                // UniqueId.
                var sp = new SpatialElementItem(element.Name, element.UniqueId, element.Id.IntegerValue,element.LevelId.IntegerValue, levelName, levelUniqueId);
                rooms.Add(sp);
            }
            return rooms;
        }



        /// <summary>
        /// Maps each requested room to the elements tied to it: windows, adjacent stairs and
        /// curtain elements. All sources are merged into the first dictionary, and a list is
        /// created for each key seen for the first time, so a room with no hits in any source has
        /// no key.
        /// </summary>
        public Dictionary<string, List<IElementInfo>> GetElements(List<string> roomIds, IProgressPresenter progressPresenter, ILocalization localization)
        {
            var spatialElements = SpatialElementUtils.GetSpatialElementsByUniqueIds(document, roomIds, true);
            // Cast requires every found spatial element to be a Room; a space or area among them
            // throws InvalidCastException here.
            var rooms = spatialElements.Cast<Room>().ToList();
            // Add the windows.
            var furnitureRoomDictionary = SpatialElementUtils.GetFamilyInstancesContainedInRooms(document, rooms,
                new List<ElementId> { document.Settings.Categories[BuiltInCategory.OST_Windows].Id },
                progressPresenter, localization);
            // Windows are queried twice, once by containment with the windows category and once by
            // room association, and the second result is appended to the first without a duplicate
            // check.
            var windowRoomDictionary = SpatialElementUtils.GetWindowsForRooms(document, rooms);
            foreach (var keyValuePair in windowRoomDictionary)
            {
                foreach (var value in keyValuePair.Value)
                {
                    if (!furnitureRoomDictionary.ContainsKey(keyValuePair.Key))
                    {
                        furnitureRoomDictionary.Add(keyValuePair.Key, new List<IElementInfo>());
                    }
                     furnitureRoomDictionary[keyValuePair.Key].Add(value);
                }

            }
            // Add the stairs.
                var stairsRoomDictionary = SpatialElementUtils.GetAdjacentStairs(document, rooms);
                // Stair results are merged the same way, appending to a room's existing list or
                // starting a new one.
                foreach (var keyValuePair in stairsRoomDictionary)
                {
                    foreach (var value in keyValuePair.Value)
                    {
                        if (!furnitureRoomDictionary.ContainsKey(keyValuePair.Key))
                        {
                            furnitureRoomDictionary.Add(keyValuePair.Key, new List<IElementInfo>());
                        }
                        furnitureRoomDictionary[keyValuePair.Key].Add(value);
                    }
                }

            // Unlike the window and stair queries, this call receives the uncast spatial element
            // list.
            var curtainsRoomDictionary = SpatialElementUtils.GetAdjacentCurtains(document, spatialElements, true, false, false);
            foreach (var keyValuePair in curtainsRoomDictionary)
            {
                foreach (var value in keyValuePair.Value)
                {
                    if (!furnitureRoomDictionary.ContainsKey(keyValuePair.Key))
                    {
                        furnitureRoomDictionary.Add(keyValuePair.Key, new List<IElementInfo>());
                    }
                    furnitureRoomDictionary[keyValuePair.Key].Add(value);
                }
            }
            return furnitureRoomDictionary;


        }
    }
}
