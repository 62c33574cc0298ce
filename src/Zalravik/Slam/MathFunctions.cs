/*
 * Extension helpers that build Matrix4x4 from native 16-float arrays, take position and rotation
 * out of a pose matrix, and flip Z to change handedness.
 */
using UnityEngine;

namespace Zalravik.Slam
{
    /// <summary>
    /// 矩阵工具
    /// </summary>
    public static class MathFunctions
    {
        /// <summary>
        /// 16 个数按列优先（OpenGL 顺序）组成矩阵
        /// </summary>
        public static Matrix4x4 MatrixFromFloatArray(this float[] array)
        {
            Matrix4x4 matrix = new Matrix4x4();
            for (int i = 0; i < 16; i++)
            {
                // Matrix4x4's single index runs down the columns, so index 4 is row 0, column 1.
                // An array shorter than 16 throws.
                matrix[i] = array[i];
            }
            return matrix;
        }

        /// <summary>
        /// 右手坐标系矩阵转为左手坐标系（翻转 Z 轴）
        /// </summary>
        public static Matrix4x4 LHMatrixFromRHMatrix(this Matrix4x4 rhMatrix)
        {
            Matrix4x4 flipZ = Matrix4x4.Scale(new Vector3(1, 1, -1));
            // A flip on both sides negates the Z row and the Z column, so the zz entry keeps its
            // sign.
            return flipZ * rhMatrix * flipZ;
        }

        /// <summary>
        /// 平移列（不除以 w）
        /// </summary>
        public static Vector3 PositionFromMatrix(this Matrix4x4 matrix)
        {
            return new Vector3(matrix.m03, matrix.m13, matrix.m23);
        }

        public static Quaternion QuaternionFromMatrix(this Matrix4x4 matrix)
        {
            // Column 2 gives forward and column 1 gives up. Only their directions count, so scale
            // in the matrix has no effect.
            return Quaternion.LookRotation(matrix.GetColumn(2), matrix.GetColumn(1));
        }
    }
}
