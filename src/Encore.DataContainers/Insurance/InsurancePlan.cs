namespace Encore.DataContainers.Insurance
{
    public class InsurancePlan
    {
    }
}
