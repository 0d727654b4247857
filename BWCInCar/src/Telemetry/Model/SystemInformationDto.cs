/*
 * Holds the server display version parsed from the system-information response, later stored as
 * the ACS version.
 */
namespace BWC.In.Car.Telemetry.Model
{
    public class SystemInformationDto
    {
        public SystemInformationDto(string serverDisplayVersion)
        {
            this.ServerDisplayVersion = serverDisplayVersion;
        }

        public string ServerDisplayVersion { get; }
    }
}
