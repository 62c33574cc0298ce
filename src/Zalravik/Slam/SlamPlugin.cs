/*
 * Gives the rest of the program one entry point for each native SLAM function and routes every
 * call by platform. Each method checks whether the app runs as an iOS player and, if so, calls
 * NativePluginIM; otherwise it calls NativePlugin with the same arguments. Either way it returns
 * that call's int result unchanged. Ref and out parameters go straight through, so anything the
 * native side writes into them reaches the caller. The class holds no state; the IntPtr passed by
 * ref to the create methods, and then to the per-instance calls, is kept by the caller.
 */
using System;
using UnityEngine;

namespace Zalravik.Slam
{
    public static class SlamPlugin
    {
        /// <summary>
        /// The platform is checked on every call rather than cached; in the editor or any non-iOS
        /// build the NativePlugin path is taken.
        /// </summary>
        public static int zalravikSlamCreate(int initType, string filePath, int slamMode, ref zalravikSlamCameraIntrinsics ins, ref IntPtr slam)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamCreate(initType, filePath, slamMode, ref ins, ref slam);
            }
            else
            {
                return NativePlugin.zalravikSlamCreate(initType, filePath, slamMode, ref ins, ref slam);
            }
        }

        public static int zalravikSlamCreateWithMultiImages(int initType, string[] initImagesPath,int mode, ref zalravikSlamCameraIntrinsics intrinsics, ref IntPtr slam)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The image count is taken from the array length, so it always matches the paths
                // passed, and a null array throws before any native code runs.
                return NativePluginIM.zalravikSlamCreateWithMultiImages(initType, initImagesPath,
                    initImagesPath.Length, mode, ref intrinsics, ref slam);
            }
            else
            {
                return NativePlugin.zalravikSlamCreateWithMultiImages(initType, initImagesPath,
                    initImagesPath.Length, mode, ref intrinsics, ref slam);
            }
        }

        public static int zalravikSlamGetInitImageIndex(IntPtr slam, ref int index)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamGetInitImageIndex(slam, ref index);
            }
            else
            {
                return NativePlugin.zalravikSlamGetInitImageIndex(slam, ref index);
            }
        }

        /// <summary>
        /// Image, IMU data and pose all pass by ref, so the native side reads the caller's structs
        /// and may write into them.
        /// </summary>
        public static int zalravikSlamProcessFrame(IntPtr slamAdress, ref zalravikSlamImage image, ref zalravikSlamImuData imu, ref ZalravikSlamPose slamPos)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamProcessFrame(slamAdress, ref image, ref imu, ref slamPos);
            }
            else
            {
                return NativePlugin.zalravikSlamProcessFrame(slamAdress, ref image, ref imu, ref slamPos);
            }
        }

        public static int zalravikSlamDestroy(IntPtr slam)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamDestroy(slam);
            }
            else
            {
                return NativePlugin.zalravikSlamDestroy(slam);
            }
        }

        /// <summary>
        /// The caller supplies projectMatrixGL, and the array is passed on as is, so its length is
        /// whatever the caller chose.
        /// </summary>
        public static int zalravikSlamConvertCameraIntrinsicsToGL(float nearPlane, float farPlane, ref zalravikSlamCameraIntrinsics intrinsics, 
            float[] projectMatrixGL)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamConvertCameraIntrinsicsToGL(nearPlane, farPlane, ref intrinsics, projectMatrixGL);
            }
            else
            {
                return NativePlugin.zalravikSlamConvertCameraIntrinsicsToGL(nearPlane, farPlane, ref intrinsics, projectMatrixGL);
            }
        }

        public static int zalravikSlamConvertCameraExtrinsicsToGL(float[] extrinsics,
            float[] posArray)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamConvertCameraExtrinsicsToGL(extrinsics, posArray);
            }
            else
            {
                return NativePlugin.zalravikSlamConvertCameraExtrinsicsToGL(extrinsics, posArray);
            }
        }

        /// <summary>
        /// The out value comes back from whichever native library ran, so the version reported is
        /// that platform's library.
        /// </summary>
        public static int zalravikSlamGetVersion(out ZalravikSlamVersion version)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamGetVersion(out version);
            }
            else
            {
                return NativePlugin.zalravikSlamGetVersion(out version);
            }
        }
        
        public static int zalravikSlamSaveAreaDesc(IntPtr slam, string savePath)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamSaveAreaDesc(slam, savePath);
            }
            else
            {
                return NativePlugin.zalravikSlamSaveAreaDesc(slam, savePath);
            }
        }

        /// <summary>
        /// index is forwarded untouched; no range check is made here.
        /// </summary>
        public static int zalravikSlamGetSystemCameraIntrinsics(int index,
            out zalravikSlamCameraIntrinsics intrinsics)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return NativePluginIM.zalravikSlamGetSystemCameraIntrinsics(index, out intrinsics);
            }
            else
            {
                return NativePlugin.zalravikSlamGetSystemCameraIntrinsics(index, out intrinsics);
            }
        }

    }
}
