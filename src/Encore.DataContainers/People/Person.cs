namespace Encore.DataContainers.People
{
    public class Person
    {
    }
}
