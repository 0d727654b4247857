/*
 * Per-key occurrence count and collected messages, which are joined with newlines when sent.
 */
using System.Collections.Generic;

namespace BWC.In.Car.Telemetry.Model
{
    public class TelemetryExceptionInfo
    {
        public int Count { get; set; }

        public List<string> Messages { get; set; } = new List<string>();
    }

}
