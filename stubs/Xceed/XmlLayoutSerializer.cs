// Stand-in for Xceed AvalonDock 2.x's XmlLayoutSerializer: writes a docking manager's layout tree as
// XML (one element per layout element, named after its type) and builds a new layout from such XML,
// asking the callback about each content it restores.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    /// <summary>
    /// AvalonDock's own arguments also carry a settable Content that the serializer puts into the
    /// restored element; these carry only the model, so a handler can keep or cancel a content but
    /// cannot give it one.
    /// </summary>
    public class LayoutSerializationCallbackEventArgs : CancelEventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model)
        {
            Model = model;
        }

        public LayoutContent Model { get; private set; }
    }

    public class XmlLayoutSerializer
    {
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly GridLengthConverter GridLengths = new GridLengthConverter();
        private readonly DockingManager manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            this.manager = manager;
        }

        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        public void Serialize(TextWriter writer)
        {
            LayoutRoot root = manager.Layout;
            XElement xRoot = new XElement("LayoutRoot", new XAttribute(XNamespace.Xmlns + "xsi", Xsi.NamespaceName));
            if (root.RootPanel != null)
                xRoot.Add(Write(root.RootPanel, "RootPanel"));
            XElement floating = new XElement("FloatingWindows");
            foreach (LayoutFloatingWindow window in root.FloatingWindows)
            {
                XElement xWindow = new XElement("LayoutFloatingWindow", new XAttribute(Xsi + "type", window.GetType().Name));
                foreach (ILayoutElement child in window.Children)
                {
                    if (window is LayoutDocumentFloatingWindow)
                    {
                        foreach (LayoutContent document in child.Descendents().OfType<LayoutContent>())
                            xWindow.Add(Write(document, "RootDocument"));
                    }
                    else
                    {
                        xWindow.Add(Write(child, "RootPanel"));
                    }
                }
                floating.Add(xWindow);
            }
            xRoot.Add(floating);
            XElement hidden = new XElement("Hidden");
            foreach (LayoutAnchorable anchorable in root.Hidden)
                hidden.Add(Write(anchorable, null));
            xRoot.Add(hidden);
            new XDocument(new XDeclaration("1.0", "utf-16", null), xRoot).Save(writer);
        }

        private static XElement Write(ILayoutElement element, string name)
        {
            XElement x = new XElement(name ?? element.GetType().Name);
            if (name != null && name != element.GetType().Name)
                x.Add(new XAttribute("Type", element.GetType().Name));
            if (element is ILayoutOrientableGroup)
                x.Add(new XAttribute("Orientation", ((ILayoutOrientableGroup)element).Orientation));
            ILayoutPositionableElement positionable = element as ILayoutPositionableElement;
            if (positionable != null)
            {
                x.Add(new XAttribute("DockWidth", GridLengths.ConvertToInvariantString(positionable.DockWidth)));
                x.Add(new XAttribute("DockHeight", GridLengths.ConvertToInvariantString(positionable.DockHeight)));
            }
            LayoutContent content = element as LayoutContent;
            if (content != null)
            {
                x.Add(new XAttribute("ContentId", content.ContentId ?? ""));
                if (content.Title != null)
                    x.Add(new XAttribute("Title", content.Title));
                x.Add(new XAttribute("CanClose", content.CanClose), new XAttribute("CanFloat", content.CanFloat));
                if (content.IsSelected)
                    x.Add(new XAttribute("IsSelected", true));
                LayoutAnchorable anchorable = content as LayoutAnchorable;
                if (anchorable != null)
                    x.Add(new XAttribute("CanHide", anchorable.CanHide), new XAttribute("CanAutoHide", anchorable.CanAutoHide));
            }
            ILayoutContainer container = element as ILayoutContainer;
            if (container != null)
            {
                foreach (ILayoutElement child in container.Children)
                    x.Add(Write(child, null));
            }
            return x;
        }

        public void Deserialize(TextReader reader)
        {
            XElement xRoot;
            try
            {
                xRoot = XDocument.Load(reader).Root;
            }
            catch (XmlException e)
            {
                throw new InvalidOperationException("The layout could not be read.", e);
            }
            if (xRoot == null || xRoot.Name != "LayoutRoot")
                throw new InvalidOperationException("The layout has no LayoutRoot.");

            LayoutRoot root = new LayoutRoot();
            XElement xPanel = xRoot.Element("RootPanel");
            root.RootPanel = xPanel != null ? (LayoutPanel)Read(xPanel) : new LayoutPanel();
            XElement floating = xRoot.Element("FloatingWindows");
            if (floating != null)
            {
                foreach (XElement xWindow in floating.Elements("LayoutFloatingWindow"))
                {
                    string type = (string)xWindow.Attribute(Xsi + "type");
                    LayoutFloatingWindow window;
                    if (type == "LayoutDocumentFloatingWindow")
                    {
                        window = new LayoutDocumentFloatingWindow();
                        LayoutDocumentPane pane = new LayoutDocumentPane();
                        foreach (XElement xDocument in xWindow.Elements("RootDocument"))
                            pane.Children.Add((LayoutContent)Read(xDocument));
                        window.Children.Add(pane);
                    }
                    else
                    {
                        window = new LayoutAnchorableFloatingWindow();
                        foreach (XElement xChild in xWindow.Elements())
                            window.Children.Add(Read(xChild));
                    }
                    root.FloatingWindows.Add(window);
                }
            }
            XElement hidden = xRoot.Element("Hidden");
            if (hidden != null)
            {
                foreach (XElement xAnchorable in hidden.Elements())
                    root.Hidden.Add((LayoutAnchorable)Read(xAnchorable));
            }

            // Unlike AvalonDock, which gives each restored content the Content of the element with
            // the same ContentId in the manager's current layout, this stub carries nothing over
            // from the old layout: every restored content starts empty, and only the callback sees
            // it. Cancelling removes it from its parent before the new layout is set.
            foreach (LayoutContent content in root.Descendents().OfType<LayoutContent>().ToArray())
            {
                LayoutSerializationCallbackEventArgs args = new LayoutSerializationCallbackEventArgs(content);
                LayoutSerializationCallback?.Invoke(this, args);
                if (args.Cancel)
                    content.Parent.RemoveChild(content);
            }
            manager.Layout = root;
        }

        private static ILayoutElement Read(XElement x)
        {
            string type = (string)x.Attribute("Type") ?? x.Name.LocalName;
            ILayoutElement element;
            switch (type)
            {
                case "LayoutPanel": element = new LayoutPanel(); break;
                case "LayoutAnchorablePaneGroup": element = new LayoutAnchorablePaneGroup(); break;
                case "LayoutDocumentPaneGroup": element = new LayoutDocumentPaneGroup(); break;
                case "LayoutAnchorablePane": element = new LayoutAnchorablePane(); break;
                case "LayoutDocumentPane": element = new LayoutDocumentPane(); break;
                case "LayoutAnchorable": element = new LayoutAnchorable(); break;
                case "LayoutDocument": element = new LayoutDocument(); break;
                default: throw new InvalidOperationException("Unknown layout element " + type + ".");
            }
            if (element is ILayoutOrientableGroup && x.Attribute("Orientation") != null)
                ((ILayoutOrientableGroup)element).Orientation = (Orientation)Enum.Parse(typeof(Orientation), (string)x.Attribute("Orientation"));
            ILayoutPositionableElement positionable = element as ILayoutPositionableElement;
            if (positionable != null && x.Attribute("DockWidth") != null)
            {
                positionable.DockWidth = (GridLength)GridLengths.ConvertFromInvariantString((string)x.Attribute("DockWidth"));
                positionable.DockHeight = (GridLength)GridLengths.ConvertFromInvariantString((string)x.Attribute("DockHeight"));
            }
            LayoutContent content = element as LayoutContent;
            if (content != null)
            {
                content.ContentId = (string)x.Attribute("ContentId");
                content.Title = (string)x.Attribute("Title");
                content.CanClose = (bool?)x.Attribute("CanClose") ?? true;
                content.CanFloat = (bool?)x.Attribute("CanFloat") ?? true;
                LayoutAnchorable anchorable = content as LayoutAnchorable;
                if (anchorable != null)
                {
                    anchorable.CanHide = (bool?)x.Attribute("CanHide") ?? true;
                    anchorable.CanAutoHide = (bool?)x.Attribute("CanAutoHide") ?? true;
                }
            }
            ILayoutGroup group = element as ILayoutGroup;
            if (group != null)
            {
                foreach (XElement xChild in x.Elements())
                    group.InsertChildAt(group.ChildrenCount, Read(xChild));
                foreach (XElement xChild in x.Elements().Where(c => (bool?)c.Attribute("IsSelected") == true))
                {
                    LayoutContent selected = ((ILayoutContainer)group).Children.OfType<LayoutContent>()
                        .FirstOrDefault(c => c.ContentId == (string)xChild.Attribute("ContentId"));
                    if (selected != null)
                        selected.IsSelected = true;
                }
            }
            return element;
        }
    }
}
