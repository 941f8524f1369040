// Stand-in for Spine.Skeleton: keeps the skin that was set and its slots; the setup pose puts back the
// setup attachments.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		readonly List<Slot> m_Slots = new List<Slot>();

		public Skin Skin { get; private set; }

		public void SetSkin(string skinName)
		{
			Skin = new Skin(skinName);
		}

		// there is no skeleton data here, so every slot name is a slot: it is made when first asked for
		public Slot FindSlot(string slotName)
		{
			foreach (Slot s in m_Slots)
			{
				if (s.Name == slotName) return s;
			}
			Slot slot = new Slot(slotName);
			m_Slots.Add(slot);
			return slot;
		}

		public void SetSlotsToSetupPose()
		{
			foreach (Slot s in m_Slots) s.Attachment = null;
		}

		// bones are not kept here, so the setup pose is the slots' setup
		public void SetToSetupPose()
		{
			SetSlotsToSetupPose();
		}
	}
}
