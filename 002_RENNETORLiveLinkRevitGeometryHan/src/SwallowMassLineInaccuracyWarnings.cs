using Autodesk.Revit.DB;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    /// <summary>
    ///     Failure preprocessor used to deal with the inaccurate line warnings raised while model curves
    ///     and forms are created in the mass family document for export.
    /// </summary>
    internal class SwallowMassLineInaccuracyWarnings : IFailuresPreprocessor
    {
        /// <summary>
        /// Deletes the inaccurate mass line warnings so that the transaction commits without user interaction.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            var failureMessages = failuresAccessor.GetFailureMessages();

            foreach (var failureMessage in failureMessages)
            {
                if (failureMessage.GetFailureDefinitionId() == BuiltInFailures.InaccurateFailures.InaccurateMassLine)
                {
                    failuresAccessor.DeleteWarning(failureMessage);
                }
            }

            return FailureProcessingResult.Continue;
        }
    }
}
