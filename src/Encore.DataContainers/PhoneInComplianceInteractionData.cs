namespace Encore.DataContainers
{
    public class PhoneInComplianceInteractionData
    {
    }
}
