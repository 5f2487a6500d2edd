namespace Encore.EDI.DataContainers
{
    public enum EDIJobStatus
    {
        Active,
        Completed,
        EncryptionError,
        Error,
        ImportError,
        ManualCSVExportError,
        Pending,
        Ready,
        Running,
        Suspended,
        Suspending,
        Unspecified
    }
}
