namespace Encore.DAL.Interface.Notifications
{
    public interface ISystemMessagesDataAccess
    {
    }
}
