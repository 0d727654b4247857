/*
 * Stored action linking an id and a name to a GPIO pin, a pin direction type, the system flag and
 * the ExecuteOnDeactivate flag.
 */
using BWC.In.Car.GPIO;
using BWC.In.Car.Common;

namespace BWC.In.Car.Models
{
    public class GPIOActionModel
    {
        public string ActionId { get; set; }
        public string ActionName { get; set; }
        public PinMap GIPOPin { get; set; }
        public bool ActionSystem { get; set; }
        public PinTypes DirectionTypes { get; set; }
        public bool ExecuteOnDeactivate { get; set; }
    }
}
