/*
 * P/Invoke bindings to one native library, plus the sequential-layout structs passed to it. A
 * caller gets a handle from one of the two create functions, passes it to the frame, index and
 * save calls, and ends with destroy. The two conversion functions take no handle and write into
 * float arrays the caller allocates.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalravik.Slam
{
    /// <summary>
    /// Entry points of the native tracking engine on Android and the other platforms (library libHiARSLAM).
    /// </summary>
    public static class NativePlugin
    {
        /// <summary>
        /// No CallingConvention is set, so every entry uses the .NET default.
        /// </summary>
        private const string LIBRARY_NAME = "libHiARSLAM";

        /// <summary>
        /// The string goes as a null-terminated narrow string. slam is ref, so the native side
        /// writes the new handle into the caller's variable.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamCreate")]
        public static extern int zalravikSlamCreate(int initType, string initFilePath, int slamMode, ref zalravikSlamCameraIntrinsics ins, ref IntPtr slam);

        /// <summary>
        /// Each element is passed as a narrow C string in a native pointer array. SizeParamIndex 2
        /// names initImagesCount, the third parameter, as its length.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamCreateWithMultiImages")]
        public static extern int zalravikSlamCreateWithMultiImages(int initType, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 2)] string[] files, int initImagesCount, int mode, ref zalravikSlamCameraIntrinsics intrinsics, ref IntPtr slam);

        /// <summary>
        /// The native side writes the index into the caller's int. SlamPtrHandler starts it at -1
        /// and treats a negative value as no result.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamGetInitImageIndex")]
        public static extern int zalravikSlamGetInitImageIndex(IntPtr slam, ref int index);

        /// <summary>
        /// All three structs go by reference, so the pose written by native code is visible to the
        /// caller after the call.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamProcessFrame")]
        public static extern int zalravikSlamProcessFrame(IntPtr slam, ref zalravikSlamImage image, ref zalravikSlamImuData imuData, ref ZalravikSlamPose pose);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamDestroy")]
        public static extern int zalravikSlamDestroy(IntPtr slam);

        /// <summary>
        /// A float array is blittable, so native code writes straight into managed memory. The
        /// array must hold 16 floats.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamConvertCameraIntrinsicsToGL")]
        public static extern int zalravikSlamConvertCameraIntrinsicsToGL(float nearPlane, float farPlane, ref zalravikSlamCameraIntrinsics intrinsics, float[] projectMatrixGL);

        /// <summary>
        /// extrinsics is read and posArray is written, each 16 floats as SlamPtrHandler uses them.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamConvertCameraExtrinsicsToGL")]
        public static extern int zalravikSlamConvertCameraExtrinsicsToGL(float[] extrinsics, float[] posArray);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamGetVersion")]
        public static extern int zalravikSlamGetVersion(out ZalravikSlamVersion version);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamSaveAreaDesc")]
        public static extern int zalravikSlamSaveAreaDesc(IntPtr slam, string path);

        /// <summary>
        /// The struct is out, so its earlier contents are not sent to the native side.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamGetSystemCameraIntrinsics")]
        public static extern int zalravikSlamGetSystemCameraIntrinsics(int index, out zalravikSlamCameraIntrinsics intrinsics);
    }

    /// <summary>
    /// 相机内参：分辨率、焦距、主点与畸变系数
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct zalravikSlamCameraIntrinsics
    {
        /// <summary>
        /// Sequential layout means field order and types must match the native struct exactly.
        /// </summary>
        public int width;
        public int height;
        public float fx, fy, cx, cy;
        /// <summary>
        /// Radial terms k and tangential terms p. When all of them are zero, no distortion is
        /// applied.
        /// </summary>
        public float k1, k2, k3, p1, p2;

        public zalravikSlamCameraIntrinsics(int width, int height, float fx, float fy, float cx, float cy, float k1, float k2, float k3, float p1, float p2)
        {
            this.width = width;
            this.height = height;
            this.fx = fx; this.fy = fy; this.cx = cx; this.cy = cy;
            this.k1 = k1; this.k2 = k2; this.k3 = k3; this.p1 = p1; this.p2 = p2;
        }
    }

    /// <summary>
    /// IMU 数据：12 个传感器值与 3 个保留值
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct zalravikSlamImuData
    {
        /// <summary>
        /// A ByValArray field is copied inline, so the managed array must have exactly the declared
        /// length or marshalling fails.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public float[] pSensor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] pReserved;

        public zalravikSlamImuData(float[] pSensor, float[] pReserved)
        {
            this.pSensor = pSensor;
            this.pReserved = pReserved;
        }
    }

    /// <summary>
    /// 跟踪状态与相机外参（OpenCV 坐标系，行优先 4x4）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ZalravikSlamPose
    {
        /// <summary>
        /// The enum is marshalled as its underlying integer and is read after each frame call.
        /// </summary>
        public ZalravikSlamState state;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] poseArray_CV;
    }
}
