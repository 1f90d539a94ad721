/*
 * Writes CSV one field at a time, ends records, and flushes to disk.
 */
using System;

namespace Zennorio.Log
{
    internal interface ICsvWriter : IDisposable
    {
        string NewLine { get; }
        void WriteField(string field);
        void NextRecord();
        void FlushToDisk();
    }
}
