/*
 * Names the kinds of message events, from a refresh to pin changes.
 */
namespace BWC.In.Car.Action
{
    public enum MessageEventType
    {
        Refresh,
        GPIOBoardIsConnected,
        PinHasChangedState,
        PinHasUpdated,
    }
}
