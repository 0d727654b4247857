/*
 * Loads a server certificate from a configured file path, checks that it has not expired and that
 * it chains to itself, then stores it in the shared configuration so later TLS handshakes can be
 * pinned to it. TryGetCertificate must run first, because the remote-certificate callback
 * ValidateCertificate and the chain check both read configuration.ServerCertificate as the
 * authority. A handshake certificate is accepted only when its thumbprint equals the stored one,
 * and the chain check is the fallback when the platform reports policy errors. Failures are logged
 * as warnings, and caught exceptions are also recorded in the telemetry errors.
 */
using BWC.In.Car.ComponentConfiguration.Model;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using Microsoft.Extensions.Logging;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace BWC.In.Car.ComponentConfiguration;

public class CertificateService : ICertificateService
{
    /// <summary>
    /// Shared configuration object: ServerCertificate on it is written by TryGetCertificate and
    /// read back by every later validation.
    /// </summary>
    private readonly Configuration configuration;
    private readonly ILogger logger;
    private readonly TelemetryData telemetryData;

    public CertificateService(Configuration configuration, ILogger<CertificateService> logger, TelemetryData telemetryData)
    {
        this.configuration = configuration;
        this.logger = logger;
        this.telemetryData = telemetryData;
    }

    /// <summary>
    /// Returns true only when the path is set, the file loads, the certificate is unexpired and its
    /// chain contains itself; an empty path, a failed check or any exception returns false.
    /// </summary>
    public bool TryGetCertificate()
    {
        try
        {
            if (!string.IsNullOrEmpty(configuration.ExternalApiPublicCertificatePath))
            {
                var certificate = new X509Certificate2(configuration.ExternalApiPublicCertificatePath);
                if (ValidateCertificateInternal(certificate))
                {
                    // Assigned before the authority check because that check reads
                    // ServerCertificate as its authority; it stays assigned even if that check
                    // then fails.
                    configuration.ServerCertificate = certificate;

                    if (ValidateAgainstCertificateAuthority(certificate))
                    {
                        logger.LogInformation("Server certificate is valid.");
                        return true;
                    }
                }

                logger.LogWarning("Not a valid certificate.");
            }

            // Also reached right after the warning above whenever a check fails, so a rejected
            // certificate logs both messages.
            logger.LogWarning("Error reading server certificate.");

            return false;
        }
        catch (Exception ex)
        {
            logger.LogWarning("Could not read server certificate." + ex.ToString());
			telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
			return false;
        }
    }

    /// <summary>
    /// With no policy errors a thumbprint match alone accepts; otherwise the chain check must pass
    /// as well, so on both paths the remote thumbprint must equal the stored one.
    /// </summary>
    public bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        using var cert = new X509Certificate2(certificate);
        if (sslPolicyErrors == SslPolicyErrors.None && ValidateThumbprint(configuration.ServerCertificate, cert))
        {
            return true;
        }

        return ValidateAgainstCertificateAuthority(cert) && ValidateThumbprint(configuration.ServerCertificate, cert);
    }

    private bool ValidateAgainstCertificateAuthority(X509Certificate2 certificate)
    {
        var authority = configuration.ServerCertificate;

        // Revocation is not checked, URL retrieval gets a zero timeout and an unknown root is
        // allowed, so Build can succeed offline for a self-signed chain.
        using var certificateChain = new X509Chain
        {
            ChainPolicy =
                {
                    RevocationMode = X509RevocationMode.NoCheck,
                    RevocationFlag = X509RevocationFlag.ExcludeRoot,
                    VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority,
                    VerificationTime = DateTime.Now,
                    UrlRetrievalTimeout = new TimeSpan(0, 0, 0)
                }
        };
        certificateChain.ChainPolicy.ExtraStore.Add(authority);

        try
        {
            var chainIsValid = certificateChain.Build(certificate);
            if (!chainIsValid)
            {
                logger.LogWarning("Invalid certificate");
                return false;
            }

            // Build alone accepts an untrusted root, so the stored authority must appear among the
            // chain elements; for a self-signed pinned certificate the single chain element is the
            // authority itself.
            if (certificateChain.ChainElements.All(x => x.Certificate.Thumbprint != authority.Thumbprint))
            {
                logger.LogWarning("Invalid certificate thumbprint: " + certificate.Thumbprint + ". Authority thumbprint: " + authority.Thumbprint);
                return false;
            }

            return true;
        }
        catch (ArgumentException ex)
        {
            logger.LogWarning("Failed to build certificate chain using specified policies." + ex.ToString());
			telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
			return false;
        }
        catch (CryptographicException ex)
        {
            logger.LogWarning("Failed to build certificate chain using specified policies." + ex.ToString());
			telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
			return false;
        }
    }

    private bool ValidateCertificateInternal(X509Certificate2 certificate)
    {
        // Only expiry is compared, against local time.
        if (certificate is null || certificate.NotAfter < DateTime.Now)
        {
            logger.LogWarning("Expired or none existing certificate");
            return false;
        }

        return true;
    }

    private static bool ValidateThumbprint(X509Certificate2 currentCertificate, X509Certificate2 remoteCertificate)
    {
        if (remoteCertificate is null || currentCertificate is null)
        {
            return false;
        }

        // Ordinal comparison of the thumbprint strings; a null on either side has already returned
        // false above.
        return string.Equals(remoteCertificate.Thumbprint, currentCertificate.Thumbprint, StringComparison.Ordinal);
    }
}
