namespace Fiber.ControllerRaw
{
    // Base синхронизация между Моделью объекта и сырым конфигом
    /// <summary>
    /// Two parameterless calls; the shown code gives no payload or result for either.
    /// </summary>
    public interface ISync
    {
        /// <summary>
        /// Reads raw configuration bytes into the model objects; PutBlock writes the other way.
        /// </summary>
        void GetBlock();
        void PutBlock();
    }
}
