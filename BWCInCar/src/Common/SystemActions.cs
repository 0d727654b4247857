/*
 * Holds the string ids of built-in system actions. These include starting, stopping and
 * bookmarking recordings, the recording LED, and shutting down or restarting the PC.
 */
namespace BWC.In.Car.Common
{
    public static class SystemActions
    {
        public const string startBodyWornCameras = "startBodyWornCameras";
        public const string componentIsReady = "componentIsReady";

        /// <summary>
        /// From here on every id value is all lowercase, unlike the two above, so a case-sensitive
        /// compare must use this casing.
        /// </summary>
        public const string startRecordingAllCameras = "startrecordingallcameras";
        /// <summary>
        /// The vehicle camera values use an acs wording, so match on the value, not the constant's
        /// name.
        /// </summary>
        public const string startRecordingVehicleCameras = "startrecordingacscameras";
        public const string stopRecordingVehicleCameras = "stoprecordingacscameras";
        public const string stopRecordingVehicleCamerasOnIgnitionOff = "stoprecordingacscamerasonignitionoff";
        public const string shutdownPC = "shutdownpc";
        public const string restartPC = "restartpc";
        public const string bookmarkAllCameras = "bookmarkallcameras";
        public const string recordingLED = "recordingled";
        public const string startStopRecording = "startstoprecording";
    }
}
