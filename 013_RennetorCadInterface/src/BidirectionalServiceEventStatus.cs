namespace Rennetor.CadInterface
{
    /// <summary>
    /// Status values the automation interface returns through its status argument: 0 when the call succeeded,
    /// 1 when it failed, 3 when it succeeded with an information message (for example parameters that were not found).
    /// </summary>
    public enum BidirectionalServiceEventStatus
    {
        SUCCESS = 0,
        ERROR = 1,
        INFO_MESSAGE = 3
    }
}
