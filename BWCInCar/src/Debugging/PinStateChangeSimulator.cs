/*
 * Raises OnSimulatePinStateChanged with a pin state supplied by the caller, so subscribers can
 * handle a pin change without any board input.
 */
using BWC.In.Car.Models;
using System;

namespace BWC.In.Car.Debugging
{
    public class PinStateChangeSimulator
    {
        public event EventHandler<PinStateModel> OnSimulatePinStateChanged;

        public void SimulatePinStateChange(PinStateModel pinStateModel)
        {
            OnSimulatePinStateChanged?.Invoke(this, pinStateModel);
        }
    }
}
