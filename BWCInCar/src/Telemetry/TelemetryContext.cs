/*
 * Holds fixed telemetry settings for one instance. The instrumentation key and agent strings come
 * from constants, the user id from the passed configuration and the OS string from the runtime.
 * Message limiting is always on, at 150 messages per one-minute span. Custom properties start
 * empty and stay mutable through the dictionary.
 */
using Axis.Telemetry;
using BWC.In.Car.Common;
using BWC.In.Car.ComponentConfiguration.Model;

namespace BWC.In.Car.Telemetry
{
    /// <inheritdoc />
    public class TelemetryContext : ITelemetryContext
    {
        /// <inheritdoc />
        public TelemetryContext(Configuration configuration)
        {
            InstrumentationKey = StringConstants.BvpInsightsInstrumentationKey;
            // A new GUID per construction gives each instance its own session, so events sent
            // through one shared instance stay in one session.
            SessionId = Guid.NewGuid().ToString();
            UserId = configuration.TelemetryUserId;
            UserAgent = StringConstants.UserAgent;
            ProductVersion = StringConstants.UserAgent;
            OperatingSystem = Environment.OSVersion.VersionString;
        }

        /// <inheritdoc />
        public string InstrumentationKey { get; }

        /// <inheritdoc />
        public string UserId { get; }

        /// <inheritdoc />
        public string SessionId { get; }

        /// <inheritdoc />
        public string UserAgent { get; }

        /// <inheritdoc />
        public string ProductVersion { get; }

        /// <inheritdoc />
        public string OperatingSystem { get; }

        /// <inheritdoc />
        public bool MessageLimiterActive => true;

        /// <inheritdoc />
        public int MessageLimiterMaxMessages => 150;

        /// <inheritdoc />
        public TimeSpan MessageLimiterOvertimeSpan => TimeSpan.FromMinutes(1);

        /// <inheritdoc />
        public IDictionary<string, string> CustomProperties { get; } = new Dictionary<string, string>();

        /// <inheritdoc />
        public IExtendedTelemetryProcessor[] GetCustomExtendedTelemetryProcessor()
        {
            return null;
        }
    }
}
