/*
 * The application's events (Prism CAL events, handed out by ServiceFactory.Events).
 * PublishAndForget publishes like Publish but only logs what a subscriber throws, so the publisher
 * goes on whatever a subscriber does.
 */
using System;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Agilent.CyvaVik.UI.Infrastructure.Events
{
    public class Event<TPayload> : CompositePresentationEvent<TPayload>
    {
        public void PublishAndForget(TPayload payload)
        {
            try
            {
                Publish(payload);
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("{0} subscriber failed", GetType().Name), exception);
            }
        }
    }
}
