namespace Encore.EDI.DataContainers
{
    /// <summary>
    /// The state of a patient's EDI job; the values are the integers the data tier stores.
    /// </summary>
    public enum EDIJobStatus
    {
        Unspecified = 0,
        Active = 1,
        Completed = 2,
        EncryptionError = 3,
        Error = 4,
        ImportError = 5,
        ManualCSVExportError = 6,
        Pending = 7,
        Ready = 8,
        Running = 9,
        Suspending = 10,
        Suspended = 11
    }
}
