/*
 * Maps pins to slots in a shared 16-entry state array, with input pins first and output pins after
 * them, and reads a pin's state from that array.
 */
using BWC.In.Car.Common;
using System;
using BWC.In.Car.Models;

namespace BWC.In.Car.GPIO
{
    public class GPIOMonitor
    {
        /// <summary>
        /// Static, so every GPIOMonitor instance reads and writes the same array.
        /// </summary>
        private static bool[] _portStates = new bool[16];

        public bool[] PortStates => _portStates;

        // Description: Gets the index in PortStates that represents the current state of the given pin.
        public static bool TryGetPortIndex(PinMap pin, out int portIndex)
        {
            portIndex = Array.IndexOf(GPIOPins.InputPins, pin);

            if (portIndex >= 0)
                return true;

            var outputIndex = Array.IndexOf(GPIOPins.OutputPins, pin);

            if (outputIndex >= 0)
            {
                // For example, with 8 input pins, the output at OutputPins index 2 lands in slot
                // 10.
                portIndex = GPIOPins.InputPins.Length + outputIndex;
                return true;
            }

            portIndex = -1;

            return false;
        }

        public static bool TryGetPinState(PinMap pin, out bool gpioState)
        {
            if(TryGetPortIndex(pin, out var portIndex))
            {
                gpioState = _portStates[portIndex];

                return true;
            }

            // A pin in neither list yields false for both the state and the return value.
            gpioState = false;

            return false;
        }
    }
}
