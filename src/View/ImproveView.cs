namespace Fiber.View
{
    /// <summary>
    /// Интерфейс присоединения пользовательских свойств к элементам
    /// </summary>
    public interface ImproveView
    {
        /// <summary>
        /// Устанавливает фокус на первый элемент диалога
        /// </summary>
        void SetDefaultFocus();
    }
}
