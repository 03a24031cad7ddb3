/*
 * Prism event-aggregator message type whose subscribers receive one bool payload.
 */
using Prism.Events;

namespace Thorlabs.Device.Shared.Common
{
    public class InitChartEvent : PubSubEvent<bool>
    {
    }
}
