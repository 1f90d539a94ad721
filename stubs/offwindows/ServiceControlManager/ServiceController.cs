// Stand-in for the Windows service control manager (System.ServiceProcess.ServiceController), which Mono lacks:
// there ServiceController.GetServices throws. Compiled into BluetoothServiceRestarter only off Windows, where this
// class in the program's own namespace is taken before System.ServiceProcess's.
// The services live in the text file that SERVICES_STANDIN_FILE names, one a line: name=Running or name=Stopped,
// with ",failstart" when starting it must fail. Stop and Start rewrite the file; no file means no services.
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace BluetoothServiceRestarter
{
    class ServiceController
    {
        static string File => Environment.GetEnvironmentVariable("SERVICES_STANDIN_FILE");

        public ServiceController(string name) { ServiceName = name; }

        public string ServiceName { get; }

        public ServiceControllerStatus Status =>
            Line().Split('=', ',')[1] == "Running" ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;

        public static ServiceController[] GetServices() =>
            string.IsNullOrEmpty(File) || !System.IO.File.Exists(File) ? new ServiceController[0]
                : Lines().Select(l => new ServiceController(l.Split('=')[0])).ToArray();

        public void Stop() => Set("Stopped");

        public void Start()
        {
            if (Line().EndsWith(",failstart"))
                throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.'.");
            Set("Running");
        }

        static string[] Lines() => System.IO.File.ReadAllLines(File).Where(l => l.Contains("=")).ToArray();

        string Line() => Lines().First(l => l.Split('=')[0] == ServiceName);

        void Set(string status) => System.IO.File.WriteAllLines(File, Lines()
            .Select(l => l.Split('=')[0] != ServiceName ? l : ServiceName + "=" + status + (l.EndsWith(",failstart") ? ",failstart" : "")));
    }
}
