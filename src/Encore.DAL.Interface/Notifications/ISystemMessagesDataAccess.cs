using Encore.DataContainers;

namespace Encore.DAL.Interface.Notifications
{
    /// <summary>
    /// Data access for the one site-wide system message and each user's acknowledgement of it.
    /// </summary>
    public interface ISystemMessagesDataAccess
    {
        SystemMessageData GetSystemMessage();

        /// <summary>Replaces the current message; every user has it unread again.</summary>
        void CreateSystemMessage(SystemMessageData sysMsg);

        void DeleteSystemMessage();

        /// <summary>The message text for the user while it is current and not acknowledged by the user, else an empty string.</summary>
        string GetSystemMessage(int userId);

        void AckSystemMessage(int userId);
    }
}
