/*
 * Holds the state behind a settings panel: the selected levels and rooms, element rows with their
 * enabled, create-selection and detail-level flags, categories, the room extension mode, several
 * synchronize switches, and the label texts the panel shows. Loading starts in
 * LoadData(IModelData, Configuration), which builds element rows from the model data and hands
 * them to the other two LoadData overloads to fill Levels, Categories and ElementRows and create
 * the filtered, grouped ElementRowsView, then restores the saved choices. While the user edits,
 * the level and room selection handlers disable affected rows, recompute SelectedRooms and refresh
 * the view, and the select and deselect commands flip row and category flags in bulk. GetSettings
 * gathers the current state into a new settings object, which ApplyChanges stores on the
 * configuration, while DiscardChanges puts back the copy taken at load.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.WPF.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Data;
using System.Linq.Expressions;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public class ConfigurationSettingsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Back the bool properties below; synchronizeElements starts true, and all of these are
        /// overwritten from the configuration by LoadData(IModelData, Configuration).
        /// </summary>
        bool synchronizeElements = true;
        bool synchronizeSurfaceOpenings;
        bool synchronizeSurfaceRoomBoundingElements;
        /// <summary>
        /// Built by LoadData(IEnumerable&lt;LevelInfo&gt;) and keyed by LevelId and by room
        /// UniqueId; building them throws if two levels share a LevelId or two rooms share a
        /// UniqueId.
        /// </summary>
        Dictionary<int, LevelInfo> LevelsDictionary;
        Dictionary<string, RoomInfo> RoomsDictionary;
        bool interiorWallsAsSurfaces; 
        /// <summary>
        /// The property setters keep the two extension flags opposite, and these starting values
        /// agree with RoomExtensionMode reporting ExtendToWalls on a new instance.
        /// </summary>
        bool extendRoomToWallsCenterLine;
        bool extendRoomToWalls = true;
        bool createBoundarySelections = true;
        bool createElementsSelections;
        bool synchronizeRoomInteriorWalls;
        bool synchronizeRoomBoundingElements;

        /// <summary>
        /// English defaults for the panel labels; Localize replaces them with translated text, and
        /// several getters below append a colon or an ellipsis to the stored value.
        /// </summary>
        string roomsLabeText = "Rooms";
        string configurationLabelText = "Configuration";
        string previewButtonText = "Preview";
        string elementsLabelText= "Elements";
        string showCategoryLabelText = "Show category";
        string extendToWallsText = "Extend to walls";
        string extendToWallCenterLineText = "Extend to wall center line";
        string roomExtensionGroupText= "Room extension";
        string roomBoundingElmentsGroupText= "Room bounding elements";
        string synchronizeRoomBoundingElementsText= "Synchronize room bounding elements";
        string synchronizeWindowsText= "Synchronize windows";
        string synchronizeRoomInteriorWallsText= "Synchronize room interior walls";
        string selectionsForWallBoundingElementsText= "Selections for wall bounding elements";
        string synchronizeText= "Synchronize";
        public string roomSettingsText= "Room settings";
        string detailLevelText= "Detail level";
        string createSelectionText= "Create selection";
        string roomText= "Room";
        string elementSettingsText= "Element settings";
        string allCategoriesText= "All";
        string selectAllText = "Select All";
        string deselectAllText = "Deselect All";
        string selectElementsText = "Select Elements";
        string categoryText = "Category";
        string surfacesForOpeningsText= "Surfaces for openings";
        string surfacesForRoomInteriorWallsText = "Surfaces for room interior walls";
        string surfacesForRoomBoundingElementsText = "Surfaces for room bounding elements";
        string solidsForRoomBoundingElementsText = "Solids for room bounding elements";

        /// <summary>
        /// Filtered, sorted and grouped view over elementRows, created by
        /// InizializeElementRowsView; RefreshElements and the CategoryForFilter setter call Refresh
        /// on it, so it must exist before they run.
        /// </summary>
        ICollectionView elementRowsView;
        /// <summary>
        /// The category picked in the filter; CategoryId -1 is the All entry that LoadData inserts
        /// at index 0, and FilterCategories lets every row through for it.
        /// </summary>
        CategoryInfo categoryForFilter;
        ObservableCollection<CategoryInfo> categories;
        ObservableCollection<ElementsDisplayRow> elementRows;
        Configuration selectedConfiguration;
        ObservableCollection<LevelInfo> levels;

        /// <summary>
        /// Created lazily by their property getters, so each field stays null until its getter is
        /// first read; CanExecute skips the null ones when it raises change notifications.
        /// </summary>
        ICommand selectLevelRoomsCommand;
        ICommand deselectLevelRoomsCommand;

        ICommand selectElementsCommand;
        ICommand deselectElementsCommand;

        ICommand selectSelectionsCommand;
        ICommand deselectSelectionsCommand;

        ICommand selectElementsDetailLevelBoundingBoxCommand;
        ICommand selectElementsDetailLevelOriginalCommand;

        /// <summary>
        /// RefreshElements replaces these as whole collections instead of editing them in place, so
        /// bound views learn of the change through PropertyChanged.
        /// </summary>
        ObservableCollection<RoomInfo> selectedRooms = new ObservableCollection<RoomInfo>();
        ObservableCollection<string> distinctElementNamesInSelectedRooms = new ObservableCollection<string>();

        /// <summary>
        /// True while LevelSelectionChanged runs; RoomSelectionChanged returns at once while it is
        /// set, so room changes made during a level change do not cause a second row pass and view
        /// refresh.
        /// </summary>
        bool refreshingLevelSelection = false;

        /// <summary>
        /// Translates the labels: the three button texts inherited from the base are translated
        /// from their current values, the rest from fixed keys. Call it before LoadData, because
        /// the All category copies allCategoriesText at load time. None of these assignments raises
        /// PropertyChanged, so bound labels show the new text only when they read it again.
        /// </summary>
        public void Localize(ILocalization localization) {
            CancelButtonText = localization.Localize(CancelButtonText);
            OkButtonText = localization.Localize(OkButtonText);
            HelpButtonText = localization.Localize(HelpButtonText);

            configurationLabelText = localization.Localize("Configuration");
            PreviewButtonText = localization.Localize("Preview");
            roomsLabeText = localization.Localize("Rooms");
            
            elementsLabelText=localization.Localize("Elements[revit]");
            showCategoryLabelText = localization.Localize("Show_category");
            extendToWallsText = localization.Localize("Extend_to_walls");
            extendToWallCenterLineText = localization.Localize("Extend_to_wall_center_line");
            roomExtensionGroupText = localization.Localize("Room_extension");
            roomBoundingElmentsGroupText = localization.Localize("Room_bounding_elements");
            synchronizeRoomBoundingElementsText = localization.Localize("Synchronize_room_bounding_elements");
            synchronizeWindowsText = localization.Localize("Synchronize_windows");
            synchronizeRoomInteriorWallsText= localization.Localize("Synchronize_room_interior_walls");
            // Filled from the same Create_selection key as createSelectionText below.
            selectionsForWallBoundingElementsText = localization.Localize("Create_selection");
            synchronizeText = localization.Localize("Synchronize");
            roomSettingsText = localization.Localize("Room_settings");
            detailLevelText = localization.Localize("Detail_level");
            createSelectionText = localization.Localize("Create_selection");
            roomText = localization.Localize("Room[revit]");
            elementSettingsText = localization.Localize("Element_settings");
            allCategoriesText = localization.Localize("All");
            selectAllText = localization.Localize("Select_all");
            deselectAllText = localization.Localize("Deselect_all");
            selectElementsText = localization.Localize("Select_elements");
            categoryText = localization.Localize("Category");
            surfacesForOpeningsText = localization.Localize("Surfaces_for_openings");
            surfacesForRoomInteriorWallsText = localization.Localize("Surfaces_for_room_interior_walls");
            surfacesForRoomBoundingElementsText = localization.Localize("Surfaces_for_room_bounding_elements");
            solidsForRoomBoundingElementsText = localization.Localize("Solids_for_room_bounding_elements");
        }

        public string CategoryText {
            get {
                return categoryText;
            }
            set { categoryText = value; }
        }
        public string ElementSettingsText {
            get {
                return elementSettingsText;
            }
            set { elementSettingsText = value; }
        }

        /// <summary>
        /// Returns the stored text with a colon appended, while ElementsMenuItemText returns the
        /// same field without it, so the default reads as Elements: here and Elements there. The
        /// setters store the value as given, so a value that already ends in a colon would show
        /// two.
        /// </summary>
        public string ElementsLabelText {
            get {
                return elementsLabelText + ":";
            }
            set { elementsLabelText = value; }
        }

        public string ElementsMenuItemText {
            get {
                return elementsLabelText;
            }
            set { elementsLabelText = value; }
        }

        /// <summary>
        /// Appends a colon when read, so the default shows as Show category:.
        /// </summary>
        public string ShowCategoryLabelText {
            get {
                return showCategoryLabelText + ":";
            }
            set { showCategoryLabelText = value; }
        }

        public string ExtendToWallsText {
            get {
                return extendToWallsText;
            }
            set { extendToWallsText = value; }
        }

        public string ExtendToWallCenterLineText {
            get {
                return extendToWallCenterLineText;
            }
            set { extendToWallCenterLineText = value; }
        }

        
        public string RoomExtensionGroupText {
            get {
                return roomExtensionGroupText;
            }
            set { roomExtensionGroupText = value; }
        }
        public string RoomBoundingElementsGroupText {
            get { return roomBoundingElmentsGroupText; }
            set { roomBoundingElmentsGroupText = value; }
        }

        public string SynchronizeRoomBoundingElementsText {
            get { return synchronizeRoomBoundingElementsText; }
            set { synchronizeRoomBoundingElementsText = value; }
        }

        public string SynchronizeWindowsText {
            get { return synchronizeWindowsText; }
            set { synchronizeWindowsText = value; }
        }

        public string SynchronizeRoomInteriorWallsText
        {
            get { return synchronizeRoomInteriorWallsText; }
            set { synchronizeRoomInteriorWallsText= value; }
        }

        public string SelectionsForWallBoundingElementsText {
            get { return selectionsForWallBoundingElementsText; }
            set { selectionsForWallBoundingElementsText = value; }
        }

        public string SynchronizeText {
            get { return synchronizeText; }
            set { synchronizeText = value; }
        }

        public string DetailLevelText {
            get { return detailLevelText; }
            set { detailLevelText = value; }
        }

        public string CreateSelectionText {
            get { return createSelectionText; }
            set { createSelectionText = value; }
        }

        public string RoomText {
            get { return roomText; }
            set { roomText = value;}
        }
        /// <summary>
        /// The only label setter that raises PropertyChanged; the other label setters just store
        /// the value.
        /// </summary>
        public string RoomSettingsText {
            get { return roomSettingsText; }
            set {
                roomSettingsText = value;
                NotifyPropertyChanged("RoomSettingsText");
            }
        }

        /// <summary>
        /// Appends a colon when read, so the default Rooms reads as Rooms:.
        /// </summary>
        public string RoomsLabeText {
            get {return roomsLabeText + ":";}
            set { roomsLabeText = value; }
        }

        public string ConfigurationLabelText {
            get {return configurationLabelText + ":";}
            set {configurationLabelText = value; }
        }

        /// <summary>
        /// Appends an ellipsis when read, so Preview reads as Preview...; the setter stores the
        /// text without it, which lets Localize pass the bare translation.
        /// </summary>
        public string PreviewButtonText {
            get {return previewButtonText + "...";}
            set { previewButtonText = value; }
        }

        public string SelectAllText {
            get {
                return selectAllText;
            }
            set { selectAllText = value; }
        }

        public string DeselectAllText {
            get {
                return deselectAllText;
            }
            set { deselectAllText = value;}
        }

        public string SelectElementsText {
            get {
                return selectElementsText;
            }
            set { selectElementsText = value; }
        }

        /// <summary>
        /// Setting this stores the flag, asks every command created so far to re-query whether it
        /// can run, then raises the view model's own notification. Commands not yet created are
        /// null in the list and are skipped. The foreach casts each entry to CommandHandler, so a
        /// command of another ICommand type assigned through one of the setters makes this throw
        /// InvalidCastException.
        /// </summary>
        public bool CanExecute {
            get { return canExecute; }
            set {
                canExecute = value;
                var handlers = new List<ICommand>() {  selectLevelRoomsCommand, deselectLevelRoomsCommand,
                    selectElementsCommand, deselectElementsCommand, selectSelectionsCommand , deselectSelectionsCommand,
                    selectElementsDetailLevelBoundingBoxCommand, selectElementsDetailLevelOriginalCommand};

                foreach (CommandHandler ch in handlers) {
                    if (ch != null) {
                        ch.RaiseCanExecuteChanged();
                    }
                }
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Created on first read with the current canExecute value and GetCanExecute. The parameter
        /// is meant to be a LevelInfo; anything else reaches SelectDeselectLevelRooms as null and
        /// does nothing. LoadData(IModelData, Configuration) reads this getter to hand the command
        /// to LevelInfo.
        /// </summary>
        public ICommand SelectLevelRoomsCommand {
            get {
                if (selectLevelRoomsCommand == null) {
                    selectLevelRoomsCommand = new CommandHandler(
                            parameter =>
                            {
                                LevelInfo levelInfo = parameter as LevelInfo;
                                SelectDeselectLevelRooms(levelInfo, true);
                            },
                            canExecute, GetCanExecute);
                }

                return selectLevelRoomsCommand;
            }
            set {
                selectLevelRoomsCommand = value;
            }
        }

        /// <summary>
        /// Works like SelectLevelRoomsCommand but clears the level and its rooms.
        /// </summary>
        public ICommand DeselectLevelRoomsCommand {
            get {
                if (deselectLevelRoomsCommand == null) {
                    deselectLevelRoomsCommand = new CommandHandler(
                            parameter =>
                            {
                                LevelInfo levelInfo = parameter as LevelInfo;
                                SelectDeselectLevelRooms(levelInfo, false);
                            },
                            canExecute, GetCanExecute);
                }

                return deselectLevelRoomsCommand;
            }
            set {
                deselectLevelRoomsCommand = value;
            }
        }

        /// <summary>
        /// Sets the level's Selected flag, and sets Enabled and Selected on every room of the level
        /// to the same value. Deselecting a level therefore also disables its rooms, and selecting
        /// it enables them again. A null level leaves everything unchanged.
        /// </summary>
        static void SelectDeselectLevelRooms(LevelInfo levelInfo, bool select) {
            if (levelInfo != null) {
                levelInfo.Selected = select;
                foreach (RoomInfo ri in levelInfo.Rooms) {
                    ri.Enabled = select;
                    ri.Selected = select;
                }
            }
        }

        /// <summary>
        /// Enables the rows picked by the parameter and leaves their CreateSelection flag alone,
        /// because it passes null as the selection argument of SelectElements.
        /// </summary>
        public ICommand SelectElementsCommand {
            get {
                if (selectElementsCommand == null) {
                    selectElementsCommand = new CommandHandler(
                            parameter => SelectElements(parameter, true, null),
                            canExecute, GetCanExecute);
                }

                return selectElementsCommand;
            }
            set {
                selectElementsCommand = value;
            }
        }

        public ICommand DeselectElementsCommand {
            get {
                if (deselectElementsCommand == null) {
                    deselectElementsCommand = new CommandHandler(
                            parameter => SelectElements(parameter, false, null),
                            canExecute, GetCanExecute);
                }

                return deselectElementsCommand;
            }
            set {
                deselectElementsCommand = value;
            }
        }

        /// <summary>
        /// Turns on CreateSelection for the matching rows without touching Enabled, because it
        /// passes null as the select argument.
        /// </summary>
        public ICommand SelectSelectionsCommand {
            get {
                if (selectSelectionsCommand == null) {
                    selectSelectionsCommand = new CommandHandler(
                            parameter => SelectElements(parameter, null, true),
                            canExecute, GetCanExecute);
                }

                return selectSelectionsCommand;
            }
            set {
                selectSelectionsCommand = value;
            }
        }

        public ICommand DeselectSelectionsCommand {
            get {
                if (deselectSelectionsCommand == null) {
                    deselectSelectionsCommand = new CommandHandler(
                            parameter => SelectElements(parameter, null, false),
                            canExecute, GetCanExecute);
                }

                return deselectSelectionsCommand;
            }
            set {
                deselectSelectionsCommand = value;
            }
        }

        /// <summary>
        /// Updates row flags in bulk: select sets Enabled and selection sets CreateSelection, and a
        /// null argument leaves that flag as it is. A RoomInfo parameter matches every row whose
        /// RoomId, FromRoom or ToRoom is that room, whether or not the room is selected. A
        /// CategoryInfo, or a string compared with a row's DisplayText, matches only rows that
        /// touch one of SelectedRooms. Any other parameter type changes nothing.
        /// </summary>
        void SelectElements(object parameter, bool? select, bool? selection) {
            // With both flags null there is nothing to set.
            if (!select.HasValue && !selection.HasValue) {
                return;
            }
            if (parameter is RoomInfo) {
                RoomInfo room = parameter as RoomInfo;
                foreach (ElementsDisplayRow er in ElementRows.Where(er => er.RoomId == room.UniqueId ||
                    er.FromRoom == room.UniqueId || er.ToRoom == room.UniqueId)) {
                    if (select.HasValue) {
                        er.Enabled = select.Value;
                    }
                    if (selection.HasValue) {
                        er.CreateSelection = selection.Value;
                    }
                }
            } else if (parameter is CategoryInfo) {
                CategoryInfo category = parameter as CategoryInfo;
                // The All entry: every category takes the new flags, then so does every row that
                // touches a selected room, whatever its category.
                if (category.CategoryId == -1)  {
                    foreach (CategoryInfo ci in Categories) {
                        if (select.HasValue) {
                            ci.Enabled = select.Value;
                        }
                        if (selection.HasValue) {
                            ci.CreateSelections = selection.Value;
                        }
                    }
                    // The SelectedRooms ids are projected again for each row and for each of the
                    // three room fields, so the cost grows with the number of rows times the
                    // number of selected rooms.
                    foreach (ElementsDisplayRow er in ElementRows.Where(
                        er => SelectedRooms.Select(r => r.UniqueId).Contains(er.RoomId) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.FromRoom) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.ToRoom))) {
                        if (select.HasValue) {
                            er.Enabled = select.Value;
                        }
                        if (selection.HasValue) {
                            er.CreateSelection = selection.Value;
                        }
                    }
                } else {
                    // A single category: only rows of that category that touch a selected room are
                    // updated.
                    foreach (ElementsDisplayRow er in ElementRows.Where(er => 
                        er.CategoryId == category.CategoryId).
                        Where(er => SelectedRooms.Select(r => r.UniqueId).Contains(er.RoomId) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.FromRoom) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.ToRoom))) {
                        if (select.HasValue) {
                            er.Enabled = select.Value;
                            // The category flag is set inside the loop, so it changes only when at
                            // least one row matched. For example, if no rows of category 7 are in
                            // the selected rooms, deselecting category 7 leaves its Enabled flag
                            // as it was.
                            category.Enabled = select.Value;
                        }
                        if (selection.HasValue) {
                            er.CreateSelection = selection.Value;
                            category.CreateSelections = selection.Value;
                        }
                    }
                }
            } else if (parameter is string) {
                // Compared with DisplayText, which is built at load as the type name, a colon and
                // the element name, or as the element name alone.
                string elementName = parameter as string;
                foreach (ElementsDisplayRow er in ElementRows.Where(er => er.DisplayText == elementName).
                    Where(er => SelectedRooms.Select(r => r.UniqueId).Contains(er.RoomId) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.FromRoom) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.ToRoom))) {
                    if (select.HasValue) {
                        er.Enabled = select.Value;
                    }
                    if (selection.HasValue) {
                        er.CreateSelection = selection.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Sets DetailLevel.Bounding on the rows picked by the parameter, using the same room,
        /// category and name rules as SelectElements.
        /// </summary>
        public ICommand SelectElementsDetailLevelBoundingBoxCommand {
            get {
                if (selectElementsDetailLevelBoundingBoxCommand == null) {
                    selectElementsDetailLevelBoundingBoxCommand = new CommandHandler(
                            parameter => SelectElemenetsDetailLevel(parameter, Interfaces.DetailLevel.BoundingBox),
                            canExecute, GetCanExecute);
                }

                return selectElementsDetailLevelBoundingBoxCommand;
            }
            set {
                selectElementsDetailLevelBoundingBoxCommand = value;
            }
        }

        public ICommand SelectElementsDetailLevelOriginalCommand {
            get {
                if (selectElementsDetailLevelOriginalCommand == null) {
                    selectElementsDetailLevelOriginalCommand = new CommandHandler(
                            parameter => SelectElemenetsDetailLevel(parameter, Interfaces.DetailLevel.Original),
                            canExecute, GetCanExecute);
                }

                return selectElementsDetailLevelOriginalCommand;
            }
            set {
                selectElementsDetailLevelOriginalCommand = value;
            }
        }

        /// <summary>
        /// Assigns one detail level to a set of rows. A RoomInfo picks every row that touches that
        /// room; the All category picks every row that touches any selected room; another category
        /// or a DisplayText string narrows those to the matching rows. Unlike SelectElements, this
        /// never changes the category objects, and other parameter types do nothing.
        /// </summary>
        void SelectElemenetsDetailLevel(object parameter, Interfaces.DetailLevel detailLevel) {
            if (parameter is RoomInfo) {
                RoomInfo room = parameter as RoomInfo;
                foreach (ElementsDisplayRow er in ElementRows.Where(er => er.RoomId == room.UniqueId ||
                    er.FromRoom == room.UniqueId || er.ToRoom == room.UniqueId)) {
                    er.DetailLevel = detailLevel;
                }
            } else if (parameter is CategoryInfo) {
                CategoryInfo category = parameter as CategoryInfo;
                if (category.CategoryId == -1) {
                    foreach (ElementsDisplayRow er in ElementRows.Where(
                        er => SelectedRooms.Select(r => r.UniqueId).Contains(er.RoomId) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.FromRoom) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.ToRoom))) {
                        er.DetailLevel = detailLevel;
                    }
                } else {
                    foreach (ElementsDisplayRow er in ElementRows.Where(er =>
                        er.CategoryId == category.CategoryId).
                        Where(er => SelectedRooms.Select(r => r.UniqueId).Contains(er.RoomId) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.FromRoom) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.ToRoom))) {
                        er.DetailLevel = detailLevel;
                    }
                }
            } else if (parameter is string) {
                string elementName = parameter as string;
                foreach (ElementsDisplayRow er in ElementRows.Where(er => er.DisplayText == elementName).
                    Where(er => SelectedRooms.Select(r => r.UniqueId).Contains(er.RoomId) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.FromRoom) ||
                        SelectedRooms.Select(r => r.UniqueId).Contains(er.ToRoom))) {
                    er.DetailLevel = detailLevel;
                }
            }
        }

        public string SurfacesForOpeningsText {
            get { return surfacesForOpeningsText; }
            set { surfacesForOpeningsText = value; }
        }

        public string SurfacesForRoomInteriorWallsText {
            get { return surfacesForRoomInteriorWallsText; }
            set { surfacesForRoomInteriorWallsText= value; }
        }

        public string SurfacesForRoomBoundingElementsText {
            get { return surfacesForRoomBoundingElementsText; }
            set { surfacesForRoomBoundingElementsText = value; }
        }
        public string SolidsForRoomBoundingElementsText {
            get { return solidsForRoomBoundingElementsText; }
            set { solidsForRoomBoundingElementsText = value; }
        }

        /// <summary>
        /// RefreshElements calls this when refreshing the view throws InvalidOperationException,
        /// before it tries the refresh again; when it is null, the retry runs without it.
        /// </summary>
        public Action CancelEditAction { get; set; }

        /// <summary>
        /// Set by LoadData(IModelData, Configuration); ApplyChanges and DiscardChanges write
        /// settings back onto this object, so both need a load to have happened first.
        /// </summary>
        public Configuration SelectedConfiguration {
            get {
                return selectedConfiguration;
            }
            set {
                selectedConfiguration = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, Configuration>(csm => csm.SelectedConfiguration));
            }
        }

        /// <summary>
        /// Changing the filter re-runs the view filter through RefreshElements, but only once the
        /// view exists. LoadData makes the first assignment before InizializeElementRowsView, so
        /// that one only stores the value and notifies.
        /// </summary>
        public CategoryInfo CategoryForFilter {
            get {
                return categoryForFilter;
            }
            set {
                categoryForFilter = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, CategoryInfo>(csm => csm.CategoryForFilter));
                if (elementRowsView != null) {
                    RefreshElements();
                }
            }
        }

        public ObservableCollection<CategoryInfo> Categories {
            get {
                return categories;
            }
            set {
                categories = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, ObservableCollection<CategoryInfo>>(csm => csm.Categories));
            }
        }

        /// <summary>
        /// The mode that GetSettings saves. It raises no PropertyChanged.
        /// UpdateSelectedRoomExtensionMode keeps it in step with the extension flags, choosing
        /// ExtendToWallCenterLine when the center-line flag is set and ExtendToWalls otherwise.
        /// </summary>
        public RoomExtension SelectedRoomExtensionMode { get; set; }
        void UpdateSelectedRoomExtensionMode() {
            if (extendRoomToWallsCenterLine) {
                SelectedRoomExtensionMode = RoomExtension.ExtendToWallCenterLine;
            } else {
                SelectedRoomExtensionMode = RoomExtension.ExtendToWalls;
            }
        }

        /// <summary>
        /// Setting either extension flag sets the other to the opposite value through its property,
        /// and the equality check at the top of each setter ends the recursion. Traced from the
        /// defaults: setting this to true stores true and sets ExtendRoomToWalls to false. That
        /// setter stores false, finds this flag already true so the call back here returns, updates
        /// the mode and notifies. Control then returns here, the mode is updated again, and this
        /// property notifies last.
        /// </summary>
        public bool ExtendRoomToWallsCenterLine {
            get {
                return extendRoomToWallsCenterLine;
            }
            set {
                // Without this check the two setters would keep calling each other.
                if (extendRoomToWallsCenterLine == value) {
                    return;
                }
                extendRoomToWallsCenterLine = value;
                ExtendRoomToWalls = !value;
                UpdateSelectedRoomExtensionMode();

                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, bool>(csm => csm.ExtendRoomToWallsCenterLine));
            }
        }

        public bool ExtendRoomToWalls {
            get {
                return extendRoomToWalls;
            }
            set {
                if (extendRoomToWalls == value) {
                    return;
                }
                extendRoomToWalls = value;
                ExtendRoomToWallsCenterLine = !value;
                UpdateSelectedRoomExtensionMode();

                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, bool>(csm => csm.ExtendRoomToWalls));
            }
        }

        /// <summary>
        /// Derived only from the center-line flag, so it always reports one of the two extension
        /// values. Setting ExtendToWalls or ExtendToWallCenterLine goes through the flag setters,
        /// where the first assignment already puts the second flag in place, so the second
        /// assignment returns early; any other value leaves both flags unchanged.
        /// </summary>
        public RENNETOR.LiveLink.Revit.Interfaces.RoomExtension RoomExtensionMode {
            get {
                var extension = RENNETOR.LiveLink.Revit.Interfaces.RoomExtension.ExtendToWalls;
                if (extendRoomToWallsCenterLine) {
                    extension = RENNETOR.LiveLink.Revit.Interfaces.RoomExtension.ExtendToWallCenterLine;
                }
                return extension;
            }
            set {
                if (value== RENNETOR.LiveLink.Revit.Interfaces.RoomExtension.ExtendToWalls){
                    ExtendRoomToWalls = true;
                    ExtendRoomToWallsCenterLine = false;
                } 
                if (value == RENNETOR.LiveLink.Revit.Interfaces.RoomExtension.ExtendToWallCenterLine) {
                    ExtendRoomToWalls = false;
                    ExtendRoomToWallsCenterLine = true;
                }
            }
        }

        /// <summary>
        /// Starts true; overwritten on load and saved by GetSettings.
        /// </summary>
        public bool CreateBoundarySelections {
            get {
                return createBoundarySelections;
            }
            set {
                createBoundarySelections = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, bool>(csm => csm.CreateBoundarySelections));
            }
        }

        public bool CreateElementsSelections {
            get {
                return createElementsSelections;
            }
            set {
                createElementsSelections = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, bool>(csm => csm.CreateElementsSelections));
            }
        }

        public bool SynchronizeRoomBoundingElements {
            get {
                return synchronizeRoomBoundingElements;
            }
            set {
                synchronizeRoomBoundingElements = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, bool>(csm => csm.SynchronizeRoomBoundingElements));
            }
        }

        public bool SynchronizeSurfaceRoomBoundingElements {
            get {
                return synchronizeSurfaceRoomBoundingElements;
            }
            set {
                synchronizeSurfaceRoomBoundingElements = value;
                NotifyPropertyChanged("SynchronizeSurfaceRoomBoundingElements");
            }
        }

        public bool SynchronizeSurfaceOpenings {
            get {
                return synchronizeSurfaceOpenings;
            }
            set {
                synchronizeSurfaceOpenings = value;
                NotifyPropertyChanged("SynchronizeSurfaceOpenings");
            }
        }

        public bool SynchronizeRoomInteriorWalls {
            get {
                return synchronizeRoomInteriorWalls;
            }
            set {
                synchronizeRoomInteriorWalls = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, bool>(csm => csm.SynchronizeRoomInteriorWalls));
            }
        }

        /// <summary>
        /// Stores the value without raising PropertyChanged. LoadData restores it from the loaded
        /// configuration, so GetSettings saves it back unchanged unless something sets it.
        /// </summary>
        public bool InteriorWallsAsSurfaces {
            get { return interiorWallsAsSurfaces; }
            set { interiorWallsAsSurfaces = value; }
        }

        public ObservableCollection<LevelInfo> Levels {
            get {
                return levels;
            }
            set {
                levels = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, ObservableCollection<LevelInfo>>(csm => csm.Levels));
            }
        }

        public bool SynchronizeElements {
            get { 
                return synchronizeElements; 
            }
            set { 
                synchronizeElements = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, bool>(csm => csm.SynchronizeElements));
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged, but InizializeElementRowsView assigns the field
        /// directly, so creating the view sends no notification.
        /// </summary>
        public ICollectionView ElementRowsView {
            get {
                return elementRowsView;
            }
            set {
                elementRowsView = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, ICollectionView>(csm => csm.ElementRowsView));
            }
        }

        /// <summary>
        /// Replacing the collection does not rebuild ElementRowsView; LoadData calls
        /// InizializeElementRowsView after assigning it so that the view comes from the new
        /// collection.
        /// </summary>
        public ObservableCollection<ElementsDisplayRow> ElementRows {
            get {
                return elementRows;
            }
            set {
                elementRows = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName<ConfigurationSettingsViewModel, ObservableCollection<ElementsDisplayRow>>(csm => csm.ElementRows));
            }
        }

        /// <summary>
        /// CollectionViewSource.GetDefaultView returns the shared default view of the collection,
        /// so any control bound straight to ElementRows sees the same sorting, grouping and filter.
        /// Rows are sorted by their Name property, grouped by CategoryId through
        /// CategoryRowsGrouper, and shown or hidden by FilterCategories.
        /// </summary>
        private void InizializeElementRowsView() {
            elementRowsView = CollectionViewSource.GetDefaultView(this.ElementRows);

            elementRowsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            PropertyGroupDescription groupDescription = new PropertyGroupDescription();
            groupDescription.PropertyName = "CategoryId";
            groupDescription.Converter = new CategoryRowsGrouper();
            elementRowsView.GroupDescriptions.Add(groupDescription);

            elementRowsView.Filter = new Predicate<object>(FilterCategories);
        }

        /// <summary>
        /// Decides for each row whether it appears in the view. On every call it rebuilds the list
        /// of selected level ids and the selected rooms of selected levels. It then requires the
        /// row's Level to be selected and at least one of RoomId, FromRoom or ToRoom to be among
        /// those rooms, and finally applies the category filter. Example: level 1 is selected with
        /// room A selected, and level 2 is unselected with room C selected. A level 1 row with
        /// RoomId B and ToRoom A passes, a level 1 row linked only to C fails, and every level 2
        /// row fails.
        /// </summary>
        bool FilterCategories(object item) {
            ElementsDisplayRow row = item as ElementsDisplayRow;
            var levelIds = new List<int>();
            var roomIds = new List<string>();
            foreach (LevelInfo level in Levels.Where(l => l.Selected)) {
                levelIds.Add(level.LevelId);
                roomIds.AddRange(level.Rooms.Where(r => r.Selected).Select(r=>r.UniqueId));
            }

            if (!levelIds.Contains(row.Level)) {
                return false;
            }

            if (!roomIds.Contains(row.RoomId) && !roomIds.Contains(row.FromRoom) && !roomIds.Contains(row.ToRoom)) {
                return false;
            }

            // The All entry accepts any row that passed the level and room checks.
            if (CategoryForFilter.CategoryId == -1) {
                return true;
            }

            if (row != null) {
                if (row.CategoryId == CategoryForFilter.CategoryId) {
                    return true;
                } else {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a category that starts enabled with selections on, and registers its name in the
        /// shared CategoryIdNameConverter table; Dictionary.Add throws if that id is already there.
        /// </summary>
        void AddCategory(string name, int id) {
            Categories.Add(new CategoryInfo() {Name = name, CategoryId = id, CreateSelections=true, Enabled=true });
            CategoryIdNameConverter.CategoryIdNameDictionary.Add(id, name);
        }

        /// <summary>
        /// Fills Levels and puts this instance's handlers into the static OnSelectionChanged
        /// members of LevelInfo and RoomInfo. Those members are shared by every instance, so the
        /// view model loaded most recently receives the selection callbacks.
        /// </summary>
        public void LoadData( IEnumerable<LevelInfo> levels) {
            Levels = new ObservableCollection<LevelInfo>(levels);
            LevelInfo.OnSelectionChanged = LevelSelectionChanged;
            RoomInfo.OnSelectionChanged = RoomSelectionChanged;

            // ToDictionary throws ArgumentException on a repeated LevelId or room UniqueId, so
            // both must be unique across the loaded levels.
            LevelsDictionary = Levels.ToDictionary(l => l.LevelId);
            RoomsDictionary = Levels.SelectMany(l => l.Rooms).ToDictionary(r => r.UniqueId);
        }

        /// <summary>
        /// Handles a change to a level's selection. A deselected level disables every row on it;
        /// selecting a level enables nothing. The flag is set for the whole call and cleared in
        /// finally, even if the refresh throws, so RoomSelectionChanged is never left blocked.
        /// </summary>
        public void LevelSelectionChanged(LevelInfo levelInfo) {
            try
            {
                refreshingLevelSelection = true;
                if (levelInfo.Selected == false)
                {
                    foreach (ElementsDisplayRow er in ElementRows.Where(e => e.Level == levelInfo.LevelId))
                    {
                        er.Enabled = false;
                    }
                }
                RefreshElements();
            }
            finally
            {
                refreshingLevelSelection = false;
            }
        }

        /// <summary>
        /// Handles a change to a room's selection. It returns at once during a level change;
        /// otherwise it disables every row linked to a deselected room through RoomId, FromRoom or
        /// ToRoom, then refreshes. Selecting a room does not enable its rows.
        /// </summary>
        public void RoomSelectionChanged(RoomInfo roomInfo) {
            if (refreshingLevelSelection)
            {
                return;
            }
            if (roomInfo.Selected == false) {
                foreach (ElementsDisplayRow er in ElementRows.Where(e => e.RoomId == roomInfo.UniqueId ||
                    e.ToRoom == roomInfo.UniqueId || e.FromRoom == roomInfo.UniqueId)) {
                    er.Enabled = false;
                }
            }
            RefreshElements();
        }

        /// <summary>
        /// Recomputes SelectedRooms as the selected rooms of selected levels, and
        /// DistinctElementNamesInSelectedRooms as the distinct DisplayText values of rows whose
        /// RoomId (not FromRoom or ToRoom) is one of those rooms. It then refreshes the view so
        /// FilterCategories runs again. elementRowsView must already exist.
        /// </summary>
        private void RefreshElements()
        {
            try {
                if (Levels != null) {
                    SelectedRooms = new ObservableCollection<RoomInfo>(Levels.Where(l => l.Selected).
                        SelectMany(l => l.Rooms).Where(r => r.Selected == true));

                    DistinctElementNamesInSelectedRooms =
                        new ObservableCollection<string>(ElementRows.Where(er => SelectedRooms.Select(r => r.UniqueId).Contains(er.RoomId)).
                        Select(er => er.DisplayText).Distinct());
                }
                elementRowsView.Refresh();
            }  catch (InvalidOperationException) {
                if (CancelEditAction != null) {
                    CancelEditAction();
                }
                elementRowsView.Refresh();
            }    
        }

        /// <summary>
        /// Second stage of loading: levels first, then categories with an All entry at index 0,
        /// then element rows, then the filter set to All, then the shared id-to-name table rebuilt,
        /// and the view created last. The view must come last because CategoryForFilter refreshes
        /// it once it exists.
        /// </summary>
        public void LoadData( IEnumerable<LevelInfo> levels, List<ElementsDisplayRow> elementsDisplayRows,
            Dictionary<int,CategoryInfo> categories) {

            LoadData(levels);

            List<CategoryInfo> categoryNames = categories.Values.ToList();
            // The All pseudo-category with id -1 takes its name from allCategoriesText as it is
            // now, so Localize must run first for a translated name. If the input already has a
            // category with id -1, filling the table below throws.
            CategoryInfo catAll = new CategoryInfo() { Name = allCategoriesText, CategoryId = -1, Enabled = true, CreateSelections=true };
            categoryNames.Insert(0, catAll);
            this.Categories = new ObservableCollection<CategoryInfo>(categoryNames.Cast<CategoryInfo>());

            ElementRows = new ObservableCollection<ElementsDisplayRow>(elementsDisplayRows);
            CategoryForFilter = Categories[0];
            // The converter's table is static, so each load replaces it and it holds only the
            // latest categories.
            CategoryIdNameConverter.CategoryIdNameDictionary = new Dictionary<int, string>();
            foreach (CategoryInfo ci in Categories)
            {
                CategoryIdNameConverter.CategoryIdNameDictionary.Add(ci.CategoryId,ci.Name);
            }
            InizializeElementRowsView();
        }

        ConfigurationSettings backupSettings;
        /// <summary>
        /// Full load from model data and a saved configuration. It builds one row per element of
        /// each room, loads levels, categories and rows through the overload above, then restores
        /// the saved room, level, element, detail, category and selection choices and the scalar
        /// switches.
        /// </summary>
        public void LoadData(IModelData modelData,  Configuration configuration) {

            SelectedConfiguration = configuration;
            // Defaults are written onto the configuration itself, so it keeps them even if the
            // user later discards.
            if (configuration.ConfigurationSettings == null) {
                configuration.ConfigurationSettings = ConfigurationSettings.CreateDefaultSettings();
            }

            // Copy kept for DiscardChanges, taken before any user edit.
            backupSettings = ConfigurationSettings.CopySettings(configuration.ConfigurationSettings, false);

            IEnumerable<LevelInfo> levels = modelData.Levels;
            // Reading the getters creates the commands if needed; storing them in static LevelInfo
            // members makes them shared by all levels.
            LevelInfo.SelectLevelRoomsCommand = SelectLevelRoomsCommand;
            LevelInfo.DeselectLevelRoomsCommand = DeselectLevelRoomsCommand;

            Dictionary<int, CategoryInfo> categories = modelData.Categories;

            var er = new List<ElementsDisplayRow>();

            // Keyed by room UniqueId. ToDictionary throws if two rooms share one, and
            // rooms[pair.Key] below throws KeyNotFoundException if an element group names an
            // unknown room.
            var rooms = modelData.Rooms.ToDictionary(r => r.UniqueId);
            RoomIdNameConverter.RoomIdNameDictionary = new Dictionary<string, string>();
            // Each pair maps a room id to the elements listed for it, and every element becomes
            // one row tied to that room's level. The room name is registered with Dictionary.Add,
            // so a room id seen twice throws.
            foreach (var pair in modelData.ElementInfos) {
                ISpatialElementItem room = rooms[pair.Key];
                RoomIdNameConverter.RoomIdNameDictionary.Add(room.UniqueId, room.Name);
                foreach (IElementInfo elementInfo in pair.Value) {
                    string displayText = elementInfo.Name;
                    // For example, type name Door and element name D1 give the display text Door:
                    // D1; a blank type name leaves just D1.
                    if (!string.IsNullOrWhiteSpace(elementInfo.ElementTypeName)) {
                        displayText= string.Format("{0}: {1}", elementInfo.ElementTypeName, elementInfo.Name);
                    }
                    // Rows start disabled with the Bounding detail level, and the saved choices
                    // turn them on further down. categories[...] throws if an element's CategoryId
                    // has no entry.
                    er.Add(new ElementsDisplayRow() {
                        DisplayText = displayText,
                        CategoryId = elementInfo.CategoryId,
                        Category = categories[elementInfo.CategoryId],
                        IsElement = true, IsVisible = true, DetailLevel = DetailLevel.BoundingBox,
                        Level = room.Level, Enabled = false, UniqueId = elementInfo.UniqueId,
                        LevelUniqueId = room.LevelUniqueId, RoomId = room.UniqueId, FromRoom = elementInfo.FromRoom, ToRoom = elementInfo.ToRoom
                    });
                }
            }

            LoadData(levels, er, categories);

            // Levels now holds the levels loaded above; saved room ids that are no longer present
            // are skipped.
            var roomsDictionary = Levels.SelectMany(l => l.Rooms.Cast<RoomInfo>()).ToDictionary(r => r.UniqueId);

            foreach (string roomId in configuration.ConfigurationSettings.SelectedRooms) {
                if (roomsDictionary.ContainsKey(roomId)) {
                    roomsDictionary[roomId].Selected = true;
                }
            }

            // Every level is set explicitly, so a level missing from the saved list ends up
            // deselected.
            foreach (LevelInfo li in Levels) {
                if (configuration.ConfigurationSettings.SelectedLevels.Contains(li.LevelId)) {
                    li.Selected = true;
                } else {
                    li.Selected = false;
                }
            }

            var levelsDictionary = Levels.ToDictionary(l => l.LevelId);
            // Rows must have distinct UniqueId values; two rows with the same id make ToDictionary
            // throw ArgumentException.
            var elementsDictionary = ElementRows.ToDictionary(er2 => er2.UniqueId);
            var categoriesDictionary = Categories.ToDictionary(c => c.CategoryId);

            foreach (int levelId in configuration.ConfigurationSettings.SelectedLevels) {
                if (levelsDictionary.ContainsKey(levelId)) {
                    levelsDictionary[levelId].Selected = true;
                }
            }

            // Element flags are restored after the room and level passes, so any row disabling the
            // selection handlers do during those passes cannot clear them.
            foreach (string elementId in configuration.ConfigurationSettings.SelectedElements) {
                if (elementsDictionary.ContainsKey(elementId)) {
                    elementsDictionary[elementId].Enabled = true;
                }
            }

            foreach (Tuple<string, DetailLevel> detail in configuration.ConfigurationSettings.SelectedElementDetails) {
                if (elementsDictionary.ContainsKey(detail.Item1)) {
                    elementsDictionary[detail.Item1].DetailLevel = detail.Item2;
                }
            }

            // This pass and the next only turn flags on; a category missing from the saved lists
            // keeps the value it had in the model data.
            foreach (int catId in configuration.ConfigurationSettings.SelectedCategories) {
                if (categoriesDictionary.ContainsKey(catId)) {
                    categoriesDictionary[catId].Enabled = true;
                }
            }

            foreach (var pair in categoriesDictionary) {
                if (configuration.ConfigurationSettings.CreateCategorySelections.Contains(pair.Key)) {
                    pair.Value.CreateSelections = true;
                }
            }

            foreach (string elementId in configuration.ConfigurationSettings.CreateElementSelections) {
                if (elementsDictionary.ContainsKey(elementId)) {
                    elementsDictionary[elementId].CreateSelection= true;
                }
            }

            SynchronizeRoomBoundingElements = configuration.ConfigurationSettings.SynchronizeRoomBoundingElements;
            SynchronizeSurfaceRoomBoundingElements = configuration.ConfigurationSettings.SynchronizeSurfaceRoomBoundingElements;
            SynchronizeRoomInteriorWalls = configuration.ConfigurationSettings.SyncrhonizeRoomInteriorWalls;
            InteriorWallsAsSurfaces = configuration.ConfigurationSettings.InteriorWallsAsSurfaces;
            SynchronizeSurfaceOpenings = configuration.ConfigurationSettings.SynchronizeSurfaceOpenings;

            // RoomExtensionMode sets the two flags, but it ignores values other than the two
            // extension modes and does not update the mode when the flags already match.
            // SelectedRoomExtensionMode is therefore assigned directly so that it holds the saved
            // value in every case.
            RoomExtensionMode = configuration.ConfigurationSettings.RoomExtension;
            SelectedRoomExtensionMode = configuration.ConfigurationSettings.RoomExtension;
            CreateBoundarySelections = configuration.ConfigurationSettings.CreateBoundarySelections;
            CreateElementsSelections = configuration.ConfigurationSettings.CreateElementsSelections;
            SynchronizeElements = configuration.ConfigurationSettings.SynchronizeElements;
        }

        /// <summary>
        /// Builds a new settings object from the current state. Levels and rooms are collected
        /// separately, so a selected room is saved even when its level is not selected. The All
        /// category is left out. Enabled and create-selection ids are saved for every row that has
        /// those flags, and a detail entry is written for every row, so that list always has
        /// exactly one entry per element row.
        /// </summary>
        public ConfigurationSettings GetSettings() {
            var selectedLevels = new List<int>();
            var selectedRooms = new List<string>();
            foreach (LevelInfo li in Levels) {
                if (li.Selected) {
                    selectedLevels.Add(li.LevelId);
                }
                foreach (RoomInfo ri in li.Rooms) {
                    if (ri.Selected) {
                        selectedRooms.Add(ri.UniqueId);
                    }
                }
            }

            var selectedCategories = new List<int>();
            var createCategorySelections = new List<int>();
            foreach (CategoryInfo ci in Categories) {
                if (ci.CategoryId != -1) {
                    if (ci.CreateSelections) {
                        createCategorySelections.Add(ci.CategoryId);
                    }
                    if (ci.Enabled) {
                        selectedCategories.Add(ci.CategoryId);
                    }
                }
            }

            var selectedElements = new List<string>();
            var createElementSelections = new List<string>();
            var selectedElementDetails = new List<Tuple<string, Interfaces.DetailLevel>>();
            foreach (ElementsDisplayRow er in ElementRows) {
                if (er.Enabled) {
                    selectedElements.Add(er.UniqueId);
                }
                if (er.CreateSelection) {
                    createElementSelections.Add(er.UniqueId);
                }
                selectedElementDetails.Add(new Tuple<string, Interfaces.DetailLevel>(er.UniqueId, er.DetailLevel));
            }
            

            // The saved mode is SelectedRoomExtensionMode, which the extension flag setters keep
            // in step.
            var roomExtension = SelectedRoomExtensionMode;

            var settings = Interfaces.ConfigurationSettings.CreateSettings(
                roomExtension, SynchronizeElements,
                SynchronizeRoomBoundingElements,
                SynchronizeSurfaceRoomBoundingElements, SynchronizeSurfaceOpenings, SynchronizeRoomInteriorWalls,
                InteriorWallsAsSurfaces,
                CreateBoundarySelections,
                CreateElementsSelections,
                selectedElements, selectedCategories, selectedRooms, selectedLevels, selectedElementDetails,
                createCategorySelections, createElementSelections);
            return settings;
        }
      
        /// <summary>
        /// Replaces the configuration's settings with a new object from GetSettings;
        /// SelectedConfiguration must have been set by a load.
        /// </summary>
        public void ApplyChanges() {
            var values = GetSettings();
            SelectedConfiguration.ConfigurationSettings = values;
        }

        /// <summary>
        /// Puts back the copy taken in LoadData, dropping whatever ApplyChanges stored since then.
        /// </summary>
        public void DiscardChanges() {
            SelectedConfiguration.ConfigurationSettings = backupSettings;
        }

        /// <summary>
        /// Appends rows under one category, overwriting each row's CategoryId and looking up its
        /// Category in Categories, which gives null when no category has that id. Because
        /// ElementRows is an ObservableCollection, the view picks up the new rows; the id-to-name
        /// table is not updated here.
        /// </summary>
        public void AddElementRows(string category, int categoryId, List<ElementsDisplayRow> elementRows) {
            foreach (ElementsDisplayRow er in elementRows) {
                er.CategoryId = categoryId;
                er.Category = Categories.Where(c => c.CategoryId == categoryId).FirstOrDefault();
                ElementRows.Add(er);
            }
        }

        /// <summary>
        /// The selected rooms of selected levels, as computed by RefreshElements; SelectElements
        /// and SelectElemenetsDetailLevel use it to limit the category and name commands.
        /// </summary>
        public ObservableCollection<RoomInfo> SelectedRooms {
            get { return selectedRooms; }
            set {
                selectedRooms = value;
                NotifyPropertyChanged("SelectedRooms"); 
            }
        }
        public ObservableCollection<string> DistinctElementNamesInSelectedRooms {
            get { return distinctElementNamesInSelectedRooms; }
            set {
                distinctElementNamesInSelectedRooms = value;
                NotifyPropertyChanged("DistinctElementNamesInSelectedRooms");
            }
        }

        /// <summary>
        /// Treats two categories with the same CategoryId as equal; a null argument throws.
        /// </summary>
        class CategoryInfoIdComparer : IEqualityComparer<CategoryInfo> {
            public bool Equals(CategoryInfo x, CategoryInfo y) {
                if (x.CategoryId == y.CategoryId) {
                    return true;
                } else {
                    return false;
                }
            }

            public int GetHashCode(CategoryInfo obj) {
                return obj.Name.GetHashCode();
            }
        }


        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is passed; most setters
        /// here pass the name explicitly, either as a literal or through
        /// MemberInfoUtility.GetPropertyName with a property expression.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName]string info = "") {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }

}
