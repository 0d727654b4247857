using BWC.In.Car.GPIO;
using BWC.In.Car.Models;

namespace BWC.In.Car.Action
{
    public interface IActionControl
    {
        /// <summary>
        /// Will run the given action
        /// </summary>
        Task RunAsync(GPIOActionModel action, bool pinState, CancellationToken ct);

        /// <summary>
        /// Will start an action by its port id
        /// </summary>
        Task RunActionByPinAsync(PinMap updatedPin, bool pinState, CancellationToken ct);

        /// <summary>
        /// Will start an action by its string Id
        /// </summary>
        Task StartOutputActionAsync(string actionId, CancellationToken ct);

        /// <summary>
        /// Needs to know what is updated
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        Task UpdateAction(MessageEventData messageEventData, CancellationToken ct);
    }

    public interface IActionMessageEventService
    {
        void AddTriggerEvent(MessageEventData messageEventData);

        bool AnyEventsToProcess();

        IEnumerable<MessageEventData> GetAllTriggeredEvents();
    }
}
