using System.Security.Cryptography.X509Certificates;
using BWC.In.Car.Common;

namespace BWC.In.Car.ComponentConfiguration.Model;


/// <summary>
/// Represents a snapshot configuration
/// </summary>
public class Configuration : IDisposable
{
    private bool isDisposed;

    /// <summary>
    /// Gets the ipAddress.
    /// </summary>
    public string? ExternalIPAddress { get; set; }

    /// <summary>
    /// Gets the ApiKey.
    /// </summary>
    public Guid? ExternalApiKey { get; set; }

    /// <summary>
    /// Gets the portNumberBase.
    /// </summary>
    public int? PortNumberBase { get; set; }

    /// <summary>
    /// Gets the proxyPortNumber.
    /// </summary>
    public int ProxyPortNumber { get; set; }

    /// <summary>
    /// Gets the serverCertificate.
    /// </summary>
    public X509Certificate2? ServerCertificate { get; set; }

    /// <summary>
    /// Gets the AcsServerBaseUrl
    /// </summary>
    public string AcsServerBaseUrl => $"https://{ExternalIPAddress}:{PortNumberBase}/Acs/Api/";

    /// <summary>
    /// Session Id of current logged in user
    /// </summary>
    public Guid SessionId { get; set; }

    /// <summary>
    /// component client certificate
    /// </summary>
    public string ExternalApiPublicCertificatePath { get; set; }

    /// <summary>
    /// Component certificate path.
    /// </summary>
    public string ComponentCertPath { get; set; }

    /// <summary>
    /// Whether end-user allows to collect telemetry data or not.
    /// </summary>
    public bool MaySendTelemetryData { get; set; }

    /// <summary>
    /// When Telemetry collection is enabled (MaySendTelemetryData flag is true), use TelemetryUserId as UserId when sending metrics to Telemetry API 
    /// </summary>
    public string TelemetryUserId { get; set; }

    /// <summary>
    /// When Telemetry collection is enabled (MaySendTelemetryData flag is true), use DeploymentEnvironment values as Environment        
    /// </summary>
    public string DeploymentEnvironment { get; set; }

    /// <summary>
    /// ACS version used for telemetry
    /// </summary>
    public string AcsVersion { get; set; }

    /// <summary>
    /// Component version used for telemetry
    /// </summary>
    public string ComponentVersion { get; set; }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    public override string ToString()
    {
        return $"PortNumberBase: {PortNumberBase}\n" + $"ExternalIPAddress: {ExternalIPAddress}\n" +
               $"ExternalApiPublicCertificatePath: {ExternalApiPublicCertificatePath}";
    }

    /// <summary>
    /// Disposing the resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposing the resources.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (isDisposed)
        {
            return;
        }

        if (disposing)
        {
            ServerCertificate?.Dispose();
        }

        isDisposed = true;
    }
}
