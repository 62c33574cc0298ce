/*
 * Enums and structs shared with the native SLAM library: camera and init modes, work modes, image
 * formats, tracking states, and the version and image structs passed across the boundary.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalravik.Slam
{
    public enum Eye
    {
        Single = 0,
        LeftEye = 1,
        RightEye = 2,
    }

    public enum FILE_STATUS
    {
        DEFAULT = -1,
        OK = 0,
        ERROR = 1,
    }

    public enum ZALRAVIK_SLAM_CAMERA_MODE
    {
        SINGLE = 0,
        DOUBLE = 1,
        CALIBRATION = 2,
    }

    public enum ZALRAVIK_SLAM_INIT_TYPE
    {
        SINGLE = 0,
        RECOG_2D = 1,
        USEMAP = 2,
        MULTIIMAGES = 3,
    }

    public enum ZALRAVIK_SLAM_WORK_MODE
    {
        PRECISION = 1,
        BALANCE = 2,
        PERFORMANCE = 3,
    }

    public enum ZalravikSlamImageFormat
    {
        ZALRAVIK_SLAM_IMAGE_FORMAT_GRAY = 0,
        ZALRAVIK_SLAM_IMAGE_FORMAT_NV21 = 1,
        ZALRAVIK_SLAM_IMAGE_FORMAT_BGR = 2,
        ZALRAVIK_SLAM_IMAGE_FORMAT_BGRA = 3,
        ZALRAVIK_SLAM_IMAGE_FORMAT_RGB = 4,
        ZALRAVIK_SLAM_IMAGE_FORMAT_RGBA = 5,
        ZALRAVIK_SLAM_IMAGE_FORMAT_RGB_UNITY = 6,
        ZALRAVIK_SLAM_IMAGE_FORMAT_RGBA_UNITY = 7,
        ZALRAVIK_SLAM_IMAGE_FORMAT_BGR_UNITY = 8,
        ZALRAVIK_SLAM_IMAGE_FORMAT_BGRA_UNITY = 9,
    }

    public enum ZalravikSlamState
    {
        /// <summary>
        /// The state before initialisation is -1, so 0 means waiting for the recognition image, not
        /// an unset value.
        /// </summary>
        ZALRAVIK_SLAM_STATE_WAIT_FOR_INIT = -1,
        ZALRAVIK_SLAM_STATE_WAIT_FOR_RECOG_IMAGE = 0,
        ZALRAVIK_SLAM_STATE_START = 1,
        ZALRAVIK_SLAM_STATE_SUCCESSFUL = 2,
        ZALRAVIK_SLAM_STATE_LOST = 3,
    }

    /// <summary>
    /// Filled through an out parameter by zalravikSlamGetVersion. C# structs use sequential layout
    /// by default, so field order must match the native struct.
    /// </summary>
    public struct ZalravikSlamVersion
    {
        public uint major;
        public uint minor;
        public uint patch;
        public uint build;
    }

    /// <summary>
    /// color is a raw pointer to pixel data laid out per format; the struct does not own or free
    /// that memory.
    /// </summary>
    public struct zalravikSlamImage
    {
        public int width;
        public int height;
        public ZalravikSlamImageFormat format;
        public IntPtr color;
        public int stride;
    }
}
