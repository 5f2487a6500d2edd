namespace Encore.DataContainers
{
    public class ComplianceVIC90InteractionData
    {
    }
}
