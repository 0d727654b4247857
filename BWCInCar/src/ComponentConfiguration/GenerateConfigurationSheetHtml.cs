/*
 * Builds a static HTML configuration sheet and writes it to the file named by an environment
 * variable. GenerateHtmlAsync opens a DI scope to get local storage and the action repository, and
 * loads the actions once for both the camera and actions tables. It then appends the system and
 * storage tables, in that order, inside nested div elements. Text values pass through
 * WebUtility.HtmlEncode, while the enabled flag, pin, direction and size go in as-is. The returned
 * int serves as the exit code: 0 on success, 1 when the variable is missing, and 1 set before
 * rethrowing a failure.
 */
using System.Data;
using System.Net;
using System.Text;
using BWC.In.Car.Common;
using BWC.In.Car.Database;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components.Forms;
using BWC.In.Car.Models;

namespace BWC.In.Car.ComponentConfiguration;

/// <summary>
/// Generate Configuration Sheet HTML the component by reading data from SQLite database.
/// This reads data directly from SQLite DB without depending on DataStore (Unable to create instance of this type.Take out the Component Configuration from the dependency )
/// </summary>
public static class GenerateConfigurationSheetHtml
{
    /// <summary>
    /// Generate component status HTML on director provided by environment variable
    /// </summary>
    /// <param name="host"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    public static async Task<int> GenerateHtmlAsync(IHost host, CancellationToken ct)
    {
        try
        {
            // The scope and the services resolved from it live until the method returns, so the
            // repository and storage stay usable while the tables are built.
            await using var scope = host.Services.CreateAsyncScope();
            var storage = scope.ServiceProvider.GetRequiredService<IStorageLocal>();
            var actionRepository = scope.ServiceProvider.GetRequiredService<IActionRepository>();
            // Loaded once and shared by the camera table, which maps group ids to names through
            // it, and by the actions table.
            var actions = actionRepository.GetAllActions();
            var configSheetFilePath = Environment.GetEnvironmentVariable(StringConstants.ConfigSheetFilePathEnvironmentVariable);
            // A missing variable returns 1 without setting Environment.ExitCode and without
            // writing any file, even though the actions were already loaded.
            if (configSheetFilePath == null)
            {
                return 1;
            }

            var htmlCode = new StringBuilder("<div>");
            htmlCode.Append("  <div>");
            htmlCode.Append(CreateCameraTable(storage, actions));
            htmlCode.Append("  </div>");
            htmlCode.Append("  <div>");
            htmlCode.Append(CreateActionsTable(actions));
            htmlCode.Append("  </div>");
            htmlCode.Append("  <div>");
            htmlCode.Append(CreateSystemTable(storage));
            htmlCode.Append("  </div>");
            htmlCode.Append("  <div>");
            htmlCode.Append(CreateStorageTable());
            htmlCode.Append("  </div>");
            htmlCode.Append("</div>");

            // File.CreateText replaces any existing file at that path; the writer is flushed and
            // closed when the method exits.
            await using var sw = File.CreateText(configSheetFilePath);
            await sw.WriteAsync(htmlCode.ToString());
            Environment.ExitCode = 0;
        }
        catch (Exception)
        {
            // The exit code is set to 1 and the exception is rethrown, so the caller gets both the
            // failure code and the exception itself.
            Environment.ExitCode = 1;
            throw;
        }
        // Reached only on success, so this returns the 0 just set.
        return Environment.ExitCode;
    }

    private static string CreateCameraTable(IStorageLocal storage, List<GPIOActionModel> actions)
    {
        var htmlCode = new StringBuilder();
        var camera = storage.LoadCameraList();

        //Title
        htmlCode.Append("    <h2>Cameras</h2>");
        htmlCode.Append("    <table><tbody>");
        htmlCode.Append("      <tr>");
        htmlCode.Append("        <th align=\"left\">Camera Name</th>");
        htmlCode.Append("        <th align=\"left\">Camera ID</th>");
        htmlCode.Append("        <th align=\"left\">MAC Address</th>");
        htmlCode.Append("        <th align=\"left\">Enabled</th>");
        htmlCode.Append("        <th align=\"left\">Action Groups</th>");
        htmlCode.Append("      </tr>");

        //Each table row.
        foreach (var model in camera)
        {
            // Only the part before the first underscore is shown as the id: abc_1 displays as abc,
            // and an id with no underscore shows whole.
            var splitByUnderScore = model.CameraId.Split("_");
            htmlCode.Append("      <tr>");
            htmlCode.Append("        <td>" + WebUtility.HtmlEncode(model.CameraName) + "</td>");
            htmlCode.Append("        <td>" + WebUtility.HtmlEncode(splitByUnderScore[0]) + "</td>");
            htmlCode.Append("        <td>" + WebUtility.HtmlEncode(model.MacAddress) + "</td>");
            // Not HTML-encoded; the value is written with its default ToString text.
            htmlCode.Append("        <td>" + model.RecordVideo + "</td>");
            var actionNames = GetActionGroups(model, actions, storage);
            htmlCode.Append("        <td>" + WebUtility.HtmlEncode(actionNames) + "</td>");
            htmlCode.Append("      </tr>");
        }
        htmlCode.Append("    </tbody></table>");

        return htmlCode.ToString();
    }

