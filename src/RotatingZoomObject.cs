/*
 * Lets the user turn, scale and move the model by touch or mouse. Turning is split across two
 * nested child pivots, "Horizontal" and "Horizontal/Vertical", while scale and position change on
 * this transform. Update routes input by platform and skips frames where the pointer is over UI.
 * Every zoom path goes through SetZoom, which keeps the scale between zoomMini and zoomMax.
 */
using UnityEngine;
using UnityEngine.EventSystems;

///<summary>
///物体旋转与缩放
///放大缩小移动支持手势控制，旋转指点左右转
///</summary>
public class RotatingZoomObject : MonoBehaviour
{
    #region >变量<
    #region >私有变量<
    /// <summary>
    /// 旋转速度
    /// </summary>
    float rotateXSpeed = 100.0f;
    float rotateYSpeed = 100.0f;

    /// <summary>
    /// 物体缩小的最小比例
    /// </summary>
    float zoomMini = 0.5f;
    /// <summary>
    /// 物体放大的最大比例
    /// </summary>
    float zoomMax = 2.5f;

    /// <summary>
    /// Reused for both mouse-axis values and touch pixel deltas.
    /// </summary>
    float mouseX = 0, mouseY = 0;

    /// <summary>
    /// 旋转的物体（以宠物为中心物体）
    /// </summary>
    Transform rotateHorizontal;
    Transform rotateVertical;

    /// <summary>
    /// The two touches from the previous pinch frame, used to measure how far the fingers spread.
    /// </summary>
    Touch oldTouch1;
    Touch oldTouch2;

    GameObject modelCamera;
    #endregion
    #endregion

    private void Awake()
    {
        rotateHorizontal = transform.Find("Horizontal");
        rotateVertical = transform.Find("Horizontal/Vertical");

        modelCamera = GameObject.Find("ModelCamera");

    }
    private void Update()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                if (Input.touchCount > 0)
                {
                    if (EventSystem.current != null)
                    {
                        if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            return;
                        }
                    }

                    if (Input.touchCount == 1)
                    {
                        RotateModelForMobile();
                    }

                    if (Input.touchCount >= 2)
                    {
                        Touch newTouch1 = Input.GetTouch(0);
                        Touch newTouch2 = Input.GetTouch(1);

                        // When the second finger lands, only the baseline is stored, so the first
                        // distance change measures from the start of the pinch.
                        if (newTouch2.phase == TouchPhase.Began)
                        {
                            oldTouch2 = newTouch2;
                            oldTouch1 = newTouch1;
                            return;
                        }

                        float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
                        float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);

                        float offset = newDistance - oldDistance;

                        float touchDetal = offset > 0 ? offset : -offset;

                        // The zoom always applies once. A change above 150 px applies it a second
                        // time; otherwise the first finger's delta pans the model, 300 px per
                        // unit.
                        ZoomModelForMobile(offset);
                        if (touchDetal > 150)
                        {
                            ZoomModelForMobile(offset);
                        }
                        else
                        {
                            transform.localPosition +=
                            new Vector3(newTouch1.deltaPosition.x / 300, newTouch1.deltaPosition.y / 300, 0);
                        }

                        oldTouch1 = newTouch1;
                        oldTouch2 = newTouch2;
                    }
                }
                break;
            default:
                if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }
                RotateModelForPc();
                ZoomModelForPc();
                break;
        }
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void Reset()
    {
        transform.localPosition = new Vector3(0, 0, 5);
        transform.localScale = Vector3.one;
        // The pivots are rotated while the root is scaled and moved, so a full reset zeroes all
        // three.
        rotateHorizontal.transform.localEulerAngles = Vector3.zero;
        rotateVertical.transform.localEulerAngles = Vector3.zero;
        if (modelCamera != null)
        {
            modelCamera.transform.localPosition = Vector3.zero;
            modelCamera.transform.localEulerAngles = Vector3.zero;
            modelCamera.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Pc旋转
    /// </summary>
    void RotateModelForPc()
    {
        if (Input.GetMouseButtonDown(0))
        {
            mouseX = 0;
            mouseY = 0;
        }
        else if (Input.GetMouseButton(0))
        {
            mouseX = Input.GetAxis("Mouse X");
            mouseY = Input.GetAxis("Mouse Y");
            float absMouseX = mouseX > 0 ? mouseX : -mouseX;
            float absMouseY = mouseY > 0 ? mouseY : -mouseY;
            // Both branches negate mouseX, so horizontal drag always turns the opposite way to the
            // raw axis.
            if (mouseX > 0)
            {
                mouseX = -mouseX;
            }
            else
            {
                mouseX = -mouseX;
            }

            // Only the dominant axis rotates. Horizontal drag spins the inner pivot about Y, and
            // vertical drag tilts the outer pivot about X.
            if (absMouseX > absMouseY)
            {
                rotateVertical.Rotate(0, mouseX * Time.deltaTime * rotateXSpeed, 0);
            }
            else
            {
                rotateHorizontal.Rotate(mouseY * Time.deltaTime * rotateYSpeed, 0, 0);
            }
        }
    }

    void RotateModelForMobile()
    {
        Touch newTouch1 = Input.GetTouch(0);
        mouseX = newTouch1.deltaPosition.x;
        mouseY = newTouch1.deltaPosition.y;
        float absMouseX = mouseX > 0 ? mouseX : -mouseX;
        float absMouseY = mouseY > 0 ? mouseY : -mouseY;
        if (mouseX > 0)
        {
            mouseX = -mouseX;
        }
        else
        {
            mouseX = -mouseX;
        }

        if (absMouseX > absMouseY)
        {
            // Touch deltas are in pixels, so the speeds are divided by 20, giving 5 degrees per
            // second per pixel of drag.
            rotateVertical.Rotate(0, mouseX * Time.deltaTime * (rotateXSpeed / 20), 0);
        }
        else
        {
            rotateHorizontal.Rotate(mouseY * Time.deltaTime * (rotateYSpeed / 20), 0, 0);
        }
    }

    void ZoomModelForPc()
    {
        float ZoomSpeedMouse = Input.GetAxis("Mouse ScrollWheel");
        SetZoom(ZoomSpeedMouse);
    }

    void ZoomModelForMobile(float offset)
    {
        // A 35 px spread change gives a zoom step of 0.1.
        float ZoomSpeedTouch = (offset / 350);
        SetZoom(ZoomSpeedTouch);
    }

    void SetZoom(float value)
    {
        Vector3 local = transform.localScale;
        Vector3 xyz = new Vector3(local.x + value, local.y + value, local.z + value);

        // A step that would take any axis to zoomMini or below is dropped entirely. For example,
        // 0.55 − 0.1 = 0.45 leaves the scale at 0.55, while 2.4 + 0.3 is clamped to 2.5.
        if (xyz.x > zoomMini && xyz.y > zoomMini && xyz.z > zoomMini)
        {
            transform.localScale =
                new Vector3(Mathf.Clamp(xyz.x, zoomMini, zoomMax), Mathf.Clamp(xyz.y, zoomMini, zoomMax),
                    Mathf.Clamp(xyz.z, zoomMini, zoomMax));
        }
    }
}
