using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Windows.Interop;
using System.Text.RegularExpressions;
using Rennetor.NData;
using Rennetor.Util;
using Rennetor.Command;
using IxteTia.TextRenderer;
using Rennetor.Communication;
using System.Collections;
using MineLia.Util;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Ink;
using System.IO;
using MineLia.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;


namespace IxteTia.Controls
{
    /// <summary>
    /// All members are static; the class holds no per-instance state.
    /// </summary>
    public class WidgetUtil
    {
        static private CsFont defaultFont;

        /// <summary>
        /// Converts the main window's FontSize from device-independent pixels (1/96 inch) to points
        /// (1/72 inch), truncating: FontSize 12 gives 12*72/96 = 9, and 13 gives 9.75, which
        /// becomes 9. The font is cached on first read, so later changes to the window's font size
        /// are not picked up.
        /// </summary>
        public static CsFont DefaultFont {
            get {
                if (defaultFont == null) {
                    int fontSize = 0;
                    if (Application.Current.MainWindow != null) {
                        fontSize = (int) (Application.Current.MainWindow.FontSize * 72 / 96);
                    }
                    // Covers a missing main window and any size that rounds down to zero or below.
                    fontSize = fontSize > 0 ? fontSize : 9;
                    defaultFont = new CsFont("default", fontSize, CsFont.NORMAL);
                }
                return defaultFont;
            }
        }

        static private ImageSource systemError;
        /// <summary>
        /// Built once from the system error icon and reused on every later read.
        /// </summary>
        public static ImageSource SystemError
        {
            get
            {
                if (systemError == null)
                {
                    systemError = makeSystemImage(System.Drawing.SystemIcons.Error);
                }
                return systemError;
            }
        }

        static private ImageSource systemWarning;
        /// <summary>
        /// Built once from the system warning icon and reused on every later read.
        /// </summary>
        public static ImageSource SystemWarning
        {
            get
            {
                if (systemWarning == null)
                {
                    systemWarning = makeSystemImage(System.Drawing.SystemIcons.Warning);
                }
                return systemWarning;
            }
        }

