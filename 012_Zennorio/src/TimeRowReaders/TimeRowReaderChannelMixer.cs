/*
 * Wraps a ChannelMixer with a fixed count of 32 channels and serialises every access through one
 * lock. Callers use 0-based channel numbers, which are shifted by one into the inner mixer's
 * 1-based numbering. For a mapping value, -1 disables the channel. SerializedState saves and
 * restores all mappings as an array shifted back down by one.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.SerialPort.BrabeLor;
using System.Linq;

namespace Zennorio.TimeRowReaders
{
    public class TimeRowReaderChannelMixer : ISettingSerializable
    {
        /// <summary>
        /// Every method and property that touches channelMixer takes this lock, including the
        /// serialisation getter and setter.
        /// </summary>
        private readonly object syncLock = new object();
        private readonly ChannelMixer channelMixer = new ChannelMixer();

        /// <summary>
        /// The size used for the range check in the indexer, for Apply's output width and for the
        /// mapping array rebuilt on load.
        /// </summary>
        public int ChannelCount { get { return 32; } }

        public bool IsIdentity
        {
            get
            {
                lock (syncLock)
                {
                    return channelMixer.IsIdentity;
                }
            }
        }

        public void Reset()
        {
            lock (syncLock)
            {
                channelMixer.Reset();
            }
        }

        public int this[int real_channel]
        {
            get
            {
                lock (syncLock)
                {
                    // For example, real_channel 0 queries inner channel 1, and the inner mixer's
                    // value is returned unchanged.
                    return channelMixer.GetMapping(real_channel + 1); // uses 1-based channels internally
                }
            }
            set
            {
                // Values outside -1..ChannelCount throw before the lock is taken, so the mappings
                // are left untouched.
                Ensure.IsInRange(value, "value", -1, "-1", ChannelCount, "MaxSensorCount");

                lock (syncLock)
                {
                    if (value == -1)
                    {
                        // -1 disables the channel rather than mapping it, and the early return
                        // still releases the lock.
                        channelMixer.SetDisabled(real_channel + 1);
                        return;
                    }
                    // For example, this[2] = 5 maps inner channel 3 to 6.
                    channelMixer.SetMapping(real_channel + 1, value + 1); // uses 1-based channels internally
                }
            }
        }

        public int[] Apply(int[] row)
        {
            lock (syncLock)
            {
                // ToArray runs inside the lock, so the mapped row is fully built before another
                // thread can change the mappings.
                return channelMixer.ApplyMappings(row, ChannelCount).ToArray();
            }
        }

        public ChannelMixer CreateCopy()
        {
            lock (syncLock)
            {
                // A new ChannelMixer is filled with the current mappings, so callers get a
                // separate instance rather than the wrapped one.
                var current = channelMixer.GetAllMappings();
                var copy = new ChannelMixer();
                copy.SetAllMappings(current);
                return copy;
            }
        }

        /// <summary>
        /// The parameter shadows the field, so this.channelMixer is the target and the argument is
        /// only read.
        /// </summary>
        public void SetMappingsTo(ChannelMixer channelMixer)
        {
            lock (syncLock)
            {
                var source = channelMixer.GetAllMappings();
                this.channelMixer.SetAllMappings(source);
            }
        }

        /// <summary>
        /// nx = n0 + (n1 * x) + (n2 * x^2) + ... + (nk * x^k)
        /// channelMixer.GetMaxBoxIdExpected(32) -> k
        /// </summary>
        /// <returns>int, the k for the formula above. Or null, if no mapping is set.</returns>
        public int? GetMaxBoxIdExpected(int sensorCount)
        {
            lock (syncLock)
            {
                return channelMixer.GetMaxBoxIdExpected(sensorCount);
            }
        }

        public string ToAsciiString()
        {
            lock (syncLock)
            {
                return channelMixer.SerializeToAsciiString();
            }
        }

        public ISettingNode SerializedState
        {
            get
            {
                var arr = new SettingArrayOfValues();

                lock (syncLock)
                {
                    // Each stored mapping is written minus one: inner 1 becomes 0, and an inner 0
                    // becomes -1.
                    var all_mappings = channelMixer.GetAllMappings();

                    foreach (int mapping in all_mappings)
                    {
                        arr.Add().Write(mapping - 1);
                    }
                }

                return arr;
            }
            set
            {
                if (value == null)
                {
                    // A null node resets the mixer instead of loading mappings.
                    this.Reset();
                    return;
                }

                Ensure.IsTrue(value is SettingArrayOfValues, "value is SettingArrayOfValues");
                var arr = (SettingArrayOfValues)value;

                lock (syncLock)
                {
                    // The array is always ChannelCount long; entries past arr.Count stay 0. For
                    // example, saved values [0, 1, -1] become [1, 2, 0, 0, …].
                    var all_mappings = new int[ChannelCount];

                    for (int i = 0; i < arr.Count; i++)
                    {
                        // Adding one undoes the getter's minus one.
                        all_mappings[i] = arr[i].ReadInt32() + 1;
                    }

                    this.channelMixer.SetAllMappings(all_mappings);
                }
            }
        }
    }
}
