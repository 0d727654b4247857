// Runs the component as its Program starts it, in this process, beside the ACS stand-in (a child
// process with its own state folder) and the GPIO stand-in (a file), with a data folder of its own.
using System.Diagnostics;
using Microsoft.Data.Sqlite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BWC.In.Car.Tests;

[CollectionDefinition(nameof(ComponentHost))]
public class ComponentCollection : ICollectionFixture<ComponentHost>
{
}

public sealed class ComponentHost : IAsyncLifetime, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    public static readonly string Root = FindRoot();
    private readonly List<string> acsOutput = new();
    private Process acs;
    private IHost host;
    private Task<int> main;
    /// <summary>
    /// The ApplicationStarted token of the last host caught in OnNext; it is cancelled once that
    /// host has started, which is what StartAsync's second wait polls.
    /// </summary>
    private CancellationToken started;

    /// <summary>
    /// A fresh temporary folder per fixture; the ACS state, the GPIO file, the data folder and the
    /// shutdown log all live under it.
    /// </summary>
    public string State { get; } = Directory.CreateTempSubdirectory("bwc-").FullName;
    public string AcsState => Path.Combine(State, "acs");
    public string GpioFile => Path.Combine(State, "gpio.txt");
    public string DataPath => Path.Combine(State, "data");
    public string Database => Path.Combine(DataPath, "Data", "InCar.db");
    public IServiceProvider Services => host.Services;
    public Task<int> Main => main;

    /// <summary>Runs on the host as soon as Program has built it, before it starts.</summary>
    public Action<IHost> OnBuilt { get; set; }

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "Data"));
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "ComponentDataPath.txt"), DataPath);
        var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
        var start = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/AcsServer/bin", configuration, "net10.0/AcsServer.dll"))
        {
            RedirectStandardOutput = true, RedirectStandardError = true,
            Environment = { ["ACS_STUB_STATE"] = AcsState, ["ACS_STUB_PORT"] = "29205" }
        };
        acs = Process.Start(start)!;
        acs.OutputDataReceived += (_, e) => { lock (acsOutput) { if (e.Data != null) acsOutput.Add(e.Data); } };
        acs.BeginOutputReadLine();
        await WaitForAsync(() => AcsSaid("listening", 0) || (acs.HasExited ? throw new Exception(acs.StandardError.ReadToEnd() + string.Join("\n", acsOutput)) : false));

        Environment.SetEnvironmentVariable("REGISTRY_STUB_FILE", Path.Combine(AcsState, "registry.json"));
        // The GPIO stand-in is native code: it reads the process environment, not .NET's copy of it.
        setenv("GPIO_STUB_FILE", GpioFile, 1);
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Production");
        Environment.SetEnvironmentVariable("SHUTDOWN_STUB_LOG", Path.Combine(State, "shutdown.log"));
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs/bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
        DiagnosticListener.AllListeners.Subscribe(this);
        SetCameras(("cam-1", "Front"), ("cam-2", "Rear"));

        // The first start migrates the database that the tests then fill.
        await StartAsync();
        await StopAsync();
    }

    public async Task DisposeAsync()
    {
        if (main is { IsCompleted: false })
        {
            await StopAsync();
        }

        acs.Kill();
        File.Delete(Path.Combine(AppContext.BaseDirectory, "ComponentDataPath.txt"));
    }

    /// <summary>Starts Program.Main and waits until the host has started, or Main has ended.</summary>
    public async Task StartAsync()
    {
        host = null;
        // Main runs on the thread pool so this method can poll while Main builds and runs the
        // host.
        main = Task.Run(() => Program.Main(Array.Empty<string>()));
        // Ends once OnNext has caught the new host or Main has returned. Because started is
        // assigned before host, the next wait watches the new host's ApplicationStarted token, and
        // IsCompleted ends it if Main returns without starting.
        await WaitForAsync(() => host != null || main.IsCompleted);
        await WaitForAsync(() => started.IsCancellationRequested || main.IsCompleted);
    }

    public async Task StopAsync()
    {
        // Asks the host to stop, then gives Main up to 30 seconds to return; WaitAsync throws a
        // TimeoutException if it does not.
        await host.StopAsync();
        await main.WaitAsync(TimeSpan.FromSeconds(30));
    }

    /// <summary>Waits until the GPIO board is connected and the start-up toggling is over.</summary>
    public Task WaitForGpioAsync() => WaitForAsync(() => Log().Count(l => l.Contains("ComponentIsReady event")) > logMark);

    /// <summary>
    /// Count of ComponentIsReady log lines at the last Reset; WaitForGpioAsync waits for one more,
    /// so 2 lines at Reset means it waits for a third.
    /// </summary>
    private int logMark;

    /// <summary>Empties the cameras, puts every action back on no pin and levels the GPIO board.</summary>
    public void Reset()
    {
        logMark = Log().Count(l => l.Contains("ComponentIsReady event"));
        // Only actions with ActionSystem = 0 are deleted; the others keep their rows and just lose
        // their pins.
        Sql("DELETE FROM CameraGroup; DELETE FROM CameraSetting; DELETE FROM AppSetting; DELETE FROM Action WHERE ActionSystem = 0; UPDATE Action SET GIPOPin = 'NoPin';");
        // The format SetLevel and Outputs edit: one line each for inputs and outputs, each holding
        // eight space-separated levels.
        File.WriteAllText(GpioFile, "inputs: 0 0 0 0 0 0 0 0\noutputs: 0 0 0 0 0 0 0 0\n");
    }

    public void Sql(string sql, params (string Name, object Value)[] parameters)
    {
        using var connection = new SqliteConnection($"Data Source={Database};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value);
        }

        command.ExecuteNonQuery();
    }

    public void AddCamera(string cameraId, string name, bool recordVideo) =>
        Sql("INSERT INTO CameraSetting VALUES (@id, @name, '', @id || '-mac', 'M', @record)", ("@id", cameraId), ("@name", name), ("@record", recordVideo));

    public void SetPin(string actionId, string pin) =>
        Sql("UPDATE Action SET GIPOPin = @pin WHERE ActionId = @id", ("@pin", pin), ("@id", actionId));

    public void SetCameras(params (string Id, string Name)[] cameras) =>
        File.WriteAllText(Path.Combine(AcsState, "cameras.json"), "[" + string.Join(",", cameras.Select(c =>
            $"{{\"CameraId\":{{\"Id\":\"{c.Id}\"}},\"Properties\":{{\"Name\":\"{c.Name}\",\"Model\":\"M\",\"MacAddress\":\"{c.Id}-mac\"}}}}")) + "]");

    /// <summary>Sets an input of the GPIO stand-in: 1 active, 0 inactive.</summary>
    public void SetInput(int port, int level) => SetLevel("inputs:", port, level);

    public string Outputs() => File.ReadAllLines(GpioFile).Single(l => l.StartsWith("outputs:"))["outputs: ".Length..];

    private void SetLevel(string line, int port, int level)
    {
        var lines = File.ReadAllLines(GpioFile);
        var i = Array.FindIndex(lines, l => l.StartsWith(line));
        // Skips the label and its space, then splits the levels. The port is a zero-based index,
        // so SetInput(2, 1) turns inputs: 0 0 0 0 0 0 0 0 into inputs: 0 0 1 0 0 0 0 0, and a port
        // outside the list throws.
        var levels = lines[i][(line.Length + 1)..].Split(' ');
        levels[port] = level.ToString();
        lines[i] = line + " " + string.Join(' ', levels);
        File.WriteAllLines(GpioFile, lines);
    }

    public int AcsMark()
    {
        // The output handler adds lines on another thread, so reads take the same lock. The count
        // serves as a mark, so that AcsSaid searches only lines printed after it.
        lock (acsOutput) return acsOutput.Count;
    }

    public bool AcsSaid(string text, int from)
    {
        lock (acsOutput) return acsOutput.Skip(from).Any(l => l.Contains(text));
    }

    public List<string> Log()
    {
        // Reads the first log file in Logs that is not a .FATAL.log file, opened with ReadWrite
        // sharing so it can be read while the component keeps writing it.
        var file = Directory.GetFiles(Path.Combine(DataPath, "Logs")).FirstOrDefault(f => !f.EndsWith(".FATAL.log"));
        if (file == null) return new List<string>();
        using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return new StreamReader(stream).ReadToEnd().Split('\n').ToList();
    }

    public static async Task WaitForAsync(Func<bool> condition, int seconds = 30)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > until) throw new TimeoutException("The condition was not met in time.");
            await Task.Delay(50);
        }
    }

    [System.Runtime.InteropServices.DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    private static string FindRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory.FullName, "BWCInCar.slnx"))) directory = directory.Parent!;
        return directory.FullName;
    }

    void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "Microsoft.Extensions.Hosting") listener.Subscribe(this);
    }

    void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
    {
        // Only a host built while Main is running, and whose services provide IHostEnvironment, is
        // taken. OnBuilt runs before started and host are set, so its changes land before
        // StartAsync sees the host.
        if (value.Key == "HostBuilt" && value.Value is IHost built && built.Services.GetService<IHostEnvironment>() is { } && Main is { IsCompleted: false })
        {
            OnBuilt?.Invoke(built);
            started = built.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStarted;
            host = built;
        }
    }

    void IObserver<DiagnosticListener>.OnCompleted() { }
    void IObserver<DiagnosticListener>.OnError(Exception error) { }
    void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
    void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
}
