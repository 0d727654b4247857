// Stand-in for the maker's own Axis.Core library, which is not served: only the member that
// TelemetryService reads. It holds the log context text of the current async flow.
namespace Axis.Core.Logging.Loggers
{
    public static class StackedLogContext
    {
        private static readonly AsyncLocal<string> currentText = new AsyncLocal<string>();

        public static string CurrentText
        {
            get => currentText.Value;
            set => currentText.Value = value;
        }
    }
}
