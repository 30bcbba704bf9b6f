using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using Inventor;
using Application = Inventor.Application;
using View = Inventor.View;

using Point = System.Drawing.Point;
using System.Reflection;

namespace Rennetor.InventorOneWindowAddIn.Common
{
    public static class Utils
    {
        private static readonly string FaceString =
            CsResources.Localize("Face") + ":";

        private static readonly string EdgeString =
            CsResources.Localize("Edge") + ":";

        private static readonly string PointString =
            CsResources.Localize("Point") + ":";

        private static readonly string BodyString =
            CsResources.Localize("Body") + ":";

        internal enum Platform
        {
            X86,
            X64
        }

        internal static Platform TargetPlatform
        {
            get
            {
                if (System.Environment.Is64BitProcess)
                {
                    return Platform.X64;
                }
                return Platform.X86;
            }
        }

        /// <summary>
        ///     Retrieves entity identity string
        /// </summary>
        /// <param name="entityType">entity to be queried</param>
        /// <returns>Entity type in string</returns>
        public static string GetEntityIdentifierString(
            EntityType entityType)
        {
            switch (entityType)
            {
                case EntityType.Point:
                    return PointString;
                case EntityType.Edge:
                    return EdgeString;
                case EntityType.Face:
                    return FaceString;
                case EntityType.Domain:
                    return BodyString;
            }
            throw new ArgumentOutOfRangeException(@"entityType");
        }
        
        /// <summary>
        /// Parses the context of model operation.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public static ModelOperationContext ParseModelOperationContext(string context)
        {
            ModelOperationContext operationContext = ModelOperationContext.NonSpecific;

            try
            {
                if (context.ToLower().Contains("mesh3d_tab"))
                {
                    operationContext = ModelOperationContext.Meshing;
                }
                else if (context.ToLower().Contains("plotgroup3d_tab"))
                {
                    operationContext = ModelOperationContext.PostProcessing;
                }
                else if (context.ToLower().Contains("study_tab"))
                {
                    operationContext = ModelOperationContext.Study;
                }
                else operationContext = ModelOperationContext.NonSpecific;
            }
            catch (Exception)
            {
                //ignored
            }

            return operationContext;
        }

        /// <summary>
        /// Get the entity type string associated with mesh domain
        /// </summary>
        /// <param name="entityType">The entity type.</param>
        /// <returns></returns>
        internal static string GetRennetorLabel(EntityType entityType)
        {
            switch (entityType)
            {
                case EntityType.Point:
                    return "p";
                case EntityType.Edge:
                    return "e";
                case EntityType.Face:
                    return "b";
                case EntityType.Domain:
                    return "d";
            }
            throw new ArgumentOutOfRangeException("entityType");
        }
        
        
        /// <summary>
        /// Get the entity type string as it appears in the domain.
        /// </summary>
        /// <param name="dim">The Dimension value.</param>
        /// <returns></returns>
        internal static string GetRennetorLabelFromDim(int dim)
        {
            switch (dim)
            {
                case 0:
                    return "p";
                case 1:
                    return "e";
                case 2:
                    return "b";
                case 3:
                    return "d";
            }
            throw new ArgumentOutOfRangeException("entityType");
        }

        /// <summary>
        /// Gets the inventor document with specified name/internal name.
        /// </summary>
        /// <param name="inventorApplication">The inventor application.</param>
        /// <param name="internalName">Name of the document.</param>
        /// <returns></returns>
        internal static Document GetInventorDocument(Inventor.Application inventorApplication, string internalName)
        {
            foreach (Document document in inventorApplication.Documents)
            {
                if (document.InternalName.CompareTo(internalName) == 0)
                {
                    return document;
                }
            }

            return null;
        }

