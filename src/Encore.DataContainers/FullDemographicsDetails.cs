namespace Encore.DataContainers
{
    public class FullDemographicsDetails
    {
    }
}
