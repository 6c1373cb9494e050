using System;

namespace Fiber
{
    /// <summary>
    /// Device connection contract: the call order is Connect, then EventStart, then Write and
    /// reading of GetData, then EventStop and Close.
    /// </summary>
    public interface ITract
    {
        
        /// <summary> Выполнить соединение</summary> 
        void Connect();

        /// <summary>Закрыть соединение</summary> 
        void Close();

        /// <summary>Проверка соединения</summary> 
        bool CheckConnect();

        /// <summary> Выполнить поток </summary> 
        void EventStart();

        /// <summary> Остановить поток </summary>
        void EventStop();

        /// <summary>
        /// Returns whether the buffer was accepted for sending.
        /// </summary>
        bool Write(byte[] buf);

        /// <summary> Данные для чтения </summary>
        bool DataAvailable { get; set; }

        /// <summary> Полученные данные  </summary>  
        byte[] GetData { get; set; }

        /// <summary>
        /// Raised when a connection ends; the flag and text carry the result and a message for the
        /// user.
        /// </summary>
        event Action<bool, string> EventEndConnect;
    }
}
