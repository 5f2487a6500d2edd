namespace Encore.DataContainers.People
{
    public class Physician
    {
    }
}
