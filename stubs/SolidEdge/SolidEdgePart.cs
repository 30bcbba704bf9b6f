/*
 * Stand-in for the Solid Edge part type library (SolidEdgePart): part and sheet metal documents
 * (ordered or synchronous) with their design and construction models, each holding one body.
 * SaveBody writes a plain file naming the body instead of a Parasolid file.
 */
using System.Collections.Generic;
using System.IO;
using SolidEdgeFramework;
using SolidEdgeGeometry;

namespace SolidEdgePart
{
    public class Model
    {
        public Model(Body body) { Body = body; }
        public object Body { get; private set; }
        public void SaveBody(string FileName) { File.WriteAllLines(FileName, new[] { ((Body)Body).Name }); }
    }

    public class ConstructionModel
    {
        public ConstructionModel(Body body) { Body = body; }
        public object Body { get; private set; }
        public void SaveBody(string FileName) { File.WriteAllLines(FileName, new[] { ((Body)Body).Name }); }
    }

    public class Models : SeCollection<Model> { }
    public class Constructions : SeCollection<ConstructionModel> { }

    public class PartDocument : SolidEdgeDocument
    {
        public PartDocument(Application application, string fullName, DocumentTypeConstants type = DocumentTypeConstants.igPartDocument)
            : base(application, fullName, type)
        {
            Models = new Models();
            Constructions = new Constructions();
        }

        public Models Models { get; private set; }
        public Constructions Constructions { get; private set; }
        // The models are kept as built: nothing to rebuild.
        public void Recompute() { }

        internal override List<string> VisibleBodyNames() { return PartBodies.VisibleNames(Models, Constructions); }
    }

    public class SheetMetalDocument : SolidEdgeDocument
    {
        public SheetMetalDocument(Application application, string fullName, DocumentTypeConstants type = DocumentTypeConstants.igSheetMetalDocument)
            : base(application, fullName, type)
        {
            Models = new Models();
            Constructions = new Constructions();
        }

        public Models Models { get; private set; }
        public Constructions Constructions { get; private set; }
        // The models are kept as built: nothing to rebuild.
        public void Recompute() { }

        internal override List<string> VisibleBodyNames() { return PartBodies.VisibleNames(Models, Constructions); }
    }

    static class PartBodies
    {
        internal static List<string> VisibleNames(Models models, Constructions constructions)
        {
            List<string> names = new List<string>();
            foreach (Model model in models) if (((Body)model.Body).Visible) names.Add(((Body)model.Body).Name);
            foreach (ConstructionModel model in constructions) if (((Body)model.Body).Visible) names.Add(((Body)model.Body).Name);
            return names;
        }
    }
}
