/*
 * Keeps a table that redirects each of 32 physical channel ids to a virtual channel id, with 0
 * meaning the channel is dropped, and applies that table to rows of timing values. Edits go
 * through SetMapping, which moves every other channel off the chosen target so no two enabled
 * channels share one. SetAllMappings instead rejects a whole table that has such a duplicate.
 * ApplyMappings reads the table to rebuild a row in virtual channel order, while ToString and
 * SerializeToAsciiString render only the entries that differ from the identity. Every read and
 * write of the table happens inside one private lock, which locked members re-enter when they call
 * the public GetMapping or SetMapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Zennorio.SerialPort.BrabeLor
{
    //*************************************************************************
    public class ChannelMixer
    {
        /// <summary>
        /// Virtual id 0 marks a physical channel whose value is dropped; valid channel ids run from
        /// 1 to MaxSensorCount.
        /// </summary>
        const int DisabledChannelId = 0;
        const int MaxSensorCount = 32;

        readonly int[] mappings; // index: physical channel id, value: virtual channel id
        /// <summary>
        /// Monitor locks are reentrant, so a member holding this lock can still call GetMapping,
        /// SetMapping or IsIdentity, which take it again.
        /// </summary>
        readonly object syncLock = new object();

        //---------------------------------------------------------------------
        public ChannelMixer()
        {
            mappings = new int[MaxSensorCount];
            // Reset fills the freshly zeroed array with the identity 1→1 … 32→32, so a new mixer
            // passes values through unchanged.
            Reset();
        }

        //---------------------------------------------------------------------
        #region global helpers

        static int FromChannelIdToArrayIndex(int channelId) => channelId - 1;
        static int FromArrayIndexToChannelId(int arrayIndex) => arrayIndex + 1;

        /// <summary>
        /// These helpers take 1-based channel ids and do no range check, so an id outside 1..32
        /// throws IndexOutOfRangeException from the array.
        /// </summary>
        static int GetMapping(int[] mappings, int fromChannelId) =>
            mappings[FromChannelIdToArrayIndex(fromChannelId)];

        static int SetMapping(int[] mappings, int fromChannelId, int toChannelId) =>
            mappings[FromChannelIdToArrayIndex(fromChannelId)] = toChannelId;

        /// <summary>
        /// Zeros may repeat freely, but any other repeated target counts as ambiguous; for example
        /// a table starting {5, 2, 5, 0, …} is ambiguous, while {0, 2, 0, 0, …} is not.
        /// </summary>
        static bool IsAmbiguous(int[] mappings)
        {
            var set = new HashSet<int>();
            for (var fromChannelId = 1; fromChannelId <= MaxSensorCount; fromChannelId++)
            {
                var toChannelId = GetMapping(mappings, fromChannelId);
                if (toChannelId != DisabledChannelId && !set.Add(toChannelId))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion global helpers

        //---------------------------------------------------------------------
        public int[] GetAllMappings()
        {
            // The caller gets a copy, so changing the returned array has no effect on the table.
            var result = new int[MaxSensorCount];

            lock (this.syncLock)
            {
                Array.Copy(this.mappings, result, MaxSensorCount);
            }

            return result;
        }

        //---------------------------------------------------------------------
        public void SetAllMappings(int[] newMappings)
        {
            // A null array counts as length 0, so null and wrong sizes both raise
            // ArgumentException.
            if ((newMappings?.Length ?? 0) != MaxSensorCount)
            {
                throw new ArgumentException("Invalid array length!");
            }

            foreach (var virtualChannelId in newMappings)
            {
                if (virtualChannelId < 0 || virtualChannelId > MaxSensorCount)
                {
                    throw new ArgumentOutOfRangeException($"Invalid {nameof(virtualChannelId)} value: {virtualChannelId}!");
                }
            }

            // All checks run on the caller's array before the lock is taken, and the table is only
            // overwritten once every check passes, so a rejected call leaves it unchanged.
            if (IsAmbiguous(newMappings))
            {
                throw new ArgumentException("Specified mapping is ambiguous!");
            }

            lock (this.syncLock)
            {
                Array.Copy(newMappings, this.mappings, MaxSensorCount);
            }
        }

        //---------------------------------------------------------------------
        public void SetMapping(int physicalChannelId, int virtualChannelId)
        {
            if (physicalChannelId < 1 || physicalChannelId > MaxSensorCount)
            {
                throw new ArgumentOutOfRangeException($"Invalid {nameof(physicalChannelId)} value: {physicalChannelId}!");
            }

            if (virtualChannelId < 0 || virtualChannelId > MaxSensorCount)
            {
                throw new ArgumentOutOfRangeException($"Invalid {nameof(virtualChannelId)} value: {virtualChannelId}!");
            }

            // After this call physicalChannelId is the only enabled channel targeting
            // virtualChannelId. Every other channel that targeted it is first pointed at itself
            // and, if the table then has any duplicate target, disabled instead. Example from the
            // identity: SetMapping(3, 5) sets 3→5; channel 5 also targets 5, so it tries 5→5,
            // clashes with 3→5 and ends disabled, leaving no channel targeting 3.
            lock (this.syncLock)
            {
                // First phase: set a candidate mapping
                SetMapping(this.mappings, physicalChannelId, virtualChannelId);

                // Second phase: Simplify the mapping.
                if (virtualChannelId != DisabledChannelId) // (Do not apply to the "disable" function)
                {
                    // The lookup is lazy and reads the live table as it goes, so a change made
                    // inside this loop is seen by the rest of the scan.
                    foreach (var reverseLookupChannelId in this.GetReverseLookupChannels(virtualChannelId))
                    {
                        if (reverseLookupChannelId != physicalChannelId)
                        {
                            // What is the simplest choice that avoids ambiguity?
                            SetMapping(this.mappings, reverseLookupChannelId, reverseLookupChannelId);
                            // IsAmbiguous checks the whole table, not just the retried channel, so
                            // any other duplicate present at this moment also sends the channel to
                            // disabled.
                            if (IsAmbiguous(this.mappings))
                            {
                                SetMapping(this.mappings, reverseLookupChannelId, DisabledChannelId);
                            }
                        }
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        public int GetMapping(int physicalChannelId)
        {
            if (physicalChannelId < 1 || physicalChannelId > MaxSensorCount)
            {
                throw new ArgumentOutOfRangeException($"Invalid {nameof(physicalChannelId)} value: {physicalChannelId}!");
            }

            lock (this.syncLock)
            {
                return GetMapping(this.mappings, physicalChannelId);
            }
        }
        /// <summary>
        /// Disabling skips the second phase of SetMapping, so any number of channels can be
        /// disabled at once.
        /// </summary>
        public void SetDisabled(int physicalChannelId) => SetMapping(physicalChannelId, DisabledChannelId);

        public bool IsDisabled(int physicalChannelId) =>
            this.GetMapping(physicalChannelId) == DisabledChannelId;

        /// <summary>
        /// This is also true for a disabled channel, because 0 never equals a valid channel id.
        /// </summary>
        public bool IsRedirected(int physicalChannelId) =>
            this.GetMapping(physicalChannelId) != physicalChannelId;

        //---------------------------------------------------------------------
        public bool IsIdentity
        {
            // A single disabled or redirected channel makes this false; holding the lock keeps the
            // 32 reads consistent with each other.
            get
            {
                lock (this.syncLock)
                {
                    for (var physicalChannelId = 1; physicalChannelId <= MaxSensorCount; physicalChannelId++)
                    {

                        if (this.GetMapping(physicalChannelId) != physicalChannelId)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// The result is always the identity, whatever the starting state: step k leaves channel k
        /// targeting k, and later steps only touch channels that target a later id.
        /// </summary>
        public void Reset()
        {
            lock (this.syncLock)
            {
                for (var channelId = 1; channelId <= MaxSensorCount; channelId++)
                {
                    this.SetMapping(channelId, channelId);
                }
            }
        }

        //---------------------------------------------------------------------
        public int? GetMaxBoxIdExpected(int sensorCount)
        {
            // Finds the highest physical channel whose target is enabled and no greater than
            // sensorCount; because the loop ascends, each match replaces the previous one. The
            // result is null when nothing qualifies, for example when every channel is disabled or
            // sensorCount is below 1. Each GetMapping call locks on its own, so a concurrent edit
            // can show up partway through the scan.
            var memo = (int?)null;

            for (var physicalChannelId = 1; physicalChannelId <= MaxSensorCount; physicalChannelId++)
            {
                var virtualChannelId = this.GetMapping(physicalChannelId);
                if (virtualChannelId != DisabledChannelId && virtualChannelId <= sensorCount && memo.GetValueOrDefault(int.MinValue) < physicalChannelId)
                {
                    memo = physicalChannelId;
                }
            }

            if (memo == null)
            {
                return null;
            }

            var maxUsedPhysicalChannelId = memo.Value;
            // Channels pair up per box number: 1 and 2 give 0, and 3 and 4 give 1; channel 6 gives
            // 6/2 - 1 = 2 and channel 5 gives 5/2 = 2.
            var isUpper = maxUsedPhysicalChannelId % 2 == 0;
            var boxNum = (isUpper) ? maxUsedPhysicalChannelId / 2 - 1 : maxUsedPhysicalChannelId / 2;

            return boxNum;
        }

        //---------------------------------------------------------------------
        public IList<int> ApplyMappings(IList<int> timeRow, int sensorCount)
        {
            if (timeRow == null)
            {
                return null;
            }

            lock (this.syncLock)
            {
                // The identity case hands back the caller's own list, neither copied nor trimmed
                // or padded to sensorCount.
                if (this.IsIdentity)
                {
                    return timeRow;
                }

                // Every other case returns a new list of exactly sensorCount entries, each -1
                // until a channel writes to it; Enumerable.Range throws for a negative
                // sensorCount.
                var result = new List<int>(Math.Max(timeRow.Count, sensorCount));
                result.AddRange(Enumerable.Range(0, sensorCount).Select(_ => -1));

                void Set(List<int> list, int channelId, int value)
                {
                    var index = FromChannelIdToArrayIndex(channelId);

                    while (index >= list.Count)
                    {
                        list.Add(-1);
                    }

                    list[index] = value;
                }

                // Entry i belongs to physical channel i+1 and is written to the slot of that
                // channel's target, and a row longer than 32 entries makes GetMapping throw.
                // Example with 3→5, 5 disabled and sensorCount 6: [a,b,c,d,e,f] becomes
                // [a,b,-1,d,c,f], because c moves to slot 5, e is dropped and nothing fills slot
                // 3.
                for (var index = 0; index < timeRow.Count; index++)
                {
                    var toChannelId = FromArrayIndexToChannelId(index);
                    var fromChennelId = this.GetMapping(toChannelId);
                    if (fromChennelId != DisabledChannelId && fromChennelId <= sensorCount)
                    {
                        Set(result, fromChennelId, timeRow[index]);
                    }
                }

                return result;
            }
        }

        //---------------------------------------------------------------------
        public IList<int> ApplyMappings(IList<F3DRawData> readings, int sensorCount)
        {
            if(readings == null)
            {
                return null;
            }
            // Each reading's two id/value pairs are spread into a flat row at index id - 1, with
            // gaps padded by -1. A later reading with the same id overwrites an earlier one, and
            // an id below 1 makes the list indexer throw. For example, one reading with ID1 3 and
            // ID2 4 gives [-1, -1, t1, t2].
            var timeRow = new List<int>(readings.Count * 2);

            void Set(int index, int value)
            {
                while(timeRow.Count <= index)
                {
                    timeRow.Add(-1);
                }

                timeRow[index] = value;
            }

            foreach (var reading in readings)
            {
                Set(reading.ID1 - 1, reading.RawMicroseconds1);
                Set(reading.ID2 - 1, reading.RawMicroseconds2);
            }

            // The flat row is then remapped under the lock by the IList<int> overload.
            return this.ApplyMappings(timeRow, sensorCount);
        }

        //---------------------------------------------------------------------
        public override string ToString()
        {
            lock (this.syncLock)
            {
                // An identity table renders as an empty string.
                if (this.IsIdentity)
                {
                    return string.Empty;
                }

                var sb = new StringBuilder();

                // Non-identity mapping
                for (var physicalChannelId = 1; physicalChannelId <= MaxSensorCount; physicalChannelId++)
                {
                    // The first pass lists enabled redirects as p→v; Append leaves out channels
                    // that target themselves.
                    if (!this.IsDisabled(physicalChannelId))
                    {
                        var virtualChannelId = this.GetMapping(physicalChannelId);
                        Append(physicalChannelId, virtualChannelId);
                    }
                }

                // Disabled channels
                for (var physicalChannelId = 1; physicalChannelId <= MaxSensorCount; physicalChannelId++)
                {
                    // The second pass lists disabled channels as p🚫, but leaves out any channel
                    // whose id another channel now targets, since that redirect already explains
                    // it; with 3→5 and 5 disabled the text is just 3→5.
                    if (this.IsDisabled(physicalChannelId) && !IsChannelRedirectedTo(physicalChannelId))
                    {
                        Append(physicalChannelId, DisabledChannelId);
                    }
                }

                return sb.ToString();

                bool IsChannelRedirectedTo(int virtualChannelId)
                {
                    for (var physicalChannelId = 1; physicalChannelId <= MaxSensorCount; physicalChannelId++)
                    {
                        if (this.GetMapping(physicalChannelId) == virtualChannelId)
                        {
                            return true;
                        }
                    }
                    return false;
                }

                void Append(int physicalChannelId, int virtualChannelId)
                {
                    // Do not print "1 → 1" mappings
                    if (physicalChannelId != virtualChannelId)
                    {
                        // Every entry is at least two characters long, so a length above 1 means
                        // an entry was already written and a separator is needed.
                        if (sb.Length > 1)
                        {
                            sb.Append("    ");
                        }

                        sb.Append(physicalChannelId.ToString(CultureInfo.InvariantCulture));

                        if (virtualChannelId == DisabledChannelId)
                        {
                            sb.Append("🚫");
                        }
                        else
                        {
                            sb.Append("→");
                            sb.Append(virtualChannelId.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }

            }
        }

        //---------------------------------------------------------------------
        public string SerializeToAsciiString()
        {
            // Each entry that differs from the identity is written as p->v and joined with ", ",
            // and disabled channels appear as p->0; for example "3->5, 5->0", while the identity
            // gives an empty string. The table is read one locked GetMapping at a time, not under
            // one continuous lock.
            var result = new StringBuilder();

            for (int physicalChannelId = 1; physicalChannelId <= MaxSensorCount; physicalChannelId++)
            {
                var virtualChannelId = this.GetMapping(physicalChannelId);
                if (virtualChannelId != physicalChannelId)
                {
                    if (result.Length > 0)
                    {
                        result.Append(", ");
                    }
                    result.AppendFormat(CultureInfo.InvariantCulture, "{0}->{1}", physicalChannelId, virtualChannelId);
                }
            }

            return result.ToString();
        }

        //---------------------------------------------------------------------
        IEnumerable<int> GetReverseLookupChannels(int toChannel)
        {
            // Lazily yields, in ascending order, the physical channels whose current target is
            // toChannel. Each read locks separately, which is why SetMapping enumerates it while
            // already holding the lock.
            for (var fromChannel = 1; fromChannel <= MaxSensorCount; fromChannel++)
            {
                if (this.GetMapping(fromChannel) == toChannel)
                {
                    yield return fromChannel;
                }
            }
        }
    }
}
