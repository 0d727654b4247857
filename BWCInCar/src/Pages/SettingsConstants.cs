/*
 * Fixed tables of the eight input and eight output pins offered in settings. Inputs use the odd
 * header numbers 3 to 17 and outputs the even numbers 4 to 18, each with a matching PinMap entry.
 */
using System.Collections.Generic;
using BWC.In.Car.GPIO;

namespace BWC.In.Car.Pages
{
    public static class SettingsConstants
    {
        /// <summary>
        /// StateIndex runs 0 to 7 here and matches the label digit and list position, e.g. pin 9 is
        /// StateIndex 3 and "In 3".
        /// </summary>
        public static readonly List<GpioPin> InputPins = new List<GpioPin>
        {
            new GpioPin(3, PinTypes.Input, 0, PinMap.Pin3, "In 0"),
            new GpioPin(5, PinTypes.Input, 1, PinMap.Pin5, "In 1"),
            new GpioPin(7, PinTypes.Input, 2, PinMap.Pin7, "In 2"),
            new GpioPin(9, PinTypes.Input, 3, PinMap.Pin9, "In 3"),
            new GpioPin(11, PinTypes.Input, 4, PinMap.Pin11, "In 4"),
            new GpioPin(13, PinTypes.Input, 5, PinMap.Pin13, "In 5"),
            new GpioPin(15, PinTypes.Input, 6, PinMap.Pin15, "In 6"),
            new GpioPin(17, PinTypes.Input, 7, PinMap.Pin17, "In 7")
        };
        /// <summary>
        /// Outputs continue StateIndex at 8 to 15, so the two lists share one 0 to 15 index space
        /// with no overlap, while labels restart at zero. For example, pin 18 has StateIndex 15 and
        /// label "Out 7", so the label digit is StateIndex minus 8.
        /// </summary>
        public static readonly List<GpioPin> OutputPins = new List<GpioPin>
        {
            new GpioPin(4, PinTypes.Output, 8, PinMap.Pin4, "Out 0"),
            new GpioPin(6, PinTypes.Output, 9, PinMap.Pin6, "Out 1"),
            new GpioPin(8, PinTypes.Output, 10, PinMap.Pin8, "Out 2"),
            new GpioPin(10, PinTypes.Output, 11, PinMap.Pin10, "Out 3"),
            new GpioPin(12, PinTypes.Output, 12, PinMap.Pin12, "Out 4"),
            new GpioPin(14, PinTypes.Output, 13, PinMap.Pin14, "Out 5"),
            new GpioPin(16, PinTypes.Output, 14, PinMap.Pin16, "Out 6"),
            new GpioPin(18, PinTypes.Output, 15, PinMap.Pin18, "Out 7")
        };
    }
}
