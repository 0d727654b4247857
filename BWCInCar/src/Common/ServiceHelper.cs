/*
 * Checks whether an operating-system service is running and stops it by name through
 * ServiceController, disposing each controller after use. It also reports whether ACS answers a
 * version request.
 */
using BWC.In.Car.Communication;

namespace BWC.In.Car.Common;

public class ServiceHelper : IServiceHelper
{
    private readonly IAcsCommunicationService acsCommunicationService;

    public ServiceHelper(IAcsCommunicationService acsCommunicationService)
    {
        this.acsCommunicationService = acsCommunicationService;
    }

    public bool ServiceIsRunning(string serviceName)
    {
        // Reading Status for a service that is not installed throws InvalidOperationException.
        using var sc = new System.ServiceProcess.ServiceController(serviceName);
        return sc.Status == System.ServiceProcess.ServiceControllerStatus.Running;
    }

    public void StopService(string serviceName)
    {
        using var sc = new System.ServiceProcess.ServiceController(serviceName);

        if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Running)
        {
            // Stop sends the request and returns without waiting for the service to reach Stopped.
            sc.Stop();
        }
    }

    /// <summary>
    /// True when ACS returns any non-null version.
    /// </summary>
    public async Task<bool> GetAcsApiVersionAsync(CancellationToken ct)
        => await acsCommunicationService.GetAcsApiVersionAsync(ct) != null;

}
