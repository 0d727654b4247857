using BWC.In.Car.GPIO;

namespace BWC.In.Car.Common;

public static class GPIOPins
{
    /// <summary>
    /// Input pins that can be used as DI1-8
    /// </summary>
    public static PinMap[] InputPins = new PinMap[] {
        PinMap.Pin3,
        PinMap.Pin5,
        PinMap.Pin7,
        PinMap.Pin9,
        PinMap.Pin11,
        PinMap.Pin13,
        PinMap.Pin15,
        PinMap.Pin17,
    };

    /// <summary>
    /// Output pins that can be used as DO1-8
    /// </summary>
    public static PinMap[] OutputPins = new PinMap[] {
        PinMap.Pin4,
        PinMap.Pin6,
        PinMap.Pin8,
        PinMap.Pin10,
        PinMap.Pin12,
        PinMap.Pin14,
        PinMap.Pin16,
        PinMap.Pin18,
    };
}
