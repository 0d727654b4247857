/*
 * Runs as a hosted service. On start it checks the configuration and certificate, then updates the
 * telemetry configuration and registers web pages. On stop it runs a GPIO camera action and
 * flushes telemetry, then asks the host to end. Every fatal path goes through
 * SendTelemetryAndStopServiceAsync, which records the error in the shared TelemetryData, sends
 * telemetry and calls StopApplication. A failed configuration check requests a stop but returns
 * normally, so StartAsync inspects ApplicationStopping before continuing; the later steps run only
 * when the checks passed.
 */
using Blazored.LocalStorage;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using BWC.In.Car.ComponentConfiguration;
using BWC.In.Car.ComponentConfiguration.Model;
using BWC.In.Car.Common;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using BWC.In.Car.WebPage;
using System.Net;
using BWC.In.Car.Pages;
using BWC.In.Car.Action;
using BWC.In.Car.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.VisualBasic;
using System;
using static System.Net.Mime.MediaTypeNames;

namespace BWC.In.Car
{
    public class InCarComponent : IHostedService
    {
        /// <summary>
        /// Shared configuration object; the startup check overwrites its ExternalIPAddress before
        /// validating it.
        /// </summary>
        private readonly Configuration configuration;
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private readonly ICertificateService certificateService;
        private readonly ITelemetryService telemetryService;
        /// <summary>
        /// Error store that SendTelemetryAndStopServiceAsync fills before each telemetry send.
        /// </summary>
        private readonly TelemetryData telemetryData;
        private readonly IServiceHelper serviceHelper;
        private readonly IWebPageService webPageService;
        private readonly IHostApplicationLifetime hostApplicationLifetime;
        private readonly IActionControl actionControl;

        public InCarComponent(Configuration configuration,
                              IConfigurationService configurationService,
                              ILogger<InCarComponent> logger,
                              ICertificateService certificateService,
                              ITelemetryService telemetryService,
                              TelemetryData telemetryData,
                              IServiceHelper serviceHelper,
                              IWebPageService webPageService,
                              IHostApplicationLifetime hostApplicationLifetime,
                              IActionControl actionControl)
        {
            this.configuration = configuration;
            this.configurationService = configurationService;
            this.logger = logger;
            this.certificateService = certificateService;
            this.telemetryService = telemetryService;
            this.telemetryData = telemetryData;
            this.serviceHelper = serviceHelper;
            this.webPageService = webPageService;
            this.hostApplicationLifetime = hostApplicationLifetime;
            this.actionControl = actionControl;
        }

        public async Task StartAsync(CancellationToken ct)
        {
            try
            {
                logger.LogInformation("Started Component");
                await LoadAndCheckConfigurationAsync(ct);
                // A failed check has already called StopApplication, which cancels
                // ApplicationStopping; returning here keeps telemetry and web-page setup from
                // running on an invalid configuration.
                if (hostApplicationLifetime.ApplicationStopping.IsCancellationRequested) return;
                await telemetryService.UpdateTelemetryConfigAsync(ct);
                await webPageService.AddWebPagesAsync(ct);
			}
            catch (Exception ex)
            {
                // Logs the configuration first, so the critical entry can be read alongside the
                // values in effect when startup failed.
                logger.LogInformation($"{configuration}");
                logger.LogCritical(ex, "ExecuteAsync failed.");
                // The critical tag prefix marks the telemetry entry as critical, and the
                // exception's own stack trace is passed through.
                await SendTelemetryAndStopServiceAsync($"{StringConstants.CriticalExceptionTag}{ex.Message}", ex.StackTrace, ct);
            }
        }

        /// <summary>
        /// Host shutdown hook: the stop-recording action and the telemetry flush run concurrently,
        /// and the method waits for both before requesting a stop.
        /// </summary>
        public async Task StopAsync(CancellationToken ct)
        {
            logger.LogInformation("Started action: stopRecordingVehicleCameras");
            await Task.WhenAll(
                actionControl.RunAsync(new GPIOActionModel { ActionId = "stoprecordingacscameras" }, true, ct),
                telemetryService.SendTelemetryEventsAndExceptions(ct)
            );
            
            logger.LogInformation("Stopping component");
            // Reached only after both tasks finish; if either throws, WhenAll rethrows and this
            // call is skipped.
            hostApplicationLifetime.StopApplication();
        }

		private async Task LoadAndCheckConfigurationAsync(CancellationToken ct)
		{
			// Proxy variables only produce a warning; startup carries on regardless.
			if (configurationService.ProxyEnvironmentVariablesIsSet())
			{
				logger.LogWarning("Environment variables HTTP_PROXY or HTTPS_PROXY is set. This can cause error in component.");
			}

			// A missing certificate ends startup: telemetry is sent, the host is told to stop, and
			// the method returns so that no further checks run.
			if (!certificateService.TryGetCertificate())
			{
				var error = $"No valid server certificate found in {configuration.ExternalApiPublicCertificatePath}.";
				logger.LogCritical(error);
				// The method name is passed as the stack-trace argument, identifying where the
				// check failed.
				await SendTelemetryAndStopServiceAsync($"{StringConstants.CriticalExceptionTag}{error}", "LoadAndCheckConfigurationAsync", ct);
				return;
			}

			configuration.ExternalIPAddress = IPAddress.Loopback.ToString();

			// Same failure path as the certificate check, but evaluated only once a certificate
			// was found.
			if (!configurationService.ValidateServerConfiguration(configuration))
			{
				var error = "Required ACS server values not found in registry.";
				logger.LogCritical(error);
				await SendTelemetryAndStopServiceAsync($"{StringConstants.CriticalExceptionTag}{error}", "LoadAndCheckConfigurationAsync", ct);
				return;
			}

			logger.LogInformation($"Configuration: {configuration}");
		}

		/// <summary>
		/// Order matters: the error is stored before the send, so it is present when telemetry goes
		/// out, and the stop request comes last, after the send has completed.
		/// </summary>
		private async Task SendTelemetryAndStopServiceAsync(string message, string stackTrace, CancellationToken ct)
		{
			telemetryData.AddOrUpdateTelemetryErrors(message, stackTrace);

			await telemetryService.SendTelemetryEventsAndExceptions(ct);

            hostApplicationLifetime.StopApplication();
		}
	}
}
