// Stand-in for the XDMessaging library (TheCodeKing.Net.Messaging): messages between programs on this machine.
// A message sent to a channel is a file in the channel's folder under the temporary folder; each listener
// registered on that channel picks it up (polling) and raises MessageReceived, then the file is removed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace TheCodeKing.Net.Messaging
{
    /// <summary>
    /// Carries messages through one set of files whatever the transport mode, where the library
    /// chooses window messages, files or mailslots by the mode; both factories here ignore their
    /// mode argument. Listeners look for new files every 250 ms on a timer thread.
    /// </summary>
    public enum XDTransportMode { WindowsMessaging, IOStream, MailSlot }

    public interface IXDBroadcast
    {
        void SendToChannel(string channelName, string message);
    }

    public interface IXDListener : IDisposable
    {
        event XDListener.XDMessageHandler MessageReceived;
        void RegisterChannel(string channelName);
        void UnRegisterChannel(string channelName);
    }

    public sealed class DataGram
    {
        public DataGram(string channel, string message) { Channel = channel; Message = message; }
        public string Channel { get; }
        public string Message { get; }
    }

    public sealed class XDMessageEventArgs : EventArgs
    {
        public XDMessageEventArgs(DataGram dataGram) { DataGram = dataGram; }
        public DataGram DataGram { get; }
    }

    public static class XDBroadcast
    {
        public static IXDBroadcast CreateBroadcast(XDTransportMode mode) => new Broadcast();

        sealed class Broadcast : IXDBroadcast
        {
            public void SendToChannel(string channelName, string message)
            {
                var dir = XDListener.ChannelDir(channelName);
                Directory.CreateDirectory(dir);
                var name = DateTime.UtcNow.Ticks.ToString("D20") + "_" + Guid.NewGuid().ToString("N");
                File.WriteAllText(Path.Combine(dir, name + ".tmp"), message);
                File.Move(Path.Combine(dir, name + ".tmp"), Path.Combine(dir, name + ".msg"));
            }
        }
    }

    public sealed class XDListener : IXDListener
    {
        public delegate void XDMessageHandler(object sender, XDMessageEventArgs e);

        readonly HashSet<string> channels = new HashSet<string>();
        readonly Timer timer;

        XDListener() { timer = new Timer(_ => Poll(), null, 250, 250); }

        public static IXDListener CreateListener(XDTransportMode mode) => new XDListener();

        internal static string ChannelDir(string channelName) =>
            Path.Combine(Path.GetTempPath(), "XDMessaging", channelName);

        public event XDMessageHandler MessageReceived;

        public void RegisterChannel(string channelName)
        {
            lock (channels) channels.Add(channelName);
        }

        public void UnRegisterChannel(string channelName)
        {
            lock (channels) channels.Remove(channelName);
        }

        void Poll()
        {
            string[] names;
            lock (channels) names = new List<string>(channels).ToArray();
            foreach (var channel in names) {
                var dir = ChannelDir(channel);
                if (!Directory.Exists(dir))
                    continue;
                var files = Directory.GetFiles(dir, "*.msg");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var file in files) {
                    string message;
                    try {
                        message = File.ReadAllText(file);
                        File.Delete(file);
                    } catch (IOException) {
                        continue;
                    }
                    MessageReceived?.Invoke(this, new XDMessageEventArgs(new DataGram(channel, message)));
                }
            }
        }

        public void Dispose() => timer.Dispose();
    }
}
