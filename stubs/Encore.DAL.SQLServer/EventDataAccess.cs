// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): records published events in the
// in-memory database's published-events table.
using System;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Data access of published events.
    /// </summary>
    public class EventDataAccess
    {
        /// <summary>Records the event with the time it was published.</summary>
        public void InsertEvent(object publishedEvent)
        {
            Database.Current.PublishedEvents.Add(new Database.PublishedEventRow { Event = publishedEvent, PublishedAt = DateTime.UtcNow });
        }
    }
}
