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
    /// of the Servers setting on the Port setting. Replies are reassembled from the stream and
    /// handed out one at a time. When the server drops the connection (the panel restarts), the
    /// link connects again by itself, repeats the handshake and reports it.
    /// </summary>
    public class Client : ITract
    {
        private const int ReconnectPause = 2000;

        private TcpClient tcp;
        private NetworkStream stream;
        private readonly FrameQueue frames = new FrameQueue();
        private volatile bool receiving;
        private volatile bool closed;
        private string host = "";

        public event Action<bool, string> EventEndConnect;

        public void Connect()
        {
            closed = false;
            new Thread(() =>
            {
                if (Open())
                    EventEndConnect?.Invoke(true, "Подключено к серверу конфигурирования " + host);
                else
                    EventEndConnect?.Invoke(false, "Нет подключения к серверу конфигурирования " + host + "!");
            }) { IsBackground = true }.Start();
        }

        private bool Open()
        {
            host = Properties.Settings.Default.Servers?.Count > 0 ? Properties.Settings.Default.Servers[0] : "";
            try
            {
                int port = int.Parse(Properties.Settings.Default.Port);
                tcp = new TcpClient();
                tcp.Connect(host, port);
                stream = tcp.GetStream();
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
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    if (receiving) frames.Append(buffer, count);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            tcp.Close();
            while (!closed)
            {
                Thread.Sleep(ReconnectPause);
                if (closed || !Open()) continue;
                Write(Serializer.ToRaw(RemoteServer.CreatePack(CurrentDevice.serNmb, ServerCommand.Handshake)));
                EventEndConnect?.Invoke(true, "Связь с прибором восстановлена");
                return;
            }
        }

        public void Close()
        {
            closed = true;
            receiving = false;
            tcp?.Close();
        }

        public bool CheckConnect()
        {
            return tcp != null && tcp.Connected;
        }

        public void EventStart()
        {
            frames.Clear();
            receiving = true;
        }

        public void EventStop()
        {
            receiving = false;
        }

        public bool Write(byte[] buf)
        {
            try
            {
                stream.Write(buf, 0, buf.Length);
                return true;
            }
            catch (Exception ex)
            {
                Log.Err(ex);
                return false;
            }
        }

        /// <summary>Reading a reply through GetData is what takes it.</summary>
        public bool DataAvailable
        {
            get => frames.Available;
            set { }
        }

        public byte[] GetData
        {
            get => frames.Take();
            set => frames.Put(value);
        }
    }
}
