using System.Reflection;
using BWC.In.Car.Common;

namespace BWC.In.Car.ComponentConfiguration;

/// <summary>
/// Logic to Get File System path
/// </summary>
internal class LogFileSystemHelper
{
    /// <summary>
    /// Get Component Data Path depending upon the condition
    /// </summary>
    /// <returns></returns>
    internal static string GetComponentDataPath()
    {
        var componentPath = Assembly.GetExecutingAssembly().Location;
        var directory = Path.GetDirectoryName(componentPath);
        var fallbackPath = GetFallBackPath();

        // Check if the directory exists
        if (!Directory.Exists(directory))
        {
            return fallbackPath;
        }

        // Combine the directory with the file name
        var filePath = Path.Combine(directory, StringConstants.ComponentDataPathFile);

        // Check if the file exists and has content
        if (!File.Exists(filePath))
        {
            return fallbackPath; // Return the default path if file is missing
        }

        // Read the first line
        var firstLine = File.ReadLines(filePath).FirstOrDefault();

        return string.IsNullOrEmpty(firstLine)
            ? fallbackPath // Return fallback if file is empty
            : firstLine;
    }

    /// <summary>
    /// Get FallBackPath incase Component DataPath.txt file not found.
    /// </summary>
    /// <returns></returns>
    private static string GetFallBackPath()
    {
        var applicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var acsCompanyPath = Path.Combine(applicationDataPath, StringConstants.AxisCompanyName);
        var applicationPath = Path.Combine(acsCompanyPath, StringConstants.ApplicationName);
        return applicationPath;
    }
}
