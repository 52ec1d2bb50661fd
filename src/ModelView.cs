/*
 * Renders a GameObject into a RenderTexture for a GUI. The constructor creates a camera aimed at a
 * fixed point far below the origin and points it at the texture. SetModel moves the model to that
 * point and turns it to face the camera, and Update turns the model with mouse drags inside the
 * rect. Free releases the camera and the texture but leaves the model to its owner.
 */
using UnityEngine;

/// <summary>
/// 界面上的3D模型：模型放到远处的展示位置，由单独的相机渲染到贴图 RenderTarget，界面把贴图画在区域内；
/// 在区域内左右拖动可旋转模型。模型由界面创建和销毁。
/// </summary>
public class ModelView
{
    private static readonly Vector3 VIEW_POS = new Vector3(0f, -1000f, 0f);    //展示位置
    private const float ROTATE_SPEED = 0.5f;                                    //拖动每像素旋转的角度

    private Rect rect;
    private GameObject model;
    private GameObject cameraObject;
    private RenderTexture renderTexture;
    private float fAngle;
    private bool isDrag;
    private float fLastX;

    /// <param name="rect">显示区域</param>
    /// <param name="model">模型，可以之后用 SetModel 设置</param>
    /// <param name="lookHeight">相机高度（相对模型脚下）</param>
    /// <param name="distance">相机到模型的距离</param>
    /// <param name="mode">显示方式</param>
    public ModelView(Rect rect, GameObject model = null, float lookHeight = 0.5f, float distance = 1.5f, ViewMode mode = ViewMode.RenderBufferMode)
    {
        this.rect = rect;
        cameraObject = new GameObject("ModelViewCamera");
        Camera camera = cameraObject.AddComponent<Camera>();
        // The texture size is the rect size truncated to whole pixels, with a 16-bit depth buffer.
        renderTexture = new RenderTexture((int)rect.width, (int)rect.height, 16);
        camera.targetTexture = renderTexture;
        SetModel(model, lookHeight, distance, 0f);
    }

    /// <summary>
    /// 渲染出的模型贴图，没有模型时为 null
    /// </summary>
    public Texture RenderTarget
    {
        get { return model != null ? renderTexture : null; }
    }

    /// <param name="angle">模型绕竖直轴的转角</param>
    public void SetModel(GameObject go, float lookHeight = 0.5f, float distance = 1.5f, float angle = 0f)
    {
        model = go;
        fAngle = angle;
        // The camera keeps its default rotation and looks along +Z; with lookHeight 0.5 and
        // distance 1.5 it sits at (0, -999.5, -1.5).
        cameraObject.transform.position = VIEW_POS + new Vector3(0f, lookHeight, -distance);
        if (model != null)
        {
            model.transform.position = VIEW_POS;
            UpdateRotation();
        }
    }

    /// <summary>
    /// 拖动旋转模型
    /// </summary>
    public void Update()
    {
        Vector2 mouse = Control.inputManager.ScaledScreenMousePosition;
        if (Control.inputManager.GetMouseButtonDown(0))
        {
            // Only a press that starts inside rect begins a drag, so rect must be in the same
            // scaled screen coordinates as ScaledScreenMousePosition.
            isDrag = rect.Contains(mouse);
            fLastX = mouse.x;
        }
        else if (isDrag && Control.inputManager.GetMouseButton(0))
        {
            // Dragging 20 pixels to the right lowers fAngle by 10 degrees.
            fAngle -= (mouse.x - fLastX) * ROTATE_SPEED;
            fLastX = mouse.x;
        }
        else
        {
            isDrag = false;
        }

        if (model != null)
        {
            UpdateRotation();
        }
    }

    public void Free()
    {
        Object.Destroy(cameraObject);
        renderTexture.Release();
        model = null;
    }

    /// <summary>
    /// 模型面向相机，再转 fAngle
    /// </summary>
    private void UpdateRotation()
    {
        model.transform.rotation = Quaternion.Euler(0f, 180f + fAngle, 0f);
    }
}
