using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;

using NLog;

namespace BelteTix.NIR.Controller
{
    /// <summary>
    /// Provides functions regarding TCP/IP comunication with the instrument.
    /// </summary>
    public class RabbitTcpClient : IRabbitClient
    {
        /// <summary>
        /// Every connection uses this port; Connection supplies only the host name and the timeout.
        /// </summary>
        private const int PortNumber = 8888;

        // Should be equal or bigger than the device's datagram size.
        private const int MaxBufferSize = 0x801;

        #region Private members

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #endregion Private members

        #region Constructors

        /// <summary>
        /// Creates an instance of RabbitTcpClient.
        /// </summary>
        /// <param name="hostName">The Host name to connect to.</param>
        /// <param name="tcpipTimeout">Timeout in milliseconds.</param>
        public RabbitTcpClient(string hostName, int tcpipTimeout)
            : this(new Connection(hostName, tcpipTimeout))
        {
        }

        /// <summary>
        /// Creates an instance of RabbitTcpClient.
        /// </summary>
        /// <param name="controllerConnection">The Host name to connect to.</param>
        public RabbitTcpClient(Connection controllerConnection)
        {
            ControllerConnection = controllerConnection ?? throw new ArgumentNullException("controllerConnection");
        }

        #endregion Constructors

        /// <summary>
        ///  Gets or sets the HostName and TCP port to connect to.
        ///  Format is "HostName:PortNumber", for example, "255.255.255.255:3000".
        /// </summary>
        public Connection ControllerConnection { get; set; }

