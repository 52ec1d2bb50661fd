/*
 * Shows a floating combat number over a background texture and animates it through the inherited
 * PromptMsg state fields. Each call to Action advances a small state machine: a delay counts down,
 * the modify state restarts the clock, and the active state lasts fDuration before the message
 * dies. Draw shows a positive number only while the message is active or dying. CalculatePos
 * places it above a name rectangle, and Free unloads its textures.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 飘血等数字类
    /// </summary>
	public class BattleNumberMsg : PromptMsg
	{
		const float END_SCALE = 2.0f;
		const float BEGIN_SCALE = 1.0f;
		const float SPEED = 2.5f;
		public static Material flashTextureMaterial = new Material(Shader.Find("TalraLia/UI Effect/Alpha Blended"));

		int iValue;
		Rect numberRect;
		Rect bgRect;
		Texture2D tex;
		Texture2D tex2;
		Texture2D tex3;

		Rect critBgRect;
		Texture2D critTex;
		bool isDrawCrit;

		Vector2 currScale;

		public BattleNumberMsg(Rect _numberRect, Rect _bgRect, Texture2D bgTex)
		{
			fStartTime = Time.time;
			state = MSG_ACTIVE;
			fDuration = 0.25f;
			msgType = EMsgType.ECombat;
			numberRect = _numberRect;
			bgRect = _bgRect;
			tex = bgTex;
		}

		/// <summary>
		/// Only a changed value re-enters MSG_MODIFY. On the next Action call, that state resets
		/// fStartTime.
		/// </summary>
		public void ModifyValue(int value)
		{
			if(iValue != value)
			{
				iValue = value;
				//消息时间不变
				state = MSG_MODIFY;
			}
		}

		public void DrawCritHit()
		{
			isDrawCrit = true;
			currScale = new Vector2(BEGIN_SCALE, BEGIN_SCALE);
		}
		
		public override int Action()
		{
			switch (state)
			{
			case MSG_WAIT_TO_BEGIN:
				fDelay -= Time.deltaTime;
				if (fDelay <= Time.deltaTime)
				{
					state = MSG_MODIFY;
				}
				break;
			case MSG_MODIFY:
				fStartTime = Time.time;
				state = MSG_ACTIVE;
				break;
			case MSG_ACTIVE:
				float time = Time.time - fStartTime;
				if (time <= fDuration)
				{
					if (time < fDuration * 0.5f)
					{
						// In the first half the lerp factor equals the elapsed time and stays
						// below 0.125, so the scale grows to about 1.06 at most. At time 0.1 it is
						// 1.05.
						iScaleSize = Mathf.Lerp(1, 1.5f, time / fDuration * 0.25f);
					}
				}
				else
				{
					state = MSG_DIE;
				}
				break;
			}

			if(isDrawCrit)
			{
				// Each call adds SPEED times fixedDeltaTime. With a fixedDeltaTime of 0.02 that is
				// 0.05 per call, so the crit scale passes 2 after about 21 calls.
				currScale.x += Time.fixedDeltaTime * SPEED;
				currScale.y += Time.fixedDeltaTime * SPEED;
				if( currScale.x > END_SCALE)
				{
					isDrawCrit = false;
				}
			}

			return state;
		}

		public override void Draw()
		{
			if (iValue > 0)
			{
				if (state != MSG_ACTIVE && state != MSG_DIE)
				{
					return;
				}
				GUI.DrawTexture(bgRect, tex);
				DrawBattleNumber(iValue, iScaleSize, numberRect.x, numberRect.y, numberRect.width, numberRect.height, CommonTexture2.NumberStyle5);
			}

			if(isDrawCrit)
			{
				Graphics.DrawScaleTexture(critBgRect, currScale, critTex);
			}
		}

		protected void DrawFlashTexture(Rect rect, Texture texture)
		{
			if (texture == null || Event.current.type != EventType.Repaint)
				return;

			// Alpha pulses between 0.6 and 1.4, repeating about every 0.9 seconds.
			var alpha = 0.6f + (Mathf.Sin(Time.time * 7) + 1) * 0.4f;
			flashTextureMaterial.SetColor("_TintColor", new Color(1f, 1f, 1f, alpha));
			UnityEngine.Graphics.DrawTexture(rect, texture, flashTextureMaterial);
		}
		
        /// <summary>
        /// 计算数字所在的位置
        /// </summary>
		public override Rect CalculatePos(Rect nameRect, float height = 0)
		{
			nameRect.y -= height;
			string s = string.Empty + Mathf.Abs(iValue);
			// Width is one numberRect width per digit, with the sign dropped. For example, -123
			// with a 20-wide digit gives 60, which is then centred horizontally on nameRect and
			// placed just above it.
			float w = s.Length * numberRect.width;
			rPos.width = w;
			rPos.height = numberRect.height;
			rPos.x = nameRect.x + (nameRect.width - rPos.width) * 0.5f;
			rPos.y = nameRect.y - rPos.height;

			fStartY = rPos.y;

			if (rPos.y <= 0 || rPos.x <= 0 || rPos.width == 0 || rPos.height == 0)
			{
				state = MSG_INACTIVE;
			}

			return rPos;
		}
		
		public void Free()
		{
			if (tex != null)
			{
				Resources.UnloadAsset(tex);
			}
			if (tex2 != null)
			{
				Resources.UnloadAsset(tex2);
			}
			if (tex3 != null)
			{
				Resources.UnloadAsset(tex3);
			}
		}
	}
}
