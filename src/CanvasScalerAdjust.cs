/*
 * Fits a world-space canvas to an orthographic camera on Awake, including in edit mode: it sets
 * the canvas scale, resizes orthographicSize so at least MinWidth by MinHeight canvas units are
 * visible, and sizes the RectTransform to the whole view.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CanvasScalerAdjust : MonoBehaviour
{
    public float Scale = 0.01f;
    public float MinWidth = 768;
    public float MinHeight = 1280;

    void ResetCamera()
    {
        var camera = GetComponent<Canvas>().worldCamera;

        //canvas尺寸初始化
        transform.localScale = Vector3.one * Scale;

        //算出屏幕像素对应的尺寸比例
        Vector2 pixelRatioSize = camera.ViewportToWorldPoint(new Vector2 (1, 1)) - camera.ViewportToWorldPoint(new Vector2(0, 0));
        // Dividing by orthographicSize*Scale gives canvas units per unit of orthographicSize. With
        // aspect 0.5 and Scale 0.01 this is (100, 200), so MinWidth 768 needs 7.68 and MinHeight
        // 1280 needs 6.4; the larger value, 7.68, wins and the canvas becomes 768 by 1536.
        pixelRatioSize /= camera.orthographicSize * Scale;

        //将老的orthographicSize转换到对应的pixel上
        var ratioWidth = MinWidth / pixelRatioSize.x;
        var ratioHeight = MinHeight / pixelRatioSize.y;

        //取得新的orthographicSize
        camera.orthographicSize = Mathf.Max(ratioWidth, ratioHeight);

        //重新算出对应的pixel尺寸，即Canvas的sizeDelta
        pixelRatioSize = camera.ViewportToWorldPoint(new Vector2(1, 1)) - camera.ViewportToWorldPoint(new Vector2(0, 0));
        pixelRatioSize /= Scale;
        pixelRatioSize.x = (int)(pixelRatioSize.x + 0.5f);
        pixelRatioSize.y = (int)(pixelRatioSize.y + 0.5f);
        GetComponent<RectTransform>().sizeDelta = pixelRatioSize;
    }

    void Awake()
    {
        ResetCamera();
    }
}