        /// <summary>
        /// Checks if controller connection is valid.
        /// </summary>
        /// <returns>True if valid, false otherwise</returns>
        public bool IsValid()
        {
            // Opens a separate connection only to test reachability; it is closed on leaving the
            // using block.
            using (var client = new TcpClient())
            {
                try
                {
                    // False when the connect does not finish within TcpipTimeout; a refused or
                    // failed connect comes out of Wait as an exception and also gives false.
                    return client.ConnectAsync(ControllerConnection.HostName, PortNumber).Wait(ControllerConnection.TcpipTimeout);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends each command passed, and returns the responses from commands.
        /// </summary>
        /// <param name="commands">List of commands to execute</param>
        /// <returns>The responses of all commands</returns>
        public byte[] ExecuteCommand(params IControllerCommand[] commands)
        {
            // All commands share one connection and run in the given order. Their replies are
            // concatenated, so the caller splits the result by each command's ResponseBytesCount.
            // Any failure is rethrown as ControllerException with the cause as inner exception.
            try
            {
                var responses = new List<byte>();

                using (TcpClient client = new TcpClient())
                {
                    // Just in case SendTimeout is no exactly what is needed in this case,
                    // eg. AV on controller.
                    client.ReceiveTimeout = ControllerConnection.TcpipTimeout;

                    // A connect that does not finish within the timeout is reported as
                    // ConnectionErr.
                    if (!client.ConnectAsync(ControllerConnection.HostName, PortNumber).Wait(ControllerConnection.TcpipTimeout))
                    {
                        throw new ControllerException(string.Format(Properties.Resources.ConnectionErr, ControllerConnection.HostName));
                    }

                    using (NetworkStream stream = client.GetStream())
                    {
                        foreach (IControllerCommand command in commands)
                        {
                            var sw = Stopwatch.StartNew();
                            sw.Start();

                            // The next command is written only after this reply has been fully
                            // read.
                            responses.AddRange(ExecuteCmdOnClient(command, stream));

                            sw.Stop();

                            if (Log.IsDebugEnabled)
                            {
                                // CommandBuffer[0] is the command header written by
                                // ComposeCommandBuffer.
                                Log.Debug("Tcpip: Cmd-0x{0}  Send/Recieve-{1}/{2}  Elapsed mSec - {3}",
                                                               command.CommandBuffer[0].ToString("X"), //make sure its 1 byte only
                                                              command.SendBytesCount,
                                                           command.ResponseBytesCount,
                                                                        sw.ElapsedMilliseconds);
                            }

                            if (Log.IsTraceEnabled)
                            {

                                var hexArray = command.CommandBuffer.Select(x => x.ToString("X2")).ToArray();
                                var hexString = String.Join("-", hexArray);

                                Log.Trace("Tcpip Cmd: Cmd-0x{0}  Bytes - {1}",
                                  command.CommandBuffer[0].ToString("X2"),
                                  hexString);
                            }
                        }
                    }

                    if (Log.IsTraceEnabled)
                    {
                        var hexArray = responses.Select(x => x.ToString("X2")).ToArray();
                        var hexString = String.Join("-", hexArray);

                        Log.Trace("tcp/ip Response: Bytes (Hex) - {0}",
                                  hexString);
                    }
                }

                return responses.ToArray();
            }
            catch (SocketException se)
            {
                // The socket error codes are carried by the inner exception.
                throw new ControllerException(string.Format(Properties.Resources.ConnectionErr, ControllerConnection.HostName, se.SocketErrorCode, se.NativeErrorCode), se);
            }
            catch (TimeoutException te)
            {
                throw new ControllerException(Properties.Resources.ControllerError, te);
            }
            catch (Exception ex)
            {
                // This also covers connect failures raised from Wait, which arrive wrapped in
                // AggregateException.
                throw new ControllerException(Properties.Resources.ControllerError, ex);
            }
        }

        #region Private methods

        /// <summary>
        /// Gets the command response of the particular instrument command .
        /// </summary>
        /// <param name="cmd">The command to execute</param>
        /// <param name="stream">The network stream of the tcp/ip client already connected to the instrument</param>
        /// <returns>The command response</returns>
        private byte[] ExecuteCmdOnClient(IControllerCommand cmd, NetworkStream stream)
        {
            // Declared outside the try so the byte count reached can be reported when a read
            // fails.
            var bytesRead = 0;

            try
            {
                var buffer = new byte[cmd.ResponseBytesCount];
                // Reads go into this buffer of MaxBufferSize (0x801 = 2049 bytes), so
                // ResponseBytesCount must not exceed it; only the expected count is copied out.
                var iobuffer = new byte[MaxBufferSize];

                stream.Write(cmd.CommandBuffer, 0, cmd.CommandBuffer.Length);

                // The deadline covers the whole reply, not each read. For example, with 2000 ms,
                // all partial reads together must finish within 2 s.
                var timeout = DateTime.Now.AddMilliseconds(ControllerConnection.TcpipTimeout);

                // While all the data is not red do the following
                while (bytesRead != cmd.ResponseBytesCount)
                {
                    // Each read appends at bytesRead because a reply may arrive in several pieces.
                    // A read that returns zero adds nothing, so the loop then ends only through
                    // the deadline or an exception.
                    bytesRead += stream.Read(iobuffer, bytesRead, iobuffer.Length - bytesRead);

                    // Checks if reading data exceded by timeout, then exits  
                    if (DateTime.Now >= timeout)
                    {
                        // Checked only after a read returns; a read that blocks is bounded by
                        // ReceiveTimeout instead.
                        throw new TimeoutException(string.Format(Properties.Resources.ControllerDataMismatch, bytesRead, cmd.ResponseBytesCount));
                    }
                }

                // Copy whatever in buffer without any optimization
                Buffer.BlockCopy(iobuffer, 0, buffer, 0, cmd.ResponseBytesCount);
                return buffer;
            }
            catch (IOException ioe)
            {
                // A read that hits ReceiveTimeout throws IOException; it is reported as a timeout
                // with the bytes received so far.
                throw new TimeoutException(string.Format(Properties.Resources.ControllerDataMismatch, bytesRead, cmd.ResponseBytesCount), ioe);
            }
        }

        #endregion Private methods
    }
}
