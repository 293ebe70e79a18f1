// Stand-in for the NIR controller hardware, written from this project's controller library (002:
// NirCommandLocator's command table, firmware 1.49 layouts). Not a rebuild of the device: a TCP
// listener on 127.0.0.1:8888 that answers each command with a reply of the length the library
// expects, from the state it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NirDevice
{
    /// <summary>
    /// Action and write commands answer 65 ('A'); a write also stores its payload in the reply of
    /// its paired read. Reads answer what was written or preset, zeros elsewhere; version 1.49.
    /// </summary>
    public class Device : IDisposable
    {
        public const int Port = 8888;
        private const byte ReadShiftReportPrimary = 0x46;

        // command: { request length, reply length[, read it writes to, request offset, reply offset] }
        private static readonly Dictionary<byte, int[]> Commands = new Dictionary<byte, int[]>
        {
            [0x30] = new[] { 2, 1 }, [0x31] = new[] { 1, 3 }, [0x32] = new[] { 1, 103 },
            [0x33] = new[] { 101, 1, 0x32, 1, 3 }, [0x34] = new[] { 20, 1 },
            [0x35] = new[] { 1, 376 }, [0x36] = new[] { 1, 376 }, [0x37] = new[] { 1, 376 },
            [0x38] = new[] { 1, 1 }, [0x39] = new[] { 2, 203 }, [0x3A] = new[] { 1, 1 }, [0x3B] = new[] { 1, 1 },
            [0x3C] = new[] { 202, 1, 0x39, 2, 3 }, [0x3D] = new[] { 1, 1350 }, [0x3F] = new[] { 1, 66 },
            [0x40] = new[] { 374, 1, 0x35, 1, 3 }, [0x41] = new[] { 374, 1, 0x36, 1, 3 }, [0x42] = new[] { 374, 1, 0x37, 1, 3 },
            [0x43] = new[] { 1, 298 }, [0x44] = new[] { 296, 1, 0x43, 1, 3 }, [0x45] = new[] { 66, 1, 0x3F, 1, 1 },
            [0x46] = new[] { 1, 1002 }, [0x47] = new[] { 1, 6 }, [0x48] = new[] { 6, 1, 0x47, 1, 1 },
            [0x49] = new[] { 1, 1 }, [0x4A] = new[] { 3, 350 }, [0x4B] = new[] { 2, 150 }, [0x4C] = new[] { 5, 1 },
            [0x4D] = new[] { 1, 3 }, [0x4E] = new[] { 3, 1, 0x4D, 1, 1 }, [0x4F] = new[] { 1, 653 },
            [0x50] = new[] { 2, 200 }, [0x51] = new[] { 1, 1 }, [0x52] = new[] { 3, 470 }, [0x53] = new[] { 2, 1 },
            [0x54] = new[] { 3, 170 }, [0x57] = new[] { 1, 36 }, [0x58] = new[] { 34, 1, 0x57, 1, 3 },
            [0x59] = new[] { 10, 1 }, [0x5A] = new[] { 1, 9 }, [0x5B] = new[] { 7, 1, 0x5A, 1, 3 },
            [0x5E] = new[] { 3, 1, 0x5F, 1, 1 }, [0x5F] = new[] { 1, 3 }, [0x60] = new[] { 1, 1450 },
            [0x61] = new[] { 1, 6 }, [0x62] = new[] { 2, 1, 0x3F, 1, 1 }, [0x78] = new[] { 514, 1 },
        };

        // Products are kept per index, taken from request byte 1.
        private static readonly byte[] Indexed = { 0x39, 0x3C };

        private readonly object _lock = new object();
        private readonly Dictionary<int, byte[]> _replies = new Dictionary<int, byte[]>();
        private readonly Dictionary<byte, byte[]> _requests = new Dictionary<byte, byte[]>();
        private readonly Queue<byte[]> _runs = new Queue<byte[]>();
        private TcpListener _listener;

        public Device()
        {
            Preset("31 1=01 31");
        }

        public void Start()
        {
            var listener = _listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(() => Accept(listener)) { IsBackground = true }.Start();
        }

        public void Stop() => _listener?.Stop();

        public void Dispose() => Stop();

        /// <summary>
        /// One preset: "&lt;command hex&gt;[:&lt;product index hex&gt;] &lt;offset&gt;=&lt;hex bytes&gt; ...",
        /// e.g. "4A 24=FA 00" sets reply bytes 24 and 25 of command 0x4A. Offsets are decimal
        /// reply offsets. Each line for 0x46 queues one primary run; '#' starts a comment line.
        /// </summary>
        public void Preset(string line)
        {
            var tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0 || tokens[0].StartsWith("#")) return;
            var head = tokens[0].Split(':');
            var command = Convert.ToByte(head[0], 16);
            lock (_lock)
            {
                var reply = command == ReadShiftReportPrimary ? new byte[Commands[command][1]]
                    : Stored(command | (head.Length > 1 ? Convert.ToByte(head[1], 16) << 8 : 0));
                var at = 0;
                foreach (var parts in tokens.Skip(1).Select(t => t.Split('=')))
                {
                    if (parts.Length == 2) at = int.Parse(parts[0]);
                    reply[at++] = Convert.ToByte(parts[parts.Length - 1], 16);
                }
                if (command == ReadShiftReportPrimary) _runs.Enqueue(reply);
            }
        }

        public void Load(string path)
        {
            foreach (var line in File.ReadAllLines(path)) Preset(line);
        }

        /// <summary>The last request received with this command byte, or null.</summary>
        public byte[] LastRequest(byte command)
        {
            lock (_lock) return _requests.TryGetValue(command, out var request) ? request : null;
        }

        private void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // stopped
            }
        }

        /// <summary>Answers commands until the client closes; a connection with no bytes is fine.</summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    byte[] request;
                    while ((request = ReadRequest(stream)) != null)
                    {
                        var reply = Answer(request);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException)
                {
                    // the client went away
                }
            }
        }

        /// <summary>Null at the end of the stream or on an unknown command, which closes the connection.</summary>
        private static byte[] ReadRequest(Stream stream)
        {
            var header = stream.ReadByte();
            if (header < 0 || !Commands.TryGetValue((byte)header, out var command)) return null;
            var request = new byte[command[0]];
            request[0] = (byte)header;
            for (int n = 1, read; n < request.Length; n += read)
                if ((read = stream.Read(request, n, request.Length - n)) == 0) return null;
            return request;
        }

        private byte[] Answer(byte[] request)
        {
            var command = Commands[request[0]];
            lock (_lock)
            {
                _requests[request[0]] = request;
                if (request[0] == ReadShiftReportPrimary)
                    return _runs.Count > 0 ? _runs.Dequeue() : new byte[command[1]];
                if (command.Length > 2)
                {
                    var read = Stored(Key((byte)command[2], request));
                    Buffer.BlockCopy(request, command[3], read, command[4], Math.Min(request.Length - command[3], read.Length - command[4]));
                }
                return (byte[])Stored(Key(request[0], request)).Clone();
            }
        }

        private static int Key(byte command, byte[] request) => Indexed.Contains(command) ? command | request[1] << 8 : command;

        private byte[] Stored(int key)
        {
            if (!_replies.TryGetValue(key, out var reply))
            {
                reply = new byte[Commands[(byte)key][1]];
                if (reply.Length == 1) reply[0] = 65;
                _replies[key] = reply;
            }
            return reply;
        }
    }
}
