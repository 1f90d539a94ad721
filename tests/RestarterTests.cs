using System.Diagnostics;
using System.IO;
using Xunit;

namespace Zennorio.Tests
{
    // BluetoothServiceRestarter (013) on the service control manager's stand-in (SERVICES_STANDIN_FILE).
    public class RestarterTests
    {
        static string Run(string services, out string after)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, services);
            var exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "BluetoothServiceRestarter.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["SERVICES_STANDIN_FILE"] = file;
            using (var p = Process.Start(psi)) {
                var output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                Assert.True(p.WaitForExit(30000));
                after = File.ReadAllText(file);
                return output;
            }
        }

        [Fact]
        public void StopsUserServiceRestartsBthservThenStartsUserService()
        {
            var output = Run("Spooler=Running\nbthserv=Running\nBluetoothUserService_3a7f1=Running\n", out var after);
            Assert.Equal(new[] { "Stopping BluetoothUserService_3a7f1", "Stopping bthserv", "Starting bthserv", "Starting BluetoothUserService_3a7f1" },
                output.Trim().Split('\n'));
            Assert.Equal("Spooler=Running\nbthserv=Running\nBluetoothUserService_3a7f1=Running\n", after);
        }

        [Fact]
        public void FailedStartOfBthservIsReportedAndUserServiceStillStarted()
        {
            var output = Run("bthserv=Running,failstart\nBluetoothUserService_3a7f1=Running\n", out var after);
            Assert.Contains("Cannot start service bthserv", output);
            Assert.Equal("bthserv=Stopped,failstart\nBluetoothUserService_3a7f1=Running\n", after);
        }
    }
}
