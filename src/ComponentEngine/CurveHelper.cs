/*
 * Drives a timed jump or shift along an arc. Each read of Velocity samples the arc at the current
 * time and returns the step taken since the previous read. Read once per frame, these per-frame
 * steps add up to to − from once the curve is done.
 */
using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 位移曲线：从 start_time 起在 duration 秒内由 from 移到 to，途中按 height 抛起（抛物线，中点最高）。
	/// Velocity 返回本帧应移动的位移（交给 CharacterController.Move），开始前为零。
	/// </summary>
	public class CurveHelper
	{
		private float fStartTime;
		private float fDuration;
		private Vector3 from;
		private Vector3 to;
		private float fHeight;
		private Vector3 lastPos;

		public CurveHelper(float start_time, float duration, Vector3 from, Vector3 to, float height)
		{
			this.fStartTime = start_time;
			this.fDuration = duration;
			this.from = from;
			this.to = to;
			this.fHeight = height;
			this.lastPos = from;
		}

		/// <summary>
		/// 当前时间在曲线上的进度，0..1。
		/// </summary>
		private float Progress
		{
			get
			{
				if (fDuration <= 0)
				{
					// A zero duration jumps the whole way at once when start_time arrives.
					return Time.time >= fStartTime ? 1f : 0f;
				}
				return Mathf.Clamp01((Time.time - fStartTime) / fDuration);
			}
		}

		public Vector3 Velocity
		{
			get
			{
				float t = Progress;
				// The height term 4·h·t·(1−t) is 0 at both ends and h at t = 0.5. For example, h =
				// 2 gives 1.5 at t = 0.25.
				Vector3 pos = Vector3.Lerp(from, to, t) + Vector3.up * (fHeight * 4f * t * (1f - t));
				Vector3 delta = pos - lastPos;
				// Reading Velocity changes its state, so a second read in the same frame returns
				// zero.
				lastPos = pos;
				return delta;
			}
		}

		public bool IsDone
		{
			get { return Time.time >= fStartTime + fDuration; }
		}
	}
}
