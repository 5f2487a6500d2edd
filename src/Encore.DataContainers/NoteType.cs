namespace Encore.DataContainers
{
    public enum NoteType
    {
        CLINICIAN
    }
}
