namespace Encore.DataContainers
{
    public class CrossPatientVIC90Details
    {
    }
}
