/*
 * Implemented by TelemetryService, which refreshes telemetry settings and versions from the server
 * and sends collected exceptions as telemetry events.
 */
using Axis.Telemetry;
using Microsoft.Extensions.Logging;
using BWC.In.Car.ComponentConfiguration;
using BWC.In.Car.Communication;
using BWC.In.Car.Telemetry.Model;
using System.Resources;
using BWC.In.Car.Common;
using Newtonsoft.Json;

namespace BWC.In.Car.Telemetry
{
    public interface ITelemetryService : IDisposable
    {
        Task UpdateTelemetryConfigAsync(CancellationToken ct);

        Task SendTelemetryEventsAndExceptions(CancellationToken ct);
    }
}
