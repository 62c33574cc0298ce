/*
 * P/Invoke declarations for a native SLAM library linked into the app; "__Internal" binds to
 * statically linked symbols, as on iOS. A handle comes from one of the two create calls, is passed
 * to frame processing, init-image lookup and area saving, and is released with
 * zalravikSlamDestroy. Every entry returns an int.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalravik.Slam
{
    public static class NativePluginIM
    {
        private const string LIBRARY_NAME = "__Internal";

        /// <summary>
        /// slam receives the native handle. Later calls take it, and zalravikSlamDestroy releases it.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamCreate")]
        public static extern int zalravikSlamCreate(int initType, string initFilePath, int slamMode, ref zalravikSlamCameraIntrinsics ins, ref IntPtr slam);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamCreateWithMultiImages")]
        public static extern int zalravikSlamCreateWithMultiImages(int initType, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 2)] string[] files, int initImagesCount, int mode, ref zalravikSlamCameraIntrinsics intrinsics, ref IntPtr slam);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamGetInitImageIndex")]
        public static extern int zalravikSlamGetInitImageIndex(IntPtr slam, ref int index);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamProcessFrame")]
        public static extern int zalravikSlamProcessFrame(IntPtr slam, ref zalravikSlamImage image, ref zalravikSlamImuData imuData, ref ZalravikSlamPose pose);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamDestroy")]
        public static extern int zalravikSlamDestroy(IntPtr slam);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamConvertCameraIntrinsicsToGL")]
        public static extern int zalravikSlamConvertCameraIntrinsicsToGL(float nearPlane, float farPlane, ref zalravikSlamCameraIntrinsics intrinsics, float[] projectMatrixGL);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamConvertCameraExtrinsicsToGL")]
        public static extern int zalravikSlamConvertCameraExtrinsicsToGL(float[] extrinsics, float[] posArray);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamGetVersion")]
        public static extern int zalravikSlamGetVersion(out ZalravikSlamVersion version);

        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamSaveAreaDesc")]
        public static extern int zalravikSlamSaveAreaDesc(IntPtr slam, string path);

        /// <summary>
        /// Fills intrinsics for a system camera by index without needing a SLAM handle.
        /// </summary>
        [DllImport(LIBRARY_NAME, EntryPoint = "zalravikSlamGetSystemCameraIntrinsics")]
        public static extern int zalravikSlamGetSystemCameraIntrinsics(int index, out zalravikSlamCameraIntrinsics intrinsics);
    }
}
