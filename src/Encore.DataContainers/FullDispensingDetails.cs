namespace Encore.DataContainers
{
    public class FullDispensingDetails
    {
    }
}
