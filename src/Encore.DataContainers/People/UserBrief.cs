namespace Encore.DataContainers.People
{
    public class UserBrief
    {
    }
}
