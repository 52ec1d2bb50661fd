/*
 * Plain holder built from a Hit and a start time; all other fields stay null, zero or false until
 * the code resolving the hit assigns them.
 */
using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 一次命中：命中效果、被击单元、攻击者、攻击编号、来源子弹和发射器，以及触发的位移起止点。
	/// </summary>
	public class HitHelper
	{
		public Hit hit;

		public float start_time;

		public DomeUnitCore unit;

		public DomeUnitCore attacker;

		public int attack_number;

		public Bullet bullet;

		public Emiter emiter;

		public int bullet_index;

		public bool triger_shift;

		public Vector3 shift_start;

		public Vector3 shift_end;

		public HitHelper(Hit hit, float time)
		{
			this.hit = hit;
			this.start_time = time;
		}
	}
}
