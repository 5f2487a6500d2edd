namespace Encore.DataContainers.People
{
    public class Patient
    {
    }
}
