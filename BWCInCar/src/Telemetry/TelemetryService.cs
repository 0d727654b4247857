/*
 * Sends telemetry events through a TelemetryInstance when the server allows it. Server settings,
 * the ACS version and this plugin's version are fetched through the ACS communication service and
 * written into the shared Configuration, which GetTelemetryProperties reads for every event. Each
 * send refreshes the settings, then emits one event per recorded exception key, or one no-errors
 * event, then flushes and resets the recorded exceptions. A network-address change also triggers a
 * send when a Wi-Fi interface is up and an hour has passed since the last callback-triggered send.
 * A semaphore lets only one such callback proceed at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging.Loggers;
using Axis.Telemetry;
using BWC.In.Car.Common;
using BWC.In.Car.ComponentConfiguration.Model;
using BWC.In.Car.Telemetry.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace BWC.In.Car.Telemetry
{
    using BWC.In.Car.Communication;

    public class TelemetryService : ITelemetryService, IDisposable
    {
        private readonly Configuration configuration;
        private readonly TelemetryData telemetryData;
        private readonly ILogger logger;
        private readonly IAcsCommunicationService acsCommunicationService;
        /// <summary>
        /// Static, so constructing another service replaces the instance that every service sends
        /// through.
        /// </summary>
        private static TelemetryInstance _telemetryInstance;
        private bool isDisposed;
        /// <summary>
        /// Starts at construction time, so the address-change callback cannot send during the first
        /// hour. Only that callback updates it; explicit sends do not.
        /// </summary>
        private DateTime lastTelemetrySendTime = DateTime.Now;
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public TelemetryService(Configuration configuration, TelemetryData telemetryData, ILogger<TelemetryService> logger, IAcsCommunicationService acsCommunicationService)
        {
            this.configuration = configuration;
            _telemetryInstance = new TelemetryInstance(new TelemetryContext(configuration));
            this.telemetryData = telemetryData;
            this.logger = logger;
            this.acsCommunicationService = acsCommunicationService;
            // A static event holds a reference to this instance until Dispose unsubscribes it.
            NetworkChange.NetworkAddressChanged += this.AddressChangedCallbackAsync;
        }

        public async Task UpdateTelemetryConfigAsync(CancellationToken ct)
        {
            // Settings come first, then versions. Both write into the configuration that later
            // events read.
            await this.UpdateServerTelemetrySettings(ct);
            await this.UpdateAcsAndComponentVersion(ct);
        }

        public async Task SendTelemetryEventsAndExceptions(CancellationToken ct)
        {
            // Settings are refreshed before every send, so a server-side opt-out applies at once,
            // and a null response disables sending.
            await this.UpdateServerTelemetrySettings(ct);

            if (this.configuration.MaySendTelemetryData)
            {
                // With flush set, SendTelemetry also calls Flush on the instance after queuing the
                // events.
                this.SendTelemetry(StringConstants.TelemetryErrorCategory, true);
                this.logger.LogInformation("Telemetry data is sent.");
            }

            // The map is reset even when sending was not allowed, so errors recorded while opted
            // out are dropped rather than sent later.
            this.telemetryData.Exceptions =
                new Dictionary<string, TelemetryExceptionInfo>();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// isDisposed makes repeat calls no-ops. Unsubscribing and disposing the semaphore run only
        /// when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    NetworkChange.NetworkAddressChanged -= this.AddressChangedCallbackAsync;
                    this.semaphoreSlim?.Dispose();
                }

                this.isDisposed = true;
            }
        }

        private async Task UpdateServerTelemetrySettings(CancellationToken ct)
        {
            var serverTelemetryData = await this.acsCommunicationService.GetServerTelemetrySettingsAsync(ct);
            // On a null response only the send flag is reset; the stored user id and environment
            // keep their earlier values.
            if (serverTelemetryData == null)
            {
                this.logger.LogWarning("Could not fetch server telemetry settings. Result was null.");
                this.configuration.MaySendTelemetryData = false;
                return;
            }

            var settings = JsonConvert.DeserializeObject<TelemetrySettingsDto>(serverTelemetryData);
            // For example, {"MayShareAnonymousData":true,"UserId":"u1"} enables sending and stores
            // u1, and DeploymentEnvironment becomes empty because the JSON omits it. A null parse
            // result disables sending and empties both strings.
            this.configuration.MaySendTelemetryData = settings?.MayShareAnonymousData ?? false;
            this.configuration.TelemetryUserId = settings?.UserId ?? string.Empty;
            this.configuration.DeploymentEnvironment = settings?.DeploymentEnvironment ?? string.Empty;
        }

        private async Task UpdateAcsAndComponentVersion(CancellationToken ct)
        {
            var serverInfoResult = await this.acsCommunicationService.GetSystemInformationAsync(ct);
            // A null response leaves the stored ACS version unchanged. A null parse result stores
            // null, which GetTelemetryProperties turns into an empty string.
            if (serverInfoResult != null)
            {
                var serverInfo = JsonConvert.DeserializeObject<SystemInformationDto>(serverInfoResult);

                this.configuration.AcsVersion = serverInfo?.ServerDisplayVersion;
            }

            var pluginsResult = await this.acsCommunicationService.GetPluginsAsync(ct);
            if (pluginsResult != null)
            {
                var components = JsonConvert.DeserializeObject<ComponentInformationDto>(pluginsResult);
                // Takes the first plugin whose id equals this component's id. With no match, or a
                // null parse result, the stored version becomes null.
                var plugin = components?.Plugins.FirstOrDefault(c => c.Id == StringConstants.PluginId);
                this.configuration.ComponentVersion = plugin?.Version;
            }
        }

        private void SendTelemetry(string eventType, bool flush = false)
        {
            // A null or empty map still yields one event, carrying the no-errors marker with null
            // stack trace and count. Otherwise there is one event per key, e.g. a key seen 3 times
            // with messages "a" and "b" gives ErrorMessage "a\nb" and ErrorCount "3".
            if (this.telemetryData.Exceptions == null ||
                this.telemetryData.Exceptions.Count == 0)
            {
                _telemetryInstance.Event(
                    StringConstants.TelemetryCategory, 
                    eventType, 
                    this.GetTelemetryProperties(null, StringConstants.NoTelemetryErrors, null));
            }
            else
            {
                foreach (var error in this.telemetryData.Exceptions)
                {
                    var telemetryProperties = this.GetTelemetryProperties(
                        error.Key,
                        string.Join("\n", error.Value.Messages),
                        error.Value.Count.ToString(CultureInfo.InvariantCulture));
                    _telemetryInstance.Event(
                        StringConstants.TelemetryCategory, 
                        eventType, 
                        telemetryProperties);
                }
            }

            if (flush)
            {
                _telemetryInstance.Flush();
            }
        }

        /// <summary>
        /// Builds a new map per event from the arguments plus the current log context and
        /// configuration. Log context and both versions fall back to an empty string. The
        /// deployment environment and user id are copied exactly as stored.
        /// </summary>
        private IDictionary<string, string> GetTelemetryProperties(string stackTrace, string errorMessage, string errorCount)
        {
            var errorProperties = new Dictionary<string, string>();

            errorProperties[TelemetryProperty.StackTrace.ToString()] = stackTrace;
            errorProperties[TelemetryProperty.ErrorMessage.ToString()] = errorMessage;
            errorProperties[TelemetryProperty.ErrorCount.ToString()] = errorCount;
            errorProperties[TelemetryProperty.LogContext.ToString()] = StackedLogContext.CurrentText ?? string.Empty;
            errorProperties[TelemetryProperty.DeploymentEnvironment.ToString()] = this.configuration.DeploymentEnvironment;
            errorProperties[TelemetryProperty.AcsVersion.ToString()] = this.configuration.AcsVersion ?? string.Empty;
            errorProperties[TelemetryProperty.ComponentVersion.ToString()] = this.configuration.ComponentVersion ?? string.Empty;
            errorProperties[TelemetryProperty.UserId.ToString()] = this.configuration.TelemetryUserId;

            return errorProperties;
        }

        /// <summary>
        /// Event handlers must return void, so this is async void. Its caller cannot await it or
        /// observe its exceptions, so the whole body sits in a try.
        /// </summary>
        private async void AddressChangedCallbackAsync(object sender, EventArgs e)
        {
            try
            {
                // The blocking Wait holds this thread until the previous callback, including its
                // awaited send, has finished. The finally releases the semaphore on every path,
                // including the early return.
                this.semaphoreSlim.Wait();
                // Throttle: with the last send at 10:00, a change at 10:45 returns at once, while
                // one at 11:05 goes on to check Wi-Fi.
                if (DateTime.Now < this.lastTelemetrySendTime.AddHours(1))
                {
                    return;
                }

                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                // Only an 802.11 interface that is up counts; wired or down adapters never trigger
                // a send.
                var wifiInterfaces = networkInterfaces.Where(a => a.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && a.OperationalStatus == OperationalStatus.Up);

                if (wifiInterfaces.Any())
                {
                    await this.SendTelemetryEventsAndExceptions(CancellationToken.None);
                    // The time is stored only after the send succeeds, so if the send throws, the
                    // next address change tries again.
                    this.lastTelemetrySendTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // Network lookup and send failures are recorded and reported with the next send.
                this.telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
            }
            finally
            {
                this.semaphoreSlim?.Release();
            }
        }
    }
}
