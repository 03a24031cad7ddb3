/*
 * Prism event-aggregator message type whose subscribers receive one string payload.
 */
using Prism.Events;

namespace Thorlabs.Device.Shared.Common
{
    public class StatusBarUpdateEvent : PubSubEvent<string>
    {
    }
}
