/*
 * Stand-in for the Solid Edge assembly type library (SolidEdgeAssembly): an assembly document with
 * its occurrences (placed documents with a placement matrix and visibility), the occurrences of
 * placed subassemblies, and assembly bodies, kept in memory.
 */
using System;
using System.Collections.Generic;
using SolidEdgeFramework;
using SolidEdgeGeometry;

namespace SolidEdgeAssembly
{
    public class AssemblyDocument : SolidEdgeDocument
    {
        public AssemblyDocument(Application application, string fullName, DocumentTypeConstants type = DocumentTypeConstants.igAssemblyDocument)
            : base(application, fullName, type)
        {
            Occurrences = new Occurrences();
            AssemblyBodies = new AssemblyBodies();
        }

        public Occurrences Occurrences { get; private set; }
        public AssemblyBodies AssemblyBodies { get; private set; }
        // The occurrences are kept as placed: nothing to update.
        public void UpdateAll() { }

        internal override List<string> VisibleBodyNames()
        {
            List<string> names = new List<string>();
            foreach (AssemblyBody body in AssemblyBodies) if (body.Visible) names.Add(((Body)body.Body).Name);
            foreach (Occurrence occurrence in Occurrences) if (occurrence.Visible) names.AddRange(occurrence.Subassembly ? SubOccurrence.VisibleBodyNames(occurrence.SubassemblyBodies, occurrence.SubOccurrences) : ((SolidEdgeDocument)occurrence.OccurrenceDocument).VisibleBodyNames());
            return names;
        }
    }

    /// <summary>A placed document; the matrix is 4x4, column by column, translation in metres.</summary>
    public class Occurrence
    {
        public Occurrence(SolidEdgeDocument document, double[] matrix)
        {
            OccurrenceDocument = document;
            Matrix = matrix;
            Visible = true;
            PersistentId = Guid.NewGuid().ToByteArray();
            SubassemblyBodies = new SubassemblyBodies();
            SubOccurrences = new SubOccurrences();
            AssemblyDocument assembly = document as AssemblyDocument;
            if (assembly != null)
                foreach (Occurrence occurrence in assembly.Occurrences) SubOccurrences.Add(new SubOccurrence(occurrence));
        }

        public object OccurrenceDocument { get; private set; }
        public bool Subassembly { get { return OccurrenceDocument is AssemblyDocument; } }
        public SubOccurrences SubOccurrences { get; private set; }
        public SubassemblyBodies SubassemblyBodies { get; private set; }
        public bool Visible { get; set; }
        public bool HasBodyOverride { get; set; }
        public Array PersistentId { get; private set; }
        public Array Matrix { get; private set; }
    }

    /// <summary>An occurrence inside a placed subassembly, with its matrix in that subassembly.</summary>
    public class SubOccurrence
    {
        internal SubOccurrence(Occurrence occurrence)
        {
            SubOccurrenceDocument = occurrence.OccurrenceDocument;
            Matrix = occurrence.Matrix;
            Visible = occurrence.Visible;
            PersistentId = Guid.NewGuid().ToByteArray();
            SubassemblyBodies = new SubassemblyBodies();
            SubOccurrences = new SubOccurrences();
            AssemblyDocument assembly = SubOccurrenceDocument as AssemblyDocument;
            if (assembly != null)
                foreach (Occurrence child in assembly.Occurrences) SubOccurrences.Add(new SubOccurrence(child));
        }

        /// <summary>A placed subassembly shows its bodies and sub-occurrences as visible in the top-level assembly.</summary>
        internal static List<string> VisibleBodyNames(SubassemblyBodies bodies, SubOccurrences subOccurrences)
        {
            List<string> names = new List<string>();
            foreach (SubassemblyBody body in bodies) if (body.Visible) names.Add(((Body)body.Body).Name);
            foreach (SubOccurrence subOccurrence in subOccurrences) if (subOccurrence.Visible) names.AddRange(subOccurrence.Subassembly ? VisibleBodyNames(subOccurrence.SubassemblyBodies, subOccurrence.SubOccurrences) : ((SolidEdgeDocument)subOccurrence.SubOccurrenceDocument).VisibleBodyNames());
            return names;
        }

        public object SubOccurrenceDocument { get; private set; }
        public string Name { get { return ((SolidEdgeDocument)SubOccurrenceDocument).Name; } }
        public bool Subassembly { get { return SubOccurrenceDocument is AssemblyDocument; } }
        public SubOccurrences SubOccurrences { get; private set; }
        public SubassemblyBodies SubassemblyBodies { get; private set; }
        public bool Visible { get; set; }
        public bool HasBodyOverride { get; set; }
        public Array PersistentId { get; private set; }
        public Array Matrix { get; private set; }
    }

    public class AssemblyBody
    {
        public AssemblyBody(AssemblyDocument topLevelDocument, Body body) { TopLevelDocument = topLevelDocument; Body = body; Visible = true; }
        public object Body { get; private set; }
        public object TopLevelDocument { get; private set; }
        public bool Visible { get; set; }
    }

    public class SubassemblyBody
    {
        public SubassemblyBody(AssemblyDocument topLevelDocument, Body body) { TopLevelDocument = topLevelDocument; Body = body; Visible = true; }
        public object Body { get; private set; }
        public object TopLevelDocument { get; private set; }
        public bool Visible { get; set; }
    }

    public class Occurrences : SeCollection<Occurrence> { }
    public class SubOccurrences : SeCollection<SubOccurrence> { }
    public class AssemblyBodies : SeCollection<AssemblyBody> { }
    public class SubassemblyBodies : SeCollection<SubassemblyBody> { }
}
