using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Axis.Telemetry;
using BWC.In.Car.Common;
using BWC.In.Car.ComponentConfiguration.Model;
using BWC.In.Car.Database;
using BWC.In.Car.GPIO;
using BWC.In.Car.Models;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;

namespace BWC.In.Car.Tests;

/// <summary>The service's jobs, with the component started by its own Program.</summary>
[Collection(nameof(ComponentHost))]
public class ServiceTests
{
    private readonly ComponentHost component;

    public ServiceTests(ComponentHost component)
    {
        this.component = component;
        // Each test gets a fresh instance, so the shared component is reset before every test.
        component.Reset();
    }

    [Fact]
    public async Task StartMigratesReadsTheRegistryChecksTheCertificateAndListens()
    {
        await component.StartAsync();
        try
        {
            var actions = component.Services.GetRequiredService<IActionRepository>().GetAllActions();
            Assert.Equal(11, actions.Count);
            Assert.All(actions.Where(a => a.ActionId is "recordingled" or "componentIsReady"), a => Assert.Equal(PinTypes.Output, a.DirectionTypes));
            // Only recordingled and startstoprecording run again when their pin goes inactive.
            Assert.Equal(new[] { "recordingled", "startstoprecording" }, actions.Where(a => a.ExecuteOnDeactivate).Select(a => a.ActionId).Order());

            var configuration = component.Services.GetRequiredService<Configuration>();
            Assert.Equal(29205, configuration.PortNumberBase);
            Assert.NotNull(configuration.ServerCertificate);

            string served = null;
            // The callback records the thumbprint of the certificate the component presents and
            // accepts any certificate, so the comparison below can check which one was served.
            using var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, cert, _, _) => { served = cert!.Thumbprint; return true; } };
            using var client = new HttpClient(handler);
            var response = await client.GetAsync("https://127.0.0.1:62482/");
            Assert.True(response.IsSuccessStatusCode);
            // The component certificate is loaded with an empty password to get the thumbprint it
            // should serve.
            Assert.Equal(new X509Certificate2(configuration.ComponentCertPath, "").Thumbprint, served);
        }
        finally
        {
            await component.StopAsync();
        }
    }

    [Fact]
    public async Task StartupSyncReadsTelemetrySettingsAndVersionsAndRegistersThePagesOnce()
    {
        File.Delete(Path.Combine(component.AcsState, "webpages.json"));
        var mark = component.AcsMark();
        await component.StartAsync();
        var configuration = component.Services.GetRequiredService<Configuration>();
        Assert.Equal("1.0.0", configuration.AcsVersion);
        Assert.Equal("1.0.0", configuration.ComponentVersion);
        Assert.NotEmpty(configuration.TelemetryUserId);
        await component.StopAsync();
        Assert.True(component.AcsSaid("AddWebPage https://127.0.0.1:62482/: page added", mark));
        Assert.True(component.AcsSaid("AddWebPage https://127.0.0.1:62482/settings: page added, 2 pages", mark));

        mark = component.AcsMark();
        await component.StartAsync();
        await component.StopAsync();
        Assert.True(component.AcsSaid("WebPageFacade/GetWebPageList", mark));
        Assert.False(component.AcsSaid("AddWebPage", mark));
    }

    [Fact]
    public async Task AnUnreadableCertificateOrMissingRegistryValuesStopTheService()
    {
        var registry = Path.Combine(component.AcsState, "registry.json");
        var text = File.ReadAllText(registry);
        var broken = Path.Combine(component.State, "broken-registry.json");
        File.WriteAllText(Path.Combine(component.State, "garbage.cer"), "not a certificate");
        try
        {
            Environment.SetEnvironmentVariable("REGISTRY_STUB_FILE", broken);
            // The pattern matches only compact JSON with no space after the colon.
            File.WriteAllText(broken, System.Text.RegularExpressions.Regex.Replace(text, "\"ExternalApiPublicCertificatePath\":\"[^\"]*\"",
                $"\"ExternalApiPublicCertificatePath\":\"{Path.Combine(component.State, "garbage.cer")}\""));
            // With a bad certificate, Main ends instead of starting the host, so StartAsync
            // returns on IsCompleted and there is nothing to stop.
            await component.StartAsync();
            await ComponentHost.WaitForAsync(() => component.Main.IsCompleted);
            Assert.Contains(component.Log(), l => l.Contains("No valid server certificate found"));

            // Renaming ExternalApiKey leaves that registry value missing.
            File.WriteAllText(broken, text.Replace("\"ExternalApiKey\"", "\"OtherKey\""));
            await component.StartAsync();
            await ComponentHost.WaitForAsync(() => component.Main.IsCompleted);
            Assert.Contains(component.Log(), l => l.Contains("Required ACS server values not found in registry."));
        }
        finally
        {
            Environment.SetEnvironmentVariable("REGISTRY_STUB_FILE", registry);
        }
    }

    [Fact]
    public async Task TheGpioBoardTogglesItsOutputsReadsActiveInputsAndLightsTheReadyLed()
    {
        component.SetPin(SystemActions.componentIsReady, "Pin6");
        component.SetInput(2, 1);
        // The wait starts before StartAsync because the all-on state only lasts during the
        // start-up toggling and could be missed afterwards.
        var allOn = ComponentHost.WaitForAsync(() => component.Outputs() == "1 1 1 1 1 1 1 1");
        await component.StartAsync();
        try
        {
            await allOn;
            await component.WaitForGpioAsync();
            // After the toggling, only the ready LED stays on, on output 1 where Pin6 is.
            await ComponentHost.WaitForAsync(() => component.Outputs() == "0 1 0 0 0 0 0 0");
            Assert.True(component.Services.GetRequiredService<GPIOMonitor>().PortStates[2]);
            Assert.Contains(component.Log(), l => l.Contains("Pin 2 was enabled at startup"));
        }
        finally
        {
            await component.StopAsync();
        }
    }

    [Fact]
    public async Task AnActivePinRunsItsActionAndAnInactiveOneOnlyWhenExecuteOnDeactivate()
    {
        // cam-1 records video and cam-2 does not, which decides which camera StartRecording
        // reaches.
        component.AddCamera("cam-1", "Front", true);
        component.AddCamera("cam-2", "Rear", false);
        component.SetPin(SystemActions.startStopRecording, "Pin3");
        component.SetPin(SystemActions.recordingLED, "Pin4");
        component.SetPin(SystemActions.bookmarkAllCameras, "Pin5");
        await component.StartAsync();
        try
        {
            await component.WaitForGpioAsync();
            var mark = component.AcsMark();
            component.SetInput(0, 1);
            await ComponentHost.WaitForAsync(() => component.AcsSaid("StartRecording cam-1", mark) && component.Outputs().StartsWith("1"));
            Assert.False(component.AcsSaid("StartRecording cam-2", mark));

            component.SetInput(0, 0);
            // Stop runs on deactivation and reaches cam-2 too, although start skipped it.
            await ComponentHost.WaitForAsync(() => component.AcsSaid("StopRecording cam-2", mark) && component.Outputs().StartsWith("0"));

            component.SetInput(1, 1);
            await ComponentHost.WaitForAsync(() => component.AcsSaid("AddBookmark cam-1", mark));
            mark = component.AcsMark();
            // A fresh mark, then a second of waiting, shows that releasing the bookmark pin sends
            // no bookmark.
            component.SetInput(1, 0);
            await Task.Delay(1000);
            Assert.False(component.AcsSaid("AddBookmark", mark));
        }
        finally
        {
            await component.StopAsync();
        }
    }

    [Fact]
    public async Task AnAcsErrorIsLoggedAndTheActionGoesOn()
    {
        component.AddCamera("cam-unknown", "Gone from ACS", true);
        component.SetPin(SystemActions.startRecordingVehicleCameras, "Pin3");
        component.SetPin(SystemActions.recordingLED, "Pin4");
        await component.StartAsync();
        try
        {
            await component.WaitForGpioAsync();
            var mark = component.AcsMark();
            component.SetInput(0, 1);
            await ComponentHost.WaitForAsync(() => component.Outputs().StartsWith("1"));
            Assert.True(component.AcsSaid("StartRecording cam-unknown: refused, unknown camera", mark));
            Assert.Contains(component.Log(), l => l.Contains("Facade: RecordingControlFacade/StartRecording Status code: NotFound"));
        }
        finally
        {
            await component.StopAsync();
        }
    }

    [Fact]
    public async Task ActionGroupsStartTheirCamerasAndTheBeaconAndThePcActionsCallShutdown()
    {
        component.AddCamera("cam-1", "Front", true);
        component.AddCamera("cam-2", "Rear", false);
        // group-1 listens on Pin3 and holds only cam-2; the AppSetting row gives the system UUID
        // that the beacon carries.
        component.Sql("INSERT INTO Action VALUES ('group-1', 'Pin3', 'Rear group', 0, 'Input', 0); INSERT INTO CameraGroup VALUES ('cam-2', 'group-1');");
        component.Sql("INSERT INTO AppSetting VALUES ('1', '01234567-89ab-cdef-0123-456789abcdef', 0)");
        component.SetPin(SystemActions.shutdownPC, "Pin5");
        component.SetPin(SystemActions.restartPC, "Pin7");
        var shutdownLog = Path.Combine(component.State, "shutdown.log");
        File.Delete(shutdownLog);
        var console = new StringWriter();
        var original = Console.Out;
        await component.StartAsync();
        try
        {
            await component.WaitForGpioAsync();
            Console.SetOut(console);
            var mark = component.AcsMark();
            component.SetInput(0, 1);
            await ComponentHost.WaitForAsync(() => component.AcsSaid("StartRecording cam-2", mark) && console.ToString().Contains("Bluetooth LE beacon: company 0x0D5B, data 0002EFCDAB8967452301"));
            Assert.False(component.AcsSaid("StartRecording cam-1", mark));

            // Run again, twice, while the beacon still sends: each new beacon replaces the one before.
            for (var beacons = 2; beacons <= 3; beacons++)
            {
                component.SetInput(0, 0);
                // Waits for the monitor to see input 0 released, so that setting it again is seen
                // as a fresh activation.
                await ComponentHost.WaitForAsync(() => !component.Services.GetRequiredService<GPIOMonitor>().PortStates[0]);
                component.SetInput(0, 1);
                // Split yields one more part than there are matches, so beacons + 1 parts means
                // that many beacons were printed.
                await ComponentHost.WaitForAsync(() => console.ToString().Split("Bluetooth LE beacon: company 0x0D5B").Length == beacons + 1, 5);
            }

            Assert.Contains(component.Log(), l => l.Contains("Canceled bluetooth beacon advertising."));

            component.SetInput(1, 1);
            component.SetInput(2, 1);
            await ComponentHost.WaitForAsync(() => File.Exists(shutdownLog) && File.ReadAllLines(shutdownLog).Length == 2);
            Assert.Equal(new[] { "/r /t 0", "/s /t 0" }, File.ReadAllLines(shutdownLog).Order());
        }
        finally
        {
            Console.SetOut(original);
            await component.StopAsync();
        }
    }

    [Fact]
    public async Task MovingAnActionToAnActivePinRunsIt()
    {
        component.AddCamera("cam-1", "Front", true);
        component.SetPin(SystemActions.startRecordingVehicleCameras, "Pin3");
        await component.StartAsync();
        try
        {
            await component.WaitForGpioAsync();
            var mark = component.AcsMark();
            component.SetInput(1, 1);
            await ComponentHost.WaitForAsync(() => component.Services.GetRequiredService<GPIOMonitor>().PortStates[1]);
            Assert.False(component.AcsSaid("StartRecording", mark));

            var gpioActions = component.Services.GetRequiredService<GPIOActions>();
            Assert.True(gpioActions.TryGetActionById(SystemActions.startRecordingVehicleCameras, out var action));
            // UpdateAction gets the new pin on the action and the old pin as argument. The action
            // runs because its new pin, input 1, is already active.
            action.GIPOPin = PinMap.Pin5;
            gpioActions.UpdateAction(action, PinMap.Pin3);
            await ComponentHost.WaitForAsync(() => component.AcsSaid("StartRecording cam-1", mark));
        }
        finally
        {
            await component.StopAsync();
        }
    }

    [Fact]
    public async Task StopStopsRecordingOnTheVehicleCamerasAndSendsTelemetry()
    {
        component.AddCamera("cam-1", "Front", true);
        component.AddCamera("cam-2", "Rear", false);
        await component.StartAsync();
        var mark = component.AcsMark();
        // Stopping sends StopRecording to both cameras, not only the one that records video, and
        // fetches the telemetry settings.
        await component.StopAsync();
        Assert.True(component.AcsSaid("StopRecording cam-1", mark));
        Assert.True(component.AcsSaid("StopRecording cam-2", mark));
        Assert.True(component.AcsSaid("TelemetryFacade/GetServerTelemetrySettings", mark));
    }

    [Fact]
    public async Task CollectedErrorsGoOutAsTelemetryOnlyWhenAcsAllowsSharing()
    {
        var settings = Path.Combine(component.AcsState, "settings.json");
        var text = File.ReadAllText(settings);
        var sent = new List<ITelemetry>();
        // Runs before the host starts. Resolving ITelemetryService first lets the private static
        // telemetry instance be read through reflection, and its channel is swapped for one that
        // keeps every item in sent.
        component.OnBuilt = built =>
        {
            built.Services.GetRequiredService<ITelemetryService>();
            var instance = (TelemetryInstance)typeof(TelemetryService).GetField("_telemetryInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null);
            instance!.GetConfiguration().TelemetryChannel = new CapturingChannel(sent);
        };
        await component.StartAsync();
        try
        {
            var telemetryService = component.Services.GetRequiredService<ITelemetryService>();
            var telemetryData = component.Services.GetRequiredService<TelemetryData>();
            telemetryData.AddOrUpdateTelemetryErrors("Camera went away", "at Somewhere()");
            await telemetryService.SendTelemetryEventsAndExceptions(CancellationToken.None);
            Assert.Empty(sent);

            File.WriteAllText(settings, text.Replace("\"MayShareAnonymousData\":false", "\"MayShareAnonymousData\":true"));
            telemetryData.AddOrUpdateTelemetryErrors("Camera went away", "at Somewhere()");
            // Two identical errors are folded into one event with ErrorCount 2.
            telemetryData.AddOrUpdateTelemetryErrors("Camera went away", "at Somewhere()");
            await telemetryService.SendTelemetryEventsAndExceptions(CancellationToken.None);
            var error = Assert.IsType<EventTelemetry>(Assert.Single(sent));
            Assert.Equal("Camera went away", error.Properties["ErrorMessage"]);
            Assert.Equal("2", error.Properties["ErrorCount"]);

            // With no errors left, the next send still emits one event, carrying the
            // NoTelemetryErrors message.
            await telemetryService.SendTelemetryEventsAndExceptions(CancellationToken.None);
            Assert.Equal(StringConstants.NoTelemetryErrors, ((EventTelemetry)sent[1]).Properties["ErrorMessage"]);
        }
        finally
        {
            // Restores the sharing setting and removes the hook, so later starts use the normal
            // channel.
            File.WriteAllText(settings, text);
            component.OnBuilt = null;
            await component.StopAsync();
        }
    }

    [Fact]
    public async Task TheConfigurationSheetShowsCamerasGroupsPinsAndTheSystem()
    {
        component.AddCamera("cam-1", "Front", true);
        component.AddCamera("cam-2", "Rear", false);
        component.Sql("INSERT INTO Action VALUES ('group-1', 'Pin5', 'Rear group', 0, 'Input', 0); INSERT INTO CameraGroup VALUES ('cam-2', 'group-1');");
        component.Sql("INSERT INTO AppSetting VALUES ('1', '01234567-89ab-cdef-0123-456789abcdef', 0)");
        component.SetPin(SystemActions.recordingLED, "Pin4");
        var sheet = Path.Combine(component.State, "sheet.html");
        Environment.SetEnvironmentVariable(StringConstants.ConfigSheetFilePathEnvironmentVariable, sheet);
        try
        {
            // With this argument, Program.Main writes the configuration sheet to the path in the
            // environment variable and returns 0, without the component being started.
            Assert.Equal(0, await Program.Main(new[] { StringConstants.GenerateConfigurationSheetContent }));
        }
        finally
        {
            Environment.SetEnvironmentVariable(StringConstants.ConfigSheetFilePathEnvironmentVariable, null);
        }

        // Removing double spaces strips the indentation, so each table row can be matched as one
        // string.
        var html = File.ReadAllText(sheet).Replace("  ", "");
        Assert.Contains("<td>Rear</td><td>cam-2</td><td>cam-2-mac</td><td>False</td><td>Rear group</td>", html);
        Assert.Contains("<td>Turn on recording LED</td><td>Pin4</td><td>Output</td>", html);
        Assert.Contains("<td>01234567-89ab-cdef-0123-456789abcdef</td>", html);
        Assert.Matches("<td>Database size</td><td>[0-9.]+ MB</td>", html);

        // With the path variable cleared, the same call returns 1.
        Assert.Equal(1, await Program.Main(new[] { StringConstants.GenerateConfigurationSheetContent }));
    }

    /// <summary>
    /// Keeps every item sent, in order; Flush and Dispose do nothing, so nothing leaves the
    /// process.
    /// </summary>
    private sealed class CapturingChannel(List<ITelemetry> sent) : ITelemetryChannel
    {
        public bool? DeveloperMode { get; set; }
        public string EndpointAddress { get; set; }
        public void Send(ITelemetry item) => sent.Add(item);
        public void Flush() { }
        public void Dispose() { }
    }
}
