// Stand-in for Spine.Unity.Modules.SpriteAttacher: shows a Sprite in a slot of the skeleton on the same object.
using UnityEngine;

namespace Spine.Unity.Modules
{
	public class SpriteAttacher : MonoBehaviour
	{
		public Sprite sprite;
		public string slot;

		// puts the sprite in the slot; without overwrite a slot that already shows something is left alone
		public void Initialize(bool overwrite = true)
		{
			SkeletonAnimation anim = GetComponent<SkeletonAnimation>();
			Skeleton skeleton = anim != null ? anim.Skeleton : null;
			if (skeleton == null)
			{
				SkeletonGraphic graphic = GetComponent<SkeletonGraphic>();
				if (graphic == null) return;
				skeleton = graphic.Skeleton;
			}
			Slot s = skeleton.FindSlot(slot ?? "");
			if (overwrite || s.Attachment == null) s.Attachment = sprite;
		}
	}
}
