namespace ComponentEngine
{
	/// <summary>
	/// Common state for timed actions on a unit, attached to the unit's fabric by frame numbers.
	/// The lifecycle hooks do nothing by default, so subclasses override only the ones they need.
	/// </summary>
	public class ActionBase
	{
		public YarnMeta metainfo;

		public int iRefid;

		public DomeUnitCore actor;

		public uint iEndFrameno;

		public uint iBeginFrameno;

		public uint iExpectedFrameno;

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
