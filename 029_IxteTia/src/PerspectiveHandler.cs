/*
 * Keeps the docking perspectives of one main window. It holds a definition and a live Perspective
 * for each perspective type, creates the stored desktop views that the definitions name, and
 * switches between perspectives. It also saves and restores layouts and window bounds through an
 * XML prefs file in the settings directory. Definitions come in through
 * UpdateApplicationPerspective, and InitPerspectives then selects the current one. OnLoad rebuilds
 * each perspective's layout XML and applies or buffers the window bounds, and SaveDesktopLayout
 * writes them back. Switching runs SetPerspective, then setAndUpdateServer, then
 * SaveAndSetClientPerspective, and the opened and closed optional views are reported through an
 * OpenCloseViewCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Windows.Controls;
using System.Windows;
using Rennetor.NData;
using IxteTia.Bridge;
using Rennetor.Util;
using Rennetor.Command;
using MineLia;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Controls;
using MineLia.Controls;
using IxteTia.Controls;
using System.Text;
using IxteTia.ControlsImpl;

namespace IxteTia {

/// <summary>
/// One instance serves one MainWindow. The current perspective, the perspectives dictionary, the
/// buffered desktop size and the full-window bookkeeping are all shared by the methods below, so
/// switching, loading and saving must run on the same thread.
/// </summary>
internal class PerspectiveHandler: IPerspectiveDefinitionContainer {

    /// <summary>
    /// Chooses what OnLoad does with the window bounds it reads. LOAD applies them to the window at
    /// once, and STORE buffers them in storedDesktopSize for a later LoadDesktopSize. IGNORE still
    /// parses and clamps them but then discards them. Because LOAD is the first member, it is the
    /// default value.
    /// </summary>
    internal enum DesktopSizeLoad {
        LOAD,
        STORE,
        IGNORE
    }

    private Perspective currentPerspectiveValue = null;
    private Perspective lastPerspectiveValue = null;
    /// <summary>
    /// Set while SaveAndSetClientPerspective runs, so that a nested call (for example one started
    /// by Perspective.Load inside it) can tell it is nested and skip remembering the active view
    /// and restoring focus.
    /// </summary>
    private bool saveAndSetClientPerspectiveRunning = false;

    /// <summary>
    /// The previous value is recorded only when one existed and the new value differs. Setting null
    /// (as ResetDesktop does) therefore records the old perspective, and the next non-null
    /// assignment after null leaves LastPerspective unchanged.
    /// </summary>
    internal Perspective CurrentPerspective {
        get { return currentPerspectiveValue; }
        set {
            if (currentPerspectiveValue != null && value != currentPerspectiveValue) {
                lastPerspectiveValue = currentPerspectiveValue;
            }
            currentPerspectiveValue = value;
        }
    }

    internal Perspective LastPerspective {
        get { return lastPerspectiveValue; }
    }
    /// <summary>
    /// Updated on every switch to a type other than FULLWINDOW_PERSPECTIVE. SaveDesktopLayout uses
    /// it to leave full window mode before writing, so the saved current perspective is never the
    /// full-window one.
    /// </summary>
    public PerspectiveUtil.PerspectiveType LatestNonFullWindowPerspectiveType {
        get;
        set;
    }

    /// <summary>
    /// Definitions keyed by perspective type and replaced by UpdateApplicationPerspective. OnLoad
    /// keeps a saved layout only for a type found here whose definition matches the layout's
    /// anchorable content ids, so definitions must be registered before OnLoad.
    /// </summary>
    public Dictionary<PerspectiveUtil.PerspectiveType, PerspectiveDefinition>
        PerspectiveDefinition {
        get;
        private set;
    }
    // Open views to keep open until desktop reset after leaving full window mode
    private List<string> openOptionalViewsInLatestNonFullWindowPerspective = new List<string>();
    // Active view to keep open until desktop reset after leaving full window mode
    private string activeViewInLatestNonFullWindowPerspective = "";

    /// <summary>
    /// Read by OnLoad, and in the STORE case OnLoad also creates storedDesktopSize before it parses
    /// the file.
    /// </summary>
    public DesktopSizeLoad IgnoreDeskopSizeOnLoad {
        get;
        set;
    }

    /// <summary>
    /// Worked out once in the constructor from the window type and used as both the read and the
    /// write target.
    /// </summary>
    internal readonly String desktopPrefsFile;

    // perspectives, which are used, i.e. contain content (or at least empty but
    // present, existing views)
    private Dictionary<PerspectiveUtil.PerspectiveType, Perspective> perspectives =
        new Dictionary<PerspectiveUtil.PerspectiveType, Perspective>();

    internal PerspectiveHandler(MainWindow mainWindow, MainWindowView mainWindowView) {

        desktopPrefsFile = GetDesktopPrefsFile(mainWindow.WindowType);

        this.mainWindow = mainWindow;
        this.mainWindowView = mainWindowView;
        PerspectiveDefinition = new
            Dictionary<PerspectiveUtil.PerspectiveType, MineLia.Controls.PerspectiveDefinition>();
    }

    internal static string GetDesktopPrefsFile(string windowType)
    {
        // For a window type of "MAINWINDOW" this gives the settings directory joined with a
        // backslash to "mainwindow.xml". The lower-casing makes the file name independent of the
        // case of the window type.
        return SystemUtil.getSettingsDirName() + "\\" + windowType.ToLowerInvariant() + ".xml";
    }

    // create perspective from the nPerspective passed to this function.
    internal void UpdateApplicationPerspective(Rennetor.NData.NPerspective nPerspective) {
        if (nPerspective == null) {
            return;
        }
        PerspectiveUtil.PerspectiveType perspectiveType =
            PerspectiveUtil.String2Type(nPerspective.PerspectiveID);

        PerspectiveDefinition newPerspectiveDefinition =
            PerspectiveFactory.createPerspectiveDefinition(nPerspective);
        // Starts as true so that a type seen for the first time is always installed. For a known
        // type it becomes true only when the new definition's Data differs from the old one, and
        // NeedsReplace then makes the next SaveAndSetClientPerspective build a fresh Perspective
        // instead of reusing the old one.
        bool replaced = true;
        if (perspectives.ContainsKey(perspectiveType)) {
            replaced = !PerspectiveDefinition[perspectiveType].Data.
                Equals(newPerspectiveDefinition.Data);
            perspectives[perspectiveType].NeedsReplace = replaced;
            // Views of the old definition whose tags start with "application_window" are closed
            // even when the definition is unchanged. They are removed only when the definition is
            // replaced, and they are dropped from the full-window reopen list so that leaving full
            // window mode does not reopen them.
            foreach (string viewTag in PerspectiveDefinition[perspectiveType].
                AllNonTemporaryViews.Keys.Where(v => v.StartsWith("application_window"))) {
                DesktopView appWindow = mainWindowView.GetStoredView(viewTag);
                if (appWindow != null) {
                    mainWindow.CloseDesktopView(appWindow, false);
                    if (replaced) {
                        appWindow.Remove();
                    }
                    if (openOptionalViewsInLatestNonFullWindowPerspective.Contains(viewTag)) {
                        openOptionalViewsInLatestNonFullWindowPerspective.Remove(viewTag);
                    }
                }
            }
        }
        if (replaced) {
            // Remove comes first because Dictionary.Add throws when the key is already present.
            // Remove does nothing when the key is absent.
            PerspectiveDefinition.Remove(perspectiveType);
            PerspectiveDefinition.Add(newPerspectiveDefinition.Type, newPerspectiveDefinition);
            // Creates stored views only for tags that are not already stored, so views that
            // survive a replacement are reused and not duplicated.
            initPerspective(nPerspective);
            // Run "close-screen-splash" as soon as the first document view is loaded into
            // view after starting the desktop. ScreenSplasher.Splash becomes null after
            // this happens.
            if (mainWindow.CommandManager.SingleProcess && ScreenSplasher.Splash != null) {
                // Hooks the splash close handler to the Loaded event of each view's main grid, so
                // the splash goes away once one of those grids is loaded.
                foreach (var view in mainWindow.MainView.GetViewsStartingWith("")) {
                    view.GetMainGrid().Loaded += ScreenSplasher.CloseHandler;
                }
            }
        }
    }

    internal void InitPerspectives(List<NPerspective> nPerspectives) {
        // An empty list returns here, so neither a perspective switch nor the splash handling
        // below takes place.
        if (nPerspectives.Count == 0) {
            return;
        }
        // Every perspective's views are created before any switch, so the perspective selected
        // below finds all of its stored views already present.
        foreach (var perspective in nPerspectives) {
            initPerspective(perspective);
        }
        // Switches to each perspective flagged IsCurrent. SetPerspective returns early when the
        // same non-BLANK type is already current, so a repeated flag causes no second switch.
        foreach (var perspective in nPerspectives) {
            if (perspective.IsCurrent) {
                SetPerspective(PerspectiveUtil.String2Type(perspective.PerspectiveID),
                    null, false);
            }
        }
        // Run "close-screen-splash" after the perspective is set when the windows are
        // loaded. This makes sure that the screen splash disappears only after the
        // perspectives are selected.
        if (mainWindow.CommandManager.SingleProcess && ScreenSplasher.Splash != null) {
            // Records whether any grid got the close handler. If none did, the splash would never
            // receive a Loaded event, so it is closed directly below.
            bool anyListeners = false;
            if (mainWindow.MainView != null) {
                if (mainWindow.MainView.GetGraphicsGrid() != null) {
                    mainWindow.MainView.GetGraphicsGrid().Loaded += ScreenSplasher.CloseHandler;
                    anyListeners = true;
                }
                if (mainWindow.MainView != null && mainWindow.MainView.GetFullWindowGrid() != null) {
                    mainWindow.MainView.GetFullWindowGrid().Loaded += ScreenSplasher.CloseHandler;
                    anyListeners = true;
                }
            }
            // In the unlikely event that there were no panels to attach event
            // handlers to, close the screen splash anyway.
            if (!anyListeners) {
                ScreenSplasher.CloseSplash();
            }
        }
    }

    private void initPerspective(NPerspective nPer)
    {
        createViews(nPer.Children);
    }

    /// <summary>
    /// Walks the perspective tree depth first. Nested groups recurse, view containers pass their
    /// IsStandalone flag on, and the editor area's singleton views are never standalone.
    /// </summary>
    private void createViews(List<NAbstractPerspectiveObjectGroup> nChildren)
    {
        foreach (var child in nChildren.OfType<NPerspectiveObjectGroupContainer>())
        {
            createViews(child.Children);
        }

        foreach (var file in nChildren.OfType<NPerspectiveObjectViewContainer>())
        {
            createViews(file.Children, file.IsStandalone);
        }

        foreach (var editor in nChildren.OfType<NPerspectiveObjectEditorArea>())
        {
            createViews(editor.SingletonViews, false);
        }
    }

    /// <summary>
    /// Temporary views and tags that are already stored are skipped, so running this again for the
    /// same perspective creates nothing new. Enum.Parse matches the content type name without
    /// regard to case and throws for a name that ContentType does not have.
    /// </summary>
    private void createViews(IEnumerable<NPerspectiveObjectView> nPerObjChildren, bool isStandalone)
    {
        foreach (var child in nPerObjChildren)
        {
            if (!child.Temporary && mainWindowView.GetStoredView(child.ViewTag) == null)
            {
                var view = new DesktopView(
                    child.ViewTag, child.Optional, isStandalone, !child.Persistent,
                    child.CanAutoHide, child.Detachable, PerspectiveObjectView.GetDefaultFloating
                    (child.DefaultFloating), (ContentType)
                    Enum.Parse(typeof(ContentType), child.ContentType, true),
                    child.StyleTag, mainWindowView);

                // New views start with their main grid set to BLOCKED, and they are marked as not
                // using the default blocking type so that this explicit setting is kept.
                IxteTia.Controls.AttachedProperties.SetWidgetBlockingMethod(view.GetMainGrid(),
                    IxteTia.Controls.WidgetUtil.WidgetBlockingMethod.BLOCKED);
                view.IsDefaultWidgetBlockingType = false;

                mainWindowView.SetStoredView(view);
            }
        }
    }

    /// <summary>
    /// Streams the prefs file once. It reads the default perspective and the window bounds from the
    /// root element, and for each Perspective element it collects the anchorable content ids and
    /// copies the LayoutRoot subtree into a string. Document floating windows whose root document
    /// id starts with "application_editor_view" are cut out of that string. Any exception, whether
    /// from parsing, bad numbers or layout loading, discards the buffered size and resets the
    /// desktop, which also deletes the file.
    /// </summary>
    internal void OnLoad() {
        // preload desktop size
        if (IgnoreDeskopSizeOnLoad == DesktopSizeLoad.STORE)
        {
            // Created before parsing so that the STORE branches below always have an object to
            // write into.
            storedDesktopSize = new DesktopSize();
        }

        if (File.Exists(desktopPrefsFile)) {
            try {

                // MESH is used as the default when the root element has no Perspective attribute.
                PerspectiveUtil.PerspectiveType defaultPerspective =
                    PerspectiveUtil.PerspectiveType.MESH;
                Uri fileUri =
                    new Uri(desktopPrefsFile, UriKind.Absolute);
                // The absolute file path is turned into a file URI for XmlReader.Create.
                using (XmlReader reader = XmlReader.Create(fileUri.ToString())) {

                    StringBuilder sb = new StringBuilder();
                    XmlWriter writer = null;
                    List<Tuple<int, int>> cutoutRanges = null;

                    // Each layout is kept as a fragment without a declaration, so
                    // SaveDesktopLayout can embed it raw inside its Perspective element.
                    XmlWriterSettings settings = new XmlWriterSettings {
                        OmitXmlDeclaration = true
                    };

                    string perspectiveType = null;
                    string layoutDocumentContentId = null;
                    // Offset in sb where the current document floating window's text begins, so
                    // that window can be cut out once its root document id is known.
                    int writerStartPos = 0;

                    // Collects the distinct anchorable content ids of the current Perspective
                    // element. The set is cleared when each Perspective starts and is checked
                    // against the definition when LayoutRoot ends.
                    SortedSet<string> contentIds = new SortedSet<string>();

                    while (reader.Read()) {
                        switch (reader.NodeType) {
                            case XmlNodeType.Element:
                                if (reader.Name == "IxteTia") {
                                    if (reader.MoveToAttribute("Perspective")) {
                                        defaultPerspective = PerspectiveUtil.String2Type(reader.Value);
                                    }
                                    // load size of Desktop
                                    if (reader.MoveToAttribute("Maximized")) {
                                        // bool.Parse throws on text that is not a boolean, and the
                                        // outer catch then resets the desktop.
                                        if (bool.Parse(reader.Value))
                                        {
                                            switch (IgnoreDeskopSizeOnLoad)
                                            {
                                                case DesktopSizeLoad.STORE:
                                                    storedDesktopSize.State = WindowState.Maximized;
                                                    break;
                                                case DesktopSizeLoad.LOAD:
                                                    mainWindowView.ContainingWindow.WindowState = WindowState.Maximized;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            switch (IgnoreDeskopSizeOnLoad)
                                            {
                                                case DesktopSizeLoad.STORE:
                                                    storedDesktopSize.State = WindowState.Normal;
                                                    break;
                                                case DesktopSizeLoad.LOAD:
                                                    mainWindowView.ContainingWindow.WindowState = WindowState.Normal;
                                                    break;
                                            }
                                        }
                                    }
                                    // Negative infinity marks a missing attribute. A missing value
                                    // always fails the range checks below and is replaced by a
                                    // value on the screen. The values are read with double.Parse,
                                    // and SaveDesktopLayout writes them with ToString; both use
                                    // the current culture.
                                    double top = double.NegativeInfinity, left = double.NegativeInfinity, height = double.NegativeInfinity, width = double.NegativeInfinity;
                                    if (reader.MoveToAttribute("Left"))
                                    {
                                        left = double.Parse(reader.Value);
                                    }
                                    if (reader.MoveToAttribute("Top"))
                                    {
                                        top = double.Parse(reader.Value);
                                    }
                                    if (reader.MoveToAttribute("Height"))
                                    {
                                        height = double.Parse(reader.Value);
                                    }
                                    if (reader.MoveToAttribute("Width"))
                                    {
                                        width = double.Parse(reader.Value);
                                    }
                                    var virSize = new System.Windows.Size(System.Windows.SystemParameters.VirtualScreenWidth,
                                                       System.Windows.SystemParameters.VirtualScreenHeight);
                                    var virPoi = new System.Windows.Point(System.Windows.SystemParameters.VirtualScreenLeft,
                                                       System.Windows.SystemParameters.VirtualScreenTop);
                                    // A left edge that is missing or lies left of the virtual
                                    // screen takes the window's current Left if that is on the
                                    // screen, and otherwise the virtual screen's left edge. Top is
                                    // treated the same way.
                                    if (left < virPoi.X)
                                    {
                                        if (mainWindowView.ContainingWindow.Left >= virPoi.X)
                                            left = mainWindowView.ContainingWindow.Left;
                                        else
                                            left = virPoi.X;
                                    }
                                    if (top < virPoi.Y)
                                    {
                                        if (mainWindowView.ContainingWindow.Top >= virPoi.Y)
                                            top = mainWindowView.ContainingWindow.Top;
                                        else
                                            top = virPoi.Y;
                                    }

                                    // A size that is missing, zero, negative or larger than the
                                    // virtual screen becomes the full virtual screen size.
                                    if (height <= 0 || height > virSize.Height)
                                        height = virSize.Height;
                                    if (width <= 0 || width > virSize.Width)
                                        width = virSize.Width;

                                    // Shifts the window back so that its far edge stays on the
                                    // screen. With a virtual screen at X 0 and 1920 wide, a left
                                    // of 1500 with a width of 800 ends at 2300, so left becomes
                                    // 1920 - 800 = 1120.
                                    if (left + width > virPoi.X + virSize.Width)
                                    {
                                        left = virPoi.X + virSize.Width - width;
                                    }
                                    if (top + height > virPoi.Y + virSize.Height)
                                    {
                                        top = virPoi.Y + virSize.Height - height;
                                    }

                                    // In the IGNORE case the computed bounds are simply dropped.
                                    switch (IgnoreDeskopSizeOnLoad)
                                    {
                                        case DesktopSizeLoad.STORE:
                                            storedDesktopSize.Left = left;
                                            storedDesktopSize.Top = top;
                                            storedDesktopSize.Height = height;
                                            storedDesktopSize.Width = width;
                                            break;
                                        case DesktopSizeLoad.LOAD:
                                            mainWindowView.ContainingWindow.Left = left;
                                            mainWindowView.ContainingWindow.Top = top;
                                            mainWindowView.ContainingWindow.Height = height;
                                            mainWindowView.ContainingWindow.Width = width;
                                            break;
                                    }
                                    // Moves the reader back from the attribute to the element, so
                                    // that reader.Name below is the element name again and the
                                    // copy step writes the element with its attributes. Each
                                    // MoveToAttribute branch below needs the same step.
                                    reader.MoveToElement();
                                }
                                // A new Perspective element starts an empty set of content ids.
                                if (reader.Name == "Perspective" && reader.MoveToAttribute("Type")) {
                                    perspectiveType = reader.Value;
                                    contentIds.Clear();
                                    reader.MoveToElement();
                                }
                                if (reader.Name == "LayoutAnchorable" &&
                                    reader.MoveToAttribute("ContentId")) {
                                    contentIds.Add(reader.Value);
                                    reader.MoveToElement();
                                }
                                // Only a floating window whose xsi:type is
                                // LayoutDocumentFloatingWindow starts a candidate for cutting. Its
                                // root document id is not known until RootDocument is read.
                                if (reader.Name == "LayoutFloatingWindow" && reader.MoveToAttribute("xsi:type")) {
                                    string layoutPaneType = reader.Value;
                                    if (layoutPaneType == "LayoutDocumentFloatingWindow") {

                                        // we start writing the a Document Floating Window.
                                        layoutDocumentContentId = null;

                                        // if we wrote a valid document floating window 
                                        // before, record that, so we can remove that again
                                        // later, when we know whether or not the documents
                                        // are OK
                                        if (writer != null) {
                                            // Flushes so that sb.Length reflects all text written
                                            // so far before the start offset of this window is
                                            // taken from it.
                                            writer.Flush();
                                            writerStartPos = sb.Length + 1;
                                        }
                                    }
                                    reader.MoveToElement();
                                }
                                if (reader.Name == "RootDocument" && 
                                    reader.MoveToAttribute("ContentId")) {
                                    layoutDocumentContentId = reader.Value;
                                    reader.MoveToElement();
                                }

                                // A writer is opened only for a LayoutRoot inside a Perspective
                                // element. Each layout gets a fresh writer over the shared sb,
                                // which is cleared when the layout ends.
                                if (reader.Name == "LayoutRoot" && perspectiveType != null) {
                                    writer = XmlWriter.Create(sb, settings);
                                    cutoutRanges = new List<Tuple<int,int>>();
                                }

                                // Copies the element structure and its attributes. An empty
                                // element produces no EndElement node, so it is closed here. Text,
                                // comments and other node types are not handled by this switch and
                                // are dropped from the copy.
                                if (writer != null) {
                                    writer.WriteWhitespace("\n");
                                    writer.WriteStartElement(reader.Name);
                                    if (reader.HasAttributes) {
                                        writer.WriteAttributes(reader, false);
                                    }
                                    if (reader.IsEmptyElement) {
                                        writer.WriteEndElement();
                                    }
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (writer != null) {
                                    writer.WriteEndElement();

                                    // we close a Document Float Window End Tag
                                    if (reader.Name == "LayoutFloatingWindow") {
                                        // The window just closed held an application editor view
                                        // document, so its text range is recorded for removal.
                                        // Ranges are inserted at the front, which keeps them in
                                        // descending order. For example, ranges (100,200) and
                                        // (300,350) are removed as 300 first and then 100, so the
                                        // earlier offset is still valid when its turn comes.
                                        if (layoutDocumentContentId != null &&
                                            (layoutDocumentContentId.StartsWith
                                            ("application_editor_view"))) {
                                            writer.Flush();
                                            cutoutRanges.Insert(0, new Tuple<int, int>
                                                (writerStartPos, sb.Length));
                                        }
                                        layoutDocumentContentId = null;
                                    }

                                    if (reader.Name == "LayoutRoot") {
                                        writer.WriteWhitespace("\n");
                                        writer.Flush();
                                        PerspectiveUtil.PerspectiveType perspectiveTypeEnum =
                                            PerspectiveUtil.String2Type(perspectiveType);
                                        string xml = sb.ToString();
                                        foreach (var cutoutRange in cutoutRanges) {
                                            xml = xml.Remove(cutoutRange.Item1,
                                                cutoutRange.Item2 - cutoutRange.Item1);
                                        }
                                        // The layout is kept only when a definition of this type
                                        // exists and matches the collected content ids. Otherwise
                                        // it is dropped and the perspective is built fresh on the
                                        // first switch to it.
                                        if (PerspectiveDefinition.ContainsKey(perspectiveTypeEnum)
                                            && PerspectiveDefinition[perspectiveTypeEnum].
                                            HasMatchingViews(contentIds)) {
                                            Perspective p = new Perspective(perspectiveTypeEnum,
                                                mainWindowView) { XML = xml };
                                            if (perspectives.ContainsKey(perspectiveTypeEnum)) {
                                                perspectives.Remove(perspectiveTypeEnum);
                                            }
                                            perspectives.Add(perspectiveTypeEnum, p);

                                            // The default perspective is loaded and switched to at
                                            // once. Other kept perspectives are loaded lazily in
                                            // SaveAndSetClientPerspective when they are not yet
                                            // Initialized.
                                            if (defaultPerspective == perspectiveTypeEnum) {
                                                p.Load();
                                                SaveAndSetClientPerspective(defaultPerspective, 
                                                    false);
                                            }
                                        }
                                        sb.Clear();
                                        writer = null;
                                    }
                                }
                                // Leaving a Perspective element ends collection for it, so a
                                // LayoutRoot found outside any Perspective is not copied.
                                if (reader.Name == "Perspective") {
                                    perspectiveType = null;
                                }
                                break;
                        }
                    }
                }
            } catch (Exception) {
                // Regular XAML-based serializer would throw a
                // FileFormatException, when it encountered an outdated
                // desktop perspective file, fall back to default and
                // write an updated version at exit
                storedDesktopSize = null;
                ResetDesktop();
            }
        } else
        {
            // Without a prefs file, STORE buffers a maximized state with a width of 1140 and a
            // height of 800, LOAD maximizes the window, and IGNORE leaves the window as it is.
            switch (IgnoreDeskopSizeOnLoad)
            {
                case DesktopSizeLoad.STORE:
                    storedDesktopSize.State = WindowState.Maximized;
                    storedDesktopSize.Height = 800;
                    storedDesktopSize.Width = 1140;
                    break;
                case DesktopSizeLoad.LOAD:
                    mainWindowView.ContainingWindow.WindowState = WindowState.Maximized;
                    break;
            }
        }
    }

    /// <summary>
    /// Window bounds buffered by OnLoad in the STORE case or by StoreDesktopSize. LoadDesktopSize
    /// uses them once and clears them. While they are set, SaveDesktopLayout writes their
    /// non-negative values in place of the live window's.
    /// </summary>
    DesktopSize storedDesktopSize = null;

    /// <summary>
    /// Does nothing until the window is loaded. A minimized state is stored as 0, which is
    /// WindowState.Normal, so restoring never minimizes the window.
    /// </summary>
    internal void StoreDesktopSize()
    {
        if (mainWindowView.ContainingWindow.IsLoaded)
        {
            storedDesktopSize = new DesktopSize();
            storedDesktopSize.Left = mainWindowView.ContainingWindow.Left;
            storedDesktopSize.Top = mainWindowView.ContainingWindow.Top;
            storedDesktopSize.Width = mainWindowView.ContainingWindow.Width;
            storedDesktopSize.Height = mainWindowView.ContainingWindow.Height;
            storedDesktopSize.State = (mainWindowView.ContainingWindow.WindowState != WindowState.Minimized)
                ? mainWindowView.ContainingWindow.WindowState : 0;
        }
    }

    /// <summary>
    /// Negative buffered values are skipped and leave the window's value unchanged, but the state
    /// is always applied. The buffer is cleared even when it was already null, so a second call
    /// does nothing.
    /// </summary>
    internal void LoadDesktopSize()
    {
        if (storedDesktopSize != null)
        {
            if (storedDesktopSize.Left >= 0)
            {
                mainWindowView.ContainingWindow.Left = storedDesktopSize.Left;
            }
            if (storedDesktopSize.Top >= 0)
            {
                mainWindowView.ContainingWindow.Top = storedDesktopSize.Top;
            }
            if (storedDesktopSize.Width >= 0)
            {
                mainWindowView.ContainingWindow.Width = storedDesktopSize.Width;
            }
            if (storedDesktopSize.Height >= 0)
            {
                mainWindowView.ContainingWindow.Height = storedDesktopSize.Height;
            }
            mainWindowView.ContainingWindow.WindowState = storedDesktopSize.State;
        }
        storedDesktopSize = null;
    }

    /// <summary>
    /// Returns without writing when saving is blocked globally, when no perspective is current, or
    /// when this is a secondary main window.
    /// </summary>
    internal void SaveDesktopLayout() {
        if (MainWindow.BlockSettingsSave) {
            return;
        }

        if (CurrentPerspective == null) {
            return;
        }

        // Secondary windows shall not save desktop prefs
        if (mainWindow.WindowType == "MAINWINDOW" && mainWindow.IsSecondary) {
            return;
        }

        // Leaves full window mode first so that the current perspective written below is the
        // latest normal one.
        if (CurrentPerspective.Type == PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE) {
            mainWindow.LeaveFullWindowMode(LatestNonFullWindowPerspectiveType);
        }

        // Only the current perspective is saved here. The others keep the XML saved when they were
        // switched away from in SaveAndSetClientPerspective, or the XML read by OnLoad.
        CurrentPerspective.Save();
        XmlWriterSettings settings = new XmlWriterSettings {
            OmitXmlDeclaration = true
        };

        MainRibbonWindow window = mainWindowView.ContainingWindow;

        using (XmlWriter writer = XmlWriter.Create(desktopPrefsFile, settings)) {
            writer.WriteWhitespace("\n");
            writer.WriteStartElement("IxteTia");
            // This is the attribute OnLoad reads as the default perspective, and GetOpenViews
            // compares it with each Perspective element's Type.
            writer.WriteAttributeString("Perspective", CurrentPerspective.GetMphType().ToString());
            writer.WriteAttributeString("Maximized", (storedDesktopSize != null)
                ? (storedDesktopSize.State == WindowState.Maximized).ToString()
                : (window.WindowState == WindowState.Maximized).ToString());
            writer.WriteAttributeString("Top", (storedDesktopSize != null && storedDesktopSize.Top >= 0) ? storedDesktopSize.Top.ToString() : window.Top.ToString());
            writer.WriteAttributeString("Left", (storedDesktopSize != null && storedDesktopSize.Left >= 0) ? storedDesktopSize.Left.ToString() : window.Left.ToString());
            writer.WriteAttributeString("Width", (storedDesktopSize != null && storedDesktopSize.Width >= 0) ? storedDesktopSize.Width.ToString() : window.Width.ToString());
            writer.WriteAttributeString("Height", (storedDesktopSize != null && storedDesktopSize.Height >= 0) ? storedDesktopSize.Height.ToString() : window.Height.ToString());
            // Every held perspective is written, including ones only loaded from the file and
            // never shown. WriteRaw inserts the stored layout XML unescaped, which is the form
            // OnLoad reads back.
            foreach (Perspective p in perspectives.Values) {
                writer.WriteStartElement("Perspective");
                writer.WriteAttributeString("Type", p.Type.ToString());

                // Properly opening and closing the XML tags around
                // this from a data member of type string would require
                // persisting those data members as well which does not seem worth
                // the hassle considering the data member content are the XML tag contents
                writer.WriteRaw(p.XML);

                writer.WriteWhitespace("\n");
                writer.WriteEndElement();
            }

            writer.WriteWhitespace("\n");
            writer.WriteEndElement();
        }
    }

    internal void SetPerspective(PerspectiveUtil.PerspectiveType type,
        List<string> openOptionalViewsBefore, bool afterDesktopReset) {
        // Since && binds tighter than ||, this returns when the same non-BLANK type is already
        // current or when a switch is already running. BLANK is therefore always applied again.
        if (CurrentPerspective != null &&
            CurrentPerspective.Type == type &&
            type != PerspectiveUtil.PerspectiveType.BLANK || settingPerspective) {
            return;
        }
        settingPerspective = true;
        try {
            if (type != PerspectiveUtil.PerspectiveType.BLANK) {
                // Any buffered window bounds are restored before every switch except one to BLANK.
                LoadDesktopSize();
            }
            if (openOptionalViewsBefore == null) {
                openOptionalViewsBefore = mainWindowView.GetOpenOptionalViews();
            }
            setAndUpdateServer(type, openOptionalViewsBefore, afterDesktopReset);
        } finally {
            // Clearing the flag in finally keeps later switches possible after an exception.
            settingPerspective = false;
        }
    }

    internal void SetPerspectiveWhenLeavingFullWindowMode(
        PerspectiveUtil.PerspectiveType type) {
        // Reports the views that were open in the latest normal perspective as the before state to
        // the server. The list is cleared afterwards, so it is used only once.
        setAndUpdateServer(type, openOptionalViewsInLatestNonFullWindowPerspective, false);
        openOptionalViewsInLatestNonFullWindowPerspective.Clear();
    }

    /// <summary>
    /// Switches the client first and then tells the server which optional views were closed and
    /// opened. A null before list skips the server update. With before {a, b} and after {b, c}, a
    /// is reported as closed and c as opened.
    /// </summary>
    private void setAndUpdateServer(PerspectiveUtil.PerspectiveType type,
        List<string> openOptionalViewsBefore, bool afterDesktopReset) {

        // switch to chosen perspective
        SaveAndSetClientPerspective(type, afterDesktopReset);

        if (openOptionalViewsBefore == null) {
            return;
        }

        List<string> openOptionalViewsAfter = mainWindowView.GetOpenOptionalViews();
        var closedViews = openOptionalViewsBefore.Except(openOptionalViewsAfter);
        // When switching to BLANK, before views starting with "application_window" are not
        // subtracted, so any of them that are still open are reported as opened again.
        var openedViews = (type == PerspectiveUtil.PerspectiveType.BLANK) ?
                openOptionalViewsAfter.Except
                (openOptionalViewsBefore.Where(v => !v.StartsWith("application_window"))) :
                openOptionalViewsAfter.Except(openOptionalViewsBefore);
                                                                        
        // The command runs only when there is a difference to report.
        if (closedViews.Count() > 0 || openedViews.Count() > 0) {
            // set open client views in server
            mainWindow.CommandManager.Run
                (new OpenCloseViewCommand(mainWindow, openedViews.ToArray(),
                closedViews.ToArray()));
        }
    }

    internal void SaveAndSetClientPerspective(PerspectiveUtil.PerspectiveType type,
        bool afterDesktopReset) {
        // The active view is captured before the old perspective is saved or changed, so focus can
        // go back to it afterwards.
        string viewTag = mainWindowView.GetActiveView();
        bool isSaveAndSetClientPerspectiveRecursion = saveAndSetClientPerspectiveRunning;
        try {
            saveAndSetClientPerspectiveRunning = true;
            if (CurrentPerspective != null) CurrentPerspective.Save();
            // Entering full window mode from a normal perspective remembers the open optional
            // views for SetPerspectiveWhenLeavingFullWindowMode. Only an outermost call also
            // remembers the active view.
            if (type != PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE) {
                LatestNonFullWindowPerspectiveType = type;
            } else if (CurrentPerspective != null && CurrentPerspective.Type !=
                PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE) {
                openOptionalViewsInLatestNonFullWindowPerspective =
                    mainWindowView.GetOpenOptionalViews();
                if (!isSaveAndSetClientPerspectiveRecursion) {
                    activeViewInLatestNonFullWindowPerspective = viewTag;
                }
            }

            // The help browser is hidden before the docking changes and may be shown again near
            // the end through hideOrShowHelpBrowser(true).
            hideOrShowHelpBrowser(false); // workaround to avoid airspace issues in dock
            bool isShowingHelpBeforePerspectiveChange = mainWindow.HelpManager.IsShowingHelpView;
            Perspective oldPerspective = CurrentPerspective;

            // Applies the definition's hide, float and auto-hide flags to each stored view before
            // the perspective takes the views over.
            if (PerspectiveDefinition.ContainsKey(type)) {
                foreach (var pair in PerspectiveDefinition[type].AllNonTemporaryViews) {
                    DesktopView view = mainWindowView.GetStoredView(pair.Key);
                    if (view != null) {
                        view.CanHide = !pair.Value.Persistent;
                        view.CanFloat = pair.Value.Detachable;
                        view.CanAutoHide = pair.Value.CanAutoHide;
                    }
                }
            }
            // Reuses a held perspective unless UpdateApplicationPerspective marked it for
            // replacement. A failure while loading or taking over the views resets the desktop
            // through mainWindowView.
            if (perspectives.ContainsKey(type) && !perspectives[type].NeedsReplace) {
                CurrentPerspective = perspectives[type];
                try {
                    if (!CurrentPerspective.Initialized) {
                        CurrentPerspective.Load();
                    }
                    CurrentPerspective.TakeOverViews();
                } catch (Exception) {
                    mainWindowView.ResetDesktop();
                }
            } else {
                // The fourth argument tells the factory whether the prefs file is missing.
                Perspective newPerspective =
                    PerspectiveFactory.CreatePerspective(type,
                    mainWindowView, mainWindow.HelpManager, !File.Exists(desktopPrefsFile),
                    afterDesktopReset);
                perspectives.Remove(type);
                perspectives.Add(type, newPerspective);
                CurrentPerspective = newPerspective;
            }
            
            // The dead views are removed and the content is grabbed before scanning, so the error
            // scan sees the views this perspective actually holds.
            CurrentPerspective.KillDeadViews();
            CurrentPerspective.GrabContent();
            CurrentPerspective.ScanContentForErrors(true);
            // need to scan old perspective a second time after grabbing the content
            // above, because some default views may be open and *after* the grab
            // there is not problem any more
            if (oldPerspective != null && oldPerspective != CurrentPerspective) {
                oldPerspective.ClearContent();
                oldPerspective.ScanContentForErrors(false);
            }
            CurrentPerspective.MakeVisible();

            // restore focus to the client
            if (!isSaveAndSetClientPerspectiveRecursion) {
                {
                    // In full window mode no view gets focus, and an empty tag is passed to the
                    // help update.
                    if (CurrentPerspective.Type == PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE) {
                        viewTag = "";
                    } else {
                        // A remembered active view from before full window mode takes precedence
                        // once and is then forgotten.
                        if (activeViewInLatestNonFullWindowPerspective.Length > 0) {
                            viewTag = activeViewInLatestNonFullWindowPerspective;
                            activeViewInLatestNonFullWindowPerspective = "";
                        }
                        if (viewTag.Length > 0) {
                            IDesktopView view = mainWindowView.GetView(viewTag);
                            if (view != null) {
                                view.SetFocus();
                            }
                        }
                    }
                    if (mainWindow.HelpManager.UpdateHelpViewState(viewTag, 
                        isShowingHelpBeforePerspectiveChange)) {
                        hideOrShowHelpBrowser(true);
                    }
                    // The code-recording flag carries over from the previous perspective, so
                    // switching does not turn recording on or off.
                    if (LastPerspective != null) {
                        CurrentPerspective.SetIsRecordingCode
                            (LastPerspective.GetIsRecordingCode());
                    }
                }
            }
        } finally {
            // The flag goes back to its value on entry rather than to false, so an outer call
            // still sees itself as running after a nested one returns.
            saveAndSetClientPerspectiveRunning = isSaveAndSetClientPerspectiveRecursion;
        }
    }

    // the floating windows are not hidden together with the main window as you
    // would expect them to do.
    internal void SetFloatingWindowVisibility(bool visible) {
        // Requires a current perspective. When showing, floating windows that are anchorable
        // windows without any anchorables are skipped and every other floating window is shown.
        // When hiding, every floating window is hidden.
        foreach (LayoutFloatingWindowControl window in
            CurrentPerspective.DockingManager.FloatingWindows) {
            if (visible) {
                LayoutAnchorableFloatingWindow laFloatingWindow =
                    window.Model as LayoutAnchorableFloatingWindow;
                if (!(laFloatingWindow != null &&
                    laFloatingWindow.Descendents().OfType<LayoutAnchorable>().Count() == 0)) {
                    //needed to display floating windows that are not LayoutAchorableWindows
                    window.Show();
                }
            } else {
                window.Hide();
            }
        }
    }

    /// <summary>
    /// A Collapsed browser is never touched. The local flag is true when the browser is currently
    /// Visible. Showing switches a Hidden browser to Visible, and hiding switches a Visible browser
    /// to Hidden.
    /// </summary>
    private void hideOrShowHelpBrowser(bool show) {
        bool hidden = false;
        DesktopView helpViewTab = mainWindowView.GetView("helpview") as DesktopView;
        if (helpViewTab != null) {
            WebBrowser wb = WidgetUtil.GetChildControlByTag
                (helpViewTab.GetMainGrid(), "topicbrowser") as WebBrowser;
            if (wb != null && wb.Visibility != Visibility.Collapsed) {
                hidden = (wb.Visibility == Visibility.Visible);
                if (show && !hidden) {
                    wb.Visibility = Visibility.Visible;
                } else if (!show && hidden) {
                    wb.Visibility = Visibility.Hidden;
                }
            }
        }
    }

    /// <summary>
    /// Guard used by SetPerspective to refuse a switch that starts while another switch is running.
    /// </summary>
    private bool settingPerspective = false;
    private MainWindow mainWindow;
    private MainWindowView mainWindowView;

    /// <summary>
    /// Closes the optional document views that are open, then forgets every layout and deletes the
    /// prefs file. It then rebuilds the current type, or MESH when none is current, with
    /// afterDesktopReset set. Because CurrentPerspective is null at that point, SetPerspective
    /// returns early only when a switch is already running.
    /// </summary>
    internal void ResetDesktop() {

        if (CurrentPerspective != null) {
            foreach (var viewTag in CurrentPerspective.GetOpenOptionalDocumentViews()) {
                // the plot, for example, is opened optionally by default as a document
                // view when you use e.g. Ctrl + N (new) from a resetted state.
                DesktopView view = mainWindowView.GetView(viewTag) as DesktopView;
                if (view != null) {
                    view.Close();
                }
            }
        }

        // Captured after the document views are closed, so the server update compares against what
        // remained open.
        List<string> openOptionalViewsBefore = mainWindowView.GetOpenOptionalViews();
        PerspectiveUtil.PerspectiveType perspectiveType =
            (CurrentPerspective != null) ?
            CurrentPerspective.Type : PerspectiveUtil.PerspectiveType.MESH;

        perspectives.Clear();
        if (File.Exists(desktopPrefsFile)) {
            File.Delete(desktopPrefsFile);
        }
        CurrentPerspective = null;
        SetPerspective(perspectiveType, openOptionalViewsBefore, true);
    }

    internal List<string> GetOpenViews() {
        return GetOpenViews(desktopPrefsFile);
    }

    /// <summary>
    /// Returns the content ids that are open in the perspective named by the root element. These
    /// are anchorables and documents that are not inside a non-empty Hidden element, apart from
    /// helpview and reportpreview. Any exception, including a missing file, gives null rather than
    /// an empty list.
    /// </summary>
    internal static List<string> GetOpenViews(String desktopPrefsFile) {
        var openViews = new List<String>();
        try {
            Uri fileUri =
                new Uri(desktopPrefsFile, UriKind.Absolute);
            using (XmlReader reader = XmlReader.Create(fileUri.ToString())) {

                bool inHiddenElement = false;
                bool inCurrentPerspective = false;
                string currentPerspective = null;
                while (reader.Read()) {
                    switch (reader.NodeType) {
                        case XmlNodeType.Element:
                            switch (reader.Name) {
                                case "IxteTia":
                                    if (reader.MoveToAttribute("Perspective")) {
                                        currentPerspective = reader.Value;
                                        reader.MoveToElement();
                                    }
                                    break;
                                case "Perspective":
                                    if (reader.MoveToAttribute("Type")) {
                                        // An exact string comparison with the root's Perspective
                                        // attribute. A Perspective element without a Type
                                        // attribute is never current.
                                        inCurrentPerspective = reader.Value == currentPerspective;
                                        reader.MoveToElement();
                                    } else {
                                        inCurrentPerspective = false;
                                    }
                                    break;
                                case "Hidden":
                                    // An empty Hidden element has no end tag, so it must not set
                                    // the flag. A non-empty one sets it until its EndElement.
                                    inHiddenElement = !reader.IsEmptyElement;
                                    break;

                                // Add all documents and tool windows as open that are  
                                // either floating, docked, or document-like, but not hidden
                                case "LayoutAnchorable":
                                case "LayoutDocument":
                                case "RootDocument":
                                if (!inHiddenElement) {
                                    if (inCurrentPerspective &&
                                        reader.MoveToAttribute("ContentId")) {
                                        string contentId = reader.Value;
                                        if (contentId != "helpview" && 
                                            contentId != "reportpreview") {
                                            // The report preview shall never be set open in
                                            // the client
                                            openViews.Add(contentId);
                                        }
                                        reader.MoveToElement();
                                    }
                                }
                                break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "Hidden") {
                                inHiddenElement = false;
                            }
                            break;
                    }
                }

            }
        } catch (Exception)  {
            // Regular XAML-based serializer would throw a
            // FileFormatException, when it encountered an outdated
            // desktop perspective file
            // possibly the stored views are not allowed to be opened anymore (old ui)
            // return the default ones then
            return null;
        }
        // An empty list means the file was read but no view in the current perspective is open.
        return openViews;
    }
}
}
