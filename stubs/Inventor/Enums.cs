// Stand-in for the Inventor API (COM interop, namespace Inventor): the enumerations the add-ins use.
namespace Inventor
{
    public enum DocumentTypeEnum { kUnknownDocumentObject, kPartDocumentObject, kAssemblyDocumentObject, kDrawingDocumentObject }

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
        kParameterObject, kModelParameterObject, kUserParameterObject,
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

    public enum ValueTypeEnum { kIntegerType, kDoubleType, kStringType, kByteArrayType }

    public enum CommandTypesEnum { kNonShapeEditCmdType, kShapeEditCmdType, kQueryOnlyCmdType }

    public enum ButtonDisplayEnum { kDisplayTextInLearningMode, kAlwaysDisplayText, kNoTextWithIcon }

    public enum ControlDefinitionTypeEnum { kButtonDefinitionType, kComboBoxDefinitionType }

    public enum SelectionDeviceEnum { kGraphicsWindowSelection, kBrowserSelection }

    public enum SelectionFilterEnum
    {
        kPartFaceFilter, kPartEdgeFilter, kPartVertexFilter, kPartBodyFilter, kPartFeatureFilter,
        kAssemblyOccurrenceFilter, kAssemblyLeafOccurrenceFilter,
    }
}