        /// <summary>
        /// Wraps the icon's native handle in a WPF BitmapSource; Int32Rect.Empty takes the whole
        /// icon at its own size.
        /// </summary>
        static private ImageSource makeSystemImage(System.Drawing.Icon systemIcon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public static BitmapSource GetImageSource(NIcon icon)
        {
            return GetImageSource(icon, true);
        }

        /// <summary>
        /// Loads the base image by name, then applies the icon's decorations one after another, so
        /// each overlay is composited onto the result of the previous step. A null icon or a base
        /// image that cannot be loaded yields null. An iconWidth of 0 or less selects the overload
        /// without an explicit width.
        /// </summary>
        public static BitmapSource GetImageSource(NIcon icon, bool useAddIcon, int iconWidth = 0)
        {
            if ( icon == null )
            {
                return null;
            }
            BitmapSource source = iconWidth > 0 ? GetImageSource(icon.Name, useAddIcon, iconWidth) : GetImageSource(icon.Name, useAddIcon);
            if (source == null) 
            {
                return null;
            }

            foreach ( NIcon.Decoration decoration in icon.Decorations() )
            {
                switch (decoration)
                {
                    // Replaces the image with ControlsUtil's disabled rendition; decorations later
                    // in the list are drawn on top of it.
                    case NIcon.Decoration.DISABLED:
                        source = ControlsUtil.GetDisabledImage(source);
                        break;
                    case NIcon.Decoration.EDITED:
                        source = ControlsUtil.GetDisabledImage(source);
                        break;
                    // These decorations leave the bitmap unchanged here; CONTEXT_ADD is used by
                    // GetImage(NIcon) to widen the Image element instead.
                    case NIcon.Decoration.CONTEXT_ADD:
                        break;
                    case NIcon.Decoration.UNDECORATED:
                        break;
                    default:
                        // Every other decoration draws its own overlay icon at the top-left corner
                        // of the current image.
                        source = MakeImageOverlay(source, NIcon.DecorationIcon(decoration), 0, -1);
                        break;
                }
            }
            return source;
        }

        /// <summary>
        /// Draws the source shifted right by sourceXPos, then the overlay at the origin, and
        /// renders both into a new bitmap that is source.PixelWidth + sourceXPos wide and
        /// source.PixelHeight tall. For a 16x16 source with sourceXPos 8, the result is 24x16 with
        /// the source in columns 8 to 23. Any part of the overlay outside that area is clipped.
        /// </summary>
        public static BitmapSource MakeImageOverlay(BitmapSource source, String overLayIcon, int sourceXPos, int overLayWidth)
        {
            DrawingVisual vis = new DrawingVisual();

            using (DrawingContext dc = vis.RenderOpen())
            {
                dc.DrawImage(source, new Rect(sourceXPos, 0, source.PixelWidth, source.PixelHeight));
                
                // The overlay is always loaded without the add variant.
                BitmapSource overlay = GetImageSource(overLayIcon, false, overLayWidth);

                // Draw overlay icon
                dc.DrawImage(overlay, new Rect(0, 0, overlay.PixelWidth, overlay.PixelHeight));
            }

            // Rendering at 96 DPI makes one unit equal one pixel, so the Rect sizes above map
            // directly to bitmap pixels; Pbgra32 keeps transparency.
            RenderTargetBitmap bmp = new RenderTargetBitmap(source.PixelWidth + sourceXPos, source.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(vis);

            return bmp;
        }

        /// <summary>
        /// Null or empty names give null; everything else is loaded 16 wide without the add
        /// variant.
        /// </summary>
        public static BitmapSource GetSmallImageSource(String icon)
        {
            if (icon == null || icon.Length == 0)
            {
                return null;
            }

            return GetImageSource(icon, false, 16);
        }


        /// <summary>
        /// Null or empty names give null; GetLargeImageToUse picks both the file to load and the
        /// width to load it at.
        /// </summary>
        public static BitmapSource GetLargeImageSource(string inIcon)
        {
            if (inIcon == null || inIcon.Length == 0)
            {
                return null;
            }

            int width;
            String icon = GetLargeImageToUse(inIcon, out width);

            return GetImageSource(icon, false, width);
        }

        /// <summary>
        /// Builds a fresh NIcon with the substituted large file name and copies the decoration
        /// strings across, so the decorations are applied to the large base image and the caller's
        /// NIcon keeps its name.
        /// </summary>
        public static BitmapSource GetLargeImageSource(NIcon inIcon)
        {
            if (inIcon == null)
            {
                return null;
            }

            int width;
            String icon = GetLargeImageToUse(inIcon.Name, out width);

            NIcon result = new NIcon();
            result.Name = icon;
            result.DecorationStrs.AddRange(inIcon.DecorationStrs);

            return GetImageSource(result, false, width);
        }

        /// <summary>
        /// Chooses the file to show at large size, plus its width. A name already ending in _32.png
        /// is returned unchanged, 32 wide, or 40 wide for chevron_32.png. Otherwise the plain name
        /// and its _add variant are tried in that order; for each, the first existing file among
        /// _64 (scaled displays only), _32, then _64 (unscaled displays) wins and keeps width 32.
        /// Example: "save.png" at modifier 1 with only save_64.png present returns "save_64.png",
        /// width 32.
        /// </summary>
        static private String GetLargeImageToUse(String inIcon, out int width)
        {
            String iconSizeSuffix = null;
            width = 32;
            // If icon has been modified with a _32 suffix, use it as is.
            if (inIcon.EndsWith("_32.png"))
            {
                if (inIcon.EndsWith("chevron_32.png"))
                {
                    width = 40;
                }
                return inIcon;
            }
            
            String addIcon;
            // An _add name is split into its plain form so that both candidates are known:
            // "open_add.png" gives "open.png" and "open_add.png".
            if (inIcon.EndsWith("_add.png"))
            {
                addIcon = inIcon;
                inIcon = inIcon.Replace("_add.png", ".png");
            }
            else
            {
                // A plain name derives its add form: "open.png" gives "open_add.png".
                addIcon = inIcon.Replace(".png", "_add.png");
            }

            // The plain name comes first, so its large versions take precedence over those of the
            // add variant.
            String[] iconNames = { inIcon, addIcon };

            foreach (String icName in iconNames)
            {
                // Look for a designated large icon.
                String largeIconName = icName.Replace(".png", "_32.png");

                // If we have a scaled high-res display, use a high res icon.
                if (ControlsUtil.IconSizeModifier > 1)
                {
                    // On scaled displays the _64 file is checked before _32, so the sharper file
                    // is used whenever it exists.
                    String highResIconName = icName.Replace(".png", "_64.png");
                    if (File.Exists(SystemUtil.GetIconsRoot() + @"\" + highResIconName))
                    {
                        iconSizeSuffix = highResIconName;
                        break;
                    }
                }

                // If found, we're done.
                if (File.Exists(SystemUtil.GetIconsRoot() + @"\" + largeIconName))
                {
                    iconSizeSuffix = largeIconName;
                    break;
                }

                // If not found, look for _64 icons and use if found.
                // This is a bit of a kludge, since we don't have _64 icons for all files,
                // just those that would otherwise be very ugly don't-have-_32.png upscaled.
                if (ControlsUtil.IconSizeModifier <= 1)
                {
                    // On unscaled displays _64 is only a fallback when no _32 file exists for this
                    // name.
                    largeIconName = icName.Replace(".png", "_64.png");
                    if (File.Exists(SystemUtil.GetIconsRoot() + @"\" + largeIconName))
                    {
                        iconSizeSuffix = largeIconName;
                        break;
                    }
                }
            }
            
            // If we didn't find a designated large icon, check for an appropriate sized icon.
            if (iconSizeSuffix == null)
            {
                // No large file was found: the add variant is used at width 24 if it exists;
                // otherwise the plain name is returned at width 32 whether or not that file
                // exists.
                if (File.Exists(SystemUtil.GetIconsRoot() + @"\" + addIcon))
                {
                    iconSizeSuffix = addIcon;
                    width = 24;
                }
                else 
                {
                    iconSizeSuffix = inIcon;
                    width = 32;
                }
            }
            return iconSizeSuffix;
        }
        public static BitmapSource GetImageSource(String icon)
        {
            return ControlsUtil.GetImageSource(icon);
        }

        public static BitmapSource GetImageSource(String icon, bool showAdd)
        {
            return ControlsUtil.GetImageSource(icon, showAdd);
        }

        /// <summary>
        /// Prefix for icon names whose files live inside a plugin archive rather than under the
        /// icons root.
        /// </summary>
        const string PLUGIN_IDENTIFIER = "plugin://";

        public static BitmapSource GetImageSource(String icon, bool showAdd, int iconWidth)
        {
            if (icon.StartsWith(PLUGIN_IDENTIFIER)) {
                icon = icon.Substring(PLUGIN_IDENTIFIER.Length);
                String[] path = icon.Split('/');
                if (path.Length >= 3) {
                    String[] resPath = new String[path.Length - 2];
                    Array.Copy(path, 1, resPath, 0, resPath.Length);
                    int returnCode = ResourceUnpacker.CopyFromArchive(SystemUtil.GetCsRoot() + @"/plugins/" + path[0] + "_1.0.0.jar", 
                        SystemUtil.GetIconsRoot() + "/" + String.Join("/", path.Take(path.Length - 1)), 
                        string.Join("/", resPath), 7);
                    // A nonzero code from the unpacker is raised as a CsException that carries the
                    // code.
                    if (returnCode != 0) {
                        throw new CsException("Error when unpacking resources. Error code: " + returnCode);
                    }
                    icon = string.Join(@"\", path);
                } else {
                    // Fewer than three segments leaves no plugin, directory and file to separate.
                    throw new ArgumentException("Invalid format of plugin URI.");
                }
            }
            return ControlsUtil.GetImageSource(icon, showAdd, iconWidth);
        }

        public static BitmapImage GetImageSource(String icon, int width)
        {
            return ControlsUtil.GetImageSource(icon, width);
        }

        /// <summary>
        /// The Image is always 16 tall; names ending in _add.png get width 24 to make room for the
        /// wider add icon, and all others get 16.
        /// </summary>
        public static Image GetImage(String icon)
        {
            int width = 16;
            if (icon.EndsWith("_add.png"))
            {
                width = 24;
            }

            Image image = new Image();
            image.Width = width;
            image.Height = 16;
            image.Source = GetImageSource(icon);
            return image;
        }

        public static Image GetImage(NIcon icon)
        {
            int width = 16;
            // Also widens to 24 when the CONTEXT_ADD decoration is present, not only for _add file
            // names.
            if (icon.Name.EndsWith("_add.png") || icon.Decorations().Contains(NIcon.Decoration.CONTEXT_ADD))
            {
                width = 24;
            }

            Image image = new Image();
            image.Width = width;
            image.Height = 16;
            image.Source = GetImageSource(icon);
            return image;
        }

        /// <summary>
        /// Resizes an existing DisablableImage and replaces its source, so new images and refreshed
        /// ones follow the same rule: 24 wide for _add names, otherwise 16, always 16 tall.
        /// </summary>
        public static void UpdateDisablableImage(DisablableImage image, String icon, bool showAdd)
        {
            int width = 16;
            if (icon.EndsWith("_add.png"))
            {
                width = 24;
            }

            image.Width = width;
            image.Height = 16;
            image.DisablableSource = GetImageSource(icon, showAdd);
        }

        public static void UpdateDisablableImage(DisablableImage image, NIcon icon, bool showAdd)
        {
            int width = 16;
            // Only the file name suffix decides the width here; decorations are not consulted.
            if (icon.Name.EndsWith("_add.png"))
            {
                width = 24;
            }

            image.Width = width;
            image.Height = 16;
            image.DisablableSource = GetImageSource(icon, showAdd);
        }

        /// <summary>
        /// Defaults to showing the add variant.
        /// </summary>
        public static DisablableImage GetDisablableImage(String icon)
        {
            return GetDisablableImage(icon, true);
        }

        public static DisablableImage GetDisablableImage(String icon, bool showAdd)
        {
            DisablableImage image = new DisablableImage();
            UpdateDisablableImage(image, icon, showAdd);

            return image;
        }

        public static DisablableImage GetDisablableImage(NIcon icon, bool showAdd)
        {
            DisablableImage image = new DisablableImage();
            UpdateDisablableImage(image, icon, showAdd);

            return image;
        }



        /// <summary>
        /// Sets the tiled brush as the background and re-runs its resize callback on every
        /// SizeChanged, so non-repeating axes follow the element's size. When the element is
        /// already loaded, the callback also runs once right away to match the current size.
        /// </summary>
        public static void ApplyBgImageBrush(Control element, string icon, Brush bgColor, BgImageHorizontalMode horMode, BgImageVerticalMode verMode) {
            Tuple<Brush, Action<double,double>> bgRes = GetBgImageBrush(icon, bgColor, horMode, verMode);
            element.Background = bgRes.Item1;
            element.SizeChanged += delegate (object s, SizeChangedEventArgs e) {
                bgRes.Item2(element.ActualWidth, element.ActualHeight);
            };
            if (element.IsLoaded) {
                bgRes.Item2(element.ActualWidth, element.ActualHeight);
            }
        }

        /// <summary>
        /// Same as the Control overload; Panel declares its own Background property, so it needs a
        /// separate method.
        /// </summary>
        public static void ApplyBgImageBrush(Panel element, string icon, Brush bgColor, BgImageHorizontalMode horMode, BgImageVerticalMode verMode) {
            Tuple<Brush, Action<double,double>> bgRes = GetBgImageBrush(icon, bgColor, horMode, verMode);
            element.Background = bgRes.Item1;
            element.SizeChanged += delegate (object s, SizeChangedEventArgs e) {
                bgRes.Item2(element.ActualWidth, element.ActualHeight);
            };
            if (element.IsLoaded) {
                bgRes.Item2(element.ActualWidth, element.ActualHeight);
            }
        }


        /// <summary>
        /// Returns a VisualBrush that shows the image inside a one-cell Grid, together with a
        /// callback that sizes that Grid to the host. The tile is first sized to the image; after
        /// resizing, a REPEAT axis keeps the image size and tiles, while other modes stretch the
        /// tile to the host so that one tile covers that axis and alignment places the image within
        /// it. Example: a 50x20 image with CENTER/REPEAT on a 300x100 host gives a 300x20 tile,
        /// centered horizontally and repeated five times down.
        /// </summary>
        public static Tuple<Brush, Action<double, double>> GetBgImageBrush(string icon, Brush bgColor, BgImageHorizontalMode horMode, BgImageVerticalMode verMode) {

            VisualBrush brush = new VisualBrush();
            ImageSource imageSource = GetImageSource(icon, -1);
            // Stretch.None keeps the visual at its own size inside the viewport, and TileMode.Tile
            // repeats that viewport across the painted area.
            brush.Stretch = Stretch.None;
            brush.TileMode = TileMode.Tile;

            //Setup bg image
            Image bgImg = new Image();
            bgImg.Source = imageSource;
            bgImg.Stretch = Stretch.Fill;
            // A fixed size lets the alignment modes position the image; FILL clears the width or
            // height below so the image stretches across the cell.
            bgImg.Width = imageSource.Width;
            bgImg.Height = imageSource.Height;

            //Setup background grid
            Grid bgBase = new Grid();
            ColumnDefinition col = new ColumnDefinition();
            col.Width = new GridLength(1, GridUnitType.Star);
            bgBase.ColumnDefinitions.Add(col);
            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(1, GridUnitType.Star);
            bgBase.RowDefinitions.Add(row);

            //Setup grid placement and grid sizing.
            Grid.SetColumn(bgImg, 0);
            Grid.SetRow(bgImg, 0);
            //Adjust horizontal bg image alignment
            if (horMode == BgImageHorizontalMode.LEFT) {
                bgImg.HorizontalAlignment = HorizontalAlignment.Left;
            } else if (horMode == BgImageHorizontalMode.CENTER) {
                bgImg.HorizontalAlignment = HorizontalAlignment.Center;
            } else if (horMode == BgImageHorizontalMode.RIGHT) {
                bgImg.HorizontalAlignment = HorizontalAlignment.Right;
            } else if (horMode == BgImageHorizontalMode.FILL) {
                bgImg.ClearValue(FrameworkElement.WidthProperty);
                bgImg.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            //Adjust vertical bg image alignment.
            if (verMode == BgImageVerticalMode.TOP) {
                bgImg.VerticalAlignment = VerticalAlignment.Top;
            } else if (verMode == BgImageVerticalMode.CENTER) {
                bgImg.VerticalAlignment = VerticalAlignment.Center;
            } else if (verMode == BgImageVerticalMode.BOTTOM) {
                bgImg.VerticalAlignment = VerticalAlignment.Bottom;
            } else if (verMode == BgImageVerticalMode.FILL) {
                bgImg.ClearValue(FrameworkElement.HeightProperty);
                bgImg.VerticalAlignment = VerticalAlignment.Stretch;
            }
            // A null color gives a transparent fill, so the area around an aligned image shows
            // whatever lies behind the element.
            bgBase.Background = bgColor == null ? Brushes.Transparent : bgColor;
            //Apply bg
            bgBase.Children.Add(bgImg);
            brush.Visual = bgBase;

            //Set bg image and grid size to image size.
            bgBase.Width = imageSource.Width;
            bgBase.Height = imageSource.Height;

            //Make bg brush the correct size.
            brush.Viewport = new Rect(0, 0, bgBase.Width, bgBase.Height);
            brush.ViewportUnits = BrushMappingMode.Absolute;

            // Axes in REPEAT mode keep the image dimension, so they tile; every other axis takes
            // the host's size. The viewport is rebuilt so that the brush tiles at the new size.
            Action<double,double> resizeAction = delegate (double width, double height) {
                if (horMode != BgImageHorizontalMode.REPEAT) {
                    bgBase.Width = width;
                }
                if (verMode != BgImageVerticalMode.REPEAT) {
                    bgBase.Height = height;
                }
                brush.Viewport = new Rect(0, 0, bgBase.Width, bgBase.Height);
            };
            return Tuple.Create< Brush, Action<double,double> > ( brush, resizeAction );
        }

        /// <summary>
        /// Expands every TreeViewItem ancestor, walking the logical Parent chain and stopping at
        /// the first parent that is not a TreeViewItem. The item itself is neither expanded nor
        /// scrolled into view.
        /// </summary>
        public static void RevealNode(TreeViewItem treeItem)
        {
            while (treeItem.Parent != null && treeItem.Parent is TreeViewItem)
            {
                TreeViewItem parentItem = (TreeViewItem)treeItem.Parent;
                parentItem.IsExpanded = true;
                treeItem = parentItem;
            }
        }



        /// <summary>
        /// Rebuilds the menu from the model on every call and reports whether any top-level item is
        /// visible. An empty menu, or one whose action items were all collapsed by SetupMenuItem,
        /// returns false.
        /// </summary>
        public static bool GetContextMenu(MainWindow mainWindow, ContextMenu menu,
            NMenu nMenu, String viewTag)
        {
            menu.Items.Clear();
            AddMenuItems(mainWindow, nMenu, menu, viewTag);

            bool visible = false;
            //Check to see if any of the menu item children are visible. 
            //If not, return invisible so that context switcher doesn't break.
            foreach (UIElement visualItem in menu.Items)
            {
                if (visualItem.Visibility == Visibility.Visible)
                {
                    visible = true;
                }
            }
            return visible;
        }

        /// <summary>
        /// Adds only the items whose IsTargetGUI is true. Sections are flattened into the same
        /// menu, non-empty submenus become nested MenuItems, and empty menus and sections are
        /// skipped. A separator is added only after a real item since the last separator, and never
        /// for the model's last item, so runs collapse: [sep, A, sep, sep, B, sep] gives A,
        /// separator, B. Each recursive call keeps its own hasPrevOne flag.
        /// </summary>
        internal static void AddMenuItems(MainWindow mainWindow, NMenuItemContainer nMenu, ItemsControl menu, String viewTag)
        {
            bool hasPrevOne = false;
            foreach (NMenuItem nMenuItem in nMenu.Items)
            {
                if (nMenuItem.IsTargetGUI())
                {
                    if (nMenuItem is NMenuSeparator)
                    {
                        if (hasPrevOne && nMenuItem != nMenu.Items.Last())
                        {
                            Separator separator = new Separator();
                            separator.Style = (Style)mainWindow.MainView.TryFindResource("MenuSeparator");
                            menu.Items.Add(separator);
                            hasPrevOne = false;
                        }
                    }
                    else if (nMenuItem is NAction)
                    {
                        // ViewTag is set on the copy returned by GetCopy, not on nMenuItem itself.
                        NAction nAction = ((NAction)nMenuItem).GetCopy();
                        nAction.ViewTag = viewTag;

                        MenuItem menuItem = new MenuItem();
                        menuItem.Tag = new WidgetPath("maincoretoolbar", nMenuItem.Tag, nMenuItem.Tag);
                        // The name joins context, widget tag, menu full name and item tag, then is
                        // made into a valid element name.
                        menuItem.Name = GetWidgetName(nAction, nMenu.FullName, nAction);
                        SetupMenuItem(menuItem, nAction);
                        menuItem.Click += delegate (object s, RoutedEventArgs e) 
                        {
                            // Arguments are gathered when the item is clicked, so they reflect the
                            // table selection at that moment. The action runs by the model item's
                            // tag.
                            RunAction(mainWindow, nMenuItem.Tag, nAction.ViewTag, nAction.Context, nAction.WidgetTag, null,
                                nAction.IsBlocking, GetArguments(mainWindow, nAction), true, false);
                            // Marking the click handled stops it from bubbling to the Click
                            // handlers of enclosing menu items.
                            e.Handled = true;
                        };


                        menu.Items.Add(menuItem);

                        hasPrevOne = true;
                    }
                    else if (nMenuItem is NMenu && ((NMenu)nMenuItem).Items.Count() > 0)
                    {
                        MenuItem subMenu = new MenuItem();
                        subMenu.Header = ((NMenu)nMenuItem).Text;
                        menu.Items.Add(subMenu);

                        AddMenuItems(mainWindow, (NMenu)nMenuItem, subMenu, viewTag);

                        hasPrevOne = true;
                    }
                    else if (nMenuItem is NMenuSection && ((NMenuSection)nMenuItem).Items.Count() > 0)
                    {
                        AddMenuItems(mainWindow, (NMenuSection)nMenuItem, menu, viewTag);
                        hasPrevOne = true;
                    }
                }
            }
            // Drops a separator left at the end when every item after it was filtered out or
            // empty.
            if (menu.Items.Count > 0 && menu.Items.GetItemAt(menu.Items.Count - 1) is Separator)
            {
                menu.Items.RemoveAt(menu.Items.Count - 1);
            }
        }

        /// <summary>
        /// Defaults to unwrapped text with add icons.
        /// </summary>
        public static MenuItem SetupMenuItem(MenuItem item, NAction action)
        {
            return SetupMenuItem(item, action, false, true);
        }

        /// <summary>
        /// Copies text, accelerator text, icon, checked state, enabled state and visibility from
        /// the action onto the item, and returns the same item. The ribbon application menu types
        /// are tested before RibbonMenuItem because they derive from it; they use the default NIcon
        /// overload and show the accelerator description as a tooltip. Other ribbon items honour
        /// useAddIcons, and plain MenuItems get a sized Image.
        /// </summary>
        public static MenuItem SetupMenuItem(MenuItem item, NAction action, bool wrapText, bool useAddIcons)
        {
                if (action.AcceleratorDescription != null)
                    item.InputGestureText = action.AcceleratorDescription;
            if (wrapText)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.TextWrapping = TextWrapping.Wrap;
                textBlock.Text = action.Text;
                // A TextBlock header is used because a plain string header does not wrap.
                item.Header = textBlock;
            }
            else
            {
                item.Header = action.Text;
            }
            if (action.Icon != null)
            {
                if (item is RibbonApplicationMenuItem || item is RibbonApplicationSplitMenuItem)
                {
                    ((RibbonMenuItem)item).ImageSource = GetImageSource(action.Icon);
                    // no label explicit in ribbon app menu, so need the tooltip
                    item.ToolTip = action.AcceleratorDescription;
                }
                else if (item is RibbonMenuItem)
                {
                    ((RibbonMenuItem)item).ImageSource = GetImageSource(action.Icon, useAddIcons);
                }
                else
                {
                    item.Icon = WidgetUtil.GetImage(action.Icon);
                }
            }


            if (action.IsSelected)
            {
                // Only radio kinds become checked, and IsCheckable is turned on only when the
                // action is selected.
                switch (action.GetActionType())
                {
                    // Do not check toggle buttons, because their selected state
                    // is covered by the Checked attribute in the GUI.
                    case NAction.ActionType.RADIO_GROUP:
                    case NAction.ActionType.RADIO:
                        item.IsCheckable = true;
                        item.IsChecked = true;
                        break;
                }
            }

            item.IsEnabled = action.IsEnabled;

            if (action.IsVisible)
            {
                item.Visibility = Visibility.Visible;
            }
            else
            {
                // Collapsed also removes the item from layout, and GetContextMenu counts it as
                // hidden.
                item.Visibility = Visibility.Collapsed;
            }

            return item;
        }

        /// <summary>
        /// Replaces any default context menu with an empty one; for text inputs and buttons it is
        /// also anchored below the element.
        /// </summary>
        public static void AddContextMenu(FrameworkElement element)
        {
            element.ContextMenu = new ContextMenu();
            if (element is System.Windows.Controls.TextBox ||       // TextBox, StyledTextArea: because their default contextmenu is not translated.
                element is TextArea ||
                element is StyledTextArea ||
                element is ButtonBase)                              // ButtonBase: because some buttons have hidden state mechanism implemented by overriding OnContextMenuOpening(ContextMenuEventArgs) 
            {
                element.ContextMenu.PlacementTarget = element;
                element.ContextMenu.Placement = PlacementMode.Bottom;
            }
        }

        public const string QUICKMENU = "quickmenu";

        public static string NOCARDSELECTED = "NO$CARD$SELECTED";


        /// <summary>
        /// A null path gives null; otherwise the name comes from the path tag.
        /// </summary>
        static public String GetWidgetName(WidgetPath path)
        {
            if (path == null)
            {
                return null;
            }
            return GetWidgetName(path.PathTag);
        }

        /// <summary>
        /// Builds a valid element name: '.' and '/' become '_', '-' becomes "_minus_", '+' becomes
        /// "_plus_", any other character outside ASCII letters and digits becomes '_', and a '_' is
        /// prepended if the result is empty or does not start with a letter. "file/save-as.1" gives
        /// "file_save_minus_as_1"; "3d+" gives "_3d_plus_"; "" gives "_". Different tags can map to
        /// the same name, as "a.b" and "a/b" both give "a_b". A null tag gives null.
        /// </summary>
        static public String GetWidgetName(String tag)
        {
            if (tag != null)
            {
                var fixedTag = tag.Replace('.', '_').Replace('/', '_').Replace("-", "_minus_").Replace("+", "_plus_");
                fixedTag = Regex.Replace(fixedTag, "[^a-zA-Z0-9]", "_");

                if (fixedTag.Length == 0  || !Char.IsLetter(fixedTag[0]))
                {
                    fixedTag = "_" + fixedTag;
                }

                return fixedTag;
            }
            return null;
        }

        /// <summary>
        /// The four parts are joined with no separator before sanitizing; any null part adds
        /// nothing.
        /// </summary>
        static public String GetWidgetName(NAction nAction, String nMenuFullName, NMenuItem nMenuItem)
        {
                return GetWidgetName(nAction.Context + nAction.WidgetTag + nMenuFullName + nMenuItem.Tag);
        }

        /// <summary>
        /// The combo box's own name is used as is; only the tag is sanitized.
        /// </summary>
        public static string GetComboItemName(string nComboTag, ComboBox comboBox)
        {
            return "wpfcomboitem" + comboBox.Name + GetWidgetName(nComboTag);
        }

        /// <summary>
        /// Gives null when the Tag is not a WidgetPath; otherwise the path tag followed directly by
        /// the view tag.
        /// </summary>
        public static string GetWidgetFullPathTag(FrameworkElement control)
        {
            var path = control.Tag as WidgetPath;
            if (path == null)
            {
                return null;
            }
            return path.PathTag + path.ViewTag;
        }

        /// <summary>
        /// The list box's own name is used as is; only the tag is sanitized.
        /// </summary>
        public static string GetListItemName(string nListBoxTag, ListBox listBox)
        {
            return "wpflistitem" + listBox.Name + GetWidgetName(nListBoxTag);
        }

        /// <summary>
        /// RequestedArguments is a bit set: 1 adds the table's selected column, 2 adds the active
        /// view, and 4 adds the selected row, always in that order, so 5 gives [column, row]. A
        /// value of zero or less returns null, not an empty array. The table is looked up by the
        /// action's widget tag in its view, skipping toolbar buttons; if no visible element has
        /// that tag, or it is not a Table, the call throws.
        /// </summary>
        public static string[] GetArguments(MainWindow mainWindow, NAction action)
        {
            String[] arguments = null;
            if (action.RequestedArguments > 0)
            {
                List<String> list = new List<String>();

                if ((action.RequestedArguments & 1) != 0)
                {
                    var grid = mainWindow.ViewManager.GetView(action.ViewTag);
                    var table = (Table)FindVisualNode(grid, action.WidgetTag, false);
                    list.Add(table.TableGrid.SelectedColumn.ToString());
                }

                if ((action.RequestedArguments & 2) != 0)
                {
                    list.Add(mainWindow.MainView.GetActiveView());
                }

                if ((action.RequestedArguments & 4) != 0)
                {
                    var grid = mainWindow.ViewManager.GetView(action.ViewTag);
                    var table = (Table)FindVisualNode(grid, action.WidgetTag, false);
                    list.Add(table.TableGrid.SelectedRow.ToString());
                }

                arguments = list.ToArray();
            }
            return arguments;
        }


        /// <summary>
        /// Walks visual parents upward and returns the first Window found, or null at the root. The
        /// starting object is never returned, even when it is itself a Window.
        /// </summary>
        public static Window GetParentWindow(DependencyObject child)
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //reach maximum recursion, so we didn't find parent control
            if (parentObject == null) return null;

            if (parentObject is Window)
            {
                return (Window)parentObject;
            }
            return GetParentWindow(parentObject);
        }

        /// <summary>
        /// Nearest visual ancestor assignable to T, excluding the starting object; null at the
        /// root.
        /// </summary>
        public static T GetParentOfType<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //reach maximum recursion, so we didn't find parent control
            if (parentObject == null) return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            return WidgetUtil.GetParentOfType<T>(parentObject);
        }

        /// <summary>
        /// Collects every visual ancestor of type T, nearest first, excluding the starting object.
        /// </summary>
        public static List<T> GetAllParentsOfType<T>(DependencyObject child) where T : DependencyObject
        {
            Func<DependencyObject, List<T>, List<T>> impl = null;
            impl = delegate (DependencyObject childArg, List<T> accum){
                DependencyObject parentObject = VisualTreeHelper.GetParent(childArg);
                if (parentObject == null) return accum;
                T parent = parentObject as T;
                if (parent != null)
                {
                    accum.Add(parent);
                }
                //Recurse
                return impl(parentObject, accum);
            };

            return impl(child, new List<T>());
        }

        /// <summary>
        /// Searches the logical tree and excludes obj itself. The direct children of type T come
        /// first, then each child's matching descendants in child order. Children that are not
        /// DependencyObjects, such as plain strings, are not descended into.
        /// </summary>
        public static IEnumerable<T> GetAllChildrenOfType<T>(DependencyObject obj) where T : DependencyObject
        {
            List<T> items = new List<T>();
            IEnumerable logicalChildren = LogicalTreeHelper.GetChildren(obj);
            items.AddRange(logicalChildren.OfType<T>());
            foreach (object child in LogicalTreeHelper.GetChildren(obj))
            {
                DependencyObject depChild = child as DependencyObject;
                if (depChild != null)
                {
                    items.AddRange(WidgetUtil.GetAllChildrenOfType<T>(depChild));
                }
            }

            return items;
        }

        /// <summary>
        /// Walks logical parents up from child and returns true when parent is reached; a child
        /// equal to parent counts as true. Where the logical tree has no parent, a
        /// MultiTreeViewItem continues through its ParentView. A null parent walks to the root and
        /// returns false.
        /// </summary>
        public static Boolean IsLogicalChildOf(DependencyObject child, DependencyObject parent)
        {
            while (child != null && !object.Equals(child, parent))
            {
                // Look in logical tree first.
                DependencyObject childParent = LogicalTreeHelper.GetParent(child);
                // If not in the default reference tree structure, try a special per type tree structure.
                if (childParent == null)
                {
                    if (child is MultiTreeViewItem) {
                        MultiTreeViewItem item = child as MultiTreeViewItem;
                        childParent = item.ParentView;
                    }
                }
                child = childParent;
            }
            return child != null;
        }
        /// <summary>
        /// Same walk as IsLogicalChildOf but over the visual tree, with the same MultiTreeViewItem
        /// fallback.
        /// </summary>
        public static Boolean IsVisualChildOf(DependencyObject child, DependencyObject parent)
        {
            while (child != null && !object.Equals(child, parent))
            {
                // Look in visual tree first.
                DependencyObject childParent = VisualTreeHelper.GetParent(child);
                // If not in the default reference tree structure, try a special per type tree structure.
                if (childParent == null)
                {
                    if (child is MultiTreeViewItem) {
                        MultiTreeViewItem item = child as MultiTreeViewItem;
                        childParent = item.ParentView;
                    }
                }
                child = childParent;
            }
            return child != null;
        }

        public static void RunAction(MainWindow mainWindow, String actionTag)
        {
            // Blocking, focus-triggering, non-X run with no view, context, widget or arguments.
            RunAction(mainWindow, actionTag, null, null, null, null, true, null, true, false);
        }

        public static void RunXAction(MainWindow mainWindow, string actionTag)
        {
            RunXAction(mainWindow, actionTag, null);
        }

        /// <summary>
        /// The context is upper-cased and kept only if it is LOCAL or MATERIAL; anything else, or
        /// null, becomes DEFAULT. "material" gives "MATERIAL", and "global" gives "DEFAULT". The
        /// run is flagged as X.
        /// </summary>
        public static void RunXAction(MainWindow mainWindow, String actionTag, String xContext)
        {
            String context = "DEFAULT";
            if (xContext != null)
            {
                xContext = xContext.ToUpperInvariant();
                if (xContext.Equals("LOCAL") || xContext.Equals("MATERIAL"))
                {
                    context = xContext;
                }
            }

            RunAction(mainWindow, actionTag, null, context, null, null, true, null, true, true);
        }


        public static void RunAction(MainWindow mainWindow, String actionTag, String viewTag, String context, String widgetTag, String menuManager)
        {
            RunAction(mainWindow, actionTag, viewTag, context, widgetTag, menuManager, true, null, true, false);

        }

        /// <summary>
        /// When isFocusable is set, the main window is asked to drop focus before the command is
        /// queued; all parameters are then passed unchanged into a RunActionCommand run by the
        /// window's command manager.
        /// </summary>
        public static void RunAction(MainWindow mainWindow, String actionTag, String viewTag, String context, String widgetTag, String menuManager, bool isBlocking, string[] arguments, bool isFocusable, bool isX)
        {
            if (isFocusable) {
                mainWindow.TriggerFocusLost();
            }
            IBridgeCommandManager cmdManager = mainWindow.CommandManager;
            cmdManager.Run(new IxteTia.Bridge.RunActionCommand(mainWindow, actionTag, viewTag, context, widgetTag, menuManager, isBlocking, arguments, isX));
        }

        public static FrameworkElement FindVisualNode(DependencyObject parent, string name)
        {
            // Toolbar buttons are included by default.
            return FindVisualNode(parent, name, true);
        }

        /// <summary>
        /// Depth-first, pre-order search below parent, which is not tested itself, for a visible
        /// element whose WidgetPath has the given widget tag. When includeToolbarButtons is false,
        /// a matching ToolBarButton is skipped and any match inside a ToolBarButton's subtree is
        /// discarded too.
        /// </summary>
        public static FrameworkElement FindVisualNode(DependencyObject parent, string name, bool includeToolbarButtons)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); ++i)
            {
                FrameworkElement element = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if (element != null)
                {
                    WidgetPath path = element.Tag as WidgetPath;
                    if (path != null && path.WidgetTag == name && element.IsVisible)
                    {
                        if (!(element is ToolBarButton) || includeToolbarButtons)
                        {
                            return element;
                        }
                    }

                    FrameworkElement foundElement = FindVisualNode(element, name, includeToolbarButtons);
                    if (foundElement != null)
                    {
                        if (!(element is ToolBarButton) || includeToolbarButtons)
                        {
                            return foundElement;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first descendant, depth-first, whose Name property equals controlName, or
        /// null. The result is typed as object.
        /// </summary>
        public static object GetChildControl(DependencyObject parent, String controlName)
        {
            object control = null;
            int ChildrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < ChildrenCount; ++i)
            {
                control = VisualTreeHelper.GetChild(parent, i);

                if ((control as DependencyObject).GetValue(FrameworkElement.NameProperty).ToString() == controlName)
                {
                    return control;
                }
                else
                {
                    control = GetChildControl(control as DependencyObject, controlName);
                    if (control != null)
                        return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Like FindVisualNode, but it only skips Collapsed elements and their subtrees, so Hidden
        /// elements can still match, and it has no toolbar filter.
        /// </summary>
        public static FrameworkElement GetChildControlByTag(DependencyObject parent, String controlTag)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; ++i)
            {
                FrameworkElement ele = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if (ele != null && ele.Visibility != Visibility.Collapsed)
                {
                    WidgetPath path = ele.Tag as WidgetPath;
                    if (path != null && path.WidgetTag == controlTag)
                    {
                        return ele;
                    }

                    ele = GetChildControlByTag(ele, controlTag);
                    if (ele != null)
                        return ele;
                }
            }
            return null;
        }

        public static FrameworkElement FindLogicalNode(DependencyObject parent, string name)
        {
            // Returns null when nothing has that Name or the match is not a FrameworkElement.
            return LogicalTreeHelper.FindLogicalNode(parent, name) as FrameworkElement;
        }

        /// <summary>
        /// Writes the logical tree to the console, indented one space per level: Name and path tag
        /// when pathTag is true, otherwise only the widget tag. Children that are not
        /// FrameworkElements are not printed.
        /// </summary>
        private static void PrintLogicalTree(FrameworkElement parent, Boolean pathTag, int level)
        {
            if (parent == null)
            {
                return;
            }
            for (int i = 0; i < level; i++)
            {
                Console.Write(" ");
            }
            if (pathTag)
            {
                Console.WriteLine(parent.Name);
                if (parent.Tag is WidgetPath)
                {
                    Console.WriteLine(((WidgetPath)parent.Tag).PathTag);
                }
            }
            else
            {
                if (parent.Tag is WidgetPath)
                {
                    Console.WriteLine(((WidgetPath)parent.Tag).WidgetTag);
                }
            }

            foreach (Object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is FrameworkElement)
                {
                    PrintLogicalTree((FrameworkElement)child, pathTag, level + 1);
                }
            }
        }

        /// <summary>
        /// Applies the widget's attached blocking method. Here, SetBlocked with true restores
        /// hit-testing and the stored enabled state, while false disables. DEFAULT_NON_BLOCKED
        /// restores the top-level widget, recurses into its logical children as non-top-level, and
        /// sets SemiBlocked on TabPane or Section to !value. NON_BLOCKED restores itself only at
        /// top level when value is true, and passes !value to a code area. BLOCKED applies value
        /// directly without recursing. Example: value false on a DEFAULT_NON_BLOCKED container with
        /// a BLOCKED child button leaves the container usable and disables the button.
        /// </summary>
        internal static void SetBlocking(DependencyObject widget, bool value, bool setEnableState, bool setHitTestAvailability, bool topLevel)
        {
            WidgetBlockingMethod widgetBlockMethod = AttachedProperties.GetWidgetBlockingMethod(widget);

            switch (widgetBlockMethod)
            {
                case WidgetBlockingMethod.DEFAULT_NON_BLOCKED:
                    {
                        if (topLevel)
                        {
                            SetBlocked(widget, true, setEnableState, setHitTestAvailability);
                        }
                        foreach (DependencyObject childWidget in LogicalTreeHelper.GetChildren(widget).OfType<DependencyObject>())
                        {
                            SetBlocking(childWidget, value, setEnableState, setHitTestAvailability, topLevel: false);
                        }
                        if (widget is TabPane)
                        {
                            TabPane tabPane = widget as TabPane;
                            tabPane.SemiBlocked = !value;
                        }
                        else if (widget is Section)
                        {
                            Section section = widget as Section;
                            section.SemiBlocked = !value;
                        }
                        break;
                    }
                case WidgetBlockingMethod.NON_BLOCKED:
                    {
                        // Both conditions must hold: top level and value true.
                        if (topLevel)
                            if (value)
                            {
                                SetBlocked(widget, true, setEnableState, setHitTestAvailability);
                            }
                        if (widget is ICodeArea)
                        {
                            ICodeArea codeArea = widget as ICodeArea;
                            codeArea.SetBlocked(!value);
                        }
                        break;
                    }
                case WidgetBlockingMethod.BLOCKED:
                    {
                        SetBlocked(widget, value, setEnableState, setHitTestAvailability);
                        break;
                    }
            }
        }

        /// <summary>
        /// When setEnableState is set, IsEnabled comes back from the stored WidgetSetEnabledState
        /// rather than being forced to true, so widgets disabled for other reasons stay disabled.
        /// Hit-testing applies only to FrameworkElements; FrameworkContentElements only get
        /// IsEnabled.
        /// </summary>
        private static void SetBlocked(DependencyObject widget, bool value, bool setEnableState, bool setHitTestAvailability)
        {
            if (setHitTestAvailability && widget is FrameworkElement)
            {
                FrameworkElement widgetElement = (FrameworkElement)widget;
                widgetElement.IsHitTestVisible = value;
            }

            if (setEnableState)
            {
                bool widgetWasEnabled = AttachedProperties.GetWidgetSetEnabledState(widget);
                if (widget is FrameworkElement)
                {
                    FrameworkElement widgetElement = (FrameworkElement)widget;
                    widgetElement.IsEnabled = !value ? false : widgetWasEnabled;
                }
                else if (widget is FrameworkContentElement)
                {
                    FrameworkContentElement widgetElement = (FrameworkContentElement)widget;
                    widgetElement.IsEnabled = !value ? false : widgetWasEnabled;
                }
            }
        }

        /// <summary>
        /// A missing string means DEFAULT_NON_BLOCKED; otherwise Enum.Parse matches the name
        /// case-sensitively and throws on names it does not know.
        /// </summary>
        public static WidgetBlockingMethod GetActionWidgetBlockingMethod(NAction nAction)
        {
            /* Bug : 33134 To prevent blocking action NPE */
            if (nAction.WidgetBlockingMethodStr == null)
            {
                return IxteTia.Controls.WidgetUtil.WidgetBlockingMethod.DEFAULT_NON_BLOCKED;
            }
            return (IxteTia.Controls.WidgetUtil.WidgetBlockingMethod)Enum.Parse(typeof(IxteTia.Controls.WidgetUtil.WidgetBlockingMethod), nAction.WidgetBlockingMethodStr);
        }

        

        /// <summary>
        /// Same mapping as for actions: null gives DEFAULT_NON_BLOCKED, and other values are parsed
        /// by exact name.
        /// </summary>
        public static WidgetBlockingMethod GetWidgetBlockingMethod(NWidget nWidget)
        {
            /* Bug : 33134 To prevent blocking action NPE */
            if (nWidget.BlockingMethodStr == null)
            {
                return WidgetUtil.WidgetBlockingMethod.DEFAULT_NON_BLOCKED;
            }
            return (WidgetUtil.WidgetBlockingMethod)Enum.Parse(typeof(WidgetUtil.WidgetBlockingMethod), nWidget.BlockingMethodStr);
        }

        /// <summary>
        /// Unlike the two methods above, null here gives BLOCKED.
        /// </summary>
        public static WidgetBlockingMethod GetBlockingMethod(String widgetBlockingMethod)
        {
            /* Bug : 33134 To prevent blocking action NPE */
            if (widgetBlockingMethod == null)
            {
                return WidgetUtil.WidgetBlockingMethod.BLOCKED;
            }
            return (WidgetBlockingMethod)Enum.Parse(typeof(WidgetBlockingMethod), widgetBlockingMethod);
        }

        /// <summary>
        /// Moves keyboard focus to focusControl so the previously focused element loses focus. With
        /// restoreFocus, focus returns to that element and a TextBox gets back the selection it had
        /// after losing focus, since refocusing can change it. Restoring only happens when the
        /// original focus holder was a FrameworkElement, and NullReferenceExceptions during the
        /// restore are ignored.
        /// </summary>
        internal static void TriggerFocusLost(Control focusControl, Boolean restoreFocus)
        {
            var focusedElement = Keyboard.FocusedElement as FrameworkElement;
            Keyboard.Focus(focusControl);
            if (focusedElement != null)
            {
                if (restoreFocus)
                {
                    try
                    {
                        var selectionStart = 0;
                        var selectionLength = 0;

                        if (focusedElement is TextBox)
                        {
                            var textBox = focusedElement as TextBox;
                            selectionStart = textBox.SelectionStart;
                            selectionLength = textBox.SelectionLength;
                        }

                        Keyboard.Focus(focusedElement);

                        if (focusedElement is TextBox)
                        {
                            var textBox = focusedElement as TextBox;
                            textBox.SelectionStart = selectionStart;
                            textBox.SelectionLength = selectionLength;
                        }
                    }
                    catch (NullReferenceException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// DEFAULT_NON_BLOCKED has value 0, so it is the enum's default value.
        /// </summary>
        public enum WidgetBlockingMethod
        {
            DEFAULT_NON_BLOCKED,
            NON_BLOCKED,
            BLOCKED
        }
    }
}
