/*
 * Describes a byte range of a stream by its start offset and length, with a helper that asks
 * whether any span in a list covers a position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.ZipRecovery
{
    readonly struct StreamSpan
    {
        public StreamSpan(long fileOffset, uint totalSize)
        {
            FileOffset = fileOffset;
            TotalSize = totalSize;
        }

        public long FileOffset { get; }
        public uint TotalSize { get; }
        public long EndOffset { get { return FileOffset + TotalSize; } }

        /// <summary>
        /// The range is half-open: a span at 100 with size 20 covers 100 through 119, but not 120.
        /// </summary>
        public bool Contains(long position)
        {
            return FileOffset <= position && position < EndOffset;
        }

        public static class List
        {
            public static List<StreamSpan> CreateNew()
            {
                return new List<StreamSpan>();
            }

            public static bool Contains(List<StreamSpan> list, long pos)
            {
                return list.Any(span => span.Contains(pos));
            }
        }
    }
}
