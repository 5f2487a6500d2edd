namespace Encore.DataContainers.People
{
    public class PersonData
    {
    }
}
