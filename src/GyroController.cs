/*
 * Turns the device gyroscope on in Start, then each frame copies its attitude into the object's
 * local rotation, with z and w negated to change handedness.
 */
using UnityEngine;

/// <summary>
/// 陀螺仪控制：启用时相机跟随手机姿态
/// </summary>
public class GyroController : MonoBehaviour
{
    private void Start()
    {
        Input.gyro.enabled = true;
    }

    private void Update()
    {
        // 陀螺仪为右手坐标系，转为 Unity 左手坐标系
        Quaternion attitude = Input.gyro.attitude;
        transform.localRotation = new Quaternion(attitude.x, attitude.y, -attitude.z, -attitude.w);
    }
}
