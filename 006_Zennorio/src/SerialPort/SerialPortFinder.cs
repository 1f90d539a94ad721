/*
 * Builds a list of serial ports by querying four sources at once: SerialPort.GetPortNames on a
 * pool thread, and three WMI classes through AsyncWmiQuery, which turns the asynchronous
 * GetInstances callbacks into a task. Each source yields SerialPortAddress values carrying
 * whatever caption and hardware information that source offers. FindAddressesAsync waits for all
 * four, then CombineSources merges entries with the same port name, ignoring case, and sorts them.
 * Cancellation stops only the WMI queries. A source that fails logs a warning and contributes an
 * empty array instead of faulting.
 */
using Zennorio.Log;
using Mechanical.Conditions;
using Mechanical.Core;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Zennorio.SerialPort
{
    public static class SerialPortFinder
    {
        #region Parts

        private static Task<SerialPortAddress[]> GetPortNamesAsync()
        {
            return Task<SerialPortAddress[]>.Factory.StartNew(() =>
            {
                // Any exception, including a blank name rejected by SerialPortAddress, discards
                // every name from this source.
                try
                {
                    var fromReg = System.IO.Ports.SerialPort.GetPortNames();
                    var ret = new SerialPortAddress[fromReg.Length];
                    for (var i = 0; i < fromReg.Length; i++)
                    {
                        ret[i] = new SerialPortAddress(fromReg[i]);
                    }
                    return ret;
                }
                catch (Exception ex)
                {
                    FLog.Warn("SerialPort.GetPortNames failed!", ex);
                    return new SerialPortAddress[0];
                }
            });
        }

        private static Task<SerialPortAddress[]> GetMSSerialAsync(out AsyncWmiQuery query)
        {
            // MSSerial_PortName supplies PortName as the port and InstanceName as the caption,
            // with no hardware address.
            query = new AsyncWmiQuery("MSSerial_PortName", "PortName", "InstanceName", null);
            return query.Task;
        }

        /// <summary>
        /// The match is case-sensitive and finds every occurrence, for example "COM12" inside a
        /// device name.
        /// </summary>
        private static readonly Regex W32PnpRegex = new Regex(@"COM\d+", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Win32_PnPEntity is queried with its Name as the port value, so each full Name, such as
        /// "USB Serial Device (COM3)", is searched for COMn substrings. Each match becomes a port
        /// named "COM3" whose caption is the full Name and whose hardware address is PNPDeviceID.
        /// An entry with no match contributes nothing.
        /// </summary>
        private static Task<SerialPortAddress[]> GetPnPEntityAsync(out AsyncWmiQuery query)
        {
            query = new AsyncWmiQuery("Win32_PnPEntity", "Name", null, "PNPDeviceID");
            return query.Task.ContinueWith(prevTask =>
            {
                // extract substrings and return
                var list = new List<SerialPortAddress>();
                foreach (var item in prevTask.Result)
                {
                    var matches = SerialPortFinder.W32PnpRegex.Matches(item.PortName);
                    foreach (Match match in matches)
                    {
                        list.Add(new SerialPortAddress(match.Value, item.PortName, item.HardwareAddress));
                    }
                }
                return list.ToArray();
            });
        }

        private static Task<SerialPortAddress[]> GetW32SerialPortAsync(out AsyncWmiQuery query)
        {
            // Win32_SerialPort supplies DeviceID as the port, Name as the caption and PNPDeviceID
            // as the hardware address.
            query = new AsyncWmiQuery("Win32_SerialPort", "DeviceID", "Name", "PNPDeviceID");
            return query.Task;
        }

        /// <summary>
        /// Wraps one WMI GetInstances call. ObjectReady adds one SerialPortAddress per instance to
        /// results, and Completed publishes a snapshot through the task completion source and then
        /// releases the observer and the class. The code here completes the task with a result and
        /// never faults it.
        /// </summary>
        private class AsyncWmiQuery
        {
            readonly string className;
            readonly string nameProperty;
            readonly string portProperty;
            readonly string addressProperty;

            readonly List<SerialPortAddress> results;
            readonly TaskCompletionSource<SerialPortAddress[]> tcs;

            ManagementOperationObserver watcher;
            ManagementClass mclass;

            internal AsyncWmiQuery(
                string className,
                string portProperty,
                string nameProperty,
                string addressProperty)
            {
                // The class and port property are required. The name and address properties may be
                // null, and ReadProperty then yields null for them.
                Ensure.That(name: "className", obj: className).NotNullOrWhiteSpace();
                Ensure.That(name: "portProperty", obj: portProperty).NotNullOrWhiteSpace();

                this.className = className;
                this.nameProperty = nameProperty;
                this.portProperty = portProperty;
                this.addressProperty = addressProperty;

                this.results = new List<SerialPortAddress>();
                this.tcs = new TaskCompletionSource<SerialPortAddress[]>();

                try
                {
                    this.watcher = new ManagementOperationObserver();
                    this.watcher.ObjectReady += this.OnNextFound;
                    this.watcher.Completed += this.OnCompleted;
                    this.mclass = new ManagementClass(this.className);
                    this.mclass.GetInstances(this.watcher);
                }
                catch (Exception ex)
                {
                    this.StoreParameters(ex.StoreFileLine());
                    FLog.Warn("Failed to start WMI request!", ex);
                    // If the request cannot start, completing at once with the empty results keeps
                    // Task from waiting forever.
                    this.OnCompleted(null, null);
                }
            }

            /// <summary>
            /// Attaches the query settings to the exception before it is logged, plus the error
            /// code when it is a ManagementException.
            /// </summary>
            private void StoreParameters(Exception e)
            {
                e.Store("wmiClass", this.className);
                e.Store("wmiPortProperty", this.portProperty);
                e.Store("wmiCaptionProperty", this.nameProperty);
                e.Store("wmiHardwareProperty", this.addressProperty);

                if (e is ManagementException me && me.NotNullReference())
                {
                    e.Store("wmiErrorCode", me.ErrorCode);
                }
            }

            /// <summary>
            /// Unsubscribes both handlers and disposes the ManagementClass, ignoring dispose
            /// errors. Afterwards watcher is null, so Cancel has nothing to cancel.
            /// </summary>
            private void Release()
            {
                if (this.watcher != null)
                {
                    this.watcher.ObjectReady -= this.OnNextFound;
                    this.watcher.Completed -= this.OnCompleted;
                    this.watcher = null;
                }

                if (this.mclass != null)
                {
                    try
                    {
                        this.mclass.Dispose();
                    }
                    catch
                    {
                    }
                    this.mclass = null;
                }
            }

            private static string ReadProperty(ObjectReadyEventArgs obj, string propertyName)
            {
                if (string.IsNullOrEmpty(propertyName))
                {
                    return null;
                }
                var value = obj.NewObject[propertyName];
                return value?.ToString();
            }

            /// <summary>
            /// An instance with an empty or missing port value is skipped. A failure reading the
            /// caption or hardware address is logged separately and leaves that value null, so the
            /// port is still added. A failure reading the port or building the address skips only
            /// that instance.
            /// </summary>
            private void OnNextFound(object sender, ObjectReadyEventArgs obj)
            {
                try
                {
                    var portName = AsyncWmiQuery.ReadProperty(obj, this.portProperty);
                    if (string.IsNullOrEmpty(portName) == false)
                    {
                        string caption = null;
                        try
                        {
                            caption = AsyncWmiQuery.ReadProperty(obj, this.nameProperty);
                        }
                        catch (Exception ex)
                        {
                            this.StoreParameters(ex.StoreFileLine());
                            FLog.Warn("Failed to read WMI properties!", ex);
                        }

                        string hardware = null;
                        try
                        {
                            hardware = AsyncWmiQuery.ReadProperty(obj, this.addressProperty);
                        }
                        catch (Exception ex)
                        {
                            this.StoreParameters(ex.StoreFileLine());
                            FLog.Warn("Failed to read WMI properties!", ex);
                        }
                        // The lock keeps Add from interleaving with the ToArray snapshot in
                        // OnCompleted.
                        lock (this.results)
                        {
                            this.results.Add(new SerialPortAddress(portName, caption, hardware));
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.StoreParameters(ex.StoreFileLine());
                    FLog.Warn("Failed to read WMI properties!", ex);
                }
            }

            /// <summary>
            /// TrySetResult turns a second completion into a no-op, so only the first snapshot
            /// counts. If taking the snapshot throws, an empty array is set instead, and Release
            /// runs either way.
            /// </summary>
            private void OnCompleted(object sender, CompletedEventArgs obj)
            {
                try
                {
                    lock (this.results)
                    {
                        this.tcs.TrySetResult(this.results.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    this.StoreParameters(ex.StoreFileLine());
                    FLog.Error("Failed to set WMI query results!", ex);
                    try
                    {
                        this.tcs.TrySetResult(new SerialPortAddress[0]);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    this.Release();
                }
            }

            internal Task<SerialPortAddress[]> Task => this.tcs.Task;

            internal void Cancel()
            {
                try
                {
                    this.watcher?.Cancel();
                }
                catch
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// The first entry seen for a name keeps its spelling, and later entries are merged in
        /// through Merge, so sources passed earlier win on name case. For example, "COM3" from
        /// GetPortNames with no caption, followed by "COM3" from Win32_PnPEntity with caption "USB
        /// Serial Device (COM3)", gives one entry with that caption and its PNPDeviceID. The sort
        /// is an ordinal string sort, so "COM10" comes before "COM3".
        /// </summary>
        private static SerialPortAddress[] CombineSources(params SerialPortAddress[][] sources)
        {
            var results = new Dictionary<string, SerialPortAddress>(SerialPortAddress.PortNameComparer);

            if (sources.NotNullReference())
            {
                foreach (var source in sources)
                {
                    if (source.NotNullReference())
                    {
                        foreach (var port in source)
                        {
                            if (results.TryGetValue(port.PortName, out var existing) == false)
                            {
                                // add
                                results.Add(port.PortName, port);
                            }
                            else
                            {
                                // update
                                existing = SerialPortAddress.Merge(existing, port);
                                results[existing.PortName] = existing;
                            }
                        }
                    }
                }
            }

            return results.Values.OrderBy(p => p.PortName, SerialPortAddress.PortNameComparer).ToArray();
        }

        public static Task<SerialPortAddress[]> FindAddressesAsync(CancellationToken token)
        {
            var taskW32SerialPortName = SerialPortFinder.GetPortNamesAsync();
            var taskMSSerialName = SerialPortFinder.GetMSSerialAsync(out var msserialQuery);
            var taskPnpEntity = SerialPortFinder.GetPnPEntityAsync(out var w32PnPQuery);
            var taskW32SerialPort = SerialPortFinder.GetW32SerialPortAsync(out var w32SerialPortQuery);

            if (token.CanBeCanceled)
            {
                // Only the three WMI queries are cancelled. The GetPortNames task runs to
                // completion regardless, and any errors from cancelling are swallowed inside
                // Cancel.
                token.Register(() =>
                {
                    msserialQuery?.Cancel();
                    w32PnPQuery?.Cancel();
                    w32SerialPortQuery?.Cancel();
                });
            }

            // WhenAll returns the four arrays in argument order, which is the order in which
            // CombineSources merges them.
            return Task.WhenAll(taskW32SerialPortName, taskMSSerialName, taskPnpEntity, taskW32SerialPort).ContinueWith(t =>
            {
                // try to make sure (not guaranteed) that GC does not finalize these objects earlier
                GC.KeepAlive(msserialQuery);
                GC.KeepAlive(w32PnPQuery);
                GC.KeepAlive(w32SerialPortQuery);

                return SerialPortFinder.CombineSources(t.Result);
            });
        }
    }
}
