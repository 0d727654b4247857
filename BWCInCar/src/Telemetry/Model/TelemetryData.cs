/*
 * Recorded exceptions grouped by a string key, which the sender reports as the stack trace. The
 * collection starts empty.
 */
using System.Collections.Generic;

namespace BWC.In.Car.Telemetry.Model
{
    public class TelemetryData
    {
        public TelemetryData()
        {
            this.Exceptions = new Dictionary<string, TelemetryExceptionInfo>();
        }

        public Dictionary<string, TelemetryExceptionInfo> Exceptions { get; set; }
    }
}
