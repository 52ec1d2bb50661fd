/*
 * Gives idle and move clip names that depend only on the mount flag and maps a name to its mount
 * variant. It also reports whether the current scene is the main city, and loops a clip on a
 * legacy Animation chosen by its name suffix.
 */
namespace ComponentEngine
{
	/// <summary>
	/// 待机、移动动画名。模型剪辑名取第二个下划线之后的部分（如 m01_a_daiji1 为 daiji1）；
	/// 坐骑上的动作为 "zq" 前缀的剪辑（zqdj 待机、zqpb 跑步、zqxz 行走）。
	/// 场景类型、翅膀和是否玩家不改变身体的动画名（翅膀有自己的动画）。
	/// </summary>
	public static class AnimationName
	{
		public const string MOUNT_PREFIX = "zq";

		public static string IDLE(bool isScene, bool mount, bool wing)
		{
			return mount ? "zqdj" : "daiji1";
		}

		public static string MOVE(bool isScene, bool mount, bool wing, bool isPlayer)
		{
			return mount ? "zqpb" : "paobu";
		}

		/// <summary>
		/// 坐骑上对应的动作剪辑名。
		/// </summary>
		public static string MOUNT_ANIMATION_NAME(string name)
		{
			// Null, empty or already prefixed names come back unchanged; paobu becomes zqpaobu,
			// while zqdj stays zqdj.
			if (string.IsNullOrEmpty(name) || name.StartsWith(MOUNT_PREFIX))
			{
				return name;
			}
			return MOUNT_PREFIX + name;
		}

		/// <summary>
		/// 当前是否在主城场景
		/// </summary>
		public static bool IsScene
		{
			get { return DomeSceneCore.Instance != null && DomeSceneCore.Instance.eSceneType == ESceneType.EScene; }
		}

		/// <summary>
		/// 循环播放名字以 "_key" 结尾（或等于 key）的动画，scale 越大播得越慢
		/// </summary>
		public static void PlayLoop(UnityEngine.Animation animation, string key, float scale)
		{
			if (!animation || string.IsNullOrEmpty(key))
			{
				return;
			}
			key = key.ToLower();
			foreach (UnityEngine.AnimationState state in animation)
			{
				string name = state.name.ToLower();
				if (name == key || name.EndsWith("_" + key))
				{
					// Matching ignores case. If the matching clip is already playing, nothing is
					// reset, so calling this every frame does not restart it.
					if (animation.clip == state.clip && animation.isPlaying)
					{
						return;
					}
					// Speed is the inverse of scale, with scale floored at 0.01; scale 2 plays at
					// half speed.
					state.speed = 1f / UnityEngine.Mathf.Max(scale, 0.01f);
					animation.wrapMode = UnityEngine.WrapMode.Loop;
					animation.clip = state.clip;
					animation.Play();
					return;
				}
			}
		}
	}
}