    private static string GetActionGroups(CameraModel camera, List<GPIOActionModel> actions, IStorageLocal storage)
    {
        // Group ids are stored per camera id; a camera with no groups gets an empty cell.
        var groupIds = storage.LoadCameraGroups(camera.CameraId);
        if (groupIds.IsEmpty())
        {
            return "";
        }
        // Convert IDs to names by searching the list
        var groupNames = groupIds.Select(groupId => actions.Find(a => a.ActionId.Equals(groupId))).Select(groupName => groupName?.ActionName);

        // An id with no matching action gives a null name, which String.Join writes as empty: a
        // known group Front plus an unknown id gives "Front, ".
        return String.Join(", ", groupNames);
    }

    private static string CreateActionsTable(List<GPIOActionModel> actions)
    {
        var htmlCode = new StringBuilder();

        //Title
        htmlCode.Append("    <h2>Actions</h2>");
        htmlCode.Append("    <table>");
        htmlCode.Append("      <tbody><tr>");
        htmlCode.Append("        <th align=\"left\">Action</th>");
        htmlCode.Append("        <th align=\"left\">GIPO-Pin</th>");
        htmlCode.Append("        <th align=\"left\">Direction</th>");
        htmlCode.Append("      </tr>");

        //Each table row.
        foreach (var action in actions)
        {
            htmlCode.Append("      <tr>");
            htmlCode.Append("        <td>" + WebUtility.HtmlEncode(action.ActionName) + "</td>");
            // The pin and direction are written unencoded, using their ToString text.
            htmlCode.Append("        <td>" + action.GIPOPin + "</td>");
            htmlCode.Append("        <td>" + action.DirectionTypes + "</td>");
            htmlCode.Append("      </tr>");
        }
        htmlCode.Append("    </tbody></table>");
        return htmlCode.ToString();
    }

    private static string CreateSystemTable(IStorageLocal storage)
    {
        var htmlCode = new StringBuilder();
        //Retrieve system id from singleton SQLite
        var component = storage.LoadAppSetting() ?? new AppSettingModel { systemUUID = "        " };
        // Cretae html response
        htmlCode.Append("    <h2>Bodyworn System ID</h2>");
        htmlCode.Append("    <table><tbody>");
        htmlCode.Append("     <tr>");
        htmlCode.Append("        <td>System UUID</td>");
        // When no setting is stored, the fallback model's whitespace UUID is printed so the row
        // still appears.
        htmlCode.Append("        <td>" + WebUtility.HtmlEncode(component.systemUUID) + "</td>");
        htmlCode.Append("      </tr>");
        htmlCode.Append("    </tbody></table>");
        return htmlCode.ToString();
    }

    private static string CreateStorageTable()
    {
        var htmlCode = new StringBuilder();
        // FileInfo.Length throws if the database file is absent, which fails the whole sheet with
        // exit code 1. A 2,345,678-byte file shows as 2.35 MB after rounding to two places.
        var databaseFileSize = new FileInfo(StringConstants.DatabaseDataFilePath).Length;
        // Convert to megabytes (Bytes to MB = divide by 1,000,000 for decimal or 1,048,576 for binary).
        double sizeInMb = Math.Round(Convert.ToDouble(databaseFileSize) / 1000000, 2);
        htmlCode.Append("    <h2>Storage</h2>");
        htmlCode.Append("    <table>");
        htmlCode.Append("      <tbody><tr>");
        htmlCode.Append("        <td>Database location</td>");
        htmlCode.Append("        <td>" + WebUtility.HtmlEncode(StringConstants.DatabaseDataFilePath) + "</td>");
        htmlCode.Append("      </tr>");
        htmlCode.Append("      <tr>");
        htmlCode.Append("        <td>Database size</td>");
        htmlCode.Append("        <td>" + sizeInMb + " MB</td>");
        htmlCode.Append("      </tr>");
        htmlCode.Append("    </tbody></table>");
        return htmlCode.ToString();
    }
}
