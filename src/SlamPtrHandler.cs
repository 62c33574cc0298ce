/*
 * Wraps one native tracking handle. The constructor creates the handle from one or several image
 * files with the SINGLE camera intrinsics and takes the frame size from them. Each
 * m_UpdateSlamPorcess call pins the pixels, runs the native frame step and compares the returned
 * state with isRec, so RecognizedEvent fires only when found changes to lost or back. Dispose
 * releases the handle. After a failed create the handle stays zero and every frame is ignored.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Zalravik.Slam;

/// <summary>
/// 识别器：用识别图创建算法，逐帧送入相机画面，识别成功或丢失时通知（是否识别、识别图序号、相机位姿）。
/// </summary>
public class SlamPtrHandler : IDisposable
{
    public event Action<bool, int, Matrix4x4> RecognizedEvent;

    private IntPtr slam = IntPtr.Zero;
    private zalravikSlamImage image;
    /// <summary>
    /// The IMU arrays stay all zeros, since nothing in this class fills them, and are sent as they
    /// are with every frame.
    /// </summary>
    private zalravikSlamImuData imuData = new zalravikSlamImuData(new float[12], new float[3]);
    private ZalravikSlamPose pose;
    private bool isRec = false;

    public SlamPtrHandler(ZALRAVIK_SLAM_INIT_TYPE initType, ZALRAVIK_SLAM_WORK_MODE workMode, string[] imageFiles)
    {
        zalravikSlamCameraIntrinsics intrinsics = IntrinsicsHelper.GetCameraIntrinsics(ZALRAVIK_SLAM_CAMERA_MODE.SINGLE);
        // pose is a struct, so its 16-float array has to be made here before native calls fill it.
        pose.poseArray_CV = new float[16];
        // With MULTIIMAGES, every file is passed and the engine is told RECOG_2D. Any other type
        // uses only the first file, or null when the list is empty.
        int result = initType == ZALRAVIK_SLAM_INIT_TYPE.MULTIIMAGES
            ? SlamPlugin.zalravikSlamCreateWithMultiImages((int)ZALRAVIK_SLAM_INIT_TYPE.RECOG_2D, imageFiles, (int)workMode, ref intrinsics, ref slam)
            : SlamPlugin.zalravikSlamCreate((int)initType, imageFiles.Length > 0 ? imageFiles[0] : null, (int)workMode, ref intrinsics, ref slam);
        if (result != 0)
        {
            Debug.LogError("SlamPtrHandler/创建识别算法失败！Error code: " + result);
            // Zero makes the frame guard and Dispose treat the handler as unusable.
            slam = IntPtr.Zero;
        }
        image.width = intrinsics.width;
        image.height = intrinsics.height;
        image.format = ZalravikSlamImageFormat.ZALRAVIK_SLAM_IMAGE_FORMAT_RGBA_UNITY;
    }

    /// <summary>
    /// 处理一帧相机画面（Unity 像素顺序，需与内参分辨率一致）
    /// </summary>
    public void m_UpdateSlamPorcess(Color32[] pixels)
    {
        // For example, with the 640x480 intrinsics a frame needs exactly 307200 pixels. Any other
        // size is skipped without a message.
        if (slam == IntPtr.Zero || pixels.Length != image.width * image.height)
        {
            return;
        }

        // Pinned so the GC cannot move the array while native code reads it through image.color.
        // It is freed right after the call.
        GCHandle pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        image.color = pin.AddrOfPinnedObject();
        image.stride = 0;
        SlamPlugin.zalravikSlamProcessFrame(slam, ref image, ref imuData, ref pose);
        pin.Free();

        // Found fires once when the state becomes successful. While isRec is true, further
        // successful frames send nothing.
        if (pose.state == ZalravikSlamState.ZALRAVIK_SLAM_STATE_SUCCESSFUL && !isRec)
        {
            int index = -1;
            SlamPlugin.zalravikSlamGetInitImageIndex(slam, ref index);
            if (index < 0)
            {
                // With no image index, isRec stays false, so the next successful frame tries
                // again.
                return;
            }
            isRec = true;
            RecognizedEvent?.Invoke(true, index, GetPose());
        }
        else if (pose.state == ZalravikSlamState.ZALRAVIK_SLAM_STATE_LOST && isRec)
        {
            isRec = false;
            // A lost target reports index -1 along with the last pose.
            RecognizedEvent?.Invoke(false, -1, GetPose());
        }
    }

    private Matrix4x4 GetPose()
    {
        float[] poseGL = new float[16];
        // Converts the OpenCV-layout pose into a new array, which MatrixFromFloatArray then reads
        // column by column.
        SlamPlugin.zalravikSlamConvertCameraExtrinsicsToGL(pose.poseArray_CV, poseGL);
        return poseGL.MatrixFromFloatArray();
    }

    public void Dispose()
    {
        // The guard means a second Dispose, or one after a failed create, makes no native call.
        if (slam != IntPtr.Zero)
        {
            SlamPlugin.zalravikSlamDestroy(slam);
            slam = IntPtr.Zero;
        }
    }
}
