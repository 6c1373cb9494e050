/*
 * Carries frames for the FrameLink base over TCP. Open connects to the first entry of the Servers
 * setting on the Port setting and starts a background thread that hands every chunk it reads to
 * Received. When a read returns zero or throws an IO or disposed error, that thread closes the
 * socket and calls Reopen with an action that writes a handshake pack for CurrentDevice.serNmb.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.Tcp
{
    /// <summary>
    /// Link to the panel through the configuration server: a TCP connection to the newest server
    /// of the Servers setting on the Port setting. When the server drops the connection (the panel
    /// restarts), the link connects again and repeats the handshake.
    /// </summary>
    public class Client : FrameLink
    {
        private TcpClient tcp;
        private NetworkStream stream;
        private string host = "";

        protected override string ConnectedMessage => "Подключено к серверу конфигурирования " + host;
        protected override string FailedMessage => "Нет подключения к серверу конфигурирования " + host + "!";

        protected override bool Open()
        {
            // A null or empty Servers list leaves host as the empty string, which also shows in
            // both status messages.
            host = Properties.Settings.Default.Servers?.Count > 0 ? Properties.Settings.Default.Servers[0] : "";
            try
            {
                // Parsing sits inside the try, so a non-numeric Port is logged and Open returns
                // false.
                int port = int.Parse(Properties.Settings.Default.Port);
                tcp = new TcpClient();
                tcp.Connect(host, port);
                stream = tcp.GetStream();
                // Started only after stream is assigned, because ReadLoop reads from it at once.
                new Thread(ReadLoop) { IsBackground = true }.Start();
                return true;
            }
            catch (Exception ex)
            {
                Log.Err(ex);
                tcp?.Close();
                return false;
            }
        }

        private void ReadLoop()
        {
            var buffer = new byte[4096];
            try
            {
                int count;
                // Read returns 0 when the server closes the connection, which ends the loop; the
                // buffer is reused on the next read.
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    Received(buffer, count);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            tcp.Close();
            Reopen(() => Write(Serializer.ToRaw(RemoteServer.CreatePack(CurrentDevice.serNmb, ServerCommand.Handshake))));
        }

        public override void Close()
        {
            // Set before the socket closes, because closing it wakes the read thread, which then
            // goes on to Reopen.
            closed = true;
            EventStop();
            tcp?.Close();
        }

        public override bool CheckConnect()
        {
            return tcp != null && tcp.Connected;
        }

        public override bool Write(byte[] buf)
        {
            try
            {
                // A null stream throws here and lands in the catch, so Write returns false.
                stream.Write(buf, 0, buf.Length);
                return true;
            }
            catch (Exception ex)
            {
                Log.Err(ex);
                return false;
            }
        }
    }
}
