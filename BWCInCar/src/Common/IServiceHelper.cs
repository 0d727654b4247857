/*
 * Checks or stops named services and asynchronously checks the ACS API version.
 */
using BWC.In.Car.Communication;

namespace BWC.In.Car.Common
{
    public interface IServiceHelper
    {
        bool ServiceIsRunning(string serviceName);

        void StopService(string serviceName);

        Task<bool> GetAcsApiVersionAsync(CancellationToken ct);
    }
}
