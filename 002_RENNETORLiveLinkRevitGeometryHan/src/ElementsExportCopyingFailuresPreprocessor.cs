using Autodesk.Revit.DB;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    /// <summary>
    ///     Failure preprocessor used to deal with the duplicate copying of elements.
    /// </summary>
    internal class ElementsExportCopyingFailuresPreprocessor : IFailuresPreprocessor
    {
        /// <summary>
        /// Used to get control during failure processing for a document (i.e. after transaction commit)
        /// and before failure processing by the standard rules.
        /// It is allowed to call the accessor's methods (e.g. commit, rollback...), but it is the user's
        /// responsibility to ensure that this does not lead to failures processing loops.
        /// Please note that your own rules will only handle failures only for the specific
        /// operation that they have been designed for. Please make sure that you only modify
        /// the behavior of the operation that your rule has been designed for.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            var failureMessages = failuresAccessor.GetFailureMessages();

            foreach (var failureMessage in failureMessages)
            {
                if (failureMessage.GetFailureDefinitionId() == BuiltInFailures.CopyPasteFailures.CannotCopyDuplicates)
                {
                    failuresAccessor.DeleteWarning(failureMessage);
                }
            }

            return FailureProcessingResult.Continue;
        }
    }
}
