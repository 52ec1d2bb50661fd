/*
 * Holds the state of one bullet in flight. BulletManager builds it in AddBullet, moves it and
 * tests it for hits each LateUpdate, and removes it once IsTimeOut turns true. The constructor
 * fixes origin, start_rotation and start_time at spawn. Position, rotation and direction then
 * change as the bullet flies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 一颗飞行中的子弹：位置、朝向、发射时间、已命中的单元；visual 为跟随子弹的特效挂点（没有特效时为 null）。
	/// </summary>
	public class BulletHelper
	{
		public Bullet bullet;

		public EmiterHelper emiter_helper;

		public int bullet_index;

		public Vector3 position;

		public Vector3 direction;

		public Vector3 origin;

		public Quaternion rotation;

		/// <summary>
		/// 发射时的朝向，Spline 路径点在这个坐标系里。
		/// </summary>
		public Quaternion start_rotation;

		/// <summary>
		/// MasterBased 子弹相对施法者的位置（施法者朝向坐标系）。
		/// </summary>
		public Vector3 master_offset;

		public Quaternion master_rotation;

		public float start_time;

		/// <summary>
		/// Real ids of the units this bullet has already struck. IsTarget rejects these ids, so
		/// each unit is hit at most once by this bullet.
		/// </summary>
		public HashSet<int> hitted = new HashSet<int>();

		public GameObject visual;

		public BulletHelper(Bullet bullet, EmiterHelper emiter_helper, int bullet_index, Vector3 position, Quaternion rotation)
		{
			this.bullet = bullet;
			this.emiter_helper = emiter_helper;
			this.bullet_index = bullet_index;
			this.position = position;
			this.origin = position;
			this.rotation = rotation;
			this.start_rotation = rotation;
			// Direction is the forward axis of the spawn rotation. A Line path keeps it unchanged
			// for the bullet's whole life.
			this.direction = rotation * Vector3.forward;
			this.start_time = Time.time;
		}

		public DomeUnitCore caster
		{
			get { return emiter_helper.caster; }
		}

		public bool IsTimeOut
		{
			// Uses a strict comparison, so with valid_time 0 the bullet survives its spawn frame
			// and times out on the first frame where Time.time has moved on.
			get { return Time.time - start_time > bullet.valid_time; }
		}
	}
}
