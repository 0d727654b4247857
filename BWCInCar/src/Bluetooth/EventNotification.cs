/*
 * Lists the Bluetooth event notification kinds: greetings, recording states, zones, offload and
 * pairing chances, and assignment requests.
 */
namespace BWC.In.Car.Bluetooth
{
    public enum EventNotification
    {
        Hello,
        LightBarActive,
        RecordingStarted,
        Alarm,
        OffloadOpportunity,
        PairingOpportunity,
        GUIOpened,
        GUIClosed,
        RecordingZone,
        PrivacyZone,
        BWCAssignRequest,
        EventOccurred
    }
}
