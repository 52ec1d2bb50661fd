using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// Shelter affair. Its base type 2 equals kAffairShelter, and all its masks are empty.
	/// </summary>
	public class ShelterAffait : AffairBase
	{
		public ShelterAffait()
		{
			this.metainfo.base_type = 2u;
			this.metainfo.respect_affairs = 0u;
			this.metainfo.respect_actions = 0u;
			this.metainfo.squeeze_actions = 0u;
		}
	}
}
