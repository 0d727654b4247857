/*
 * Points log4net's debug and fatal log files at paths built from the running executable's name,
 * then loads the XML logging configuration. ConfigureAndGetConfigFilePath sets two global
 * properties before calling XmlConfigurator.Configure, and returns the App.config path beside the
 * application. The log folder comes from the first line of a data-path file next to the
 * application when that line exists and is non-empty. Otherwise it is a folder under common
 * application data.
 */
using BWC.In.Car.Common;
using log4net;
using log4net.Config;
using System.Diagnostics;

namespace BWC.In.Car.ComponentConfiguration;

/// <summary>
/// Logging Configuration
/// </summary>
internal class LoggingConfiguration
{
    /// <summary>
    /// Configure log4net.Config
    /// </summary>
    /// <returns>config File Path</returns>
    internal string ConfigureAndGetConfigFilePath()
    {
        // These properties are set before Configure so they already hold values when the
        // configuration is read.
        GlobalContext.Properties["DebugLogFileName"] = GetLogFileNameAndPath("debugLog");
        GlobalContext.Properties["FatalLogFileName"] = GetLogFileNameAndPath("fatalLog");
        XmlConfigurator.Configure();
        return GetConfigFilePath();
    }

    private string GetConfigFilePath()
    {
        // AppContext.BaseDirectory ends with a separator, so GetDirectoryName strips only that
        // separator: C:\App\ becomes C:\App.
        var directoryPath = Path.GetDirectoryName(AppContext.BaseDirectory) ?? string.Empty;
        return Path.Combine(directoryPath, "App.config");
    }

    private string GetLogFileNameAndPath(string logType)
    {
        var logFilePath = GetLogFilePath();
        // The suffix is appended to the full exe file name. For App.exe the debug log is <logs
        // folder>\App.exe.log, and any other type gives App.exe.FATAL.log.
        var filePath = logType switch
        {
            "debugLog" => $"{logFilePath}.log",
            _ => $"{logFilePath}.FATAL.log",
        };
        return filePath;
    }

    /// <summary>
    /// Get Exe name from this logic
    /// </summary>
    /// <param name="withExtension">true to include the extension</param>
    /// <returns></returns>
    private string GetExeName(bool withExtension)
    {
        // Only file name with extension
        if (withExtension)
        {
            return Path.GetFileName(Process.GetCurrentProcess().MainModule?.FileName);
        }
        //remove path and extension
        return Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule?.FileName);
    }

    private string GetLogFilePath()
    {
        var basePath = AppContext.BaseDirectory;
        var currentComponentPath = Path.GetDirectoryName(basePath);
        // Check if the directory exists
        if (Directory.Exists(currentComponentPath))
        {
            // Combine the directory with the file name
            var filePath = Path.Combine(currentComponentPath, StringConstants.ComponentDataPathFile);

            // Check if the file exists and has content
            if (File.Exists(filePath))
            {
                var firstLine = File.ReadLines(filePath).FirstOrDefault();
                if (!string.IsNullOrEmpty(firstLine))
                {
                    // The first line of the file becomes the root, giving <first line>\<logs
                    // folder>\<exe name with extension>.
                    var logFilePathFromTextFile = Path.Combine(firstLine, StringConstants.LogsDirectoryName,
                        GetExeName(true));
                    return logFilePathFromTextFile;
                }
            }
        }

        // Used when the directory, the file or its first line is missing or empty: common
        // application data, then the company, application and logs folders.
        var applicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var acsCompanyPath = Path.Combine(applicationDataPath, StringConstants.AxisCompanyName);
        var applicationPath = Path.Combine(acsCompanyPath, StringConstants.ApplicationName);
        var logPath = Path.Combine(applicationPath, StringConstants.LogsDirectoryName);
        var logFilePath = Path.Combine(logPath, GetExeName(true));
        return logFilePath;
    }

}
