namespace Encore.DataContainers
{
    public class ComplianceVICInteractionData
    {
    }
}
