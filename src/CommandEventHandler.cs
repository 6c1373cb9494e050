namespace Fiber
{
/// <summary>
/// Делегат обработки события выполнения команды.
/// </summary>

	public delegate void CommandEventHandler(object sender, CommandEventArgs args);
}
