/*
 * Backs the camera page. On load it refreshes the camera list from the server. It lets the user
 * switch recording on or off and pick recording groups for each camera, and add, rename and delete
 * action groups through a dialog. Each change is applied to the camera object or to GPIOActions
 * first, then sent as an audit entry with the token taken from the URL. Group IDs are shown by
 * name, looked up among the non-system actions.
 */
using BWC.In.Car.Camera;
using BWC.In.Car.Common;
using BWC.In.Car.Communication;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;
using BWC.In.Car.Validation;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BWC.In.Car.Pages
{
    /// <summary>
    /// The cameras synced with ACS, the recording and action groups of each, and the action groups.
    /// </summary>
    public partial class Cameras : ComponentBase
    {
        [Inject] private CameraListService CameraListService { get; set; }

        [Inject] private GPIOActions GPIOActions { get; set; }

        [Inject] private IAuditLogService AuditLogService { get; set; }

        [Inject] private IDialogService DialogService { get; set; }

        /// <summary>
        /// The user's token that audit entries are sent with, handed in by ACS in the page's URL.
        /// </summary>
        [SupplyParameterFromQuery(Name = "userToken")]
        public string UserToken { get; set; }

        // The action groups are the actions that are not system actions.
        private List<GPIOActionModel> Groups => this.GPIOActions.GetNonSystemActionsList();

        /// <summary>
        /// CancellationToken.None means leaving the page does not stop the list update.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await this.CameraListService.UpdateCameraList(CancellationToken.None);
        }

        /// <summary>
        /// An ID with no matching group falls back to the ID itself, so a group that no longer
        /// exists still shows. Each call reads Groups again, which calls GetNonSystemActionsList.
        /// </summary>
        private string GroupName(string groupId)
        {
            return this.Groups.Find(g => g.ActionId == groupId)?.ActionName ?? groupId;
        }

        private async Task SetRecordVideoAsync(CameraControl camera, bool recordVideo)
        {
            // The camera is changed before auditing, so it keeps the new value even if the audit
            // call throws.
            camera.RecordVideo = recordVideo;
            await this.AuditCameraAsync(camera);
        }

        private async Task SetRecordingGroupsAsync(CameraControl camera, IEnumerable<string> groups)
        {
            camera.RecordingGroups = groups;
            await this.AuditCameraAsync(camera);
        }

        private async Task AuditCameraAsync(CameraControl camera)
        {
            // For groups ["g1", "g2"] where only g1 is named Front, this gives "Front, g2".
            var groupNames = string.Join(", ", camera.RecordingGroups.Select(this.GroupName));
            await this.AuditLogService.AddAuditLogAsync(
                AuditMessage.AuditLogCameraGroupIsEnabled(camera.Name, groupNames, camera.RecordVideo),
                this.UserToken,
                CancellationToken.None);
        }

        private async Task<bool> ShowGroupDialogAsync(GPIOActionModel group, List<string> actionNamesValidationList)
        {
            // The validator is built from the name list the caller passes. RenameGroupAsync passes
            // the group's current name to GetActionNameValidationList, and AddGroupAsync passes
            // none.
            var parameters = new DialogParameters<ActionGroupDialog>
            {
                { x => x.RecordingGroupItem, group },
                { x => x.GPIOValidator, new GPIOValidator(actionNamesValidationList) }
            };
            var dialog = await this.DialogService.ShowAsync<ActionGroupDialog>("Action Group", parameters);
            var result = await dialog.Result;
            // Any close that is not a cancel counts as confirmed.
            return !result.Canceled;
        }

        private async Task AddGroupAsync()
        {
            // The generated item is only added to GPIOActions and audited when the dialog is
            // confirmed. On cancel it is dropped.
            var group = this.GPIOActions.GenerateNewActionItem();
            if (await this.ShowGroupDialogAsync(group, this.GPIOActions.GetActionNameValidationList()))
            {
                this.GPIOActions.AddAction(group);
                await this.AuditLogService.AddAuditLogAsync(
                    AuditMessage.AuditLogRecordingGroupDialogPageAddNewGroup(group.ActionId, group.ActionName),
                    this.UserToken,
                    CancellationToken.None);
            }
        }

        private async Task RenameGroupAsync(GPIOActionModel group)
        {
            // UpdateAction and the audit entry run only when the dialog is confirmed.
            if (await this.ShowGroupDialogAsync(group, this.GPIOActions.GetActionNameValidationList(group.ActionName)))
            {
                this.GPIOActions.UpdateAction(group);
                await this.AuditLogService.AddAuditLogAsync(
                    AuditMessage.AuditLogRecordingGroupDialogPageEditGroup(group.ActionId, group.ActionName),
                    this.UserToken,
                    CancellationToken.None);
            }
        }

        private async Task DeleteGroupAsync(GPIOActionModel group)
        {
            // Deletion has no confirmation step: the action is removed at once and then audited.
            this.GPIOActions.DeleteAction(group);
            await this.AuditLogService.AddAuditLogAsync(
                AuditMessage.AuditLogRecordingGroupDialogPageDeleteGroup(group.ActionId, group.ActionName),
                this.UserToken,
                CancellationToken.None);
        }
    }
}
