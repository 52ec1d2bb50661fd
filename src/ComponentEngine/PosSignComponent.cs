/*
 * While active, the component registers for scene GUI callbacks. Each OnGUI projects the entity's
 * current position into viewport space. When that point is off screen or behind the camera, OnGUI
 * draws a fixed-size icon clamped to the screen edge, in coordinates divided by
 * GUIManager.gui_scale.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 位置提示：单位不在画面内时，在屏幕边缘朝它的方向画图标（有第二张图时两张每半秒交替闪烁）；死亡后不画
    /// </summary>
    public sealed class PosSignComponent : DomeComponent, DomeInterface, DomeSceneRenderUIEvent
    {
        private const float SIGN_SIZE = 48f;
        private const float FLASH_INTERVAL = 0.5f;

        private Texture2D signTex;
        private Texture2D flashTex;
        private bool isDeath = false;

        public bool IsDeath
        {
            get { return isDeath; }
            set { isDeath = value; }
        }

        public void Init(Texture2D sign, Texture2D flash)
        {
            signTex = sign;
            flashTex = flash;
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

        public void OnGUI(DomeSceneCore scene)
        {
            Camera cam = Camera.main;
            if (isDeath || signTex == null || cam == null || Entity.Position == null)
            {
                return;
            }
            Vector3 view = cam.WorldToViewportPoint(Entity.Position.CurrPosition);
            // Only a point in front of the camera and strictly inside (0,1) on both axes counts as
            // visible, and then no sign is drawn.
            if (view.z > 0 && view.x > 0 && view.x < 1 && view.y > 0 && view.y < 1)
            {
                return;
            }
            // 身后的单位投影是反的
            if (view.z < 0)
            {
                // For example, a unit behind the camera that projects to x 0.2 gets its sign near
                // x 0.8.
                view.x = 1 - view.x;
                view.y = 1 - view.y;
            }
            float width = Screen.width / GUIManager.gui_scale.x;
            float height = Screen.height / GUIManager.gui_scale.y;
            // Clamping keeps the whole 48-pixel icon on screen: with width 1024 and view.x 1.5, x
            // = 1536 - 24 = 1512, which clamps to 976.
            float x = Mathf.Clamp(view.x * width - SIGN_SIZE / 2, 0, width - SIGN_SIZE);
            // Viewport y grows upward while GUI y grows downward, hence 1 - view.y.
            float y = Mathf.Clamp((1 - view.y) * height - SIGN_SIZE / 2, 0, height - SIGN_SIZE);
            Texture2D tex = signTex;
            // Time.time / 0.5 counts half-seconds, and odd counts show the flash texture: at t =
            // 0.7 the count is 1, so the flash shows.
            if (flashTex != null && ((int)(Time.time / FLASH_INTERVAL)) % 2 == 1)
            {
                tex = flashTex;
            }
            GUI.DrawTexture(new Rect(x, y, SIGN_SIZE, SIGN_SIZE), tex);
        }
    }
}
