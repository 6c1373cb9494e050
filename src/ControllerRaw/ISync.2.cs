namespace Fiber.ControllerRaw
{
    /// <summary>
    /// Two parameterless calls; the shown code gives no payload or result for either.
    /// </summary>
    public interface ISync
    {
        void GetBlock();
        void PutBlock();
    }
}
