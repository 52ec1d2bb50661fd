/*
 * Frame event holding a unit refid and a keep time, both set in the constructor; Prepack leaves
 * the frame untouched.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class DomeUnitStandbyEvent : DomeMessageFrameEvent
	{
		public int iUnitRefid;

		public int iKeepTime;

		public DomeUnitStandbyEvent(int unit_refid, int keep_time)
		{
			this.iUnitRefid = unit_refid;
			this.iKeepTime = keep_time;
		}

		public void Prepack(DomeMessageFrameBase frame_data, object stack_data)
		{
		}
	}
}
