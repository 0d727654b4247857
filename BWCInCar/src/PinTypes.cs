/*
 * Tells a pin used as input from one used as output.
 */
namespace BWC.In.Car
{
    public enum PinTypes
    {
        Input,
        Output
    }
}
