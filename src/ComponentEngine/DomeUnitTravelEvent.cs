/*
 * Frame event with public fields for a travel: unit refid, X and Z position, speed, scale, action
 * flag and stop frame; Prepack is empty.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class DomeUnitTravelEvent : DomeMessageFrameEvent
	{
		public int iUnitRefid;

		public float fPosX;

		public float fPosZ;

		public float fSpeed;

		public float fScale;

		public int iActionFlag;

		public int iStopFrameno;

		public void Prepack(DomeMessageFrameBase frame_data, object stack_data)
		{
		}
	}
}
