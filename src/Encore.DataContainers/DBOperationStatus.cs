namespace Encore.DataContainers
{
    public enum DBOperationStatus
    {

    }
}
