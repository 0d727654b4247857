/*
 * Starts the in-car component in one of two modes chosen by the first command-line argument. With
 * no arguments it builds an ASP.NET Core host that also runs as a Windows service. That host logs
 * through log4net, migrates a SQLite database with FluentMigrator and registers the device,
 * telemetry and communication services as singletons. It also starts three of those singletons as
 * background workers and serves Razor components over HTTPS on the loopback address only. When the
 * first argument matches the configuration-sheet command, it instead builds a plain generic host
 * that only generates the configuration sheet HTML.
 */
using Blazored.LocalStorage;
using BWC.In.Car.Action;
using BWC.In.Car.ComponentConfiguration;
using BWC.In.Car.ComponentConfiguration.Model;
using BWC.In.Car.Database;
using Newtonsoft.Json;
using BWC.In.Car.Events;
using BWC.In.Car.Pages;
using MudBlazor.Services;
using Axis.Telemetry;
using FluentValidation;
using BWC.In.Car.Debugging;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using Microsoft.AspNetCore.Http.HttpResults;
using BWC.In.Car.WebPage;
using System.Security.Cryptography.X509Certificates;
using BWC.In.Car.Common;
using BWC.In.Car.Camera;
using BWC.In.Car.Communication;
using BWC.In.Car.GPIO;
using Microsoft.Extensions.Hosting.WindowsServices;
using BWC.In.Car.Bluetooth;
using System.Net.NetworkInformation;
using Microsoft.Extensions.Http;
using MudBlazor;
using BWC.In.Car.Filters;
using BWC.In.Car.Bluetooth.Native;
using BWC.In.Car.Validation;
using FluentMigrator.Runner;
using System.Net;
using System.Reflection;
using System.Text;

