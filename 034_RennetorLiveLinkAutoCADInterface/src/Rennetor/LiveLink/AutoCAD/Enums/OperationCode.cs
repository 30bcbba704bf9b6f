/*
 * Operation outcome codes: a set of error cases and one success value. OperationError is zero, so
 * a default OperationCode reads as an error, not as success.
 */
namespace Rennetor.LiveLink.AutoCAD.Enums
{
    public enum OperationCode
    {
        OperationError = 0,
        OperationErrorAutocadException,
        OperationErrorAutocadExceptionIncorrectContext,
        OperationErrorAutocadObjectNotFound,
        OperationErrorFailWritingToExtensionDictionary,
        OperationErrorFileNoContent,
        OperationErrorFileNotFound,
        OperationErrorNoChangesMade,
        OperationErrorOperationUndefined,
        OperationErrorUnknown,
        OperationSuccess
    }
}
