namespace Encore.DataContainers.People
{
    public class UserPersonProfile
    {
    }
}