namespace BWC.In.Car
{
    public class Program
    {
        /// <summary>
        /// Returns the configuration-sheet generator's exit code in that mode, and 0 otherwise,
        /// including after the web app stops. Any first argument that is not the
        /// configuration-sheet command skips both branches and exits with 0 at once.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            // Startup application normally.
            if (args.Length < 1)
            {
                // A Windows service's working directory is not the install folder, so content is
                // rooted at the executable's directory in that case. Null keeps the builder's
                // default when the app runs from a console.
                WebApplicationOptions options = new()
                {
                    Args = args,
                    ContentRootPath = WindowsServiceHelpers.IsWindowsService()
                        ? AppContext.BaseDirectory
                        : null
                };

                WebApplicationBuilder builder = WebApplication.CreateBuilder(options);

                builder.Services.AddWindowsService();

                // The Microsoft.AspNetCore and System categories are raised to Warning, so their
                // Information messages are dropped while the app's own Information messages reach
                // log4net.
                builder.Logging
                    .SetMinimumLevel(LogLevel.Information)
                    .AddLog4Net(new LoggingConfiguration().ConfigureAndGetConfigFilePath(), true) // send logging messages to log4net framework
                    .AddFilter("Microsoft.AspNetCore", LogLevel.Warning)
                    .AddFilter("System", LogLevel.Warning);

                // Local Storage Binding
                builder.Services.AddBlazoredLocalStorage();

                // Add services to the container.
                builder.Services.AddRazorPages();
                builder.Services.AddRazorComponents().AddInteractiveServerComponents();

                builder.Services.AddMudServices();

                // Database
                builder.Services.AddSingleton<DapperContext>();

                // Migrations are read from this assembly and run against the connection string of
                // the DapperContext singleton, so the migrator and Dapper share the same SQLite
                // database.
                builder.Services.AddLogging(c => c.AddFluentMigratorConsole())
                    .AddFluentMigratorCore()
                    .ConfigureRunner(c => c
                        .AddSQLite()
                        .WithGlobalConnectionString(a => a.GetService<DapperContext>().ConnectionString)
                        .ScanIn(
                            assemblies: new[] { Assembly.GetExecutingAssembly() })
                        .For.Migrations());

                // Database
                builder.Services.AddSingleton<IStorageLocal, StorageLocal>();

                builder.Services.AddSingleton<IActionRepository, ActionRepository>();

                builder.Services.AddSingleton<ActionFactory>();

                // App Settings
                builder.Services.AddSingleton<AppSetting>();

                builder.Services.AddSingleton<CameraListService>();

                builder.Services.AddSingleton<GPIOMonitor>();
               
                builder.Services.AddSingleton<NativeBeaconControl>();

                // BluetoothService is built by hand from four services resolved from the container
                // rather than through constructor injection.
                builder.Services.AddSingleton<IBluetoothService>(s =>
                    new BluetoothService(
                        s.GetService<AppSetting>(),
                        s.GetService<ILogger<BluetoothService>>(),
                        s.GetService<TelemetryData>(),
                        s.GetService<NativeBeaconControl>()));

                builder.Services.AddSingleton<MachineControl>();

                builder.Services.AddSingleton<IServiceHelper, ServiceHelper>();
                builder.Services.AddSingleton<GPIOMonitorHWCBackgroundService>();

                builder.Services.AddSingleton<InCarComponent>();
                builder.Services.AddSingleton<InCarEventWorker>();
                builder.Services.AddSingleton<GPIOActions>();
                builder.Services.AddSingleton<IActionControl, ActionControl>();

                builder.Services.AddSingleton<IConfigurationService, ConfigurationService>();
                builder.Services.AddSingleton<IRegistryService, RegistryService>();
                builder.Services.AddSingleton<TelemetryData>();

                // The server configuration is read once through IConfigurationService the first
                // time it is requested and then cached as a singleton. Kestrel's certificate path
                // and the HTTP client's API key both come from it.
                builder.Services.AddSingleton<Configuration>(s => s.GetRequiredService<IConfigurationService>().GetACSServerConfiguration());
                builder.Services.AddSingleton<ICertificateService, CertificateService>();
                // Telemetry
                builder.Services.AddSingleton<ITelemetryService, TelemetryService>();
                builder.Services.AddSingleton<IAcsCommunicationService, AcsCommunicationService>();
                builder.Services.AddSingleton<IWebPageService, WebPageService>();

                builder.Services.AddSingleton<IActionControl, ActionControl>();

                builder.Services.AddSingleton<IActionMessageEventService, ActionMessageEventService>();

                // Audit Log
                builder.Services.AddSingleton<IAuditLogService, AuditLogService>();

                builder.Services.AddSingleton<SystemUuidValidator>();

                // Test harness and Debbugging - DO NOT RELEASE TO CLIENT!!!
                builder.Services.AddSingleton<PinStateChangeSimulator>();


                builder.Services.AddScoped<AuthorizationFilterVerifyRequest>();

                // Hosted services start and stop in parallel, and each phase gets 120 seconds
                // before the host gives up.
                builder.Services.Configure<HostOptions>(options =>
                {
                    options.ServicesStartConcurrently = true;
                    options.ServicesStopConcurrently = true;
                    options.StartupTimeout = TimeSpan.FromSeconds(120);
                    options.ShutdownTimeout = TimeSpan.FromSeconds(120);
                });

                // Register the background HostedServices
                builder.Services.AddHostedService(serviceCollection => serviceCollection.GetRequiredService<InCarComponent>());
                // Each hosted service is registered through a factory that resolves the existing
                // singleton. The instance the host starts is therefore the same one injected into
                // other services. A plain AddHostedService<T> would create a second, separate
                // instance.
                builder.Services.AddHostedService(serviceCollection => serviceCollection.GetRequiredService<InCarEventWorker>());
                builder.Services.AddHostedService(serviceCollection => serviceCollection.GetRequiredService<GPIOMonitorHWCBackgroundService>());

                builder.Services.AddControllersWithViews(options =>
                {
                    // AddService resolves the filter from the container for each request, which
                    // lets the scoped filter receive its own dependencies. It then applies to
                    // every controller action.
                    options.Filters.AddService<AuthorizationFilterVerifyRequest>();
                });

                builder.Services.AddHttpContextAccessor();

                // Kestrel listens only on the loopback address at the configured local port, so
                // the site cannot be reached from other machines.
                builder.WebHost.UseKestrel().ConfigureKestrel((context, options) =>
                {
                    // Listen on the loopback address and the local port
                    options.Listen(IPAddress.Loopback, StringConstants.LocalPort, listenOptions =>
                    {
                        // This callback runs once the service provider exists, so the
                        // Configuration singleton can be resolved here for the certificate path.
                        string certPath =
                            options.ApplicationServices.GetRequiredService<Configuration>().ComponentCertPath;

                        listenOptions.UseHttps(certPath, "");
                    });
                });

                builder.Services.AddRazorPages();
                builder.Services.AddRazorComponents().AddInteractiveServerComponents();

                builder.Services.AddHttpClient<IAcsCommunicationService, AcsCommunicationService>(
                        (provider, client) =>
                        {
                            var configuration = provider.GetRequiredService<Configuration>();
                            var apiKey = configuration.ExternalApiKey;
                            // Basic authentication with an empty user name and the API key as the
                            // password. For example, a key of "k" encodes ":k" to the header value
                            // "Oms=".
                            var basicAuthToken =
                                Convert.ToBase64String(Encoding.UTF8.GetBytes($":{apiKey}"));
                            client.DefaultRequestHeaders.Authorization =
                                new System.Net.Http.Headers.AuthenticationHeaderValue(
                                    "Basic",
                                    basicAuthToken);
                        })
                    .ConfigurePrimaryHttpMessageHandler(serviceProvider =>
                    {
                        // Server certificates for outgoing calls are accepted or rejected by
                        // ICertificateService.ValidateCertificate. UseDefaultCredentials also
                        // sends the process account's credentials.
                        var certService = serviceProvider.GetRequiredService<ICertificateService>();
                        return new HttpClientHandler
                        {
                            ServerCertificateCustomValidationCallback = certService.ValidateCertificate,
                            UseDefaultCredentials = true
                        };
                    });

                // Migrations run right after Build. They need the built service provider, and they
                // must finish before the pipeline starts serving requests that read the database.
                Microsoft.AspNetCore.Builder.WebApplication app = builder.Build();

                //migrate database changes on startup (includes initial DB creation)
                app.MigrateDatabase();

                // Configure the HTTP request pipeline.
                if (!app.Environment.IsDevelopment())
                {
                    // Outside Development, unhandled exceptions are re-executed at /Error, and
                    // browsers are told to keep using HTTPS.
                    app.UseExceptionHandler("/Error");
                    app.UseHsts();
                }

                app.UseHttpsRedirection();
                app.UseStaticFiles();

                app.UseRouting();

                // UseAntiforgery must follow UseRouting because it relies on the endpoint that
                // routing selects. Interactive Razor component forms depend on it.
                app.UseAntiforgery();

                // App is the root component. Its interactive server render mode matches the
                // AddInteractiveServerComponents registration.
                app.MapRazorComponents<App>()
                    .AddInteractiveServerRenderMode();

                // start the application
                await app.RunAsync();
            }
            else if (args[0].Equals(StringConstants.GenerateConfigurationSheetContent))
            {
                // The configuration-sheet mode uses a generic host with only the services
                // RegisterConfigSheetServices adds. No web server is started and no database
                // migration is run.
                var host = Host.CreateDefaultBuilder(args)
                    .ConfigureServices(services =>
                    {
                        ConfigureServices.RegisterConfigSheetServices(services);
                    })
                    .Build();

                // No cancellation token is supplied, so generation runs until it finishes. The
                // generator's result becomes the process exit code.
                int exitCode = await GenerateConfigurationSheetHtml.GenerateHtmlAsync(host, CancellationToken.None);

                return exitCode;
            }

            return 0;
        }
    }
}
