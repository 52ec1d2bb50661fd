/*
 * Defines affair type bits and a base class. The base holds metadata, the owner, begin, end and
 * expected frame numbers and fork ids, plus empty virtual Start, Squeeze and Finish hooks for
 * subclasses.
 */
using UnityEngine;

namespace ComponentEngine
{
	internal class AffairEnum
	{
		/// <summary>
		/// Each type is a distinct single bit, so types can be OR-ed into metainfo masks.
		/// </summary>
		public const uint kAffairShock = 1u;

		public const uint kAffairShelter = 2u;
	}
	public class AffairBase
	{
		public YarnMeta metainfo;

		public int iRefid;

		public DomeUnitCore actor;

		public uint iEndFrameno;

		public uint iBeginFrameno;

		public uint iExpectedFrameno;

		public int expectedForkid;

		public int updatingForkid;

		public virtual void Start(DomeSceneCore scene, uint now)
		{
		}

		public virtual void Squeeze(DomeSceneCore scene, uint now, bool delayed)
		{
		}

		public virtual void Finish(DomeSceneCore scene, uint now, bool delayed)
		{
		}
	}
}