        internal static ClientGraphicsCollection GetClientGraphicsCollection(Document document)
        {
            if (document.DocumentType == DocumentTypeEnum.kPartDocumentObject)
            {
                var partDoc = document as PartDocument;
                return partDoc.ComponentDefinition.ClientGraphicsCollection;
            }

            if (document.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
            {
                var assemblyDoc = document as AssemblyDocument;
                return assemblyDoc.ComponentDefinition.ClientGraphicsCollection;
            }
            return null;
        }

        internal static SurfaceBodies GetSurfaceBodies(Document document)
        {
            if (document.DocumentType == DocumentTypeEnum.kPartDocumentObject)
            {
                var partDoc = document as PartDocument;
                return partDoc.ComponentDefinition.SurfaceBodies;
            }

            if (document.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
            {
                var assemblyDoc = document as AssemblyDocument;
                return assemblyDoc.ComponentDefinition.SurfaceBodies;
            }
            return null;
        }

        internal static ObjectTypeEnum GetInventorObjectTypeEnum(object
            obj)
        {
            try
            {
                var result = obj.GetType().InvokeMember("Type",
                    BindingFlags.GetProperty,
                    null,
                    obj,
                    null);

                return (ObjectTypeEnum)result;
            }
            catch (Exception)
            {
            }

            return ObjectTypeEnum.kUnknownObjectType;
        }

        /// <summary>
        /// Copy all values from the source array to the destination array
        /// </summary>
        /// <typeparam name="T">Value type to be set to be of type int/double.</typeparam>
        /// <param name="destination">The destination array reference.</param>
        /// <param name="sourceValues">The source of value in string format.</param>
        public static void FillValueArray<T>(ref T[] destination, IEnumerable<string> sourceValues)
            where T : IConvertible
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;

            if (typeof(T).Equals(typeof(double)))
            {
                var values = new List<double>();

                foreach (var value in sourceValues)
                {
                    values.Add(Convert.ToDouble(value,inv));
                }

                destination = values.Cast<T>().ToArray();
            }
            else if (typeof (T).Equals(typeof (int)))
            {
                var values = new List<int>();

                foreach (var value in sourceValues)
                {
                    values.Add(Convert.ToInt32(value,inv));
                }

                destination = values.Cast<T>().ToArray();
            }
        }

        public static void ClickInView(this View view, int x, int y)
        {
            ClickOnComponent(new ClickableComponent(view), x, y);
        }

        public static void ClickInDockableWindow(this DockableWindow dockableWindow, int x, int y)
        {
            ClickOnComponent(new ClickableComponent(dockableWindow), x, y);
        }

        private static void ClickOnComponent<T>(T component, int x, int y)
            where T : ClickableComponent
        {
            Point currentMousePosition = Cursor.Position;

            try
            {
                LogHandler.Log(String.Format("Clicking on ({0},{1}", x, y));

                // then we place the window on top of all others, 
                // so that the message is sent to it.
                var ptr = new IntPtr(component.HWND);
                
                var windowActive = Win32.SetForegroundWindow(ptr);

                LogHandler.Log(String.Format("Window is activated = {0}", windowActive));

                // then we need to explicitly set the focus, 
                // otherwise the system window could get it, 
                // for instance if the user moves the mouse over another window.
                Win32.SetFocus(ptr);

                // then we actually set the mouse position
                Cursor.Position = new Point(x, y);

                // and finally we simulate the two clicks
                // 0x0002 == left down
                // 0x0004 == left up
                Win32.mouse_event(0x0002, 0x00, 0x00, 0x00, 0);
                Win32.mouse_event(0x0004, 0x00, 0x00, 0x00, 0);
            }
            catch (Exception exp)
            {
                LogHandler.LogException(exp);
            }

            Cursor.Position = currentMousePosition;
        }

        /// <summary>
        /// Holds the window handle of an Inventor View or DockableWindow
        /// </summary>
        public class ClickableComponent
        {
            public ClickableComponent(object component)
            {
                if (component is View)
                {
                    View invRenderView = component as View;
                    HWND = invRenderView.HWND;
                }

                if (component is DockableWindow)
                {
                    DockableWindow dockWindow = component as DockableWindow;
                    HWND = dockWindow.HWND;
                }
            }

            public int HWND { get; private set; }
        }
    }
}
