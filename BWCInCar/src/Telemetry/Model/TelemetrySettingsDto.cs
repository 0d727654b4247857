/*
 * Server telemetry settings parsed from JSON, with Newtonsoft matching constructor parameter names
 * to JSON properties. The share flag decides whether sending is allowed. The user id and
 * deployment environment are copied into the configuration.
 */
namespace BWC.In.Car.Telemetry.Model
{
    public class TelemetrySettingsDto
    {
        public TelemetrySettingsDto(bool mayShareAnonymousData, string sessionId, string userId, string deploymentEnvironment)
        {
            this.MayShareAnonymousData = mayShareAnonymousData;
            this.SessionId = sessionId;
            this.UserId = userId;
            this.DeploymentEnvironment = deploymentEnvironment;
        }

        public bool MayShareAnonymousData { get; }

        public string SessionId { get; }

        public string UserId { get; }

        public string DeploymentEnvironment { get; }
    }
}
