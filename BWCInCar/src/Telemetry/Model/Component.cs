/*
 * Immutable id and version of one plugin, read from the server's plugin list.
 */
namespace BWC.In.Car.Telemetry.Model
{
    public class Component
    {
        public Component(string id, string version)
        {
            this.Id = id;
            this.Version = version;
        }

        public string Id { get; }
        public string Version { get; }
    }
}
