/*
 * Gathers the fixed values the component shares: registry keys, file and log names, server API
 * routes, telemetry labels, page ids, environment switches and the local endpoint. The storage
 * paths form a chain: ComponentDataPath feeds the Logs and Data folders, which feed the log and
 * database file paths. Expression-bodied properties recompute on every read. Plain static fields
 * can be reassigned at run time, and any property built from them follows the change.
 */
#nullable disable

using BWC.In.Car.ComponentConfiguration;
using System;
using System.IO;

namespace BWC.In.Car.Common
{
    /// <summary>
    /// String constants
    /// </summary>
    public static class StringConstants
    {
        /// <summary>
        /// Unlike the other members, this is a const, so its value is copied into callers at
        /// compile time. The registry properties below repeat this prefix instead of building on
        /// it.
        /// </summary>
        public const string RegistryBaseAddress = @"Software\Axis Communications\AXIS Camera Station Server";
        public const string AxisOnLogicNativeDLL = "AxisOnLogicGPIO.dll";
        /// <summary>
        /// RegistryComponentAddress and LogDataFilePath read this field on every access, so
        /// reassigning it moves both the registry key and the log path.
        /// </summary>
        public static string PluginId = "axis_eventbridgeforonlogic";
        public static string UserAgent = "AXIS Event Bridge for OnLogic";
        public static string BvpInsightsInstrumentationKey = "<instrumentation-key>";

        public static string AcsDeviceIdHeader => "Acs-Device-Id";

        public static string RegistryComponentAddress => $@"Software\Axis Communications\AXIS Camera Station Server\Plugins\{PluginId}";

        public static string RegistryProtectedAddress => @"Software\Axis Communications\AXIS Camera Station Server\Protected";

        public static string ComponentDbName => @"InCar.db";

        /// <summary>
        /// Resolved against the process's current working directory at read time.
        /// DatabaseProductionString instead places the file under ComponentDataPath.
        /// </summary>
        public static string CurrentDirectoryDb => $"Data Source={Path.Combine(Directory.GetCurrentDirectory(), ComponentDbName)}";

        public static string DatabaseProductionString => $"Data Source={DatabaseDataFilePath}";

        /// <summary>
        /// Each read calls LogFileSystemHelper.GetComponentDataPath(), so every path derived below
        /// repeats that call.
        /// </summary>
        public static string ComponentDataPath => LogFileSystemHelper.GetComponentDataPath();
        public static string LogDataPath => Path.Combine(ComponentDataPath, "Logs");
        /// <summary>
        /// This path ends in the plugin id with no extension. DebugLog and FatalLog below are
        /// suffixes that begin with a dot and hold no folder part.
        /// </summary>
        public static string LogDataFilePath => Path.Combine(LogDataPath, PluginId);
        public static string DatabaseDataPath => Path.Combine(ComponentDataPath, "Data");
        public static string DatabaseDataFilePath => Path.Combine(DatabaseDataPath, ComponentDbName);
        public static string ComponentDataPathFile => @"ComponentDataPath.txt";
        public static string NoTelemetryErrors = "No errors.";
        public static string AxisCompanyName = "Axis Communications";
        public static string ApplicationName = "AXIS Event Bridge for OnLogic";

        public static string TelemetryCategory = "AXIS Event Bridge for OnLogic";
        public static string TelemetryUserId = "Telemetry.UserId";
        public static string TelemetryErrorCategory = "EventBridgeForOnLogicErrors";
        public static string DebugLog => ".debugLog.log";
        public static string FatalLog => ".FATAL.log";
        public static string LogsDirectoryName = "Logs";
        public static string CriticalExceptionTag = "Critical exception.";
        public static string AddAuditLogEntryUrl => "AuditLogFacade/AddAuditEntry";
        public static string AddBookmarkUrl = "BookmarkFacade/AddBookmark";
        /// <summary>
        /// Seven 'f' digits give 100-nanosecond resolution, the full precision of a DateTime tick,
        /// on a 24-hour clock.
        /// </summary>
        public static string AuditLogDateFormat => "yyyy-MM-dd HH:mm:ss.fffffff";
        public static string StopRecordingUrl = "RecordingControlFacade/StopRecording";
        public static string StartRecordingUrl = "RecordingControlFacade/StartRecording";
        public static string GetCamerasUrl = "CameraFacade/GetCameras";
        public static string GetServerTelemetrySettings = "TelemetryFacade/GetServerTelemetrySettings";
        public static string GetSystemInformation = "SystemFacade/GetSystem";
        public static string GetPlugins = "PluginFacade/GetPlugins";
        public static string GetAcsApiVersionUrl = "VersionFacade/GetApiVersion";
        public static string ConfigurationPermission => "ManageSystem";
        public static string ConfigurationPageType => "ConfigurationItem";
        public static string ProductionStatus => "Preview";
        /// <summary>
        /// Guid.Parse runs on each read but always yields an equal value.
        /// </summary>
        public static Guid CamerasPageId => Guid.Parse("64c857ce-a8fa-4366-958e-d0461ca0c658");
        public static Guid SettingsPageId => Guid.Parse("3010a53d-68f3-4822-ae8d-e9d284ca10d8");
        public static string HelpTopicId => "EventBridgeForOnLogic";
        public static string CamerasPageName => "";
        public static string SettingsPageName => "settings";
        public static string EventBridgeForOnLogicServiceName = "AXISCameraStationEventBridgeForOnLogicService";
        public static string AcsServiceName = "AXIS Camera Station";
        public static int LocalPort => 62482;
        public static string LocalWebIp => string.Format($"https://127.0.0.1:{LocalPort}");

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so "development" or an unset variable
        /// gives false.
        /// </summary>
        public static bool IsDev => Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") == "Development";

        /// <summary>
        /// An unset or unparseable variable makes TryParse fail, which gives false. Values such as
        /// "true" or "TRUE" give true.
        /// </summary>
        public static bool IsVirtualPinStateManipulationAllowed => bool.TryParse(Environment.GetEnvironmentVariable("ALLOW_VIRTUAL_PIN_STATE_MANIPULATION"), out var allowBackdoor) && allowBackdoor;

        public static string WebPageFacadeListPath => @"WebPageFacade/GetWebPageList";
        public static string WebPageFacadeAddPath => @"WebPageFacade/AddWebPage";
        public static string SystemUUIDInvalidMessage => @"Text is not a valid System UUID.";
        /// <summary>
        /// The string has no $ prefix, so the braces around PropertyName stay literal text.
        /// </summary>
        public static string ActionNameAlreadyExistsMessage => "'{PropertyName}' already exist.";
        public static string NoWhiteSpaceBeforeOrAfterAllowedMessage => @"Leading or trailing whitespaces are not allowed.";
        public static string GenerateConfigurationSheetContent => @"generateConfigurationSheetContent";

        /// <summary>
        /// This holds the name of an environment variable, not a file path.
        /// </summary>
        public static string ConfigSheetFilePathEnvironmentVariable => @"ACS_CONFIGURATION_SHEET_CONTENT_FILE_PATH";
    }
}
