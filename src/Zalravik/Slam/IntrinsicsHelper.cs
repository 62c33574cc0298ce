/*
 * Gives fixed 640x480 camera intrinsics and turns intrinsics and clip planes into a Unity
 * projection matrix through the native conversion.
 */
using UnityEngine;

namespace Zalravik.Slam
{
    /// <summary>
    /// 相机内参与投影矩阵
    /// </summary>
    public static class IntrinsicsHelper
    {
        /// <summary>
        /// 640x480 相机内参；双目校准模式使用校准结果（无畸变）
        /// </summary>
        public static zalravikSlamCameraIntrinsics GetCameraIntrinsics(ZALRAVIK_SLAM_CAMERA_MODE cameraMode)
        {
            if (cameraMode == ZALRAVIK_SLAM_CAMERA_MODE.CALIBRATION)
            {
                return new zalravikSlamCameraIntrinsics(640, 480, 465.0176f, 463.4214f, 328.1248f, 237.7012f, 0, 0, 0, 0, 0);
            }
            // Every mode except CALIBRATION, including the SINGLE mode SlamPtrHandler uses, gets
            // this set with non-zero distortion terms.
            return new zalravikSlamCameraIntrinsics(640, 480, 470.1128f, 470.1545f, 326.0867f, 242.62204f, 0.138698f, -0.285847f, 0, 0.003124f, 0.00249f);
        }

        public static Matrix4x4 GetCameraProjectionMatrix(zalravikSlamCameraIntrinsics intrinsics, float nearPlane, float farPlane)
        {
            float[] projection = new float[16];
            // The native call fills the 16 floats, which are then read column by column into the
            // matrix.
            SlamPlugin.zalravikSlamConvertCameraIntrinsicsToGL(nearPlane, farPlane, ref intrinsics, projection);
            return projection.MatrixFromFloatArray();
        }
    }
}
