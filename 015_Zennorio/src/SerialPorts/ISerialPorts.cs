/*
 * Holds the serial port names, which can be set directly or found by a detection run with begin,
 * cancel, end and finished signalling.
 */
using System.Collections.Generic;

namespace Zennorio.SerialPorts
{
	public interface ISerialPorts
	{
		IList<string> PortNames {get;}

		void SetPortNames(string[] names);

		void BeginDetection();
		void CancelDetection();
		void EndDetection();
		event System.EventHandler DetectionFinished;
		bool IsDetectionFinished {get;}

	}
}
