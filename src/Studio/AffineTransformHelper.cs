/*
 * Builds the matrix used to place the webcam texture on the viewport for the background shader. A
 * table holds base x and y columns for the four rotation angles. The chosen pair is scaled and
 * offset so the texture fills the viewport with its excess cropped about the centre, then mirrored
 * per platform and camera index. The third component of each column acts as the offset term.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Studio
{
    public class AffineTransformHelper
    {
        public AffineTransformHelper() { }

        /*
         * 由于前置摄像头进行翻转，需要特殊处理
         * */
        private struct AffineTransformVector
        {
            public Vector3 xColumn;
            public Vector3 yColumn;
        }

        /// <summary>
        /// Keys are only 0, 90, 180 and 270; any other angle makes the lookup throw
        /// KeyNotFoundException. Columns carrying 1 in the third component, such as (-1, 0, 1),
        /// reverse an axis as 1 - u.
        /// </summary>
        private static readonly Dictionary<int, AffineTransformVector> affineTransformOption =
            new Dictionary<int, AffineTransformVector>()
            {
                {
                    0, new AffineTransformVector()
                    {
                        xColumn = new Vector3(1f, 0, 0),
                        yColumn = new Vector3(0, 1, 0),
                    }
                },
                {
                    270, new AffineTransformVector()
                    {
                        xColumn = new Vector3(0, 1, 0),
                        yColumn = new Vector3(-1, 0, 1),
                    }
                },
                {
                    90, new AffineTransformVector()
                    {
                        xColumn = new Vector3(0, -1, 1),
                        yColumn = new Vector3(1, 0, 0),
                    }
                },
                {
                    180, new AffineTransformVector()
                    {
                        xColumn = new Vector3(-1, 0, 1),
                        yColumn = new Vector3(0, -1, 1),
                    }
                },
            };

        public static Matrix4x4 TextureAffineTransform(int webcamIndex, WebCamTexture texture, Vector2 viewportSize)
        {
            // Normalises to 0..359 even for negative input: -90 gives (-90 % 360 + 360) % 360 =
            // 270.
            int angle = (texture.videoRotationAngle % 360 + 360) % 360;
            return TextureAffineTransform(webcamIndex, texture, viewportSize, angle);
        }

        public static Matrix4x4 TextureAffineTransform(int webcamIndex, WebCamTexture texture, Vector2 viewportSize,
            int angle)
        {
            Matrix4x4 m = Matrix4x4.identity;

            float viewportRatio = viewportSize.x / viewportSize.y;
            float textureRatio = 1.0f * texture.width / texture.height;
            // At 90 or 270 degrees the texture is turned sideways, so the viewport ratio is
            // inverted to compare like axes; a ratio of 2.0 becomes 0.5.
            if (angle % 180 != 0)
            {
                viewportRatio = 1 / viewportRatio;
            }

            // affinTransformOption 是假设viewportRatio和textureRatio是按照x方向对齐的情况下的变换
            // viewportRatio 和 textureRatio即准备把摄像头的图片拉伸到手机屏，都相当于固定了x方向的宽，我们只需要计算y方向的拉伸或者缩小即可
            // 例如viewportRatio大，则需要拉长y轴，textureRatio的y是小于需要显示的y的
            // 是拉伸textureRatio使y在显示范围内，则需要修改yColumn和image的偏移，把y轴拉伸到视野范围内并居中显示
            // viewportRatio小则反之
            
            AffineTransformVector v = affineTransformOption[angle];
            // Example: viewport ratio 2.0 and texture ratio 1.5 give ratio 1.333. The y column is
            // divided by it and shifted by (1-1/1.333)/2 = 0.125, which crops y about the centre.
            float ratio = viewportRatio / textureRatio;
            if (viewportRatio > textureRatio)
            {
                v.yColumn /= ratio;
                v.yColumn += Vector3.forward * (1.0f - 1.0f / ratio) / 2;
            }
            else
            {
                // Here ratio is at most 1, so x is cropped instead. With ratio 0.75, x is scaled
                // by 0.75 and shifted by (1-0.75)/2 = 0.125.
                v.xColumn *= ratio;
                v.xColumn += Vector3.forward * (1.0f - ratio) / 2;
            }

            // x * -1 + forward turns (1, 0, 0) into (-1, 0, 1), mirroring x. Desktop builds always
            // mirror x, and platforms not listed keep the identity matrix.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    m.SetColumn(0, v.xColumn * -1 + Vector3.forward);
                    // The y column is negated when the texture reports itself vertically mirrored.
                    m.SetColumn(1, v.yColumn * (texture.videoVerticallyMirrored ? -1 : 1));
                    break;
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    if (webcamIndex == 0)
                    {
                        m.SetColumn(0, v.xColumn);
                        m.SetColumn(1, v.yColumn * (texture.videoVerticallyMirrored ? -1 : 1));
                    }
                    else if (webcamIndex == 1)
                    {
                        // Camera index 1 mirrors x in landscape, but in portrait it flips the y
                        // column instead; on mobile, indices other than 0 and 1 leave the identity
                        // matrix.
                        if (Screen.width > Screen.height)
                        {
                            m.SetColumn(0, v.xColumn * -1 + Vector3.forward);
                            m.SetColumn(1, v.yColumn * (texture.videoVerticallyMirrored ? -1 : 1));
                        }
                        else
                        {
                            m.SetColumn(0, v.xColumn);
                            m.SetColumn(1, v.yColumn * (texture.videoVerticallyMirrored ? -1 : 1) * -1 + Vector3.forward);
                        }
                    }
                    break;
            }

            return m;
        }
    }
}
