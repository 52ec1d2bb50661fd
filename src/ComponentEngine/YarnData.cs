/*
 * Holds a meta record, an owner object and an active flag; new entries start active unless told
 * otherwise.
 */
namespace ComponentEngine
{
	public class YarnData
	{
		public YarnMeta meta;
		public bool active;
		public object userdata; // AffairBase or ActionBase

		public YarnData( YarnMeta meta, object data, bool active = true )
		{
			this.meta = meta;
			this.active = active;
			userdata = data;
		}
	}
}
