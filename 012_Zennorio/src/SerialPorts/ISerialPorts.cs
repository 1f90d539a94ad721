/*
 * Holds serial port names and runs a detection that can be cancelled or ended, signalling when it
 * finishes.
 */
using System;
using System.Collections.Generic;

namespace Zennorio.SerialPorts
{
    interface ISerialPorts
    {
        IList<string> PortNames { get; }
        void SetPortNames(string[] names);
        void BeginDetection();
        void CancelDetection();
        void EndDetection();
        event EventHandler DetectionFinished;
        bool IsDetectionFinished { get; }
    }
}
