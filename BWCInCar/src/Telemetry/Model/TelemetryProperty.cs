/*
 * Internal names for telemetry properties: error details, context, versions and user id.
 */
namespace BWC.In.Car.Telemetry.Model
{
    enum TelemetryProperty
    {
        StackTrace,
        ErrorMessage,
        ErrorCount,
        LogContext,
        DeploymentEnvironment,
        AcsVersion,
        ComponentVersion,
        UserId
    }
}
