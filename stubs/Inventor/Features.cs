// Stand-in for the Inventor API (COM interop, namespace Inventor): features, sketches, assembly constraints,
// iMates and occurrence patterns, as holders of the parameters that drive them. The host's part (a test or an
// example) creates them with their parameters and adds them to the component definition.
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    public class PartFeatures : InventorCollection<PartFeature>
    {
        readonly Document document;

        internal PartFeatures(Document document)
        {
            this.document = document;
            NonParametricBaseFeatures = new NonParametricBaseFeatures(this);
        }

        public NonParametricBaseFeatures NonParametricBaseFeatures { get; private set; }

        internal Document Document { get { return document; } }

        public void Add(PartFeature feature)
        {
            feature.Key = document.Register("P", feature);
            feature.Owner = this;
            AddItem(feature);
        }

        internal void Remove(PartFeature feature) { Items.Remove(feature); }
    }

    /// <summary>Features that place bodies as they are, without a history.</summary>
    public class NonParametricBaseFeatures : InventorCollection<NonParametricBaseFeature>
    {
        readonly PartFeatures features;

        internal NonParametricBaseFeatures(PartFeatures features) { this.features = features; }

        /// <summary>Places a body in the part: the part gets a body of that name holding the same topology.</summary>
        public NonParametricBaseFeature Add(object BRepEntities, object OutputType = null)
        {
            // OutputType is ignored in this stub, so every body is placed as it came; Inventor
            // uses it to choose a solid, surface or composite result.
            IEnumerable<SurfaceBody> bodies = BRepEntities is SurfaceBody
                ? new[] { (SurfaceBody)BRepEntities }
                : ((System.Collections.IEnumerable)BRepEntities).OfType<SurfaceBody>();
            ComponentDefinition definition = ((PartDocument)features.Document).ComponentDefinition;
            List<SurfaceBody> placed = new List<SurfaceBody>();
            foreach (SurfaceBody body in bodies)
            {
                SurfaceBody partBody = new SurfaceBody(features.Document, definition, body.Name);
                partBody.FaceList.AddRange(body.Faces.Items);
                partBody.EdgeList.AddRange(body.Edges.Items);
                partBody.VertexList.AddRange(body.Vertices.Items);
                definition.SurfaceBodies.AddItem(partBody);
                placed.Add(partBody);
            }
            NonParametricBaseFeature feature = new NonParametricBaseFeature("Base" + (Count + 1), placed);
            features.Add(feature);
            AddItem(feature);
            return feature;
        }

        public NonParametricBaseFeatureDefinition CreateDefinition() { return new NonParametricBaseFeatureDefinition(); }

        public NonParametricBaseFeature AddByDefinition(NonParametricBaseFeatureDefinition Definition)
        {
            // Only BRepEntities is passed on, so the definition's OutputType and TargetOccurrence
            // have no effect in this stub; Inventor uses both when it creates the feature.
            return Add(Definition.BRepEntities);
        }
    }

    public class NonParametricBaseFeatureDefinition
    {
        public ObjectCollection BRepEntities { get; set; }
        public BaseFeatureOutputTypeEnum OutputType { get; set; }
        public ComponentOccurrence TargetOccurrence { get; set; }
    }

    public class NonParametricBaseFeature : PartFeature
    {
        internal NonParametricBaseFeature(string name, IEnumerable<SurfaceBody> bodies) : base(name, new Parameter[0], bodies) { }

        public SurfaceBody SurfaceBody { get { return SurfaceBodies.Count > 0 ? SurfaceBodies[1] : null; } }
    }

    public class PartFeature
    {
        public PartFeature(string name, IEnumerable<Parameter> parameters, IEnumerable<SurfaceBody> bodies)
        {
            Name = name;
            Parameters = new ParametersEnumerator(parameters);
            SurfaceBodies = new SurfaceBodies(bodies);
        }

        internal string Key { get; set; }
        internal PartFeatures Owner { get; set; }
        public string Name { get; set; }
        public ParametersEnumerator Parameters { get; private set; }
        public SurfaceBodies SurfaceBodies { get; private set; }
        public Faces Faces { get { return new Faces(SurfaceBodies.Items.SelectMany(b => b.FaceList)); } }
        /// <summary>
        /// A fixed value in this stub for every feature, NonParametricBaseFeature included;
        /// Inventor gives each feature the object type of its own kind.
        /// </summary>
        public ObjectTypeEnum Type { get { return ObjectTypeEnum.kPartFeatureObject; } }

        public void GetReferenceKey(ref byte[] ReferenceKey, int KeyContext = 0)
        {
            // KeyContext is ignored in this stub, which returns the UTF-8 bytes of the key path,
            // unlike Inventor, where the key is made within the given key context.
            ReferenceKey = ReferenceKeyManager.MakeKey(Key);
        }

        /// <summary>Removes the feature and the bodies it made from the part.</summary>
        public void Delete(bool RetainConsumedSketches = false, bool RetainDependentFeaturesAndSketches = false, bool RetainDependentWorkFeatures = false)
        {
            // The three Retain arguments are ignored in this stub; in Inventor they decide whether
            // consumed sketches, dependent features and sketches, and dependent work features are
            // kept when the feature is deleted.
            if (Owner == null)
            {
                return;
            }
            ComponentDefinition definition = ((PartDocument)Owner.Document).ComponentDefinition;
            foreach (SurfaceBody body in SurfaceBodies.Items)
            {
                definition.SurfaceBodies.Items.Remove(body);
            }
            Owner.Remove(this);
            Owner = null;
        }
    }

    public class PlanarSketches : InventorCollection<PlanarSketch>
    {
        public void Add(PlanarSketch sketch) { AddItem(sketch); }
    }

    public class PlanarSketch
    {
        public PlanarSketch(string name, IEnumerable<Parameter> dimensions)
        {
            Name = name;
            DimensionConstraints = new DimensionConstraints(dimensions.Select(p => new DimensionConstraint { Parameter = p }));
        }

        public string Name { get; set; }
        public DimensionConstraints DimensionConstraints { get; private set; }
    }

    public class DimensionConstraints : InventorCollection<DimensionConstraint>
    {
        internal DimensionConstraints(IEnumerable<DimensionConstraint> items) : base(items) { }
    }

    public class DimensionConstraint
    {
        public Parameter Parameter { get; set; }
    }

    /// <summary>An assembly constraint or iMate: its kind and the parameter that drives it.</summary>
    public abstract class DrivenByParameter
    {
        protected DrivenByParameter(string name, Parameter parameter, ObjectTypeEnum type)
        {
            Name = name;
            DrivingParameter = parameter;
            Type = type;
        }

        public string Name { get; set; }
        public ObjectTypeEnum Type { get; private set; }
        internal Parameter DrivingParameter { get; private set; }
    }

    public class AssemblyConstraints : InventorCollection<AssemblyConstraint>
    {
        public void Add(AssemblyConstraint constraint) { AddItem(constraint); }
    }

    public abstract class AssemblyConstraint : DrivenByParameter
    {
        protected AssemblyConstraint(string name, Parameter parameter, ObjectTypeEnum type) : base(name, parameter, type) { }
    }

    public class MateConstraint : AssemblyConstraint
    {
        public MateConstraint(string name, Parameter offset) : base(name, offset, ObjectTypeEnum.kMateConstraintObject) { }
        public Parameter Offset { get { return DrivingParameter; } }
    }

    public class FlushConstraint : AssemblyConstraint
    {
        public FlushConstraint(string name, Parameter offset) : base(name, offset, ObjectTypeEnum.kFlushConstraintObject) { }
        public Parameter Offset { get { return DrivingParameter; } }
    }

    public class TangentConstraint : AssemblyConstraint
    {
        public TangentConstraint(string name, Parameter offset) : base(name, offset, ObjectTypeEnum.kTangentConstraintObject) { }
        public Parameter Offset { get { return DrivingParameter; } }
    }

    public class AngleConstraint : AssemblyConstraint
    {
        public AngleConstraint(string name, Parameter angle) : base(name, angle, ObjectTypeEnum.kAngleConstraintObject) { }
        public Parameter Angle { get { return DrivingParameter; } }
    }

    public class InsertConstraint : AssemblyConstraint
    {
        public InsertConstraint(string name, Parameter distance) : base(name, distance, ObjectTypeEnum.kInsertConstraintObject) { }
        public Parameter Distance { get { return DrivingParameter; } }
    }

    public class RotateRotateConstraint : AssemblyConstraint
    {
        public RotateRotateConstraint(string name, Parameter ratio) : base(name, ratio, ObjectTypeEnum.kRotateRotateConstraintObject) { }
        public Parameter Ratio { get { return DrivingParameter; } }
    }

    public class RotateTranslateConstraint : AssemblyConstraint
    {
        public RotateTranslateConstraint(string name, Parameter ratio) : base(name, ratio, ObjectTypeEnum.kRotateTranslateConstraintObject) { }
        public Parameter Ratio { get { return DrivingParameter; } }
    }

    public class TranslateTranslateConstraint : AssemblyConstraint
    {
        public TranslateTranslateConstraint(string name, Parameter ratio) : base(name, ratio, ObjectTypeEnum.kTranslateTranslateConstraintObject) { }
        public Parameter Ratio { get { return DrivingParameter; } }
    }

    public class iMateDefinitions : InventorCollection<iMateDefinition>
    {
        public void Add(iMateDefinition definition) { AddItem(definition); }
    }

    public abstract class iMateDefinition : DrivenByParameter
    {
        protected iMateDefinition(string name, Parameter parameter, ObjectTypeEnum type) : base(name, parameter, type) { }
    }

    public class MateiMateDefinition : iMateDefinition
    {
        public MateiMateDefinition(string name, Parameter offset) : base(name, offset, ObjectTypeEnum.kMateiMateDefinitionObject) { }
        public Parameter Offset { get { return DrivingParameter; } }
    }

    public class FlushiMateDefinition : iMateDefinition
    {
        public FlushiMateDefinition(string name, Parameter offset) : base(name, offset, ObjectTypeEnum.kFlushiMateDefinitionObject) { }
        public Parameter Offset { get { return DrivingParameter; } }
    }

    public class TangentiMateDefinition : iMateDefinition
    {
        public TangentiMateDefinition(string name, Parameter offset) : base(name, offset, ObjectTypeEnum.kTangentiMateDefinitionObject) { }
        public Parameter Offset { get { return DrivingParameter; } }
    }

    public class AngleiMateDefinition : iMateDefinition
    {
        public AngleiMateDefinition(string name, Parameter angle) : base(name, angle, ObjectTypeEnum.kAngleiMateDefinitionObject) { }
        public Parameter Angle { get { return DrivingParameter; } }
    }

    public class InsertiMateDefinition : iMateDefinition
    {
        public InsertiMateDefinition(string name, Parameter distance) : base(name, distance, ObjectTypeEnum.kInsertiMateDefinitionObject) { }
        public Parameter Distance { get { return DrivingParameter; } }
    }

    public class RotateRotateiMateDefinition : iMateDefinition
    {
        public RotateRotateiMateDefinition(string name, Parameter ratio) : base(name, ratio, ObjectTypeEnum.kRotateRotateiMateDefinitionObject) { }
        public Parameter Ratio { get { return DrivingParameter; } }
    }

    public class RotateTranslateiMateDefinition : iMateDefinition
    {
        public RotateTranslateiMateDefinition(string name, Parameter ratio) : base(name, ratio, ObjectTypeEnum.kRotateTranslateiMateDefinitionObject) { }
        public Parameter Ratio { get { return DrivingParameter; } }
    }

    public class OccurrencePatterns : InventorCollection<OccurrencePattern>
    {
        public void Add(OccurrencePattern pattern) { AddItem(pattern); }
    }

    public class OccurrencePattern
    {
        protected OccurrencePattern(string name, ObjectTypeEnum type)
        {
            Name = name;
            Type = type;
            OccurrencePatternElements = new OccurrencePatternElements();
        }

        public string Name { get; set; }
        public ObjectTypeEnum Type { get; private set; }
        public OccurrencePatternElements OccurrencePatternElements { get; private set; }
    }

    public class RectangularOccurrencePattern : OccurrencePattern
    {
        public RectangularOccurrencePattern(string name, Parameter columnCount, Parameter columnOffset, Parameter rowCount, Parameter rowOffset)
            : base(name, ObjectTypeEnum.kRectangularOccurrencePatternObject)
        {
            ColumnCount = columnCount;
            ColumnOffset = columnOffset;
            RowCount = rowCount;
            RowOffset = rowOffset;
        }

        public Parameter ColumnCount { get; private set; }
        public Parameter ColumnOffset { get; private set; }
        public Parameter RowCount { get; private set; }
        public Parameter RowOffset { get; private set; }
    }

    public class CircularOccurrencePattern : OccurrencePattern
    {
        public CircularOccurrencePattern(string name, Parameter angleOffset, Parameter elementCount)
            : base(name, ObjectTypeEnum.kCircularOccurrencePatternObject)
        {
            AngleOffset = angleOffset;
            ElementCount = elementCount;
        }

        public Parameter AngleOffset { get; private set; }
        public Parameter ElementCount { get; private set; }
    }

    public class OccurrencePatternElements : InventorCollection<OccurrencePatternElement>
    {
        public void Add(OccurrencePatternElement element) { AddItem(element); }
    }

    public class OccurrencePatternElement
    {
        public OccurrencePatternElement(string name, IEnumerable<ComponentOccurrence> occurrences)
        {
            Name = name;
            Occurrences = new ComponentOccurrencesEnumerator(occurrences);
        }

        public string Name { get; set; }
        public ComponentOccurrencesEnumerator Occurrences { get; private set; }
        public ObjectTypeEnum Type { get { return ObjectTypeEnum.kOccurrencePatternElementObject; } }
    }
}
