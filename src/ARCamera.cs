/*
 * Drives a Unity camera from tracked poses. AttachCamera adds this component to a camera and sets
 * its projection from single-camera intrinsics. For the left or right eye, InitCamera takes the
 * projection and an offset matrix from calibration instead. OnEnable and OnDisable switch
 * rendering on and off by restoring or zeroing the culling mask that InitCamera saved.
 * ApplyTracking turns each raw pose into this GameObject's position and rotation.
 */
using System;
using Zalravik.Slam;
using UnityEngine;

public class ARCamera : MonoBehaviour
{
    public Eye eye;
    /// <summary>
    /// Eye-to-tracker offset. It is set only for LeftEye and RightEye, and ApplyTracking multiplies
    /// it onto the pose only for those eyes.
    /// </summary>
    protected Matrix4x4 offsetMatrix;
    const string LogTag = "ZalraVikCamera ==";

    private Camera attachCamera;

    public static ARCamera AttachCamera(Camera camera)
    {
        if (camera == null)
        {
            return null;
        }

        // AddComponent runs OnEnable before attachCamera is assigned, so the null check there
        // makes that first call do nothing. InitCamera below also runs right away, so it sees the
        // default value of eye, not one set later.
        ARCamera arCamera = camera.gameObject.AddComponent<ARCamera>();

        arCamera.attachCamera = camera;
        arCamera.InitCamera(IntrinsicsHelper.GetCameraProjectionMatrix(IntrinsicsHelper.GetCameraIntrinsics(ZALRAVIK_SLAM_CAMERA_MODE.SINGLE), camera.nearClipPlane,
            camera.farClipPlane));

        return arCamera;
    }

    private int cullingMask;


    private void OnEnable()
    {
        if (attachCamera)
        {
            attachCamera.cullingMask = cullingMask;
        }
    }

    private void OnDisable()
    {
        if (attachCamera)
        {
            attachCamera.cullingMask = 0;
        }
    }

    private bool InitCamera(Matrix4x4 projectionMatrix)
    {
        // Saves the camera's original mask so OnEnable and OnDestroy can restore it after
        // OnDisable sets it to 0.
        cullingMask = attachCamera.cullingMask;
        switch (eye)
        {
            case Eye.Single:
                attachCamera.projectionMatrix = projectionMatrix;
                break;
            case Eye.LeftEye:
                projectionMatrix = CalibrationReader.GetProjectionLeft().MatrixFromFloatArray();
                offsetMatrix = CalibrationReader.GetOffsetLeft().MatrixFromFloatArray();
                attachCamera.projectionMatrix = projectionMatrix;
                float defaultResolution = 37.783375f;
                float scaleResolution = 37.783375f;
                // Both values are equal, so the factor is 1 and the translation stays unchanged.
                offsetMatrix.m03 *= scaleResolution / defaultResolution;
                offsetMatrix.m13 *= scaleResolution / defaultResolution;
                offsetMatrix.m23 *= scaleResolution / defaultResolution;
                break;
            case Eye.RightEye:
                projectionMatrix = CalibrationReader.GetProjectionRight().MatrixFromFloatArray();
                offsetMatrix = CalibrationReader.GetOffsetRight().MatrixFromFloatArray();
                attachCamera.projectionMatrix = projectionMatrix;
                defaultResolution = 37.783375f;
                scaleResolution = 37.783375f;
                offsetMatrix.m03 *= scaleResolution / defaultResolution;
                offsetMatrix.m13 *= scaleResolution / defaultResolution;
                offsetMatrix.m23 *= scaleResolution / defaultResolution;
                break;
        }

        return true;
    }

    /**
   * get the pose and transform the gameobject attached with ZalraVik Arcamera
   * poseMatrix 相机的外参矩阵(3表示平移量）
   */
    public void ApplyTracking(Matrix4x4 pRawpose, float pTagetImagePixels, float pModelSize)
    {
        switch (eye)
        {
            case Eye.LeftEye:
            case Eye.RightEye:
                // The indexer is column-major, so indices 0,4,8,12 are row 0. Rows 0 and 3 stay as
                // they are, and rows 1 and 2 are negated. Each row reads only its own elements, so
                // writing the rows one after another is safe.
                pRawpose.SetRow(0, new Vector4(pRawpose[0], pRawpose[4], pRawpose[8], pRawpose[12]));
                pRawpose.SetRow(1, new Vector4(-pRawpose[1], -pRawpose[5], -pRawpose[9], -pRawpose[13]));
                pRawpose.SetRow(2, new Vector4(-pRawpose[2], -pRawpose[6], -pRawpose[10], -pRawpose[14]));
                pRawpose.SetRow(3, new Vector4(pRawpose[3], pRawpose[7], pRawpose[11], pRawpose[15]));
                pRawpose = offsetMatrix * pRawpose;
                break;
            case Eye.Single:
            default:
                break;
        }

        var pose = pRawpose.LHMatrixFromRHMatrix();

        var rotate270X = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(Vector3.right * 270), Vector3.one);
        pose *= rotate270X;

        //outer参数矩阵取逆矩阵
        pose = pose.inverse;

        // Converts from image pixels to model units. For example, a model size of 0.2 over a
        // 400-pixel target gives 0.0005, applied to the whole fourth column, m33 included.
        float scale = pModelSize / pTagetImagePixels;
        
        pose.m03 *= scale;
        pose.m13 *= scale;
        pose.m23 *= scale;
        pose.m33 *= scale;

        transform.position = pose.PositionFromMatrix();

        transform.rotation = pose.QuaternionFromMatrix();
    }

    private void OnDestroy()
    {
        attachCamera.cullingMask = cullingMask;
    }
}
