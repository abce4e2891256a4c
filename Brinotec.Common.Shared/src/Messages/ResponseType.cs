namespace Brinotec.Common.Messages
{
    /// <summary>
    /// The outcome of a message. Handlers name the same outcome in several ways; each name of a
    /// success has the value of Success and each name of a failure the value of ContainsErrors, so
    /// that the command service rolls back every failure.
    /// </summary>
    public enum ResponseType
    {
        Success = 0,
        Ok = Success,
        OK = Success,
        Done = Success,
        OperationSuccessful = Success,
        Successful = Success,
        success = Success,
        SccuessResponse = Success,
        _ResponseSuccess = Success,
        Valid = Success,
        SuccessWithChanges = Success,
        SuccessPath = Success,
        Normal = Success,
        Complete = Success,
        Affirmative = Success,

        ContainsErrors = 1,
        Error = ContainsErrors,
        Failed = ContainsErrors,
        Failure = ContainsErrors,
        ApplicationError = ContainsErrors,
        Fault = ContainsErrors,
        Exception = ContainsErrors,

        Warning = 2,
        Message = 3
    }
}
