/*
 * Holds the one process-wide connection to a device and forwards calls to an ITract link. Connect
 * closes any previous link, then builds a USB or TCP client from CurrentDevice.CurCon with its
 * timeout, subscribes to its end-of-connect event and starts it. Any other connection type leaves
 * no link and reports offline work at once. Write, GetData and the event calls go straight to the
 * link, so they need a successful USB or Web Connect first.
 */
using System;
using System.Threading.Tasks;
using Fiber.Service;
using Fiber.Model;
using Fiber.Usb;
using Fiber.Tcp;


namespace Fiber
{
    public class Tract
    {
        private const int UsbTimeout = 10;
        private const int TcpTimeout = 20;

        private static Tract instance;
        protected ITract link;
        private int timeout = 1;
        private ConnectType type;

        protected Tract()
        {
        }

        public ITract Link
        {
            // Replaces the link without subscribing to its event, so EventEndConnect is not
            // forwarded from that link.
            set { link = value; }
        }

        public static Tract Instance()
        {
            lock (typeof(Tract))
                if (instance == null) instance = new Tract();
                
            return instance;
        }

        public event Action<bool, string> EventEndConnect;

        public int Timeout
        {
            get => timeout;
            private set => timeout = value;
        }

        public ConnectType Type
        {
            get => type;
            set => type = value;
        }

        public string NoConnMessage
        {
            get
            {
                string msg = "Прибор не подключен.";
                switch (type)
                {
                    case ConnectType.Web:
                        msg = "Нет подключения к серверу конфигурирования!";
                        break;
                    case ConnectType.USB:
                        msg = "Пожалуйста, проверьте, подключен ли USB кабель, и включен ли прибор";
                        break;
                }
                return msg;
            }
        }

        private void CreateLinkChannel()
        {
            switch (CurrentDevice.CurCon)
            {
                case ConnectType.USB:
                    link = new USB();
                    timeout = UsbTimeout;
                    break;
                case ConnectType.Web:
                    link = new Client();
                    timeout = TcpTimeout;
                    break;
                default:
                    link = null;
                    timeout = 1;
                    // Reported as a success so listeners can carry on without a device.
                    EventEndConnect?.Invoke(true, "Автономная работа программы");
                    break;
            }
            type = CurrentDevice.CurCon;
        }

        public void Connect()
        {
            // Closing first unsubscribes from the old link, so it cannot raise EventEndConnect for
            // the new connection.
            Close();

            CreateLinkChannel();
            if (link != null)
            {
                link.EventEndConnect += Link_eventEndConnect;               
                link.Connect();
            }
        }

        private void Link_eventEndConnect(bool result, string s)
        {
            EventEndConnect?.Invoke(result, s);
        }

        public void Close()
        {
            if (link == null) return;
            link.EventEndConnect -= Link_eventEndConnect;
            link.Close();
        }

        public bool CheckConnect()
        {
            if (link == null)
                return false;

            return link.CheckConnect();
        }

        public void EventStart()
        {
            link.EventStart();
        }

        public void EventStop()
        {
            link.EventStop();
        }

        public bool Write(byte[] buf)
        {
            return link.Write(buf);
        }

        public Task<bool> WriteAwait(byte[] buf)
        {
            // Runs the blocking write on a thread-pool task.
            return Task.Factory.StartNew(() => link.Write(buf));
        }

       public bool DataAvailable()
        {
            return link.DataAvailable;
        }

        public byte[] GetData()
        {
            // The flag is cleared before reading, so the next DataAvailable call reports only data
            // arriving afterwards.
            link.DataAvailable = false;
            return link.GetData;
        }
    }
}
