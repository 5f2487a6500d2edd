namespace Encore.DataContainers.UserFields
{
    public class UserDefinedFieldsInfo
    {
    }
}
