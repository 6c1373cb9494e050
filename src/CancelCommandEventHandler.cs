namespace Fiber
{
/// <summary>
/// Делегат обработки события отмены команды.
/// </summary>

	public delegate void CancelCommandEventHandler(object sender, CancelCommandEventArgs args);
}
