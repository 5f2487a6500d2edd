namespace Encore.DataContainers
{
    /// <summary>
    /// The kind of a note: a private note, or a clinician note (a ClinicianNote, with a recipient).
    /// </summary>
    public enum NoteType
    {
        PRIVATE,
        CLINICIAN
    }
}
