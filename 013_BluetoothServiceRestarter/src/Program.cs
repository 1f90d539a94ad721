/*
 * Restarts the Windows Bluetooth service and, if it was running, the per-user Bluetooth service,
 * then can show a message box. If the process is not an administrator, Main relaunches itself
 * through the "runas" verb with the same arguments and exits. Once elevated, it stops the user
 * service first, then stops and starts the Bluetooth service. It starts the user service again
 * only if it was running and stopped without error. The optional arguments are a title, a success
 * message and an error message, in that order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

namespace BluetoothServiceRestarter
{
    class Program
    {
        const string BTSERVICE = "bthserv";
        const string BTUSERSERVICE = "BluetoothUserService";
        const int STOP_SERVICE_TIMEOUT_SEC = 10;

        /// <summary>
        /// Matches by prefix rather than exact name, so a service whose name adds a suffix to the
        /// given one still matches. Returns the first match, or null when none exists.
        /// </summary>
        static ServiceController GetServiceByName(string serviceName)
        {
            return ServiceController.GetServices()
                .Where(s => s.ServiceName.StartsWith(serviceName))
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns true once Stop was issued without an exception, even if the 10-second wait runs
        /// out before the service reports Stopped. A missing service throws at the first
        /// ServiceName access and gives false.
        /// </summary>
        static bool StopService(string serviceName)
        {
            var svcController = GetServiceByName(serviceName);
            var startTime = DateTime.UtcNow;
            try
            {
                Console.WriteLine("Stopping " + svcController.ServiceName);
                svcController.Stop();
                while (svcController.Status != ServiceControllerStatus.Stopped)
                {
                    if ((DateTime.UtcNow - startTime).TotalSeconds >= STOP_SERVICE_TIMEOUT_SEC)
                        break;

                    Thread.Sleep(100);
                    // Fetches a fresh controller each pass, because a ServiceController's Status
                    // is cached until refreshed.
                    svcController = GetServiceByName(serviceName);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{ex}");
                return false;
            }
            return true;
        }

        static bool IsElevated => (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);

        static void Main(string[] args)
        {
            if (!IsElevated)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName);
                // Each argument is wrapped in double quotes so that ones containing spaces reach
                // the elevated copy whole.
                startInfo.Arguments = String.Join(" ", args.Select(s => "\"" + s + "\"").ToArray());
                startInfo.Verb = "runas";
                try
                {
                    Process.Start(startInfo);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    Console.WriteLine($"{ex}");
                }
                return;
            }

            string title;
            string successMessage;
            string errorMessage;
            bool restartUserService = false;
            bool restartBtService = false;

            var svcControllerBluetoothUserService = GetServiceByName(BTUSERSERVICE);
            // With the null-conditional, a missing user service counts as not running, so it is
            // left alone.
            if (svcControllerBluetoothUserService?.Status == ServiceControllerStatus.Running && StopService(BTUSERSERVICE))
            {
                restartUserService = true;
            }

            var svcControllerBthserv = GetServiceByName(BTSERVICE);
            if (svcControllerBthserv?.Status == ServiceControllerStatus.Running)
                StopService(BTSERVICE);
            try
            {
                Console.WriteLine("Starting bthserv");
                try
                {
                    GetServiceByName(BTSERVICE)?.Start();
                    // Set only when Start returns without throwing; it decides which message box
                    // appears below.
                    restartBtService = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{ex}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{ex}");
            }
            if (restartUserService)
            {
                // Looked up again because the earlier controller may hold a stale status.
                ServiceController svcController = GetServiceByName(BTUSERSERVICE);
                Console.WriteLine("Starting " + svcController.ServiceName);
                try
                {
                    svcController?.Start();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{ex}");
                }
            }

            title = "";
            successMessage = "";
            errorMessage = "";
            // For example, the arguments "Bluetooth" "Restarted" give a title and a success
            // message; with no third argument, no error box can appear.
            if (args.Length >= 1)
            {
                title = args[0];
            }
            if (args.Length > 1)
            {
                successMessage = args[1];
            }
            if (args.Length > 2)
            {
                errorMessage = args[2];
            }

            // Either box is shown only when a title was supplied and the matching message is
            // non-empty.
            if (restartBtService && !string.IsNullOrEmpty(successMessage) && !string.IsNullOrEmpty(title))
                MessageBox.Show(successMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            if (!restartBtService && !string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(title))
                MessageBox.Show(errorMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
