// Stand-in for Spine.Slot: a named slot of a skeleton and the attachment shown in it (null: the setup one).
namespace Spine
{
	public class Slot
	{
		public Slot(string name) { Name = name; }

		public string Name { get; private set; }
		public object Attachment { get; set; }
	}
}
