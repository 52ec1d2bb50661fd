using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// Shelter affair. All its masks are empty.
	/// </summary>
	public class ShelterAffait : AffairBase
	{
		public ShelterAffait()
		{
			this.metainfo.base_type = AffairEnum.kAffairShelter;
			this.metainfo.respect_affairs = 0u;
			this.metainfo.respect_actions = 0u;
			this.metainfo.squeeze_actions = 0u;
		}
	}
}
