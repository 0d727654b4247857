using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using BWC.In.Car.Common;
using log4net.Core;
using Microsoft.Extensions.Logging;

namespace BWC.In.Car.ComponentConfiguration
{
    public interface ICertificateService
    {
        /// <summary>
        /// Tries to get the ACS server Root CA certificate.
        /// </summary>
        bool TryGetCertificate();

        /// <summary>
        /// Method to check the certificate against the server certificate.
        /// </summary>
        bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
    }
}
