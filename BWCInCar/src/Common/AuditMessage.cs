namespace BWC.In.Car.Common;

/// <summary>
/// Class with methods with audit logs message parameters.
/// </summary>
public static class AuditMessage
{
    /// <summary>
    /// Audit Log message with parameters. Input actionName corresponds to the action [Start Action, Stop Action, Tag Off]
    /// </summary>
    /// <param name="actionName"></param>
    /// <param name="pin"></param>
    /// <param name="iO"></param>
    /// <returns></returns>
    public static string AuditLogSettingsPageActionMoved(string actionName, string pin, string iO)
    {
        return $"{actionName} set to [{pin} {iO}].";
    }

    /// <summary>
    /// Log message with Machine name parameter
    /// </summary>
    /// <param name="machineName"></param>
    /// <returns></returns>
    public static string AuditLogSettingsPageMachineChanged(string machineName)
    {
        return "Machine \"" + machineName + "\" was selected.";
    }

    public static string AuditLogSettingsPageBeaconButtonPressed => "Beacon Test button pressed.";

    /// <summary>
    /// System UUID parameter log.
    /// </summary>
    /// <param name="uuid"></param>
    /// <returns></returns>
    public static string AuditLogSettingsPageSystemUUIDSet(string uuid)
    {
        return "System UUID set to " + uuid;
    }

    /// <summary>
    /// Audit Log with parameter groupId and group name after calling the AddNewGroup
    /// </summary>
    /// <param name="groupId"></param>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public static string AuditLogRecordingGroupDialogPageAddNewGroup(string groupId, string groupName)
    {
        return $"Action Group \"{groupName}\" added with groupId \"{groupId}\".";
    }

    /// <summary>
    /// Responsible to Update groups name after edit of group.
    /// </summary>
    /// <param name="groupId"></param>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public static string AuditLogRecordingGroupDialogPageEditGroup(string groupId, string groupName)
    {
        return $"Action Group \"{groupName}\" edited with groupId \"{groupId}\".";
    }

    /// <summary>
    /// Update Group with empty name and deleted flag once deleted.
    /// </summary>
    /// <param name="groupId"></param>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public static string AuditLogRecordingGroupDialogPageDeleteGroup(string groupId, string groupName)
    {
        return $"Action Group \"{groupName}\" deleted with groupId \"{groupId}\".";
    }

    /// <summary>
    /// Audit Log Message based parameters passed.
    /// </summary>
    /// <param name="cameraName"></param>
    /// <param name="groupNames"></param>
    /// <param name="isEnabled">bool to represent isEnabled(true/false)</param>
    /// <returns></returns>
    public static string AuditLogCameraGroupIsEnabled(string cameraName, string groupNames, bool isEnabled) =>
        $"Camera {cameraName} is {(isEnabled ? "enabled" : "disabled")} for recording{(groupNames.Any() ? " in groups: { " + groupNames + " }" : ", but no groups are selected.")}";

    /// <summary>
    /// Audit Log Message for BadTimeFlag based on current value.
    /// </summary>
    /// <param name="isSet"></param>
    /// <returns></returns>
    public static string AuditLogBeaconBadTimeFlagSet(bool isSet)
    {
        return "Beacon bad time flag is " + (isSet ? "enabled" : "disabled") + ".";
    }
}
