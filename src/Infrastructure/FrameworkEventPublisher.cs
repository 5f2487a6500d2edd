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
            new EventDataAccess().InsertEvent(publishedEvent);
        }
    }
}
