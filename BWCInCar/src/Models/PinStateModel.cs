/*
 * Value type pairing a port number with a boolean state.
 */
namespace BWC.In.Car.Models
{
    public struct PinStateModel
    {
        public int port;
        public bool state;
    }
}
