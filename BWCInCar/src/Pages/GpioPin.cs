/*
 * Immutable record for one header pin: number, direction, state slot, map entry and display label.
 */
using BWC.In.Car.GPIO;

namespace BWC.In.Car.Pages
{
    public record GpioPin(int Number, PinTypes Type, int StateIndex, PinMap Identifier, string Label);
}
