// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): the site-wide system message and
// its acknowledgements, on the SystemMessages and SystemMessageAcks tables of the in-memory database.
using System;
using System.Linq;
using Encore.DAL.Interface.Notifications;
using Encore.DataContainers;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// The one system message, and which users acknowledged it.
    /// </summary>
    public class SystemMessagesDataAccess : ISystemMessagesDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        private static Database.SystemMessageRow Current()
        {
            return Db.SystemMessages.FirstOrDefault();
        }

        /// <summary>The message and its period; with no message, an empty text and no dates.</summary>
        public SystemMessageData GetSystemMessage()
        {
            Database.SystemMessageRow row = Current();
            return row == null
                ? new SystemMessageData { Message = string.Empty }
                : new SystemMessageData { Message = row.Message, StartDate = row.StartDate, EndDate = row.EndDate };
        }

        /// <summary>Replaces the message (and so every acknowledgement) with this one.</summary>
        public void CreateSystemMessage(SystemMessageData sysMsg)
        {
            DeleteSystemMessage();
            Db.SystemMessages.Add(new Database.SystemMessageRow
            {
                Id = Db.NextIdentity("SystemMessages"), Message = sysMsg.Message, StartDate = sysMsg.StartDate, EndDate = sysMsg.EndDate
            });
        }

        public void DeleteSystemMessage()
        {
            Db.SystemMessages.Clear();
            Db.SystemMessageAcks.Clear();
        }

        /// <summary>The message text while its period runs and the user has not acknowledged it; else an empty string.</summary>
        public string GetSystemMessage(int userId)
        {
            Database.SystemMessageRow row = Current();
            DateTime now = DateTime.Now;
            if (row == null || now < row.StartDate || now > row.EndDate
                || Db.SystemMessageAcks.Any(a => a.MessageId == row.Id && a.UserId == userId))
            {
                return string.Empty;
            }
            return row.Message;
        }

        /// <summary>Marks the current message read by the user; nothing when there is no message.</summary>
        public void AckSystemMessage(int userId)
        {
            Database.SystemMessageRow row = Current();
            if (row != null && !Db.SystemMessageAcks.Any(a => a.MessageId == row.Id && a.UserId == userId))
            {
                Db.SystemMessageAcks.Add(new Database.SystemMessageAckRow { MessageId = row.Id, UserId = userId });
            }
        }
    }
}
