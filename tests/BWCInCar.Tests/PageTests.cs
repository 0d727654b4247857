using Bunit;
using Bunit.TestDoubles;
using BWC.In.Car.Bluetooth;
using BWC.In.Car.Camera;
using BWC.In.Car.Common;
using BWC.In.Car.Database;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;
using BWC.In.Car.Pages;
using BWC.In.Car.Pages.Components;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Services;

namespace BWC.In.Car.Tests;

/// <summary>The Cameras and Settings pages, rendered with the services of the running component.</summary>
[Collection(nameof(ComponentHost))]
public sealed class PageTests : IAsyncLifetime
{
    private readonly ComponentHost component;
    private readonly Bunit.TestContext context = new();
    private IRenderedComponent<MudDialogProvider> dialogs;

    public PageTests(ComponentHost component)
    {
        this.component = component;
        // xUnit builds a new instance per test, so each test starts from this reset state with
        // only cam-1 in the database.
        component.Reset();
        component.AddCamera("cam-1", "Front", true);
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync()
    {
        context.Dispose();
        // The variable is process-wide, so it is cleared before the next test starts the
        // component.
        Environment.SetEnvironmentVariable("ALLOW_VIRTUAL_PIN_STATE_MANIPULATION", null);
        await component.StopAsync();
    }

    private T Service<T>() => component.Services.GetRequiredService<T>();

    private async Task<IRenderedComponent<TPage>> OpenAsync<TPage>(string uri) where TPage : IComponent
    {
        await component.StartAsync();
        await component.WaitForGpioAsync();
        // Loose mode lets MudBlazor's JavaScript calls return defaults instead of failing as
        // unplanned calls.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddMudServices();
        // Anything not registered in the bUnit context comes from the running component's
        // provider, so the page and the assertions share the same service instances.
        context.Services.AddFallbackServiceProvider(component.Services);
        context.Services.GetRequiredService<FakeNavigationManager>().NavigateTo(uri + "?userToken=token-1");
        context.RenderComponent<MudPopoverProvider>();
        // Popovers and dialogs render into these providers. The dialog provider is kept so that
        // SaveGroup can find the dialog's inputs and buttons.
        dialogs = context.RenderComponent<MudDialogProvider>();
        return context.RenderComponent<TPage>();
    }

    /// <summary>
    /// Invokes the select's ValueChanged callback on the renderer's dispatcher, choosing a value
    /// without opening its popover.
    /// </summary>
    private static Task ChooseAsync<T>(IRenderedFragment page, MudSelect<T> select, T value) =>
        page.InvokeAsync(() => select.ValueChanged.InvokeAsync(value));

    [Fact]
    public async Task TheCameraListIsSyncedWithAcsAndACameraIsEnabledIntoAGroup()
    {
        // Seeds stale data: an outdated name for cam-1, a camera cam-gone that ACS does not list,
        // and a group holding cam-gone. Opening the page must resync all of it.
        component.Sql("UPDATE CameraSetting SET CameraName = 'Old name'");
        component.AddCamera("cam-gone", "Gone", false);
        component.Sql("INSERT INTO Action VALUES ('group-1', 'NoPin', 'Rear group', 0, 'Input', 0)");
        component.Sql("INSERT INTO CameraGroup VALUES ('cam-gone', 'group-1')");
        var mark = component.AcsMark();
        var page = await OpenAsync<Cameras>("/");
        page.WaitForAssertion(() => Assert.Contains("Rear", page.Markup));

        Assert.Equal(new[] { "Front", "Rear" }, Service<CameraListService>().cameraList.Select(c => c.Name));
        Assert.DoesNotContain("Gone", page.Markup);
        Assert.Equal(new[] { "cam-1", "cam-2" }, Service<IStorageLocal>().LoadCameraList().Select(c => c.CameraId).Order());
        Assert.Empty(Service<IStorageLocal>().LoadCameraGroups("cam-gone"));

        // Index 1 is the second row, the Rear camera cam-2, as the later asserts on cam-2 show;
        // its checkbox and group select enable it into group-1.
        page.FindAll("input[type=checkbox]")[1].Change(true);
        var select = page.FindComponents<MudSelect<string>>()[1].Instance;
        await page.InvokeAsync(() => select.SelectedValuesChanged.InvokeAsync(new[] { "group-1" }));

        page.WaitForAssertion(() => Assert.Contains("cam-2", Service<CameraListService>().GetEnableRecordCameras()));
        Assert.Equal(new[] { "group-1" }, Service<IStorageLocal>().LoadCameraGroups("cam-2"));
        await ComponentHost.WaitForAsync(() => component.AcsSaid("Camera Rear is enabled for recording in groups: { Rear group }", mark));
    }

    [Fact]
    public async Task ActionGroupsAreAddedRenamedAndDeletedAndABadNameIsRefused()
    {
        var mark = component.AcsMark();
        var page = await OpenAsync<Cameras>("/");
        var gpioActions = Service<GPIOActions>();

        void SaveGroup(string name)
        {
            // The dialog renders after the click, so the wait comes first. The dialog must hold
            // exactly one editable input and one Save button.
            dialogs.WaitForAssertion(() => Assert.NotEmpty(dialogs.FindAll("input:not([readonly])")));
            dialogs.FindAll("input:not([readonly])").Single().Input(name);
            dialogs.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();
        }

        page.FindAll("button").Single(b => b.TextContent.Contains("Add action group")).Click();
        SaveGroup("Front");
        page.WaitForAssertion(() => Assert.Contains(gpioActions.GetNonSystemActionsList(), a => a.ActionName == "Front"));
        var group = gpioActions.GetNonSystemActionsList().Single();

        // Saving the same name again must be refused inside the dialog, leaving a single group.
        page.FindAll("button").Single(b => b.TextContent.Contains("Add action group")).Click();
        SaveGroup("Front");
        dialogs.WaitForAssertion(() => Assert.Contains("already exist", dialogs.Markup));
        dialogs.FindAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click();
        Assert.Single(gpioActions.GetNonSystemActionsList());

        page.FindAll("button").Single(b => b.TextContent.Trim() == "Rename").Click();
        SaveGroup("Front seats");
        page.WaitForAssertion(() => Assert.Equal("Front seats", Service<IActionRepository>().GetActionByActionId(group.ActionId).ActionName));

        // cam-1 is put in the group in memory only, so the delete below has a camera to unlink.
        Service<CameraListService>().cameraList.First(c => c.CameraId == "cam-1").RecordingGroups = new[] { group.ActionId };
        page.FindAll("button").Single(b => b.TextContent.Trim() == "Delete").Click();
        page.WaitForAssertion(() => Assert.Empty(gpioActions.GetNonSystemActionsList()));
        Assert.Empty(Service<IStorageLocal>().LoadCameraGroups("cam-1"));
        await ComponentHost.WaitForAsync(() => component.AcsSaid($"Action Group \"Front seats\" deleted with groupId \"{group.ActionId}\"", mark));
        // The add, rename and delete all carry the same ActionId, so a rename keeps the group's
        // id.
        Assert.True(component.AcsSaid($"Action Group \"Front\" added with groupId \"{group.ActionId}\"", mark));
        Assert.True(component.AcsSaid($"Action Group \"Front seats\" edited", mark));
    }

    [Fact]
    public async Task AnActionAssignedToAnInputRunsAndTheRecordingLedMovesWithItsPin()
    {
        var mark = component.AcsMark();
        var page = await OpenAsync<Settings>("/settings");
        var selects = page.FindComponents<MudSelect<string>>().Select(s => s.Instance).ToList();
        // As this test uses them, selects 0 to 7 are the input pins and 8 to 15 the output pins,
        // in port order.
        Assert.Equal(16, selects.Count);

        await ChooseAsync(page, selects[0], SystemActions.startRecordingVehicleCameras);
        await ChooseAsync(page, selects[8], SystemActions.recordingLED);
        component.SetInput(0, 1);
        // Input 0 now runs the recording action, and the LED on output 0 follows it.
        await ComponentHost.WaitForAsync(() => component.AcsSaid("StartRecording cam-1", mark) && component.Outputs() == "1 0 0 0 0 0 0 0");
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".mud-chip").Count(c => c.TextContent.Trim() == "Active")));

        await ChooseAsync(page, selects[9], SystemActions.recordingLED);
        await ComponentHost.WaitForAsync(() => component.Outputs() == "0 1 0 0 0 0 0 0");
        Assert.True(component.AcsSaid("Turn on recording LED set to [Out 1 Output].", mark));

        // A pin taken by another action frees it.
        await ChooseAsync(page, selects[9], SystemActions.componentIsReady);
        // recordingLED lost its pin to componentIsReady, which took Pin6, the pin of output 1.
        Assert.Equal(PinMap.NoPin, Service<IActionRepository>().GetActionByActionId(SystemActions.recordingLED).GIPOPin);
        Assert.Equal(PinMap.Pin6, Service<IActionRepository>().GetActionByActionId(SystemActions.componentIsReady).GIPOPin);
    }

    [Fact]
    public async Task TheSystemUuidMachineAndBadTimeFlagAreSavedAndUsedInTheNextBeacon()
    {
        var mark = component.AcsMark();
        var page = await OpenAsync<Settings>("/settings");
        var appSetting = Service<AppSetting>();
        // The first text field on the page is the system UUID.
        var uuid = page.FindComponent<MudTextField<string>>().Find("input");

        uuid.Change("01234567-89ab-cdef-0123-456789abcdef");
        page.WaitForAssertion(() => Assert.Equal("01234567-89ab-cdef-0123-456789abcdef", Service<IStorageLocal>().LoadAppSetting()?.systemUUID));
        page.FindComponent<MudTextField<string>>().Find("input").Change("not-a-uuid");
        page.WaitForAssertion(() => Assert.Contains(StringConstants.SystemUUIDInvalidMessage, page.Markup));
        // The refused value never reaches the AppSetting singleton, which keeps the last valid
        // UUID.
        Assert.Equal("01234567-89ab-cdef-0123-456789abcdef", appSetting.systemUUID);

        var machine = Service<MachineControl>().MachineList[1];
        await ChooseAsync(page, page.FindComponent<MudSelect<MachineTemplateModel>>().Instance, machine);
        Assert.Equal(machine.Id, Service<IStorageLocal>().LoadAppSetting().machineId);

        page.FindComponent<SwitchWithTooltip>().Find("input").Change(true);
        page.WaitForAssertion(() => Assert.True(Service<IStorageLocal>().LoadAppSetting().isBadTimeFlagOn));

        var console = new StringWriter();
        var original = Console.Out;
        Console.SetOut(console);
        try
        {
            page.FindAll("button").Single(b => b.TextContent.Contains("Test beacon")).Click();
            await ComponentHost.WaitForAsync(() => console.ToString().Contains("Bluetooth LE beacon"));
        }
        finally
        {
            Console.SetOut(original);
        }

        // Version, event type, the UUID's first 8 reversed bytes, 4 bytes of time, then the bad-time flag.
        Assert.Matches("data 0002EFCDAB8967452301[0-9A-F]{8}01", console.ToString());
        Assert.True(Service<IBluetoothService>().IsBluetoothBeaconSending());
        Assert.True(component.AcsSaid("System UUID set to 01234567-89ab-cdef-0123-456789abcdef", mark));
        Assert.True(component.AcsSaid("Beacon bad time flag is enabled.", mark));
        Assert.True(component.AcsSaid("Beacon Test button pressed.", mark));
        Assert.True(component.AcsSaid($"Machine \"{machine.Name}\" was selected.", mark));
    }

    [Fact]
    public async Task AVirtualInputRunsItsActionAsARealPinWould()
    {
        // With this set, the page's first checkbox activates input 0, where Pin3 is read, and the
        // action runs as it would from the board.
        Environment.SetEnvironmentVariable("ALLOW_VIRTUAL_PIN_STATE_MANIPULATION", "true");
        component.SetPin(SystemActions.startRecordingVehicleCameras, "Pin3");
        var mark = component.AcsMark();
        var page = await OpenAsync<Settings>("/settings");

        page.FindAll("input[type=checkbox]")[0].Change(true);
        await ComponentHost.WaitForAsync(() => component.AcsSaid("StartRecording cam-1", mark));
        Assert.True(Service<GPIOMonitor>().PortStates[0]);
    }
}
