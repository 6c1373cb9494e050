using System;
using System.Collections.Generic;

namespace Fiber
{
    /// <summary>
    /// Cuts the bytes a link receives into whole replies (16-byte header with data_len at offset
    /// 13, then data_len bytes) and keeps them until they are taken one at a time.
    /// </summary>
    public class FrameQueue
    {
        private const int HeadSize = 16;
        private readonly List<byte> pending = new List<byte>();
        private readonly Queue<byte[]> frames = new Queue<byte[]>();

        public void Append(byte[] buffer, int count)
        {
            lock (frames)
            {
                for (int i = 0; i < count; i++) pending.Add(buffer[i]);
                while (pending.Count >= HeadSize)
                {
                    int length = HeadSize + BitConverter.ToUInt16(new[] { pending[13], pending[14] }, 0);
                    if (pending.Count < length) break;
                    frames.Enqueue(pending.GetRange(0, length).ToArray());
                    pending.RemoveRange(0, length);
                }
            }
        }

        public void Clear()
        {
            lock (frames)
            {
                pending.Clear();
                frames.Clear();
            }
        }

        public bool Available
        {
            get { lock (frames) return frames.Count > 0; }
        }

        public byte[] Take()
        {
            lock (frames) return frames.Count > 0 ? frames.Dequeue() : null;
        }

        public void Put(byte[] frame)
        {
            lock (frames) frames.Enqueue(frame);
        }
    }
}
