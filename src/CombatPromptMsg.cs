/*
 * Builds a floating combat number for damage, healing or a dodge. The constructor picks the digit
 * texture set, text color, optional sign texture and box size. Action shrinks critical hits back
 * to normal size, and Draw fades the message and draws either digit textures or a text label.
 * Digit textures are used only when the chosen set and its first texture exist; otherwise digits
 * is set to null and the text path is taken.
 */
using ComponentEngine;
using UnityEngine;

/// <summary>
/// 战斗飘字：伤害、治疗、闪避。本方（本地玩家和他的宠物）造成的伤害用单体数字，其他的用群体数字；
/// 暴击和治疗在数字前画出标记（数字贴图的第 10 张），暴击时数字先放大再缩回；背击在数字上方写"背击"。
/// 没有数字贴图时以文字显示。
/// </summary>
public class CombatPromptMsg : PromptMsg
{
    private const float CRIT_SCALE = 1.5f;
    private const float CRIT_SCALE_TIME = 0.2f;

    private int iValue;
    private bool isCrit;
    private bool isBackHit;
    private string strText;
    private Color textColor;
    private Texture2D[] digits;
    private Texture2D signTex;
    private float fDigitW;
    private float fDigitH;

    public CombatPromptMsg(DomeUnitCore caster, int value, bool isDamage, bool isCrit, bool isDodge, bool isBackHit)
    {
        msgType = EMsgType.ECombat;
        fDuration = 1f;
        InitState(0);
        iValue = Mathf.Abs(value);
        // Crit and back-hit flags are dropped for healing and for dodges, so a dodge never shows
        // the back-hit label or the crit scale.
        this.isCrit = isCrit && isDamage && !isDodge;
        this.isBackHit = isBackHit && isDamage && !isDodge;

        // Own means the caster is the local player or a unit whose master ref id is the local
        // player. A null caster or a missing scene counts as not own.
        bool isOwn = caster != null && DomeSceneCore.Instance != null
            && (caster.iRealId == DomeSceneCore.Instance.LocalPlayerId || caster.iMasterRefId == DomeSceneCore.Instance.LocalPlayerId);
        if (isDodge)
        {
            strText = "闪避";
            textColor = Color.white;
        }
        else if (!isDamage)
        {
            digits = CommonTexture2.NumberStyleCure;
            strText = "+" + iValue;
            textColor = Color.green;
        }
        else
        {
            if (this.isCrit)
                digits = isOwn ? CommonTexture2.NumberStyleSCritHit : CommonTexture2.NumberStyleFCritHit;
            else
                digits = isOwn ? CommonTexture2.NumberStyleSHit : CommonTexture2.NumberStyleFHit;
            strText = "-" + iValue;
            textColor = isOwn ? Color.yellow : Color.red;
        }

        if (digits != null && digits[0] != null)
        {
            // The sign texture at index 10 is taken only for crits or heals, and only when the set
            // has more than ten textures.
            if (digits.Length > 10 && (this.isCrit || !isDamage))
                signTex = digits[10];
            fDigitW = digits[0].width * Utils.imageScaleX;
            fDigitH = digits[0].height * Utils.imageScaleY;
            // Width is one digit cell per decimal digit plus one for the sign. For example, a crit
            // of 1234 with a sign gives 5 * fDigitW. No minus cell is counted because iValue was
            // made non-negative.
            rPos.width = (iValue.ToString().Length + (signTex != null ? 1 : 0)) * fDigitW;
            rPos.height = fDigitH;
        }
        else
        {
            digits = null;
            Vector2 size = TextStyle.CalcSize(new GUIContent(strText));
            rPos.width = size.x;
            rPos.height = size.y;
        }
    }

    public override int Action()
    {
        int rst = base.Action();
        if (isCrit && state == MSG_ACTIVE)
        {
            float time = Time.time - fStartTime;
            // Interpolates from 1.5 down to 1 over the first 0.2 seconds. For example, 0.1 s after
            // start gives 1.25, and from 0.2 s on the scale stays 1.
            iScaleSize = time < CRIT_SCALE_TIME ? Mathf.Lerp(CRIT_SCALE, 1f, time / CRIT_SCALE_TIME) : 1f;
        }
        return rst;
    }

    public override void Draw()
    {
        if (state != MSG_ACTIVE)
            return;

        Color old = GUI.color;
        // Alpha is 1 minus Progress squared, so the fade is slow at first: Progress 0.5 gives
        // alpha 0.75.
        GUI.color = new Color(old.r, old.g, old.b, 1f - Progress * Progress);
        if (isBackHit)
        {
            Vector2 size = TextStyle.CalcSize(new GUIContent("背击"));
            DrawComponent.DrawLabel("背击", new Rect(rPos.x + (rPos.width - size.x) * 0.5f, rPos.y - size.y, size.x, size.y), Color.yellow, TextStyle);
        }
        if (digits == null)
        {
            DrawComponent.DrawLabel(strText, rPos, textColor, TextStyle);
        }
        else
        {
            // Moves the origin left and up by half the extra size so a scaled number grows around
            // the centre of rPos. At scale 1.5 and width 100, x moves 25 to the left.
            float x = rPos.x - rPos.width * (iScaleSize - 1f) * 0.5f;
            float y = rPos.y - rPos.height * (iScaleSize - 1f) * 0.5f;
            if (signTex != null)
            {
                GUI.DrawTexture(new Rect(x, y, fDigitW * iScaleSize, fDigitH * iScaleSize), signTex);
                x += fDigitW * iScaleSize;
            }
            DrawBattleNumber(iValue, iScaleSize, x, y, fDigitW, fDigitH, digits);
        }
        GUI.color = old;
    }
}
