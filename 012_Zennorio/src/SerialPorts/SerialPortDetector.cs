using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zennorio.OldCommon.Module;
using Zennorio.Utils;

namespace Zennorio.SerialPorts
{
    /// <summary>
    /// A service that detects serial ports.
    /// </summary>
    internal class SerialPortDetector : ServiceBase, ISerialPorts
    {
        private readonly bool filterPorts;
        private Task task;

        /// <summary>
        /// The filtered list of SerialPort names.
        /// </summary>
        public IList<string> PortNames { get; private set; }

        public SerialPortDetector(bool applicablePortsOnly)
        {
            this.filterPorts = applicablePortsOnly;
            this.PortNames = new string[] { };
            this.IsDetectionFinished = false;
        }

        private bool IsTaskFinished
        {
            // IsCompleted is already true for faulted tasks, so the IsFaulted check adds nothing.
            get { return (this.task == null || this.task.IsCompleted || this.task.IsFaulted); }
        }

        /// <summary>
        /// Begin asynchronous detection.
        /// </summary>
        public void BeginDetection()
        {
            // A call made while detection is still running is ignored and does not start a second
            // scan.
            if (this.IsTaskFinished)
            {
                // The results are cleared before the scan starts, so readers see an empty list
                // until OnPortsFound runs.
                this.PortNames = new string[] { };
                this.IsDetectionFinished = false;

                this.task = Task.Run(() =>
                {
                    SerialPortInfo[] found;
                    try
                    {
                        found = SerialPortInfo.FindQuick();
                    }
                    catch (Exception)
                    {
                        found = new SerialPortInfo[0];
                    }
                    OnPortsFound(found); // Task pool thread
                });
            }
        }

        /// <summary>
        /// Stop any asynchronous detection.
        /// </summary>
        public void CancelDetection()
        {
            // Simply waits for the detection to finish.
            this.EndDetection();
        }

        /// <summary>
        /// Block execution until detection ends.
        /// </summary>
        public void EndDetection()
        {
            if (!this.IsTaskFinished)
            {
                // If FindQuick threw, the scan finishes with an empty list of port names.
                this.task.Wait();
            }
        }

        /// <summary>
        /// Event raised when asynchronous detection ends.
        /// </summary>
        public event EventHandler DetectionFinished;

        public bool IsDetectionFinished { get; private set; }

        /// <summary>
        /// Function handles the result of the serial port detection.
        /// </summary>
        private void OnPortsFound(SerialPortInfo[] addresses)
        {
            if (this.filterPorts)
            {
                addresses = addresses.Where(IsApplicablePort).ToArray();
            }

            this.PortNames = (from addr in addresses select addr.PortName).ToList().AsReadOnly();

            this.IsDetectionFinished = true;

            // The event is raised on the task pool thread, so UI handlers must marshal back to the
            // UI thread.
            if (this.DetectionFinished != null)
                this.DetectionFinished(this, EventArgs.Empty);
        }

        private static bool IsApplicablePort(SerialPortInfo port)
        {
            bool Contains(string str)
            {
                return (!string.IsNullOrEmpty(port.DeviceName) &&
                        port.DeviceName.IndexOf(str, StringComparison.OrdinalIgnoreCase) != -1);
            }

            // Filter out Samsung USB Modem
            if (Contains("SAMSUNG"))
                return false;

            // Applicable for connecting is:
            return (Contains("Bluetooth") ||
                    (Contains("USB") && Contains("Serial")) ||
                     Contains("Prolific"));
        }

        /// <summary>
        /// Sets the port names.
        /// </summary>
        public void SetPortNames(string[] names)
        {
            // Unlike BeginDetection, an empty or null input leaves PortNames null, not an empty
            // list.
            if (names == null || names.Length == 0)
                this.PortNames = null;
            else
                this.PortNames = (string[])names.Clone();
        }
    }
}
