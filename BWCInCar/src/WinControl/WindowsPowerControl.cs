/*
 * Starts the Windows shutdown command to power off (/s) or restart (/r) after timeOut seconds,
 * with no window and without waiting for it to exit.
 */
using BWC.In.Car.Models;

namespace WinControl
{
    public static class WindowsPowerControl
    {
        public static void Shutdown(int timeOut = 0)
		{
			using var proc = new System.Diagnostics.Process();
			proc.StartInfo = new System.Diagnostics.ProcessStartInfo("shutdown", $"/s /t {timeOut}");
			proc.StartInfo.CreateNoWindow = true;
			proc.StartInfo.UseShellExecute = false;
			// Disposing at method end releases only the Process object; the started command keeps
			// running.
			proc.Start();

        }

        public static void Restart(int timeOut = 0)
        {
			using var proc = new System.Diagnostics.Process();
			proc.StartInfo = new System.Diagnostics.ProcessStartInfo("shutdown", $"/r /t {timeOut}");
			proc.StartInfo.CreateNoWindow = true;
			proc.StartInfo.UseShellExecute = false;
			proc.Start();
		}
	}
}
