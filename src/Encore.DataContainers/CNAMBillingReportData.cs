namespace Encore.DataContainers
{
    public class CNAMBillingReportData
    {
    }
}
