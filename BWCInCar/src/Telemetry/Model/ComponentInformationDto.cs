/*
 * Holds the plugin list parsed from the server's plugins response; TelemetryService searches it
 * for its own plugin id.
 */
using System.Collections.Generic;

namespace BWC.In.Car.Telemetry.Model
{
    public class ComponentInformationDto
    {
        public ComponentInformationDto(IReadOnlyList<Component> plugins)
        {
            this.Plugins = plugins;
        }

        public IReadOnlyList<Component> Plugins { get; }
    }
}
