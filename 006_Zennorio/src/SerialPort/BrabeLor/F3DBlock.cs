/*
 * Holds one measurement: a time row built either from remapped per-channel values or from raw
 * reading pairs, together with optional metadata and a voltage. Through FromMetadataOnly it can
 * instead hold only metadata, with no time row at all.
 */
using System;
using System.Collections.Generic;
using Mechanical.Core;
using Mechanical.Conditions;

namespace Zennorio.SerialPort.BrabeLor
{
    /// <summary>
    /// As a struct, default(F3DBlock) has a null TimeRow, Voltage and Metadata, and
    /// IsXmlOrMetadataLineOnly is false.
    /// </summary>
    public struct F3DBlock
    {
        public F3DBlock(IList<int> readings, int sensorCount, int measurementIndex, F3DMetadata? metadata = null, int? lastKnownVoltage = null)
        {
            if (readings.NullReference()) throw new ArgumentNullException().StoreFileLine();
            TimeRow = new F3DTimeRow(readings, sensorCount, measurementIndex);
            IsXmlOrMetadataLineOnly = false;
            // Voltage comes from the metadata's Battery when metadata is given, and otherwise from
            // lastKnownVoltage, which may also be null.
            Voltage = (metadata != null) ? metadata.Value.Battery : lastKnownVoltage;
            Metadata = metadata;
        }

        public F3DBlock(IList<F3DRawData> readings, int sensorCount, int measurementIndex, F3DMetadata? metadata = null, int? lastKnownVoltage = null)
        {
            if (readings.NullReference()) throw new ArgumentNullException(nameof(readings)).StoreFileLine();
            TimeRow = new F3DTimeRow(readings, sensorCount, measurementIndex);
            IsXmlOrMetadataLineOnly = false;
            Voltage = (metadata != null) ? metadata.Value.Battery : lastKnownVoltage;
            Metadata = metadata;
        }

        private F3DBlock(F3DMetadata metadata)
        {
            // TimeRow is null in this case, and IsXmlOrMetadataLineOnly is what tells such a block
            // apart from a measurement block.
            this.TimeRow = null;
            this.IsXmlOrMetadataLineOnly = true;
            this.Voltage = metadata.Battery;
            this.Metadata = metadata;
        }
        public static F3DBlock FromMetadataOnly(F3DMetadata metadata) => new F3DBlock(metadata);

        public bool IsXmlOrMetadataLineOnly { get; }
        public F3DTimeRow TimeRow { get; }
        public int? Voltage { get; }
        public F3DMetadata? Metadata { get; }

        public override string ToString() =>
            SafeString.InvariantFormat("{0} | {1}", TimeRow, SafeString.DebugPrint(Voltage));
    }
}
