// Result codes and export states of the Viewer API (contract IViewerService), written from their users:
// InternalHandler, ErrorHandler, ViewerService, ExtractVideo/ExtractVideoProgress. Values travel as int / by name.
namespace ViewerAPI
{
    /// <summary>0 is success; every failure is negative (ErrorHandler returns -5 and -6 itself).</summary>
    public enum ErrorCode
    {
        NoError = 0,
        InvalidCommand = -1,
        FailInternal = -2,
        FailPermissionDenied = -3,
        OperationNotAllowedDueToModalDialog = -4,
        TargetMainWindowNotFound = -5,
        TargetTabNotFound = -6,
        TargetVideoWindowNotFound = -7,
        FailNotFound = -8,
        FailNotAvailableInfo = -9,
        FailVideoWindowLicense = -10,
        NotSupportedInDynamicLayout = -11,
        NotSupportedInALayoutMode = -12
    }

    /// <summary>State of a MOV export (SaveRecordedVideo) as CheckMovFile reports it.</summary>
    public enum MovFileStatus
    {
        Preparing,
        DONE,
        CLICKED,
        NOK
    }
}
