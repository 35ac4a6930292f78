/*
 * Sets the main camera's viewport every frame so the picture keeps a 1920:1080 shape, centered,
 * with bars on the spare sides.
 */
using UnityEngine;

public class CameraResize : MonoBehaviour
{


    // Update is called once per frame
    void Update()
    {
        Vector2 targetRatio = new Vector2(1920, 1080);
        Vector2 baseRatio = new Vector2(Screen.width, Screen.height);
        Vector2 stretchRatio = targetRatio / baseRatio;
        // On a 1920x1200 screen, stretchRatio is (1, 0.9) and its largest part is 1, so the
        // viewport is full width and 90% height, and centering puts it between y 0.05 and 0.95.
        Vector2 viewportRatio = stretchRatio / Mathf.Max(stretchRatio.x, stretchRatio.y);
        Camera.main.rect = new Rect(default(Vector2), viewportRatio) { center = new Vector2(0.5f, 0.5f) };
    
    }
}
