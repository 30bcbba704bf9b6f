// Stand-in for the Inventor API (COM interop, namespace Inventor): the enumerations the add-ins use.
namespace Inventor
{
    /// <summary>
    /// Members without an explicit value are numbered from 0 here, while Inventor gives its
    /// enumerators fixed values of its own, so only the names match the host's, and stored or cast
    /// numbers do not.
    /// </summary>
    public enum DocumentTypeEnum { kPartDocumentObject, kAssemblyDocumentObject }

    public enum ObjectTypeEnum
    {
        kUnknownObject, kFaceObject, kFaceProxyObject, kEdgeObject, kEdgeProxyObject, kVertexObject, kVertexProxyObject,
        kSurfaceBodyObject, kSurfaceBodyProxyObject, kComponentOccurrenceObject, kComponentOccurrenceProxyObject,
        kDerivedComponentOccurrenceObject, kDerivedComponentOccurrenceProxyObject, kOccurrencePatternObject,
        kOccurrencePatternOccurrenceProxyObject, kOccurrencePatternElementObject, kOccurrencePatternElementProxyObject,
        kRectangularOccurrencePatternObject, kRectangularOccurrencePatternProxyObject, kCircularOccurrencePatternObject,
        kPartComponentDefinitionObject, kAssemblyComponentDefinitionObject, kPartFeatureObject,
        kMateConstraintObject, kFlushConstraintObject, kTangentConstraintObject, kAngleConstraintObject, kInsertConstraintObject,
        kRotateRotateConstraintObject, kRotateTranslateConstraintObject, kTranslateTranslateConstraintObject,
        kMateiMateDefinitionObject, kFlushiMateDefinitionObject, kTangentiMateDefinitionObject, kAngleiMateDefinitionObject,
        kInsertiMateDefinitionObject, kRotateRotateiMateDefinitionObject, kRotateTranslateiMateDefinitionObject,
        kUnknownObjectType,
        kGraphicsNodeObject = 50356736,
    }

    public enum UnitsTypeEnum
    {
        kCentimeterLengthUnits, kMillimeterLengthUnits, kMeterLengthUnits, kMicronLengthUnits, kInchLengthUnits,
        kFootLengthUnits, kYardLengthUnits, kMileLengthUnits, kRadianAngleUnits, kDegreeAngleUnits, kUnitlessUnits,
    }

    public enum SurfaceBodyRepresentationEnum { kSolidRepresentation, kFaceting }

    public enum CurveTypeEnum { kUnknownCurve, kLineSegmentCurve }

    public enum EventTimingEnum { kBefore, kAfter, kAbort }

    public enum HandlingCodeEnum { kEventNotHandled, kEventHandled, kEventCanceled }

    /// <summary>Kinds of command, combined as flags in a document change.</summary>
    [System.Flags]
    public enum CommandTypesEnum
    {
        kNonShapeEditCmdType = 1, kShapeEditCmdType = 2, kReferencesChangeCmdType = 8, kUpdateWithReferencesCmdType = 16,
    }

    public enum ButtonDisplayEnum { kDisplayTextInLearningMode, kAlwaysDisplayText, kNoTextWithIcon }

    public enum ControlDefinitionTypeEnum { kButtonDefinitionType }

    public enum SelectionDeviceEnum { kGraphicsWindowDevice }

    /// <summary>The values of the part filters are the ones the one window add-in indexes by selection dimension
    /// (vertex 0, edge 1, face 2, body 3).</summary>
    public enum SelectionFilterEnum
    {
        kPartFaceFilter = 15877, kPartEdgeFilter = 15873, kPartVertexFilter = 15883, kPartBodyFilter = 15890, kPartFeatureFilter = 15900,
        kAssemblyOccurrenceFilter = 15910, kAllEntitiesFilter = 15920,
    }

    public enum CommandControlTypeEnum { kButtonControl, kSplitButtonControl, kSplitButtonMRUControl, kTogglePopupControl, kPopupControl, kSeparatorControl }

    public enum EnvironmentStateEnum
    {
        kActivateEnvironmentState, kActivatingEnvironmentState, kResumeEnvironmentState, kSuspendEnvironmentState, kTerminateEnvironmentState,
    }

    public enum DockingStateEnum { kFloat, kDockTop, kDockRight, kDockLastKnown }

    public enum MouseButtonEnum { kLeftMouseButton }

    /// <summary>
    /// This enum has no members here, unlike Inventor, which names the shift and control key states
    /// in it.
    /// </summary>
    public enum ShiftStateEnum { }

    public enum GraphicsVisibilityEnum { kGraphicsShown, kGraphicsHidden }

    [System.Flags]
    public enum GraphicsSelectabilityEnum { kGraphicsGeometry = 1, kGraphicsMesh = 2, kGraphicsPreview = 4 }

    public enum ColorBindingEnum
    {
        kPerVertexColorBinding, kPerFaceColorBinding, kPerTriangleColor, kPerTriangleIndexedColorBinding,
        kPerTriangleCachedColorBinding, kPerLineIndexedColorBinding, kPerLineCachedColorBinding,
    }

    /// <summary>kPerVertexNormals and kNodeNormalBinding are the names the add-ins also use for per-vertex binding.</summary>
    public enum NormalBindingEnum
    {
        kPerVertexNormalBinding, kPerFaceNormalBinding, kPerTriangleIndexedNormalBinding, kPerTriangleCachedNormalBinding,
        kPerVertexNormals = kPerVertexNormalBinding, kNodeNormalBinding = kPerVertexNormalBinding,
    }

    public enum LineTypeEnum { kShortDashLine }

    public enum DashStyleEnum { }

    public enum PointRenderStyleEnum { kCrossPointStyle, kCrossPointRenderStyle, kRoundPointRenderStyle }

    public enum DisplayTransformBehaviorEnum { kFrontFacingAndPixelScaling, kFixedSizeOnViewAndDepth }

    public enum ViewLayoutEnum { kTopLeftViewCorner, kTopRightViewCorner }

    public enum HorizontalTextAlignmentEnum { kAlignTextLeft, kAlignTextCenter }

    public enum VerticalTextAlignmentEnum { kAlignTextUpper }

    public enum BooleanTypeEnum { kBooleanTypeDifference, kBooleanTypeUnion }

    public enum IOMechanismEnum { kFileBrowseIOMechanism }

    public enum BaseFeatureOutputTypeEnum { kSolidOutputType }
}
