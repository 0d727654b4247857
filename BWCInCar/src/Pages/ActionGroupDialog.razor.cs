/*
 * Code-behind for a MudBlazor dialog that edits the action name of the model passed in. It
 * remembers the name when the dialog opens and puts it back on cancel or backdrop click. It closes
 * with the edited model only after the form validates.
 */
using System.Threading.Tasks;
using BWC.In.Car.Models;
using BWC.In.Car.Validation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BWC.In.Car.Pages
{
    public partial class ActionGroupDialog : ComponentBase
    {
		private MudForm form;
		private string actionNameBeforeChange;

        [CascadingParameter] MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public GPIOActionModel RecordingGroupItem { get; set; }

        [Parameter]
        public GPIOValidator GPIOValidator { get; set; }

        protected override void OnInitialized()
        {
            // This runs once, when the dialog opens, so later parameter updates keep the first name.
            this.actionNameBeforeChange = this.RecordingGroupItem.ActionName;
        }

        private void Cancel() {
            // The model is edited in place, so the remembered name must be written back before
            // cancelling, or the discarded edit would stay on the caller's object.
            this.RecordingGroupItem.ActionName = this.actionNameBeforeChange;
			MudDialog.Cancel();
        }

        private async Task SaveInput()
        {
			// Validation must finish before IsValid is read. When the form is invalid nothing
			// happens and the dialog stays open.
			await this.form.Validate();
            if (this.form.IsValid)
            {
                MudDialog.Close(DialogResult.Ok(this.RecordingGroupItem));
            }
        }

        private void HandleBackDropClicked(MouseEventArgs eArgs)
        {
            this.RecordingGroupItem.ActionName = this.actionNameBeforeChange;
            MudDialog.Cancel();
        }

    }
}
