/*
 * Named preset entry; ShowDelBut is true only when ID exceeds 5, for example 6.
 */
namespace Fiber.Model
{
    public class PresetItem:ListedItem
    {
		public bool ShowDelBut
		{
			get { return ID > 5; }
		}
		string name;

		public string Name
		{
			get { return name; }
			set { name = value;	OnPropertyChanged("Name"); }
		}
    }
}
