using System;
using Encore.DAL.Publisher;
using Encore.DAL.SQLServer;

namespace Encore.BL.Infrastructure
{
    /// <summary>
    /// Publishes events through the data tier: each event is recorded in the published-events
    /// table, where subscribers read it.
    /// </summary>
    public class FrameworkEventPublisher : IEventPublisher
    {
        public void Publish(object publishedEvent)
        {
            if (publishedEvent == null)
            {
                throw new System.ArgumentNullException("publishedEvent");
            }
            Database.Current.PublishedEvents.Add(new Database.PublishedEventRow { Event = publishedEvent, PublishedAt = DateTime.UtcNow });
        }
    }
}
