/*
 * Tallies errors in TelemetryData.Exceptions keyed by stack trace, keeping each trace's distinct
 * messages and a count of all calls.
 */
using BWC.In.Car.Telemetry.Model;

namespace BWC.In.Car.Telemetry;

/// <summary>
/// extension methods for telemetry data
/// </summary>
internal static class TelemetryDataExtensions
{
    /// <summary>
    /// Add or update telemetry errors.
    /// </summary>
    /// <param name="telemetryData"></param>
    /// <param name="errorMessage"></param>
    /// <param name="stackTrace"></param>
    public static void AddOrUpdateTelemetryErrors(this TelemetryData telemetryData, string errorMessage, string stackTrace)
    {
        // The first sighting of a trace creates its entry with count 1. For example, messages "a",
        // "b", "a" on one trace give Messages [a, b] and Count 3.
        if (!telemetryData.Exceptions.ContainsKey(stackTrace))
        {
            telemetryData.Exceptions.Add(stackTrace, new TelemetryExceptionInfo()
            {
                Messages = new List<string> { errorMessage },
                Count = 1,
            });
        }
        else if (!telemetryData.Exceptions[stackTrace].Messages.Contains(errorMessage))
        {
            telemetryData.Exceptions[stackTrace].Messages.Add(errorMessage);
            telemetryData.Exceptions[stackTrace].Count += 1;
        }
        else
        {
            // A repeated message only raises the count, so Messages stays free of duplicates.
            telemetryData.Exceptions[stackTrace].Count += 1;
        }
    }
}
