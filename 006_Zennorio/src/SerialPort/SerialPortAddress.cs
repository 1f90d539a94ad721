/*
 * Identifies a serial port by a trimmed, non-blank name with an optional caption and hardware
 * address. Names compare case-insensitively, and Merge combines two entries for the same port into
 * one.
 */
using Mechanical.Conditions;
using Mechanical.Core;
using System;

namespace Zennorio.SerialPort
{
    /// <summary>
    /// COM port address, containing name and optionally more detailed info.
    /// </summary>
    public struct SerialPortAddress
    {
        /// <summary>
        /// Use this with <see cref="string.Equals(string,string)"/>, <see cref="string.Compare(string,string)"/> etc
        /// when comparing port names/addresses.
        /// </summary>
        public static readonly StringComparer PortNameComparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Use this when comparing port names/addresses.
        /// </summary>
        public static readonly StringComparison PortNameComparison = StringComparison.OrdinalIgnoreCase;

        readonly string portName;
        readonly string displayName;
        readonly string hardwareAddress;

        /// <summary>
        /// A blank or null name throws, with all three arguments attached to the exception. The
        /// caption and hardware address are kept as given, untrimmed.
        /// </summary>
        public SerialPortAddress(string port,
            string caption = null,
            string hardwareAddr = null)
        {
            if (port.NullOrWhiteSpace())
            {
                throw new ArgumentException("Invalid COM port name!")
                    .Store("portName", port)
                    .Store("displayName", caption)
                    .Store("hardwareAddress", hardwareAddr);
            }

            this.portName = port.Trim();
            this.displayName = caption;
            this.hardwareAddress = hardwareAddr;
        }

        public string PortName => this.portName;

        /// <summary>
        /// Prefixes the caption with the port name, for example "COM3: USB Serial Device (COM3)",
        /// or returns the bare name when the caption is blank.
        /// </summary>
        public string DisplayName => this.displayName.NullOrWhiteSpace() ? this.portName : this.portName + ": " + this.displayName;

        public string HardwareAddress => this.hardwareAddress;

        public override string ToString()
        {
            return this.DisplayName;
        }

        /// <summary>
        /// Keeps port1's spelling of the name and, for the caption and the hardware address,
        /// whichever string is longer. It reads the raw displayName field rather than the
        /// DisplayName property, so the port prefix is not merged into the caption.
        /// </summary>
        public static SerialPortAddress Merge(SerialPortAddress port1, SerialPortAddress port2)
        {
            if (!SerialPortAddress.PortNameComparer.Equals(port1.PortName, port2.PortName))
            {
                throw new ArgumentException("Different port names!")
                    .Store("portName1", port1.PortName)
                    .Store("portName2", port2.PortName);
            }

            return new SerialPortAddress(
                port1.PortName,
                SerialPortAddress.SelectLongerString(port1.displayName, port2.displayName),
                SerialPortAddress.SelectLongerString(port1.HardwareAddress, port2.HardwareAddress));
        }

        /// <summary>
        /// Null counts as length 0 and ties return str2, so null versus "" yields "", and two
        /// strings of equal length yield str2.
        /// </summary>
        static string SelectLongerString(string str1, string str2)
        {
            var len1 = str1.NullReference() ? 0 : str1.Length;
            var len2 = str2.NullReference() ? 0 : str2.Length;
            return len1 > len2 ? str1 : str2;
        }
    }
}
