namespace Encore.DataContainers.People
{
    public class ClinicalUser
    {
    }
}
