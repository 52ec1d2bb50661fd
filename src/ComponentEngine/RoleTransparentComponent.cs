/*
 * Init collects the materials of every renderer under a transform and resets alpha to 1. Hide and
 * Emerge set a target alpha. Without needFade the alpha jumps there at once; with needFade,
 * Updated moves fAlpha toward it each frame while the component is registered with
 * DomeComponentMeta. UpdateState derives iState from the current and target alpha after every
 * change. Once alpha reaches 0 it turns the renderers off if Hide asked for that, and Emerge turns
 * them back on before fading.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 角色淡入淡出：调整模型所有材质颜色的透明度。
    /// CurrState：0 完全显示，1 完全隐藏，2 渐变中。
    /// </summary>
    public sealed class RoleTransparentComponent : DomeComponent, DomeInterface, DomeSceneUpdateEvent
    {
        public const int STATE_SHOW = 0;
        public const int STATE_HIDE = 1;
        public const int STATE_FADING = 2;
        /// <summary>
        /// 完全淡入或淡出所需秒数
        /// </summary>
        private const float FADE_TIME = 1f;

        private Transform trans;
        private List<Material> materials = new List<Material>();
        private float fAlpha = 1f;
        private float fTargetAlpha = 1f;
        private bool disableWhenHidden = false;
        private int iState = STATE_SHOW;

        public int CurrState
        {
            get { return iState; }
        }

        public void Init(Transform tr)
        {
            trans = tr;
            materials.Clear();
            foreach (Renderer renderer in tr.GetComponentsInChildren<Renderer>())
            {
                // Unity's renderer.materials returns per-renderer instances, so alpha changes
                // affect only this model's copies.
                materials.AddRange(renderer.materials);
            }
            SetAlpha(1f);
        }

        public override void Activated()
        {
            base.Activated();
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
            base.Deactivated();
        }

        /// <summary>
        /// 隐藏到透明度 value；disable 为 true 时完全隐藏后关闭渲染
        /// </summary>
        public bool Hide(bool needFade, float value, bool disable)
        {
            disableWhenHidden = disable;
            // The value is clamped to [0,1]. Hide with 0.4 and disable true fades to 0.4 and never
            // turns the renderers off, because only alpha 0 reaches the hidden state.
            return FadeTo(needFade, Mathf.Clamp01(value));
        }

        public bool Emerge(bool needFade, float value)
        {
            // Renderers are switched on before the fade starts, so a model that Hide disabled is
            // visible while it fades back in.
            SetRenderersEnabled(true);
            return FadeTo(needFade, Mathf.Clamp01(value));
        }

        private bool FadeTo(bool needFade, float alpha)
        {
            fTargetAlpha = alpha;
            if (!needFade)
            {
                SetAlpha(alpha);
            }
            UpdateState();
            // The result is true in every case.
            return true;
        }

        public void Updated(DomeSceneCore scene)
        {
            if (iState != STATE_FADING)
            {
                return;
            }
            // With FADE_TIME 1, a full fade from 0 to 1 takes one second; at 60 fps the step is
            // about 0.0167.
            float step = Time.deltaTime / FADE_TIME;
            // Within one step the alpha snaps exactly to the target, so the exact float comparison
            // in UpdateState can end the fade.
            if (Mathf.Abs(fTargetAlpha - fAlpha) <= step)
            {
                SetAlpha(fTargetAlpha);
            }
            else
            {
                SetAlpha(fTargetAlpha > fAlpha ? fAlpha + step : fAlpha - step);
            }
            UpdateState();
        }

        private void UpdateState()
        {
            if (fAlpha != fTargetAlpha)
            {
                iState = STATE_FADING;
            }
            else if (fAlpha <= 0f)
            {
                // Any alpha of 0 or below at rest counts as hidden; every other resting alpha
                // counts as shown, even a partial value such as 0.4.
                iState = STATE_HIDE;
                if (disableWhenHidden)
                {
                    SetRenderersEnabled(false);
                }
            }
            else
            {
                iState = STATE_SHOW;
            }
        }

        private void SetAlpha(float alpha)
        {
            fAlpha = alpha;
            foreach (Material mat in materials)
            {
                if (mat == null)
                {
                    continue;
                }
                // Only the alpha channel of each material's _Color changes; its RGB is kept.
                Color c = mat.GetColor("_Color");
                c.a = alpha;
                mat.SetColor("_Color", c);
            }
        }

        private void SetRenderersEnabled(bool enabled)
        {
            if (trans == null)
            {
                return;
            }
            // Renderers are looked up again here, so renderers added after Init are toggled too,
            // unlike the cached material list.
            foreach (Renderer renderer in trans.GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = enabled;
            }
        }
    }
}
