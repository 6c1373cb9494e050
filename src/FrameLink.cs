using System;
using System.Threading;

namespace Fiber
{
    /// <summary>
    /// What the USB and TCP links share: replies are cut from the received bytes and handed out
    /// one at a time while receiving is on, and a lost link is opened again by itself (the panel
    /// restarts after a firmware update or a factory reset) and reported.
    /// </summary>
    public abstract class FrameLink : ITract
    {
        private const int ReconnectPause = 2000;

        private readonly FrameQueue frames = new FrameQueue();
        private volatile bool receiving;
        protected volatile bool closed;
        private SynchronizationContext caller;

        public event Action<bool, string> EventEndConnect;

        /// <summary>Opens the link and starts reading; false when it cannot be opened.</summary>
        protected abstract bool Open();

        public abstract void Close();
        public abstract bool CheckConnect();
        public abstract bool Write(byte[] buf);

        /// <summary>Сообщения о результате подключения</summary>
        protected abstract string ConnectedMessage { get; }
        protected abstract string FailedMessage { get; }

        /// <summary>The result, and a later reopening, are raised on the thread that called Connect.</summary>
        public void Connect()
        {
            closed = false;
            caller = SynchronizationContext.Current;
            new Thread(() =>
            {
                bool opened = Open();
                Report(opened, opened ? ConnectedMessage : FailedMessage);
            }) { IsBackground = true }.Start();
        }

        private void Report(bool result, string message)
        {
            if (caller == null) EventEndConnect?.Invoke(result, message);
            else caller.Post(_ => EventEndConnect?.Invoke(result, message), null);
        }

        protected void Received(byte[] buffer, int count)
        {
            if (receiving) frames.Append(buffer, count);
        }

        /// <summary>Called when the link is lost: opens it again until it is closed on purpose.</summary>
        protected void Reopen(Action reopened = null)
        {
            while (!closed)
            {
                Thread.Sleep(ReconnectPause);
                if (closed || !Open()) continue;
                reopened?.Invoke();
                Report(true, "Связь с прибором восстановлена");
                return;
            }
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
