/*
 * Holds MessageEventData items in a thread-safe queue, so producers such as OutputAction can add
 * events while a consumer drains them. MessageEventData is a read-only bundle of event type, pin
 * state, pin and an optional action model.
 */
using System.Collections.Concurrent;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;

namespace BWC.In.Car.Action;

public class ActionMessageEventService : IActionMessageEventService
{
    private readonly ConcurrentQueue<MessageEventData> eventQueue = new ConcurrentQueue<MessageEventData>();

    public void AddTriggerEvent(MessageEventData messageEventData)
    {
        eventQueue.Enqueue(messageEventData);
    }

    public bool AnyEventsToProcess()
    {
        return eventQueue.Count > 0;
    }

    /// <summary>
    /// This is a lazy iterator that removes items only as the caller enumerates them. Stopping
    /// early leaves the remaining events queued, and events added during enumeration are returned
    /// as well.
    /// </summary>
    public IEnumerable<MessageEventData> GetAllTriggeredEvents()
    {
        // The count is checked before each TryDequeue. If another reader takes the item first,
        // TryDequeue fails and the loop simply checks the count again.
        while (eventQueue.Count > 0)
        {
            if (eventQueue.TryDequeue(out var data))
            {
                yield return data;
            }
        }
    }
}

public class MessageEventData
{
    public MessageEventData(
        MessageEventType messageEventType,
        PinStateModel pinStateModel,
        PinMap pinMap,
        GPIOActionModel actionModel = null)
    {
        MessageEventType = messageEventType;
        PinStateModel = pinStateModel;
        PinMap = pinMap;
        ActionModel = actionModel;
    }

    public MessageEventType MessageEventType { get; }
    public PinStateModel PinStateModel { get; }
    public PinMap PinMap { get; }
    public GPIOActionModel ActionModel { get; }
}
