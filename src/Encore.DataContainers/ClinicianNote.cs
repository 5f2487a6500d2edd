namespace Encore.DataContainers
{
    public class ClinicianNote
    {
    }
}
