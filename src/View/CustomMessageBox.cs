namespace Fiber.View
{
    /// <summary>
    /// Message box in the program's own dialog.
    /// </summary>
    public static class CustomMessageBox
    {
        public static bool? Show(string message)
        {
            return new DialogMessage(message).ShowDialog();
        }
    }
}
