/*
 * Backs the settings page. It assigns actions to GPIO pins, simulates pin states, selects the
 * machine, sets the system UUID, toggles the beacon bad-time flag and sends a test beacon,
 * auditing each change with the token from the URL. OnInitialized subscribes to pin changes and to
 * beacon state changes so the page re-renders when either fires. Dispose removes both handlers;
 * without that, the services would keep referencing and calling the disposed page.
 */
using BWC.In.Car.Bluetooth;
using BWC.In.Car.Common;
using BWC.In.Car.Communication;
using BWC.In.Car.Debugging;
using BWC.In.Car.Events;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;
using BWC.In.Car.Validation;
using Microsoft.AspNetCore.Components;

namespace BWC.In.Car.Pages
{
    /// <summary>
    /// The actions on the input and output pins with their live states, the machine, the system UUID
    /// and the body worn camera beacon.
    /// </summary>
    public partial class Settings : ComponentBase, IDisposable
    {
        /// <summary>
        /// Holds the UUID as typed, even when it is invalid. AppSetting only ever receives a value
        /// that passed validation.
        /// </summary>
        private string systemUuid;

        [Inject] private GPIOActions GPIOActions { get; set; }

        [Inject] private GPIOMonitor GPIOMonitor { get; set; }

        [Inject] private InCarEventWorker InCarEventWorker { get; set; }

        [Inject] private PinStateChangeSimulator PinStateChangeSimulator { get; set; }

        [Inject] private MachineControl MachineControl { get; set; }

        [Inject] private AppSetting AppSetting { get; set; }

        [Inject] private SystemUuidValidator SystemUuidValidator { get; set; }

        [Inject] private IBluetoothService BluetoothService { get; set; }

        [Inject] private IAuditLogService AuditLogService { get; set; }

        /// <summary>
        /// The user's token that audit entries are sent with, handed in by ACS in the page's URL.
        /// </summary>
        [SupplyParameterFromQuery(Name = "userToken")]
        public string UserToken { get; set; }

        private bool IsVirtualPinStateManipulationAllowed => StringConstants.IsVirtualPinStateManipulationAllowed;

        protected override void OnInitialized()
        {
            this.systemUuid = this.AppSetting.systemUUID;
            this.InCarEventWorker.PinHasChangedEvent += this.RefreshAsync;
            this.BluetoothService.BeaconStateChanged += this.BeaconStateChanged;
        }

        public void Dispose()
        {
            this.InCarEventWorker.PinHasChangedEvent -= this.RefreshAsync;
            this.BluetoothService.BeaconStateChanged -= this.BeaconStateChanged;
        }

        /// <summary>
        /// InvokeAsync routes StateHasChanged through the component's dispatcher, so the render
        /// request goes through even when the event is raised on another thread.
        /// </summary>
        private Task RefreshAsync() => this.InvokeAsync(this.StateHasChanged);

        /// <summary>
        /// The task is discarded, so the handler returns at once and a failed refresh is not
        /// observed here.
        /// </summary>
        private void BeaconStateChanged(object sender, EventArgs e) => _ = this.RefreshAsync();

        private string ActionIdOnPin(GpioPin pin)
        {
            // An empty string stands for no action on the pin.
            return this.GPIOActions.TryGetActionByPin(pin.Identifier, out var action) ? action.ActionId : string.Empty;
        }

        /// <summary>
        /// Suppose pin P holds action A and the user picks B: A moves to NoPin first, then B moves
        /// to P. Picking A again moves nothing off P but still re-applies and audits A. An unknown
        /// or empty actionId only clears the pin.
        /// </summary>
        private async Task SetPinActionAsync(GpioPin pin, string actionId)
        {
            // The action that held the pin before goes back to no pin.
            if (this.GPIOActions.TryGetActionByPin(pin.Identifier, out var previousAction) && previousAction.ActionId != actionId)
            {
                // The previous holder is cleared first, so the pin never holds two actions between
                // the two updates.
                await this.MoveActionAsync(previousAction, PinMap.NoPin, PinMap.NoPin.ToString());
            }

            if (this.GPIOActions.TryGetActionById(actionId, out var action))
            {
                await this.MoveActionAsync(action, pin.Identifier, pin.Label);
            }
        }

        private async Task MoveActionAsync(GPIOActionModel action, PinMap pin, string pinLabel)
        {
            // The old pin is passed to UpdateAction together with the changed action.
            var oldPin = action.GIPOPin;
            action.GIPOPin = pin;
            this.GPIOActions.UpdateAction(action, oldPin);
            await this.AuditAsync(AuditMessage.AuditLogSettingsPageActionMoved(action.ActionName, pinLabel, action.DirectionTypes.ToString()));
        }

        private void SimulatePinState(GpioPin pin, bool state)
        {
            // The simulator gets the pin's StateIndex as the port, not its Identifier.
            this.PinStateChangeSimulator.SimulatePinStateChange(new PinStateModel { port = pin.StateIndex, state = state });
        }

        private async Task SetMachineAsync(MachineTemplateModel machine)
        {
            this.AppSetting.SetSelectedMachine(machine);
            await this.AuditAsync(AuditMessage.AuditLogSettingsPageMachineChanged(machine.Name));
        }

        private async Task SetSystemUuidAsync(string systemUuid)
        {
            this.systemUuid = systemUuid;
            // An invalid UUID stays in the field but is neither stored nor audited. Null is
            // validated as an empty string.
            if (!this.SystemUuidValidator.Validate(systemUuid ?? string.Empty).IsValid)
            {
                return;
            }

            this.AppSetting.systemUUID = systemUuid;
            await this.AuditAsync(AuditMessage.AuditLogSettingsPageSystemUUIDSet(systemUuid));
        }

        private async Task SetBadTimeFlagAsync(bool isBadTimeFlagOn)
        {
            this.AppSetting.IsBadTimeFlagOn = isBadTimeFlagOn;
            await this.AuditAsync(AuditMessage.AuditLogBeaconBadTimeFlagSet(isBadTimeFlagOn));
        }

        private async Task TestBeaconAsync()
        {
            // The press is audited before the beacon is sent, so it is logged even if sending
            // fails.
            await this.AuditAsync(AuditMessage.AuditLogSettingsPageBeaconButtonPressed);
            await this.BluetoothService.SendBeaconAsync(CancellationToken.None);
        }

        private Task AuditAsync(string message)
        {
            // Every audit from this page runs with CancellationToken.None.
            return this.AuditLogService.AddAuditLogAsync(message, this.UserToken, CancellationToken.None);
        }
    }
}
