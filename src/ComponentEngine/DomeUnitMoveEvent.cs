/*
 * Move frame event whose constructor and Prepack both ignore their arguments, so it carries no
 * data.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class DomeUnitMoveEvent : DomeMessageFrameEvent
	{
		public DomeUnitMoveEvent(int unit_refid, Vector3 pos, EMoveType type_)
		{
		}

		public void Prepack(DomeMessageFrameBase frame_data, object stack_data)
		{
		}
	}
}
