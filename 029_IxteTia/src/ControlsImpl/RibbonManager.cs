/*
 * Builds a WPF Ribbon from an NRibbon menu model and keeps it in step with the application's
 * command layer. FillRibbon sorts each model tab by its tag: it becomes the application menu, the
 * quick access toolbar, the toolbar's customize menu, or a ribbon tab whose sections become groups
 * of buttons. Drop-down buttons, context menus and empty tabs get their content only when opened
 * or shown, by sending a GetContextMenuCommand through the main window's CommandManager. State
 * shared across calls includes the per-button quick access enable map, the minimize mute flag, the
 * stored tab selection and a one-shot flag for switching to contextual tabs. FillRibbon expects
 * ensureApplicationMenuCreated to have run first, because it sets the application menu's
 * visibility without a null check, and Dispose undoes the listener that OnLoad adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Ribbon;
using System.ComponentModel;
using Rennetor.NData;
using Rennetor.Util;
using IxteTia.Controls;
using Rennetor.Command;
using IxteTia.Bridge;
using IxteTia.XFiles;
using IxteTia.XFiles.XML;
using Microsoft.Win32;
using ColorConverter = System.Windows.Media.ColorConverter;
using IxteTia.Help;

namespace IxteTia.ControlsImpl {

    public class RibbonManager {
        private readonly MainWindow mainWindow;
        private readonly MainWindowView mainWindowView;
        private Ribbon ribbon;
        /// <summary>
        /// The two arrays are paired by index, and the constructor reads both with the same index,
        /// so they must keep the same length and order; for example, index 0 pairs the group name
        /// "plottools" with the localized "Plot_tools" header.
        /// </summary>
        private readonly String[] CONTEXTUALTABS = { "plottools", "reporttools", "viewtools", "designFeature", "designFeaturePair", "designProperty", "designComponent" };
        private readonly String[] CONTEXTUALTITLES = { "Plot_tools", "Report_tools", "View_tools", "Feature", "Pair_feature", "Property", "Component" };

        public const bool UPPER_CASE_RIBBON_TABS = false;

        /// <summary>
        /// Every WidgetPath built in this class starts with this value, and it is passed as the
        /// toolbar argument of each context-menu command sent from here.
        /// </summary>
        public const String MAINCORETOOLBAR = "maincoretoolbar";
        /// <summary>
        /// FILEMENU, QUICKMENU, QUICKCUSTOM, RIBBONCONTEXTMENU and APPLICATION_FILEMENU are the tab
        /// tags FillRibbon dispatches on; GetControl also uses several of them as name prefixes.
        /// </summary>
        public const String FILEMENU = "mainfilemenu";
        public const String QUICKMENU = "quickmenu";
        public const String QUICKCUSTOM = "quickcustom";
        public const String RIBBONCONTEXTMENU = "ribboncontextmenu";
        public const String MAINMENU = "mainmenu";
        public const String APPLICATION_MENU = "application_menu%";
        public const String APPLICATION_TOOLBAR= "application_toolbar";
        public const String APPLICATION_TAB = "application_tab%";
        public const String APPLICATION_FILEMENU = "application_filemenu";

        /// <summary>
        /// Name of the tab saved by StoreCurrentSelection, or null when the selection was not a
        /// CsRibbonTab; RestoreCurrentSelection reads it.
        /// </summary>
        private String selectedTab;
        /// <summary>
        /// While true, minimizeChanged does not write the minimize preference; FillRibbon sets it
        /// around its own IsMinimized change so that a minimize done by code is not saved as the
        /// user's choice.
        /// </summary>
        private bool minimizeMute;
        /// <summary>
        /// Toolbar-wide enabled flag set by SetQuickAccessToolBarEnabled; each button's real state
        /// is combined with it before being applied.
        /// </summary>
        private bool IsQuickAccessToolBarEnabled = true;
        /// <summary>
        /// Makes sure the ribbon-level ContextMenuOpening handler is attached only once, even
        /// though FillRibbon can run many times.
        /// </summary>
        private bool ribbonContextMenuAdded;
        /// <summary>
        /// Keyed by quick access button Name and rebuilt by CreateQuickAccessToolBar; the lookups
        /// in SetQuickAccessMenuItemEnable and SetQuickAccessToolBarEnabled throw
        /// KeyNotFoundException for a name that was never added.
        /// </summary>
        private Dictionary<String, QuickAccessEnabledState> QuickAccessToolBarEnableStates = new Dictionary<String, QuickAccessEnabledState>();

        #region Button manipulators

        /// <summary>
        /// Adds one contextual tab group for each of the seven name/title pairs, with the header
        /// localized through FlLocale, then hooks the selection handler. Because this runs before
        /// any FillRibbon call, the groups exist before contextual tabs are created.
        /// </summary>
        public RibbonManager(MainWindow mainWindow, MainWindowView mainWindowView, Ribbon ribbon) {
            this.mainWindow = mainWindow;
            this.mainWindowView = mainWindowView;
            this.ribbon = ribbon;
            for (int i = 0; i < CONTEXTUALTABS.Count(); i++) {
                String header = FlLocale.getString(CONTEXTUALTITLES[i], true);
                addTabGroup(CONTEXTUALTABS[i], header);
            }
            addEventHandlers();
        }

        /// <summary>
        /// Picks where to search by the shape of the name. Names starting with the
        /// ActionContextType.DEFAULT text plus "quickmenu" are searched in the quick access
        /// toolbar's logical tree, and the exact name "quickmenu" returns the toolbar itself. The
        /// three file-menu prefixes search the application menu, giving null when there is none.
        /// Every other name falls through to the tab search. A null name throws at the first
        /// StartsWith.
        /// </summary>
        public FrameworkElement GetControl(String name) {
            if (name.StartsWith(NAction.ActionContextType.DEFAULT+QUICKMENU)) {
                Object result = LogicalTreeHelper.FindLogicalNode(ribbon.QuickAccessToolBar,name);
                return result as FrameworkElement;
            } else if (name == QUICKMENU) {
                return ribbon.QuickAccessToolBar;
            } else if (name.StartsWith(NAction.ActionContextType.DEFAULT+ FILEMENU) || name.StartsWith(FILEMENU) || name.StartsWith(NAction.ActionContextType.DEFAULT + APPLICATION_FILEMENU)) {
                if (ribbon.ApplicationMenu!=null) {
                    Object result = LogicalTreeHelper.FindLogicalNode(ribbon.ApplicationMenu,name);
                    return result as FrameworkElement;
                } else {
                    return null;
                }
            }
            return GetControlInTabs(name);
        }

        /// <summary>
        /// FindLogicalNode matches on Name, and tabs are tried in ribbon order, so the first tab
        /// holding a match wins. A match that is not a FrameworkElement is skipped, and the search
        /// goes on to the next tab.
        /// </summary>
        private FrameworkElement GetControlInTabs(String name) {
            foreach (CsRibbonTab tab in ribbon.Items.OfType<CsRibbonTab>()) {
                Object result = LogicalTreeHelper.FindLogicalNode(tab, name);
                FrameworkElement elem = result as FrameworkElement;
                if (elem!=null) {
                    return elem;
                }
            }
            return null;
        }

        /// <summary>
        /// A menu with no KeyTip is one made by a temporary call, so it is thrown away and rebuilt.
        /// For example, call(true) and then call(false) makes the second call replace the first
        /// menu with one that has the "F" KeyTip and the Loaded hook. A menu that already has a
        /// KeyTip is kept and only emptied, ready for FillApplicationMenu to append items.
        /// </summary>
        public void ensureApplicationMenuCreated(bool temporary) {
            if (ribbon.ApplicationMenu!=null && ribbon.ApplicationMenu.KeyTip==null) {
                ribbon.ApplicationMenu = null;
            }
            if (ribbon.ApplicationMenu==null) {
                RibbonApplicationMenu menu = new RibbonApplicationMenu();
                if (!temporary) {
                    //Set Key is important.  Avoids <Alt> crashing application.
                    menu.KeyTip = "F";
                    menu.Loaded += ApplicationMenu_Loaded;
                }
                ribbon.ApplicationMenu = menu;
            } else {
                ribbon.ApplicationMenu.Items.Clear();
            }
        }

        /// <summary>
        /// The template parts that ReplaceApplicationMenuImage walks only exist once the menu is
        /// loaded, which is why the work waits for this event.
        /// </summary>
        void ApplicationMenu_Loaded(object sender, RoutedEventArgs e) {
            ReplaceApplicationMenuImage();
        }

        public void MuteMinimizeListener(bool mute) {
            this.minimizeMute = mute;
        }

        /// <summary>
        /// Listens for IsMinimized through the DependencyPropertyDescriptor. The descriptor keeps
        /// references to the ribbon and the handler until Dispose removes the same handler. Double
        /// clicks on the title icon are marked handled in the preview phase, so they go no further;
        /// single clicks pass through unchanged.
        /// </summary>
        public void OnLoad(System.Windows.Controls.Image titleIcon) {
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(Ribbon.IsMinimizedProperty, typeof(Ribbon));
            dpd.AddValueChanged(ribbon, minimizeChanged);
            if (titleIcon!=null) {
                titleIcon.PreviewMouseDown += (object s, MouseButtonEventArgs e) => {
                    if (e.ClickCount==2) {
                        e.Handled = true;
                        return;
                    }
                    return;
                };
            }
        }

        public void Dispose() {
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(Ribbon.IsMinimizedProperty, typeof(Ribbon));
            dpd.RemoveValueChanged(ribbon, minimizeChanged);
        }

        /// <summary>
        /// Sends a SetPreferenceCommand only when the listener is not muted and the stored
        /// preference differs from the new state. This stops a repeat write whenever the ribbon
        /// already matches the preference.
        /// </summary>
        private void minimizeChanged(object o, EventArgs args) {
            bool minimized = ribbon.IsMinimized;
            if (!minimizeMute && Preferences.GetInstance().GetBoolean("general.custom.minimizeribbon")!=minimized) {
                BridgeCommand cmd = new SetPreferenceCommand("general.custom.minimizeribbon", minimized);
                this.mainWindow.CommandManager.Run(cmd);
            }
        }

        #region ApplicationMenu Configuration
        /// <summary>
        /// Walks the application menu's template by position. The first visual child must be a Grid
        /// with at least three children: child 0 is the toggle button whose content is replaced,
        /// and child 2 is the drop-down Popup. If any part has an unexpected type, the method
        /// returns silently and leaves the menu unchanged.
        /// </summary>
        private void ReplaceApplicationMenuImage() {
            RibbonApplicationMenu appMenu = ribbon.ApplicationMenu;
            if (VisualTreeHelper.GetChildrenCount(appMenu)==0) {
                return;
            }
            Grid element = VisualTreeHelper.GetChild(appMenu, 0) as Grid;
            if (element==null || element.Children.Count<3) {
                return;
            }
            RibbonToggleButton button = element.Children[0] as RibbonToggleButton;
            if (button==null) {
                return;
            }
            ReplaceImage(button, appMenu.Label);
            Popup popup = element.Children[2] as Popup;
            if (popup==null) {
                return;
            }
            // The handler is declared as null first so that the lambda can refer to itself and
            // unsubscribe.
            EventHandler popupOpenedHandler = null;
            // The popup's own toggle button exists only after the popup has opened, so its content
            // is patched from the Opened event instead of here.
            popupOpenedHandler = (object s, EventArgs e) => {
                Decorator dec = popup.Child as Decorator;
                if (dec!=null) {
                    Grid grid = dec.Child as Grid;
                    if (grid!=null) {
                        if (grid.Children.Count>0) {
                            Canvas canvas = grid.Children[1] as Canvas;
                            if (canvas!=null) {
                                RibbonToggleButton innerButton = canvas.Children[0] as RibbonToggleButton;
                                if (innerButton!=null) {
                                    ReplaceImage(innerButton, appMenu.Label);
                                    // The handler unsubscribes only after a successful
                                    // replacement; if the inner parts were not ready, it tries
                                    // again on the next opening.
                                    popup.Opened -= popupOpenedHandler;
                                }
                            }
                        }
                    }
                }
                return;
            };
            popup.Opened += popupOpenedHandler;
        }
        /// <summary>
        /// Expects the toggle button's template Grid to have at least three children. Child 1, a
        /// Border, is dimmed to 60% opacity. In child 2, a StackPanel, the first element is
        /// replaced with a white TextBlock holding the localized "File" text, and any later
        /// elements are kept.
        /// </summary>
        private void ReplaceImage(RibbonToggleButton toggleButton, String text) {
            if (VisualTreeHelper.GetChildrenCount(toggleButton)==0) {
                return;
            }
            Grid element = VisualTreeHelper.GetChild(toggleButton, 0) as Grid;
            if (element==null || element.Children.Count<3) {
                return;
            }
            Border border = element.Children[1] as Border;
            if (border!=null) {
                border.Opacity = 0.6;
            }
            StackPanel innerStackPanel = element.Children[2] as StackPanel;
            if (innerStackPanel==null || innerStackPanel.Children.Count<1) {
                return;
            }
            UIElementCollection uiElements = innerStackPanel.Children;
            uiElements.RemoveAt(0);
            TextBlock textBlock = new TextBlock();
            textBlock.Text = FlLocale.getString("File");
            textBlock.Foreground = Brushes.White;
            uiElements.Insert(0, textBlock);
        }
        #endregion

        public void UpdateQuickAccessPosition(bool above) {
            ribbon.ShowQuickAccessToolBarOnTop = above;
        }

        /// <summary>
        /// After un-minimizing with no tab selected (SelectedIndex -1), SelectRibbonTab("") picks
        /// the first visible CsRibbonTab, because every name starts with the empty string.
        /// </summary>
        public void UpdateRibbonMinimize(bool minimized) {
            ribbon.IsMinimized = minimized;
            int index = ribbon.SelectedIndex;
            if (!minimized && index == -1) {
                SelectRibbonTab("");
            }
        }

        /// <summary>
        /// Appends one application-menu entry for each GUI-targeted action, split item, submenu or
        /// separator, and returns that count; FillRibbon collapses the menu when the count is 0.
        /// NMenuWithAction is tested before NMenu because it is also an NMenu, so reversing the
        /// order would send split items down the plain-submenu branch. Items are added to whatever
        /// the menu already holds; ensureApplicationMenuCreated is what empties it.
        /// </summary>
        private int FillApplicationMenu(NMenu nMenu) {
            int some = 0;
            RibbonApplicationMenu Menu = ribbon.ApplicationMenu;
            foreach (NMenuItem menuItem in nMenu.Items) {
                if (menuItem.IsTargetGUI()) {
                    if (menuItem is NAction) {
                        some++;
                        NAction action = (NAction)menuItem;
                        RibbonApplicationMenuItem menuButton = new RibbonApplicationMenuItem();
                        SetupRibbonMenuItem(nMenu, menuButton, action);
                        decorateApplicationMenuText(menuButton, action.Text);
                        Menu.Items.Add(menuButton);
                    } else if (menuItem is NMenuWithAction) {
                        some++;
                        NMenuWithAction submenu = (NMenuWithAction)menuItem;
                        NAction action = submenu.Action;
                        RibbonApplicationSplitMenuItem menuButton = new RibbonApplicationSplitMenuItem();
                        SetupRibbonMenuItem(nMenu, menuButton, action);
                        decorateApplicationMenuText(menuButton, submenu.Text);
                        GetApplicationSubMenu(submenu, menuButton);
                        Menu.Items.Add(menuButton);
                    } else if (menuItem is NMenu) {
                        some++;
                        NMenu submenu = (NMenu)menuItem;
                        RibbonApplicationMenuItem menuButton = new RibbonApplicationMenuItem();
                        menuButton.Name = WidgetUtil.GetWidgetName(submenu.FullName);
                        // Plain submenus are not passed to SetupRibbonMenuItem, so they get no
                        // Click handler and no IsEnabledChanged recoloring; their enabled state
                        // and visibility are copied once from the model.
                        menuButton.Tag = new WidgetPath(MAINCORETOOLBAR, submenu.Tag, submenu.Tag);
                        menuButton.Header = decorateApplicationMenuText(submenu.Text);
                        if (submenu.Icon!=null) {
                            menuButton.ImageSource = WidgetUtil.GetLargeImageSource(submenu.Icon);
                        }
                        GetApplicationSubMenu(submenu, menuButton);
                        menuButton.IsEnabled = submenu.IsEnabled;
                        if (submenu.IsVisible) {
                            menuButton.Visibility = Visibility.Visible;
                        } else {
                            menuButton.Visibility = Visibility.Collapsed;
                        }
                        Menu.Items.Add(menuButton);
                    } else if (menuItem is NMenuSeparator) {
                        some++;
                        RibbonSeparator ribbonSeparator = new RibbonSeparator();
                        Menu.Items.Add(ribbonSeparator);
                    }
                }
            }
            // Removing before adding keeps exactly one subscription across repeated fills;
            // removing a handler that was never added has no effect.
            ribbon.ApplicationMenu.DropDownOpened -= ApplicationMenu_DropDownOpened;
            ribbon.ApplicationMenu.DropDownOpened += ApplicationMenu_DropDownOpened;
            return some;
        }

        /// <summary>
        /// Each time the application menu drops down, an UpdateDesktopMenuCommand for the file menu
        /// tag is run through RunAndWait.
        /// </summary>
        private void ApplicationMenu_DropDownOpened(object s, EventArgs e) {
            mainWindow.CommandManager.RunAndWait(new UpdateDesktopMenuCommand(mainWindow, FILEMENU));
        }

        /// <summary>
        /// Changes the header only when trimming actually altered the text. If the header is a
        /// TextBlock, it is edited in place, because replacing it would drop the TextBlock that
        /// SetupRibbonMenuItem's IsEnabledChanged handler recolors.
        /// </summary>
        private void decorateApplicationMenuText(RibbonMenuItem menuItem, String text) {
            String decorated = decorateApplicationMenuText(text);
            if (text!=decorated) {
                if (menuItem.Header is TextBlock) {
                    // Update TextBlock so as to keep colored text below all conditions.
                    ((TextBlock)menuItem.Header).Text = decorated;
                } else {
                    menuItem.Header = decorated;
                }
            }
        }
        /// <summary>
        /// Removes one trailing ellipsis: "Open..." becomes "Open", "..." becomes "", and null or
        /// text without the suffix is returned unchanged.
        /// </summary>
        private String decorateApplicationMenuText(String text) {
            if (text != null && text.EndsWith("...")) {
                return text.Substring(0, text.Length-3);
            }
            return text;
        }

        /// <summary>
        /// Builds only one level of entries: actions and separators. Any other item kind inside the
        /// submenu, including nested menus, is skipped.
        /// </summary>
        private void GetApplicationSubMenu(NMenu nMenu, RibbonMenuItem menuItem) {
            foreach (NMenuItem menuitem in nMenu.Items) {
                if (menuitem.IsTargetGUI()) {
                    if (menuitem is NAction) {
                        NAction action = (NAction)menuitem;
                        RibbonApplicationMenuItem item = new RibbonApplicationMenuItem();
                        SetupRibbonMenuItem(nMenu, item, action);
                        decorateApplicationMenuText(item, action.Text);
                        menuItem.Items.Add(item);
                    } else if (menuitem is NMenuSeparator) {
                        RibbonSeparator ribbonSeparator = new RibbonSeparator();
                        menuItem.Items.Add(ribbonSeparator);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the toolbar from scratch. Items and enable states are cleared, then one styled
        /// button is added for each NAction, and other item kinds are ignored. Unlike the other
        /// builders, this loop does not check IsTargetGUI. Each state is stored under the Name the
        /// button has after setAction, so two actions ending up with the same name make
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void CreateQuickAccessToolBar(NMenu nMenu) {
            EnsureQuickAccessCreated();
            ribbon.QuickAccessToolBar.Items.Clear();
            QuickAccessToolBarEnableStates.Clear();
            foreach (NMenuItem nMenuItem in nMenu.Items) {
                if (nMenuItem is NAction) {
                    NAction nAction = (NAction)nMenuItem;
                    NWidgetToWpf widget = new NWidgetToWpf(this.mainWindow, null, MAINCORETOOLBAR, MAINCORETOOLBAR, false);
                    RibbonToolBarButton button = new RibbonToolBarButton();
                    widget.setAction(button, nMenu.Tag, nAction, nMenuItem, nMenu);
                    button.Style = (Style)mainWindowView.FindResource("quickaccesstoolbarbutton");
                    //avoid default contextmenu to work
                    button.ContextMenu = null;
                    ribbon.QuickAccessToolBar.Items.Add(button);
                    QuickAccessToolBarEnableStates.Add(button.Name, new QuickAccessEnabledState(nAction.IsEnabled, nAction.AllowEnabledWhileParentDisabled));
                }
            }
        }

        /// <summary>
        /// Always records the wanted state, but applies it only when the toolbar is enabled or the
        /// item may stay enabled while the toolbar is disabled. Otherwise the recorded value is
        /// applied later by SetQuickAccessToolBarEnabled.
        /// </summary>
        internal void SetQuickAccessMenuItemEnable(FrameworkElement control, Boolean enabled) {
            QuickAccessToolBarEnableStates[control.Name].IsReallyEnabled = enabled;
            if (IsQuickAccessToolBarEnabled || QuickAccessToolBarEnableStates[control.Name].AllowsEnableWhileToolBarDisabled) {
                control.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// The WidgetPath Tag also works as a marker. A new toolbar, or an existing one without a
        /// Tag, gets the tag and the IsEnabledChanged hook once, and later calls find the Tag
        /// already set and leave both alone.
        /// </summary>
        public void EnsureQuickAccessCreated() {
            if (this.ribbon.QuickAccessToolBar==null) {
                RibbonQuickAccessToolBar buttonGroup = new RibbonQuickAccessToolBar();
                buttonGroup.Tag = new WidgetPath(MAINCORETOOLBAR, QUICKMENU, QUICKMENU);
                ribbon.QuickAccessToolBar = buttonGroup;
                ribbon.QuickAccessToolBar.IsEnabledChanged += BlockedRibbonElement_IsEnabledChanged;
            } else if (ribbon.QuickAccessToolBar.Tag == null) {
                ribbon.QuickAccessToolBar.Tag = new WidgetPath(MAINCORETOOLBAR, QUICKMENU, QUICKMENU);
                ribbon.QuickAccessToolBar.IsEnabledChanged += BlockedRibbonElement_IsEnabledChanged;
            }
        }

        /// <summary>
        /// Each button is enabled only if its action is really enabled and either the toolbar is
        /// enabled or the button is exempt. For example, real=true and exempt=false gives disabled
        /// when enabled is false and enabled when it is true, while exempt=true simply follows the
        /// real state. The customize menu button follows the toolbar flag alone.
        /// </summary>
        internal void SetQuickAccessToolBarEnabled(bool enabled) {
            IsQuickAccessToolBarEnabled = enabled;
            foreach (Object item in ribbon.QuickAccessToolBar.Items) {
                ButtonBase button = item as ButtonBase;
                if (button!=null) {
                    button.IsEnabled = QuickAccessToolBarEnableStates[button.Name].IsReallyEnabled && (QuickAccessToolBarEnableStates[button.Name].AllowsEnableWhileToolBarDisabled ? true : enabled);
                }
            }
            ribbon.QuickAccessToolBar.CustomizeMenuButton.IsEnabled = enabled;
        }

        /// <summary>
        /// The customize button is a lazily filled menu button like any other, so its items are
        /// fetched each time it opens.
        /// </summary>
        private void CreateQuickCustomMenu(NMenu nMenu) {
            EnsureQuickAccessCreated();
            RibbonMenuButton quickCustomMenuButton = new RibbonMenuButton();
            SetupRibbonMenuButton(nMenu, quickCustomMenuButton);
            ribbon.QuickAccessToolBar.CustomizeMenuButton = quickCustomMenuButton;
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the button's layout space when it is not shown. A
        /// click asks HelpManager for context help.
        /// </summary>
        private void addHelpButton(bool visible) {
            RibbonButton button = new RibbonButton();
            button.HorizontalAlignment = HorizontalAlignment.Right;
            button.Name = "HelpButton";
            button.SmallImageSource = WidgetUtil.GetImageSource("dynamic_help.png");
            button.ToolTip = FlLocale.getString("Help");
            button.Click += (object s, RoutedEventArgs e) => {
                mainWindow.HelpManager.GetContextHelp(false);
                return;
            };
            button.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
            ribbon.HelpPaneContent = button;
        }

        public void FillRibbon(NRibbon nRibbon) {
            // The ribbon-wide context menu handler is attached only on the first fill.
            if (!ribbonContextMenuAdded) {
                this.AddRibbonContextMenu(ribbon);
                ribbonContextMenuAdded = true;
            }
            // First pass: if any tab is tagged application_filemenu, tabs tagged mainfilemenu are
            // skipped in the second pass. For example, the tags [mainfilemenu,
            // application_filemenu, home] fill the application menu from application_filemenu only
            // and build one "home" tab.
            bool appTab = false;
            List<NMenu> tabs = nRibbon.Tabs;
            foreach (NMenu tab in tabs) {
                if (APPLICATION_FILEMENU.Equals(tab.Tag)) {
                    appTab = true;
                }
            }
            // All tabs are removed before the rebuild, so GetTab, which searches ribbon.Items,
            // creates new tabs here. HasOpenTabs stays false until the rebuild has finished.
            ribbon.Items.Clear();
            HasOpenTabs = false;
            // TimerGroup times each step by name, and the results are appended to TimerUtil's log
            // at the end.
            TimerGroup log = new TimerGroup("RibbonManager.FillRibbon");
            bool selected = false;
            int nrTabs = 0;
            int nrApplicationItems = 0;

            foreach (NMenu nTab in tabs) {
                if (nTab.IsTargetGUI()) {
                    if (!FILEMENU.Equals(nTab.Tag) || !appTab) {
                        if (FILEMENU.Equals(nTab.Tag) || APPLICATION_FILEMENU.Equals(nTab.Tag)) {
                            log.Start("FillApplicationMenu");
                            nrApplicationItems = FillApplicationMenu(nTab);
                            log.StopLast();
                        } else if (QUICKMENU.Equals(nTab.Tag)) {
                            log.Start("CreateQuickAccessToolBar");
                            CreateQuickAccessToolBar(nTab);
                            log.StopLast();
                        } else if (QUICKCUSTOM.Equals(nTab.Tag)) {
                            log.Start("CreateQuickCustomMenu");
                            CreateQuickCustomMenu(nTab);
                            log.StopLast();
                        } else if (RIBBONCONTEXTMENU.Equals(nTab.Tag)) {
                            //ignore
                        } else {
                            log.Start("FillTab." + nTab.Tag);
                            // The first visible tab in model order becomes selected; hidden tabs
                            // are filled but never chosen.
                            CsRibbonTab rTab = GetTab(nTab);
                            rTab.Items.Clear();
                            FillTab(rTab, nTab);
                            if (!selected && nTab.IsVisible) {
                                rTab.IsSelected = true;
                                selected = true;
                            }
                            log.StopLast();
                            // Only visible tabs are counted, so hidden ones, such as contextual
                            // tabs, do not make HasOpenTabs true.
                            nrTabs += nTab.IsVisible ? 1 : 0;
                        }
                    }
                }
            }

            // The Develop tab is appended only in develop mode, when at least one visible tab
            // exists and the model allows standard menus.
            if (SystemUtil.IsDevelop() && nrTabs > 0 && nRibbon.ShowStandardMenus) {
                addDevelopTab();
            }
            log.Start("addHelpButton");
            addHelpButton(nRibbon.ShowHelpButton);
            log.StopLast();
            log.Stop();
            TimerUtil.GetInstance().UpdateLog(log, "\n");
            HasOpenTabs = nrTabs > 0;

            // nrApplicationItems stays 0 when no file-menu tab was processed, so the application
            // menu is then collapsed as well.
            bool applicationMenu = nrApplicationItems > 0;
            if (applicationMenu) {
                ribbon.ApplicationMenu.Visibility = Visibility.Visible;
            } else {
                ribbon.ApplicationMenu.Visibility = Visibility.Collapsed;
            }

            // An empty ribbon is minimized even when the preference says otherwise. Because the
            // listener is muted around the assignment, the stored preference stays as it was:
            // preference false plus zero tabs gives a minimized ribbon while the preference
            // remains false.
            bool minimized = Preferences.GetInstance().GetBoolean("general.custom.minimizeribbon");
            minimized |= !HasOpenTabs; //always minimize empty ribbons on startup
            this.MuteMinimizeListener(true);
            ribbon.IsMinimized = minimized;
            this.MuteMinimizeListener(false);

            bool above = Preferences.GetInstance().GetBoolean("general.custom.quickaccessabove");
            this.UpdateQuickAccessPosition(above);

            return;
        }

        /// <summary>
        /// On every opening, the ribbon context menu is fetched again through RunAndWait. Only when
        /// the answer carries a menu does WidgetUtil attach a ContextMenu to the element and fill
        /// it. The same handler is used for the ribbon, each group and each sized button.
        /// </summary>
        private void AddRibbonContextMenu(FrameworkElement elem) {
            elem.ContextMenuOpening += (object s, ContextMenuEventArgs e) => {
                BridgeCommand cmd = new GetContextMenuCommand(mainWindow, RIBBONCONTEXTMENU, MAINCORETOOLBAR, null, null, NAction.ActionContextType.DEFAULT.ToString(), null, RIBBONCONTEXTMENU, true);
                CommandAnswer answer = this.mainWindow.CommandManager.RunAndWait(cmd);
                if (answer.Menu != null) {
                    WidgetUtil.AddContextMenu(elem);
                    WidgetUtil.GetContextMenu(this.mainWindow, elem.ContextMenu, answer.Menu, MAINCORETOOLBAR);
                }
            };
        }

        /// <summary>
        /// Only NMenuSection items at the top level become groups; any other item kind directly
        /// under the tab is ignored. Each group gets the ribbon context menu, the section's icons
        /// when present, and its contents from FillSection.
        /// </summary>
        public void FillTab(CsRibbonTab tab, NMenu menu) {
            RibbonGroup buttonGroup = null;
            foreach (NMenuItem nMenuItem in menu.Items) {
                if (nMenuItem is NMenuSection) {
                    NMenuSection section = (NMenuSection)nMenuItem;
                    buttonGroup = new RibbonGroup();
                    AddRibbonContextMenu(buttonGroup);
                    buttonGroup.Tag = new WidgetPath(MAINCORETOOLBAR, section.Tag, section.Tag);
                    buttonGroup.Name = WidgetUtil.GetWidgetName(section.FullName);
                    buttonGroup.Header = section.Text;
                    if (section.Icon != null) {
                        buttonGroup.SmallImageSource = WidgetUtil.GetSmallImageSource(section.Icon);
                        buttonGroup.LargeImageSource = WidgetUtil.GetLargeImageSource(section.Icon);
                    }
                    FillSection(buttonGroup, menu, section);
                    tab.Items.Add(buttonGroup);
                }
            }
        }

        /// <summary>
        /// Turns each GUI-targeted item of the section into a control. NMenuWithAction is tested
        /// before NMenu because it is also an NMenu; without that order, split buttons would lose
        /// their action part.
        /// </summary>
        public void FillSection(RibbonGroup ribbonGroup, NMenu nMenu, NMenuSection section) {
            foreach (NMenuItem tag in section.Items) {
                if (tag.IsTargetGUI()) {
                    if (tag is NAction) {
                        NAction action = (NAction)tag;
                        ButtonBase button = SetupRibbonButton(section, action, tag);
                        ribbonGroup.Items.Add(button);
                    } else if (tag is NMenuWithAction) {
                        // SetupRibbonMenuButton first fills the split button from the menu, then
                        // the action's Tag, Name, label, enabled state and size overwrite those
                        // values. The drop-down part still fetches the menu's items, while
                        // clicking the main part runs the action.
                        NMenuWithAction menu = (NMenuWithAction)tag;
                        RibbonSplitButton splitButton = new RibbonSplitButton();
                        SetupRibbonMenuButton(menu, splitButton);
                        NAction action = menu.Action;
                        splitButton.Tag = new WidgetPath(MAINCORETOOLBAR, action.Tag, action.Tag);
                        splitButton.Name = WidgetUtil.GetWidgetName(action, section.FullName, tag);
                        splitButton.Label = action.Text;
                        splitButton.IsEnabled = action.IsEnabled;
                        SetupSize(splitButton, GetControlSize(action.PreferredSize), (action.Icon!=null) ? action.Icon.Name : null);
                        splitButton.Click += (object s, RoutedEventArgs e) => {
                            WidgetUtil.RunAction(this.mainWindow, action.Tag, null, action.Context, action.WidgetTag, nMenu.FullName);
                            return;
                        };
                        ribbonGroup.Items.Add(splitButton);
                    } else if (tag is NMenu) {
                        NMenu menu = (NMenu)tag;
                        RibbonMenuButton menuButton = new RibbonMenuButton();
                        SetupRibbonMenuButton(menu, menuButton);
                        ribbonGroup.Items.Add(menuButton);
                    } else if (tag is NMenuSeparator) {
                        RibbonSeparator ribbonSeparator = new RibbonSeparator();
                        // Separators inside a group use the vertical separator style from the main
                        // view's resources.
                        ribbonSeparator.Style = (Style)mainWindowView.FindResource("RibbonVerticalSeparator");
                        ribbonGroup.Items.Add(ribbonSeparator);
                    }

                }
            }
        }

        /// <summary>
        /// Nothing happens when the icon name is null or empty, so such a control keeps its default
        /// size and gets no ribbon context menu. For example, "MEDIUM" gives a small image with a
        /// visible label and no large image. The large image is loaded only when the size
        /// definition asks for it.
        /// </summary>
        private void SetupSize(FrameworkElement button, RibbonControlSizeDefinition size, String icon) {
            if (icon == null || icon.Length==0) {
                return;
            }
            if (button is RibbonButton) {
                RibbonButton smallButton = (RibbonButton)button;
                smallButton.ControlSizeDefinition = size;
                smallButton.CanAddToQuickAccessToolBarDirectly = false;
                smallButton.SmallImageSource = WidgetUtil.GetSmallImageSource(icon);
                if (size.ImageSize.Equals(RibbonImageSize.Large)) {
                    smallButton.LargeImageSource = WidgetUtil.GetLargeImageSource(icon);
                }
            } else if (button is RibbonToggleButton) {
                RibbonToggleButton toggleButton = (RibbonToggleButton)button;
                toggleButton.ControlSizeDefinition = size;
                toggleButton.CanAddToQuickAccessToolBarDirectly = false;
                toggleButton.SmallImageSource = WidgetUtil.GetSmallImageSource(icon);
                if (size.ImageSize.Equals(RibbonImageSize.Large)) {
                    toggleButton.LargeImageSource = WidgetUtil.GetLargeImageSource(icon);
                }
            } else if (button is RibbonMenuButton) {
                RibbonMenuButton menuButton = (RibbonMenuButton)button;
                menuButton.ControlSizeDefinition = size;
                menuButton.CanAddToQuickAccessToolBarDirectly = false;
                menuButton.SmallImageSource = WidgetUtil.GetSmallImageSource(icon);
                if (size.ImageSize.Equals(RibbonImageSize.Large)) {
                    menuButton.LargeImageSource = WidgetUtil.GetLargeImageSource(icon);
                }
            }
            AddRibbonContextMenu(button);
        }

        /// <summary>
        /// A large image is refreshed only when one was already set, so a small-only button does
        /// not gain one. Application menu items have a single ImageSource, which gets the small
        /// image.
        /// </summary>
        public static void UpdateIcon(FrameworkElement control, String value) {
            if (control is RibbonButton) {
                RibbonButton smallButton = (RibbonButton)control;
                smallButton.SmallImageSource = WidgetUtil.GetSmallImageSource(value);
                if (smallButton.LargeImageSource!=null) {
                    smallButton.LargeImageSource = WidgetUtil.GetLargeImageSource(value);
                }
            } else if (control is RibbonMenuButton) {
                RibbonMenuButton bigButton = (RibbonMenuButton)control;
                bigButton.SmallImageSource = WidgetUtil.GetSmallImageSource(value);
                if (bigButton.LargeImageSource!=null) {
                    bigButton.LargeImageSource = WidgetUtil.GetLargeImageSource(value);
                }
            } else if (control is RibbonApplicationMenuItem) {
                RibbonApplicationMenuItem appBtn = (RibbonApplicationMenuItem)control;
                appBtn.ImageSource = WidgetUtil.GetSmallImageSource(value);
            } else if (control is RibbonToggleButton) {
                RibbonToggleButton smallButton = (RibbonToggleButton)control;
                smallButton.SmallImageSource = WidgetUtil.GetSmallImageSource(value);
                if (smallButton.LargeImageSource!=null) {
                    smallButton.LargeImageSource = WidgetUtil.GetLargeImageSource(value);
                }
            }
        }

        /// <summary>
        /// A top-level call starts with lastSeparator false, so a separator may come first unless
        /// other rules drop it.
        /// </summary>
        private void addMenu(RibbonMenuButton menuButton, NMenuItemContainer menu) {
            addMenu(menuButton, menu, false);
        }

        /// <summary>
        /// Flattens the model into one flat item list. A submenu becomes a labeled separator
        /// followed by its items, and a section's items are added inline. A separator is dropped
        /// when the entry added just before it was a separator, or when it is the last item of its
        /// container. The return value passes that state on to the next section. Example: [A, sep,
        /// sep, B, sep] gives A, sep, B.
        /// </summary>
        private bool addMenu(RibbonMenuButton menuButton, NMenuItemContainer menu, bool lastSeparator) {
            foreach (NMenuItem tag in menu.Items) {
                if (tag.IsTargetGUI()) {
                    if (tag is NAction) {
                        NAction action = (NAction)tag;
                        RibbonMenuItem menuItem = new RibbonMenuItem();
                        SetupRibbonMenuItem(menu, menuItem, action);
                        menuButton.Items.Add(menuItem);
                        lastSeparator = false;
                    } else if (tag is NMenu) {
                        NMenu submenu = (NMenu)tag;
                        RibbonSeparator ribbonSeparator = new RibbonSeparator();
                        ribbonSeparator.Style = (Style)this.mainWindowView.FindResource("RibbonSeparator");
                        ribbonSeparator.Label = submenu.Text;
                        menuButton.Items.Add(ribbonSeparator);
                        addMenu(menuButton, submenu);
                        lastSeparator = false;
                    } else if (tag is NMenuSection) {
                        lastSeparator = addMenu(menuButton, (NMenuItemContainer)tag, lastSeparator);
                    } else if (tag is NMenuSeparator && !lastSeparator && tag != menu.Items.Last()) {
                        NMenuSeparator separator = (NMenuSeparator)tag;
                        RibbonSeparator ribbonSeparator = new RibbonSeparator();
                        if (separator.Text!=null) {
                            ribbonSeparator.Label = separator.Text;
                        }
                        menuButton.Items.Add(ribbonSeparator);
                        ribbonSeparator.Style = (Style)this.mainWindowView.FindResource("RibbonSeparator");
                        lastSeparator = true;
                    }
                }
            }
            return lastSeparator;
        }

        /// <summary>
        /// The gallery starts with one unnamed category, which takes the actions that come before
        /// any separator or submenu.
        /// </summary>
        private void addGallery(RibbonMenuButton menuButton, NMenu menu) {
            RibbonGallery gallery = new RibbonGallery();
            RibbonGalleryCategory buttonGroup = new RibbonGalleryCategory();
            gallery.Items.Add(buttonGroup);
            menuButton.Items.Add(gallery);
            addGalleryItems(gallery, buttonGroup, menu, menu.Items);
        }

        /// <summary>
        /// Actions go into the current category, while a submenu or a qualifying separator starts a
        /// new one. A separator is skipped if it follows a separator or submenu, is last, or comes
        /// right before a submenu. Example: [A, sep, B, Sub{C}] gives categories {A}, ""{B} and
        /// Sub{C}. Actions after a submenu go into that submenu's category, because the local
        /// variable now points to it.
        /// </summary>
        private void addGalleryItems(RibbonGallery gallery, RibbonGalleryCategory galleryCategory, NMenu menu, List<NMenuItem> items) {
            bool lastSeparator = false;
            for (int i=0;i<items.Count();i++) {
                NMenuItem tag = items[i];
                if (tag.IsTargetGUI()) {
                    if (tag is NAction) {
                        NAction action = (NAction)tag;
                        RibbonGalleryItem menuItem = getRibbonGalleryItem(menu, action);
                        galleryCategory.Items.Add(menuItem);
                        lastSeparator = false;
                    } else if (tag is NMenu) {
                        NMenu submenu = (NMenu)tag;
                        galleryCategory = new RibbonGalleryCategory();
                        if (submenu.Text!=null) {
                            galleryCategory.Header = submenu.Text;
                        }
                        gallery.Items.Add(galleryCategory);
                        addGalleryItems(gallery, galleryCategory, submenu, submenu.Items);
                        lastSeparator = true;
                    } else if (tag is NMenuSeparator && !lastSeparator && i!=items.Count()-1 &&
                        !(items[i+1] is NMenu)) {
                        NMenuSeparator separator = (NMenuSeparator)tag;
                        galleryCategory = new RibbonGalleryCategory();
                        if (separator.Text != null) {
                            galleryCategory.Header = separator.Text;
                        } else {
                            galleryCategory.Header = "";
                        }
                        gallery.Items.Add(galleryCategory);
                        lastSeparator=true;
                    }
                }
            }
        }

        /// <summary>
        /// Application menu entries get a handler that recolors a TextBlock header with the system
        /// text or disabled-text brush whenever IsEnabled changes. Every entry then gets its widget
        /// setup, tag, name and a Click that runs the action with its view tag and arguments.
        /// </summary>
        private void SetupRibbonMenuItem(NMenuItemContainer nMenu, RibbonMenuItem menuItem, NAction action) {
            if (menuItem is RibbonApplicationMenuItem || menuItem is RibbonApplicationSplitMenuItem) {
                RibbonMenuItem textBlockMenuItem = menuItem;
                textBlockMenuItem.IsEnabledChanged += (object s, DependencyPropertyChangedEventArgs e) => {
                    TextBlock tb = textBlockMenuItem.Header as TextBlock;
                    if (tb!=null) {
                        NColor colorIn = new NColor();
                        if (textBlockMenuItem.IsEnabled) {
                            colorIn.Type = NColor.SystemType.TEXT_FOREGROUND.ToString();
                        } else {
                            colorIn.Type = NColor.SystemType.TEXT_DISABLED_FOREGROUND.ToString();
                        }
                        tb.Foreground = NWidgetToWpf.GetColorBrush(mainWindow, colorIn);
                    }
                    return;
                };
            }
            WidgetUtil.SetupMenuItem(menuItem, action, true, false);
            menuItem.Tag = new WidgetPath(MAINCORETOOLBAR, action.Tag, action.Tag);
            menuItem.Name = WidgetUtil.GetWidgetName(action, nMenu.FullName, action);
            menuItem.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, action.Tag, action.ViewTag, action.Context, action.WidgetTag, nMenu.FullName, true, WidgetUtil.GetArguments(mainWindow, action), true, false);
                // Marking the click handled stops the routed Click from bubbling up to enclosing
                // menu items, such as an application split item, whose own handler would otherwise
                // run its action too.
                e.Handled = true;
                return;
            };
        }

        /// <summary>
        /// The item shows the action's icon and text side by side. Choosing it through the
        /// gallery's Selected event runs the action.
        /// </summary>
        private RibbonGalleryItem getRibbonGalleryItem(NMenu menu, NAction action) {
            RibbonGalleryItem item = new RibbonGalleryItem();
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Children.Add(WidgetUtil.GetDisablableImage(action.Icon, false));
            TextBlock textBlock = new TextBlock();
            textBlock.Text = action.Text;
            stackPanel.Children.Add(textBlock);
            item.Content = stackPanel;
            item.IsEnabled = action.IsEnabled;
            item.Tag = new WidgetPath(MAINCORETOOLBAR, action.Tag, action.Tag);
            item.Selected += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, action.Tag, action.ViewTag, action.Context, action.WidgetTag, menu.FullName);
                e.Handled = true;
            };
            return item;
        }
        /// <summary>
        /// Toggle actions become RibbonToggleButtons checked from IsSelected, and all other actions
        /// become plain RibbonButtons. The click runs the action and passes on its IsBlocking flag.
        /// </summary>
        private ButtonBase SetupRibbonButton(NMenuItemContainer menu, NAction nAction, NMenuItem nMenuItem) {
            String fullname = menu.FullName;
            ButtonBase button;
            if (NAction.ActionType.TOGGLE.Equals(nAction.GetActionType())) {
                button = new RibbonToggleButton();
                ((RibbonToggleButton)button).Label = nAction.Text;
                ((RibbonToggleButton)button).IsChecked = nAction.IsSelected;
            } else {
                button = new RibbonButton();
                ((RibbonButton)button).Label = nAction.Text;
            }
            button.Name = WidgetUtil.GetWidgetName(nAction, fullname, nMenuItem);
            button.Tag = new WidgetPath(MAINCORETOOLBAR, nAction.Tag, nAction.Tag);
            String buttonMode = SystemUtil.GetProperty("cs.ribbonbuttonmode", "none");
            // && binds tighter than ||, so "debug" mode always overwrites the enhanced tooltip
            // with tag and icon text, while "doc" mode fills it only when there is none. This
            // writes to the shared NAction, so later builds of the same action see the new text.
            if (buttonMode == "debug" || buttonMode == "doc" && nAction.EnhancedToolTip == null) {
                nAction.EnhancedToolTip = "Tag: " + nAction.Tag + "\nIcon: " + (nAction.Icon != null ? nAction.Icon.Name : null) + "\n";
            }
            // The enhanced tooltip is added when forced, or when it is non-empty and is not a
            // "tooltiptext_" key, though such keys are still shown in develop mode. Example:
            // "tooltiptext_save" outside develop mode gives no tooltip.
            if (nAction.ForceUseNormalTooltip || nAction.EnhancedToolTip != null && !nAction.EnhancedToolTip.Equals("") && (!nAction.EnhancedToolTip.StartsWith("tooltiptext_") || SystemUtil.IsDevelop())) {
                AddEnhancedToolTip(button, nAction);
            }
            SetupSize(button, GetControlSize(nAction.PreferredSize), (nAction.Icon!=null) ? nAction.Icon.Name : null);
            button.IsEnabled = nAction.IsEnabled;
            button.Tag = new WidgetPath(MAINCORETOOLBAR, nAction.Tag, nAction.Tag);
            button.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, nAction.Tag, null, nAction.Context, nAction.WidgetTag, menu.FullName, nAction.IsBlocking, null, true, false);
                return;
            };
            return button;
        }

        /// <summary>
        /// The title falls back from ToolTip to Text. The accelerator is appended in parentheses
        /// only when the main view knows it as a global accelerator and it has a description, so
        /// Text "Open" with description "X" gives "Open (X)". A forced normal tooltip sets only the
        /// title; otherwise the icon, description, the F1 footer and a help key are set too.
        /// </summary>
        private void AddEnhancedToolTip(Control button, NAction nAction) {
            String description = nAction.ToolTip ?? nAction.Text;
            String acceleratorText = (mainWindowView.hasGlobalAccelerator(nAction) && nAction.AcceleratorDescription != null) ?
                " (" + nAction.AcceleratorDescription + ")" : "";
            BitmapSource icon = WidgetUtil.GetImageSource(nAction.Icon);
            String helpText = FlLocale.getString("Press_F1_for_more_help");
            BitmapSource helpIcon = WidgetUtil.GetImageSource("dynamic_help.png");
            if (button is RibbonButton) {
                if (nAction.ForceUseNormalTooltip) {
                    ((RibbonButton)button).ToolTipTitle = nAction.ToolTip;
                }else {
                    ((RibbonButton)button).ToolTipTitle = description + acceleratorText;
                    ((RibbonButton)button).ToolTipImageSource = icon;
                    ((RibbonButton)button).ToolTipDescription = nAction.EnhancedToolTip;
                    ((RibbonButton)button).ToolTipFooterTitle = helpText;
                    ((RibbonButton)button).ToolTipFooterImageSource = helpIcon;
                    HelpManager.SetHelpKey(button, nAction.Tag);
                }
            } else if (button is RibbonToggleButton) {
                if (nAction.ForceUseNormalTooltip) {
                    ((RibbonToggleButton)button).ToolTipTitle = nAction.ToolTip;
                }else {
                    ((RibbonToggleButton)button).ToolTipTitle = description + acceleratorText;
                    ((RibbonToggleButton)button).ToolTipImageSource = icon;
                    ((RibbonToggleButton)button).ToolTipDescription = nAction.EnhancedToolTip;
                    ((RibbonToggleButton)button).ToolTipFooterTitle = helpText;
                    ((RibbonToggleButton)button).ToolTipFooterImageSource = helpIcon;
                    HelpManager.SetHelpKey(button, nAction.Tag);
                }
            } else if (button is RibbonMenuButton) {
                if (nAction.ForceUseNormalTooltip) {
                    ((RibbonMenuButton)button).ToolTipTitle = description + acceleratorText;
                } else {
                    ((RibbonMenuButton)button).ToolTipTitle = description + acceleratorText;
                    ((RibbonMenuButton)button).ToolTipImageSource = icon;
                    ((RibbonMenuButton)button).ToolTipDescription = nAction.EnhancedToolTip;
                    ((RibbonMenuButton)button).ToolTipFooterTitle = helpText;
                    ((RibbonMenuButton)button).ToolTipFooterImageSource = helpIcon;
                    HelpManager.SetHelpKey(button, nAction.Tag);
                }
            }
        }

        /// <summary>
        /// The button is re-filled on every opening: its items are cleared first, then the menu is
        /// fetched, so an answer without a menu leaves it empty. A menu flagged IsGallery is shown
        /// as a gallery, and any other menu is flattened by addMenu.
        /// </summary>
        private void SetupRibbonMenuButton(NMenu submenu, RibbonMenuButton menuButton) {
            menuButton.Name = WidgetUtil.GetWidgetName(submenu.FullName);
            menuButton.Tag = new WidgetPath(MAINCORETOOLBAR, submenu.Tag, submenu.Tag);
            menuButton.Label = submenu.Text;
            SetupSize(menuButton, GetControlSize(submenu.PreferredSize), (submenu.Icon!=null) ? submenu.Icon.Name : null);
            menuButton.Items.Add(new RibbonMenuItem()); //without item at start, the drop down is not visible  at first time
            menuButton.IsEnabled = submenu.IsEnabled;
            menuButton.DropDownOpened += (object s, EventArgs e) => {
                BridgeCommand cmd = new GetContextMenuCommand(mainWindow, submenu.Tag, MAINCORETOOLBAR, null, null, NAction.ActionContextType.DEFAULT.ToString(), null, submenu.FullName, submenu.HasBlockingGet);
                menuButton.Items.Clear();
                CommandAnswer answer = this.mainWindow.CommandManager.RunAndWait(cmd);
                if (answer.Menu != null) {
                    if (answer.Menu.IsGallery) {
                        addGallery(menuButton, answer.Menu);
                    } else {
                        addMenu(menuButton, answer.Menu);
                    }
                }
                return;
            };
        }

        /// <summary>
        /// An existing tab is reused when the name search finds one. Otherwise a new tab is built:
        /// its style is looked up as "RibbonTab" plus ColorGroup, where a missing resource gives
        /// null, and it is appended to the ribbon.
        /// </summary>
        public CsRibbonTab GetTab(NMenu nTab) {
            string tag = nTab.Tag;
            CsRibbonTab tab = GetControlInTabs(tag) as CsRibbonTab;
            if (tab == null) {
                tab = new CsRibbonTab();
                if (nTab.ColorGroup != null) {
                    tab.Style = (Style)this.mainWindowView.TryFindResource("RibbonTab" + nTab.ColorGroup);
                }
                tab.Name = WidgetUtil.GetWidgetName(nTab.FullName);
                tab.Header = nTab.Text;
                tab.Tag = new WidgetPath(MAINCORETOOLBAR, tag, tag);
                tab.IsEnabled = nTab.IsEnabled;
                if (!nTab.IsVisible) {
                    tab.Visibility = Visibility.Collapsed;
                }
                if (nTab.ContextualTab != null) {
                    tab.IsContextualTab = true;
                }
                tab.IsVisibleChanged += (object s, DependencyPropertyChangedEventArgs e) => {
                    bool visible = (bool)e.NewValue;
                    // A tab that becomes visible while still empty fetches its menu through the
                    // command layer, using the tab's path tag and the model's Manager, and then
                    // fills itself.
                    if (visible && tab.Items.Count == 0) {
                        WidgetPath widgetPath = tab.Tag as WidgetPath;
                        BridgeCommand cmd = new GetContextMenuCommand(mainWindow, widgetPath.PathTag, MAINCORETOOLBAR, null, null, NAction.ActionContextType.DEFAULT.ToString(), nTab.Manager, nTab.FullName, true);
                        CommandAnswer answer = this.mainWindow.CommandManager.RunAndWait(cmd);
                        if (answer.Menu != null) {
                            TimerGroup log = new TimerGroup("RibbonManager.TabVisible");
                            log.Start("FillTab." + tab.Tag);
                            FillTab(tab, answer.Menu);
                            log.StopLast();
                        }
                    }
                    if (nTab.ContextualTab != null) {
                        if (AllowNextContextualTabSwitch) {
                            if (visible) {
                                tab.IsSelected = true;
                            }
                        }
                        // The permission is used up by any visibility change of a contextual tab,
                        // shown or hidden, so one grant lets at most one contextual tab be
                        // selected automatically.
                        AllowNextContextualTabSwitch = false;
                    }
                };
                ribbon.Items.Add(tab);
            }
            return tab;
        }

        private void addTabGroup(String name, String header) {
            RibbonContextualTabGroup tabGroup = new RibbonContextualTabGroup();
            tabGroup.Header = header;
            tabGroup.Name = name;
            tabGroup.Visibility = Visibility.Visible;
            ribbon.ContextualTabGroups.Add(tabGroup);
        }

        public void StoreCurrentSelection() {
            if (ribbon.SelectedItem is CsRibbonTab) {
                this.selectedTab = ((CsRibbonTab)ribbon.SelectedItem).Name;
            } else {
                this.selectedTab = null;
            }
        }

        /// <summary>
        /// "_tab" is removed wherever it appears, and the result is compared as a prefix against
        /// visible tab names in ribbon order. For example, "home_tab" selects the first visible tab
        /// whose name starts with "home". If nothing matches, the selection is left alone.
        /// </summary>
        public void SelectRibbonTab(String name) {
            foreach (Object tab in ribbon.Items) {
                CsRibbonTab ribbonTab = tab as CsRibbonTab;
                if (tab != null && ribbonTab.Name.StartsWith(name.Replace("_tab", "")) && ribbonTab.Visibility == Visibility.Visible) {
                    ribbon.SelectedItem = tab;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns early when nothing was stored, or when the ribbon is minimized with no
        /// selection. Otherwise the stored name is mapped to one of three prefixes and the first
        /// visible tab with that prefix is selected. After that, a visible tab starting with
        /// "workplane" is selected whenever one exists, overriding the earlier choice; for example,
        /// stored "mesh1" with visible "mesh2" and "workplane" ends on "workplane".
        /// </summary>
        public void RestoreCurrentSelection() {
            if (selectedTab == null || ribbon.IsMinimized && ribbon.SelectedItem == null) {
                return;
            }
            String part = null;
            if (this.selectedTab.StartsWith("physics")) {
                part = "physics";
            } else if (this.selectedTab.StartsWith("geom") || this.selectedTab.StartsWith("workplane")) {
                part = "geom";
            } else if (this.selectedTab.StartsWith("mesh")) {
                part = "mesh";
            }
            if (part != null) {
                foreach (CsRibbonTab tab in ribbon.Items) {
                    if (tab.IsVisible && tab.Name.StartsWith(part)) {
                        tab.IsSelected = true;
                        break;
                    }
                }
            }
            foreach (CsRibbonTab tab in ribbon.Items) {
                if (tab.IsVisible && tab.Name.StartsWith("workplane")) {
                    tab.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// "SMALL" gives a small image without a label, and "MEDIUM" gives a small image with a
        /// label. Any other value, null included, falls to the large image with a label.
        /// </summary>
        public static RibbonControlSizeDefinition GetControlSize(String size) {
            RibbonControlSizeDefinition definition = new RibbonControlSizeDefinition();
            switch (size) {
                case "SMALL":
                    definition.ImageSize = RibbonImageSize.Small;
                    definition.IsLabelVisible = false;
                    break;
                case "MEDIUM":
                    definition.ImageSize = RibbonImageSize.Small;
                    definition.IsLabelVisible = true;
                    break;
                case "LARGE":
                default:
                    definition.ImageSize = RibbonImageSize.Large;
                    definition.IsLabelVisible = true;
                    break;
            }
            return definition;
        }

        /// <summary>
        /// Builds the Develop tab from three groups: layout controls, X-File tools and test
        /// launchers. The "Run Model" button appears only when XFileMenuBuilder reports X-Files.
        /// The selection handler in addEventHandlers skips this tab by its "Develop" name.
        /// </summary>
        private void addDevelopTab() {
            CsRibbonTab tab = new CsRibbonTab();
            int nr = 1;
            tab.Name = "Develop";
            tab.Header = "Develop";
            //controls
            RibbonGroup developGroup = new RibbonGroup();
            developGroup.Name = "DevControls";
            developGroup.Header = "Controls";

            RibbonToggleButton showGridButton = new RibbonToggleButton();
            showGridButton.Label = "Show Grid Lines";
            showGridButton.SmallImageSource = WidgetUtil.GetImageSource("rennetor_small.png");
            showGridButton.Click += (object s, RoutedEventArgs e) => {
                NWidgetToWpf.ShowGridLines = showGridButton.IsChecked.Value;
            };
            developGroup.Items.Add(showGridButton);

            RibbonButton setGuiSizeButton = new RibbonButton();
            setGuiSizeButton.Label = "Set Size to 1024x768";
            setGuiSizeButton.SmallImageSource = WidgetUtil.GetImageSource("rennetor_small.png");
            setGuiSizeButton.Click += (object s, RoutedEventArgs e) => {
                // Window.GetWindow finds the window that hosts the button, and that window is
                // resized directly.
                Window.GetWindow(setGuiSizeButton).Width = 1024;
                Window.GetWindow(setGuiSizeButton).Height = 768;
            };
            developGroup.Items.Add(setGuiSizeButton);

            RibbonButton setGuiSizeButton2 = new RibbonButton();
            setGuiSizeButton2.Label = "Set Size to 1280x1024";
            setGuiSizeButton2.SmallImageSource = WidgetUtil.GetImageSource("rennetor_small.png");
            setGuiSizeButton2.Click += (object s, RoutedEventArgs e) => {
                Window.GetWindow(setGuiSizeButton2).Width = 1280;
                Window.GetWindow(setGuiSizeButton2).Height = 1024;
            };
            developGroup.Items.Add(setGuiSizeButton2);

            tab.Items.Add(developGroup);

            RibbonGroup xGroup = new RibbonGroup();
            xGroup.Name = "devxfiles";
            xGroup.Header = "X-Files";
            XFileMenuBuilder xBuilder = new XFileMenuBuilder();
            if (xBuilder.HasXFiles()) {
                RibbonMenuButton xButton = new RibbonMenuButton();
                xButton.Name = "DevButton"+nr;
                xButton.SmallImageSource = WidgetUtil.GetImageSource("rennetor_small.png");
                xButton.LargeImageSource = WidgetUtil.GetImageSource("rennetor_medium.png", 32);
                xButton.Label = "Run Model";
                xBuilder.AddMenuItems(mainWindow, xButton);
                xGroup.Items.Add(xButton);
            }

            RibbonMenuButton buildButton = new RibbonMenuButton();
            buildButton.SmallImageSource = WidgetUtil.GetImageSource("rennetor_small.png");
            buildButton.LargeImageSource = WidgetUtil.GetImageSource("rennetor_medium.png", 32);
            buildButton.Name = "DevButton" + nr;
            buildButton.Label = "Automatic Modeling";
            // Each row holds an enum member name, a label and an icon file, and an empty row
            // stands for a separator. The names come from the enum's own ToString, so the
            // case-insensitive Enum.Parse below maps them back to the same member.
            String[][] menuEntries = {
                new String[] { XDevAction.Type.MESH1DSEGMENT.ToString(), "Mesh 1D Segment", "model_1d.png" },
                new String[] { XDevAction.Type.MESHRECTCIRCLE.ToString(), "Mesh Circle+Rectangle", "model_2d.png" },
                new String[] { XDevAction.Type.MESHBLOCKCONE.ToString(), "Mesh Block+Cone", "model_3d.png" },
                new String[0],
                new String[] { XDevAction.Type.POISSON1DSEGMENT.ToString(), "Poisson on 1D Segment", "plot_group1d.png" },
                new String[] { XDevAction.Type.POISSONRECTCIRCLE.ToString(), "Poisson on Circle+Rectangle", "plot_group2d.png" },
                new String[] { XDevAction.Type.POISSONBLOCKCONE.ToString(), "Poisson on Block+Cone", "plot_group3d.png" }
            };
            for (int i = 0; i < menuEntries.Length; i++) {
                if (menuEntries[i].Length == 0) {
                    RibbonSeparator ribbonSeparator = new RibbonSeparator();
                    buildButton.Items.Add(ribbonSeparator);
                    continue;
                }
                XDevAction.Type xType = (XDevAction.Type) Enum.Parse(typeof(XDevAction.Type),menuEntries[i][0], true);
                RibbonMenuItem menuItem = new RibbonMenuItem();
                // The lowercased enum name becomes the item's Name, which is later passed to XInfo
                // when the action runs.
                menuItem.Name = xType.ToString().ToLowerInvariant();
                menuItem.Header = menuEntries[i][1];
                menuItem.ImageSource = WidgetUtil.GetImageSource(menuEntries[i][2]);
                menuItem.Click += (object s, RoutedEventArgs e) => {
                    mainWindow.TriggerFocusLost();
                    XRunner runner = new XRunner();
                    XDevAction action = new XDevAction(xType);
                    runner.Run(action, new XInfo(menuItem.Name));
                    e.Handled = true;
                    return;
                };
                buildButton.Items.Add(menuItem);
            }
            xGroup.Items.Add(buildButton);

            // nr++ passes the current value and then increments it, so these small buttons get
            // numbers 1 to 8 in order: Run XML 1, Save XML 2, and so on up to Web Application 8.
            RibbonButton runXmlXFileButton = MakeSmallDevelopButton(nr++);
            runXmlXFileButton.Label = "Run XML X-File";
            runXmlXFileButton.Click += (object s, RoutedEventArgs e) => {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = "XML X-File (.xml)|*.xml";
                // ShowDialog returns a nullable bool, so only an explicit true runs the file; a
                // cancelled dialog does nothing.
                if (fileDialog.ShowDialog() == true) {
                    RunXMLXFile(fileDialog.FileName);
                    e.Handled = true;
                }
                return;
            };
            xGroup.Items.Add(runXmlXFileButton);

            RibbonButton saveXmlXFileButton = MakeSmallDevelopButton(nr++);
            saveXmlXFileButton.Label = "Save XML X-file";
            saveXmlXFileButton.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, "savexmlxfile");
                return;
            };
            xGroup.Items.Add(saveXmlXFileButton);

            RibbonButton saveJavaXFileButton = MakeSmallDevelopButton(nr++);
            saveJavaXFileButton.Label = "Save Java X-File";
            saveJavaXFileButton.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, "savexfile");
                return;
            };
            xGroup.Items.Add(saveJavaXFileButton);

            RibbonButton addXFileCommentButton = MakeSmallDevelopButton(nr++);
            addXFileCommentButton.Label = "Add X-File Comment";
            addXFileCommentButton.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, "addxfilecomment");
                return;
            };
            xGroup.Items.Add(addXFileCommentButton);

            RibbonButton addXFileSaveImageButton = MakeSmallDevelopButton(nr++);
            addXFileSaveImageButton.Label = "Add X-File SaveImage Command";
            addXFileSaveImageButton.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, "addxfiledocfig");
                return;
            };
            xGroup.Items.Add(addXFileSaveImageButton);

            tab.Items.Add(xGroup);

            RibbonGroup testGroup = new RibbonGroup();
            testGroup.Name = "DevTest";
            testGroup.Header = "Test";

            RibbonButton testButton = MakeSmallDevelopButton(nr++);
            testButton.LargeImageSource = WidgetUtil.GetImageSource("rennetor_medium.png", 32);
            testButton.Label = "Test Runner";
            testButton.Click += (object s, RoutedEventArgs e) => {
                mainWindowView.StartTestRunner();
                return;
            };
            testGroup.Items.Add(testButton);

            RibbonButton testWidgetsButton = MakeSmallDevelopButton(nr++);
            testWidgetsButton.LargeImageSource = WidgetUtil.GetImageSource("rennetor_medium.png", 32);
            testWidgetsButton.Label = "Test Widgets";
            testWidgetsButton.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, "testwidgets");
                return;
            };
            testGroup.Items.Add(testWidgetsButton);

            RibbonButton webappButton = MakeSmallDevelopButton(nr++);
            webappButton.LargeImageSource = WidgetUtil.GetImageSource("rennetor_medium.png", 32);
            webappButton.Label = "Web Application";
            webappButton.Click += (object s, RoutedEventArgs e) => {
                WidgetUtil.RunAction(this.mainWindow, "webapplication");
            };
            testGroup.Items.Add(webappButton);

            tab.Items.Add(testGroup);

            ribbon.Items.Add(tab);
        }

        /// <summary>
        /// Plays the chosen XML file as an X-File run named after its path, with GUI and model test
        /// flags off and output saving on.
        /// </summary>
        private void RunXMLXFile(String filePath) {
            XMLPlayer player = new XMLPlayer(filePath);
            XRunner runner = new XRunner();
            XInfo info = new XInfo(filePath);
            info.IsGuiTest = false;
            info.IsModelTest = false;
            info.SaveOutput = true;
            runner.Run(player, info);
        }

        /// <summary>
        /// The "Button n" label is only a default; every caller here sets its own Label.
        /// </summary>
        private RibbonButton MakeSmallDevelopButton(int nr) {
            return new RibbonButton {
                SmallImageSource = WidgetUtil.GetImageSource("rennetor_small.png"),
                Name = "DevButton" + nr,
                Label = "Button " + nr
            };
        }
        /// <summary>
        /// Tabs are listed first in ribbon order, skipping one named "debug_tab", followed by the
        /// quick access toolbar, application menu and help pane content when each is present.
        /// </summary>
        public List<FrameworkElement> GetBlockingRibbonElements() {
            List<FrameworkElement> enabledList = new List<FrameworkElement>();
            foreach (CsRibbonTab tab in ribbon.Items.OfType<CsRibbonTab>()) {
                if (!"debug_tab".Equals(tab.Name)) {
                    enabledList.Add(tab);
                }
            }
            if (ribbon.QuickAccessToolBar!=null) {
                enabledList.Add(ribbon.QuickAccessToolBar);
            }
            if (ribbon.ApplicationMenu!=null) {
                enabledList.Add(ribbon.ApplicationMenu);
            }
            if (ribbon.HelpPaneContent is FrameworkElement) {
                enabledList.Add(ribbon.HelpPaneContent as FrameworkElement);
            }
            return enabledList;
        }

        /// <summary>
        /// Sends each enable change to mainWindow.UpdateRibbonTabEnableMap; in this class it is
        /// attached only to the quick access toolbar, in EnsureQuickAccessCreated.
        /// </summary>
        private void BlockedRibbonElement_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem != null) {
                mainWindow.UpdateRibbonTabEnableMap(elem, elem.IsEnabled);
            }
        }

        #endregion

        private void addEventHandlers() {
            // For every tab except Develop, a toolbar-context recording command is sent. Names
            // starting with "physics" collapse to "physics", names starting with "plotgroup" are
            // kept as they are, and all others lose every "0d", "1d", "2d" and "3d". For example,
            // "abc2d" gives "abc".
            ribbon.SelectionChanged += (object s, SelectionChangedEventArgs e) => {
                CsRibbonTab tab = ribbon.SelectedItem as CsRibbonTab;
                if (tab != null && !tab.Name.Equals("Develop")) {
                    String toolbarChange = tab.Name;
                    if (toolbarChange.StartsWith("physics")) {
                        toolbarChange = "physics";
                    } else if (!toolbarChange.StartsWith("plotgroup")) {
                        toolbarChange = toolbarChange.Replace("0d", "").Replace("1d", "").Replace("2d", "").Replace("3d", "");
                    }
                    AddRecordingCommand command = new AddRecordingCommand(this.mainWindow, AddRecordingCommand.XCommand.setToolbarContext, null, toolbarChange, null);
                    this.mainWindow.CommandManager.Run(command);
                } 
                MineLia.IDesktopView frameView = this.mainWindowView.GetView("fullwindow");
                // Any selection change while the fullwindow view is visible leaves full window
                // mode, provided a value is selected.
                if (frameView!=null && frameView.IsViewVisible() && ribbon.SelectedValue!=null) {
                    this.mainWindow.CommandManager.Run(new LeaveFullWindowModeCommand(this.mainWindow));
                }
            };
        }

        /// <summary>
        /// One-shot permission, set from outside, that lets the next contextual tab to become
        /// visible select itself; GetTab's visibility handler clears it.
        /// </summary>
        internal bool AllowNextContextualTabSwitch;
        
        /// <summary>
        /// False while FillRibbon rebuilds; afterwards true only when at least one visible GUI tab
        /// was built.
        /// </summary>
        internal bool HasOpenTabs;

        /// <summary>
        /// IsReallyEnabled is the action's own enabled state, and AllowsEnableWhileToolBarDisabled
        /// exempts the button from the toolbar-wide disable.
        /// </summary>
        private class QuickAccessEnabledState {
            internal bool IsReallyEnabled;
            internal bool AllowsEnableWhileToolBarDisabled;

            internal QuickAccessEnabledState(bool isReallyEnabled, bool allowsEnableWhileToolBarDisabled) {
                this.IsReallyEnabled = isReallyEnabled;
                this.AllowsEnableWhileToolBarDisabled = allowsEnableWhileToolBarDisabled;
            }
        }
    }
}
