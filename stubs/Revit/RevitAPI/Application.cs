// Stand-in for the Revit API (RevitAPI.dll): the application, its document events, the creation
// factories and the attributes an add-in carries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum ProductType { Unknown, Revit, MEP, Structure, Architecture, LT }

    public enum LanguageType
    {
        Unknown = -1, English_USA, German, Spanish, French, Italian, Dutch, Chinese_Simplified, Chinese_Traditional,
        Japanese, Korean, Russian, Czech, Polish, Hungarian, Brazilian_Portuguese, English_GB
    }

    /// <summary>The session. Creating, opening, saving and closing documents raises the document events.</summary>
    public class Application
    {
        internal readonly List<Document> documents = new List<Document>();
        internal readonly Dictionary<string, Document> saved = new Dictionary<string, Document>(StringComparer.OrdinalIgnoreCase);
        private int projectCounter;

        public Application()
        {
            ControlledApplication = new ControlledApplication(this);
            Create = new Creation.Application();
        }

        /// <summary>Stand-in: the same session as seen by an external application at start-up.</summary>
        public ControlledApplication ControlledApplication { get; }
        public Creation.Application Create { get; }
        /// <summary>
        /// These are fixed, settable defaults here; in Revit the version, product and language
        /// properties are read-only and report the running product.
        /// </summary>
        public string VersionName { get; set; } = "Autodesk Revit 2017";
        public string VersionNumber { get; set; } = "2017";
        public ProductType Product { get; set; } = ProductType.Revit;
        public LanguageType Language { get; set; } = LanguageType.English_USA;
        public string FamilyTemplatePath { get; set; } = Path.Combine(Path.GetTempPath(), "Family Templates");
        public string AllUsersAddinsLocation { get; set; } = Path.Combine(Path.GetTempPath(), "Addins");

        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var d = new Document(this, false, "Project" + ++projectCounter, unitSystem);
            documents.Add(d);
            ControlledApplication.OnDocumentCreated(new DocumentCreatedEventArgs(d, RevitAPIEventStatus.Succeeded));
            return d;
        }

        public Document NewFamilyDocument(string templateFileName)
        {
            // The template file name is ignored in this stub; Revit builds the new family document
            // from that template file.
            var d = new Document(this, true, "Family" + ++projectCounter, UnitSystem.Metric);
            documents.Add(d);
            ControlledApplication.OnDocumentCreated(new DocumentCreatedEventArgs(d, RevitAPIEventStatus.Succeeded));
            return d;
        }

        /// <summary>Opens a document saved in this session, or returns it when it is open already.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            var open = documents.FirstOrDefault(d => !string.IsNullOrEmpty(d.PathName) && string.Equals(Path.GetFullPath(d.PathName), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase));
            if (open != null) return open;
            // Only files written by Save or SaveAs in this session can be opened here; Revit reads
            // the document from the file on disk.
            if (!saved.TryGetValue(Path.GetFullPath(fileName), out var document)) throw new FileNotFoundException("The file does not exist.", fileName);
            documents.Add(document);
            ControlledApplication.OnDocumentOpened(new DocumentOpenedEventArgs(document, RevitAPIEventStatus.Succeeded));
            return document;
        }

        /// <summary>
        /// This stub always throws, whatever the file; Revit opens a building component file as a
        /// document.
        /// </summary>
        public Document OpenBuildingComponentDocument(string fileName) => throw new InvalidOperationException("The file is not a building component (ADSK) file.");
    }

    /// <summary>The session's document events, raised by the Application's document operations and transactions.</summary>
    public class ControlledApplication
    {
        private readonly Application application;
        internal ControlledApplication(Application application) { this.application = application; }

        public string VersionName => application.VersionName;
        public string VersionNumber => application.VersionNumber;
        public ProductType Product => application.Product;
        public LanguageType Language => application.Language;
        public string AllUsersAddinsLocation => application.AllUsersAddinsLocation;

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;

        internal void OnDocumentCreated(DocumentCreatedEventArgs e) => DocumentCreated?.Invoke(application, e);
        internal void OnDocumentOpened(DocumentOpenedEventArgs e) => DocumentOpened?.Invoke(application, e);
        internal void OnDocumentChanged(DocumentChangedEventArgs e) => DocumentChanged?.Invoke(application, e);
        internal void OnDocumentClosing(DocumentClosingEventArgs e) => DocumentClosing?.Invoke(application, e);
        internal void OnDocumentClosed(DocumentClosedEventArgs e) => DocumentClosed?.Invoke(application, e);
        internal void OnDocumentSavingAs(DocumentSavingAsEventArgs e) => DocumentSavingAs?.Invoke(application, e);
        internal void OnDocumentSavedAs(DocumentSavedAsEventArgs e) => DocumentSavedAs?.Invoke(application, e);
    }
}

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public class RevitAPIEventArgs : EventArgs { }

    public class DocumentCreatedEventArgs : RevitAPIEventArgs
    {
        internal DocumentCreatedEventArgs(Document document, RevitAPIEventStatus status) { Document = document; Status = status; }
        public Document Document { get; }
        public RevitAPIEventStatus Status { get; }
    }

    public class DocumentOpenedEventArgs : RevitAPIEventArgs
    {
        internal DocumentOpenedEventArgs(Document document, RevitAPIEventStatus status) { Document = document; Status = status; }
        public Document Document { get; }
        public RevitAPIEventStatus Status { get; }
    }

    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly Document document;
        private readonly ICollection<ElementId> added, deleted, modified;
        internal DocumentChangedEventArgs(Document document, ICollection<ElementId> added, ICollection<ElementId> deleted, ICollection<ElementId> modified)
        {
            this.document = document; this.added = added; this.deleted = deleted; this.modified = modified;
        }
        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => added;
        public ICollection<ElementId> GetDeletedElementIds() => deleted;
        public ICollection<ElementId> GetModifiedElementIds() => modified;
    }

    public class DocumentClosingEventArgs : RevitAPIEventArgs
    {
        internal DocumentClosingEventArgs(Document document) { Document = document; DocumentId = document.DocumentId; }
        public Document Document { get; }
        public int DocumentId { get; }
    }

    public class DocumentClosedEventArgs : RevitAPIEventArgs
    {
        internal DocumentClosedEventArgs(int documentId, RevitAPIEventStatus status) { DocumentId = documentId; Status = status; }
        public int DocumentId { get; }
        public RevitAPIEventStatus Status { get; }
    }

    public class DocumentSavingAsEventArgs : RevitAPIEventArgs
    {
        internal DocumentSavingAsEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentSavedAsEventArgs : RevitAPIEventArgs
    {
        internal DocumentSavedAsEventArgs(Document document, string originalPath) { Document = document; OriginalPath = originalPath; }
        public Document Document { get; }
        public string OriginalPath { get; }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public Options NewGeometryOptions() => new Options();
        public Plane NewPlane(XYZ normal, XYZ origin) => new Plane(normal, origin);

        /// <summary>The plane through the curves' points.</summary>
        public Plane NewPlane(CurveArray curves)
        {
            var pts = curves.items.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            for (int i = 1; i + 1 < pts.Count; i++)
            {
                var n = (pts[i] - pts[0]).CrossProduct(pts[i + 1] - pts[0]);
                if (n.GetLength() > 1e-9) return new Plane(n.Normalize(), pts[0]);
            }
            return new Plane(XYZ.BasisZ, pts[0]);
        }
    }

    public class FamilyItemFactory
    {
        private readonly DB.Document document;
        internal FamilyItemFactory(DB.Document document) { this.document = document; }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane) => new ModelCurve(document, curve, sketchPlane);

        /// <summary>A form over the profile's curves: the box around their points (a sheet when they lie in an axis plane).</summary>
        public Form NewFormByCap(bool isSolid, ReferenceArray profile)
        {
            var pts = profile.items.Select(r => r.curve ?? ((CurveElement)document.GetElement(r.ElementId)).GeometryCurve)
                .SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            if (pts.Count < 3) throw new ArgumentException("The profile is not a closed loop.", nameof(profile));
            return new Form(document, Solid.FromPoints(pts));
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic, Manual, ReadOnly }
    public enum RegenerationOption { Automatic, Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// The mode is discarded in this stub; Revit keeps it as the attribute's Mode.
        /// </summary>
        public TransactionAttribute(TransactionMode mode) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        /// <summary>
        /// The option is discarded in this stub; Revit keeps it as the attribute's Option.
        /// </summary>
        public RegenerationAttribute(RegenerationOption option) { }
    }
}
