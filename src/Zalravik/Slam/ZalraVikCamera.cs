/*
 * Places a Unity camera from tracking poses, either for a single view or for one eye of a stereo
 * pair. InitCamera has to run first: it removes layer 30 from the culling mask, sets the
 * projection and, for an eye, loads the calibration offset that ApplyTracking multiplies into each
 * pose. ShowScene switches the camera depth between 10 and 0.
 */
using UnityEngine;

namespace Zalravik.Slam
{
	/// <summary>
	/// ZalraVik camera.
	/// </summary>
	public class ZalraVikCamera : MonoBehaviour
	{
		#region "Private member variable"
		private const string LogTag = "ZalraVikCamera ==";
		public Eye eye = Eye.Single;
		protected Matrix4x4 offsetMatrix;
		#endregion

		#region "Public Function"
        public void DepthChange_Display()
        {
			Camera camera;
			camera = this.gameObject.GetComponent<Camera>();

            camera.depth = 10;
        }

        public void DepthChange_Hide()
        {
			Camera camera;
			camera = this.gameObject.GetComponent<Camera>();
			if (camera != null) {
				camera.depth = 0;
			}
         }

        // 显示背景摄像的内容
        public void ShowScene(bool isShow) {
            if (isShow) {
                DepthChange_Display();
            } else {
                DepthChange_Hide();
            }
       }

        /// <summary>
        /// Inits the camera.
        /// </summary>
        /// <returns><c>true</c>, if camera was inited, <c>false</c> otherwise.</returns>
        /// <param name="projectionMatrix">Projection matrix.</param>
        public bool InitCamera( Matrix4x4 projectionMatrix) {
			Camera camera;
			camera = this.gameObject.GetComponent<Camera>();

			int cullLayer = camera.cullingMask;

			// OR sets bit 30, then subtracting it clears that bit and leaves the other bits alone;
			// a mask of -1 becomes 0xBFFFFFFF.
			camera.cullingMask = (cullLayer | (1 << 30)) - (1 << 30);

			switch (this.eye) {
			case Eye.Single:
				camera.projectionMatrix = projectionMatrix;
				break;
			case Eye.LeftEye:
				// Eye cameras ignore the projectionMatrix argument and use calibration data
				// instead.
				projectionMatrix = MathFunctions.MatrixFromFloatArray(CalibrationReader.GetProjectionLeft());
				offsetMatrix =MathFunctions.MatrixFromFloatArray(CalibrationReader.GetOffsetLeft());  
				camera.projectionMatrix = projectionMatrix;
				float fov_w = 37.783375f;
				float fov_new = 37.783375f;
				// Scales the offset's translation column by fov_new / fov_w; because the two
				// values are equal, the column stays unchanged.
				offsetMatrix.m03 *= fov_new / fov_w;
				offsetMatrix.m13 *= fov_new / fov_w;
				offsetMatrix.m23 *= fov_new / fov_w;
				break;
			case Eye.RightEye:
				projectionMatrix = MathFunctions.MatrixFromFloatArray(CalibrationReader.GetProjectionRight());
				offsetMatrix =MathFunctions.MatrixFromFloatArray(CalibrationReader.GetOffsetRight());  
				camera.projectionMatrix = projectionMatrix;

				fov_w = 37.783375f;
				fov_new = 37.783375f;
				offsetMatrix.m03 *= fov_new / fov_w;
				offsetMatrix.m13 *= fov_new / fov_w;
				offsetMatrix.m23 *= fov_new / fov_w;
				break;
			}

            return true;        
		}

		/// <summary>
		/// Applies the tracking.
		/// </summary>
		/// <param name="pRawpose">P rawpose.</param>
		/// <param name="pTagetImagePixels">P taget image pixels.</param> 目标图片的像素数量
		public void ApplyTracking( Matrix4x4 pRawpose, float pTagetImagePixels, float pModelSize) {
			switch (this.eye) {
			case Eye.LeftEye:
			case Eye.RightEye:
				// Matrix4x4's indexer is column-major, so these rows are rows 0 to 3 as they
				// stand, with rows 1 and 2 negated. This flips the Y and Z axes before the eye
				// offset, loaded by InitCamera, is applied.
				pRawpose.SetRow (0, new Vector4 (pRawpose [0], pRawpose [4], pRawpose [8], pRawpose [12]));
				pRawpose.SetRow (1, new Vector4 (-pRawpose [1], -pRawpose [5], -pRawpose [9], -pRawpose [13]));
				pRawpose.SetRow (2, new Vector4 (-pRawpose [2], -pRawpose [6], -pRawpose [10], -pRawpose [14]));
				pRawpose.SetRow (3, new Vector4 (pRawpose [3], pRawpose [7], pRawpose [11], pRawpose [15]));
				pRawpose = offsetMatrix * pRawpose; //把pRawpose转换到摄像机坐标系
				break;
			case Eye.Single:
			default:
				break;
			}

			Matrix4x4 m = MathFunctions.LHMatrixFromRHMatrix(pRawpose);
			Matrix4x4 model_matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(Vector3.right * 270.0f), Vector3.one);
			m = m * model_matrix;

			m = m.inverse;
			//update resized tranformation matrix (m)
			float image_resize_rat = pModelSize / pTagetImagePixels;
			// Indices 12 to 14 are the translation column, so only position is scaled. For
			// example, a model size of 1 over 500 pixels gives 0.002, and zero pixels makes the
			// ratio non-finite.
			m [12] *= image_resize_rat;
			m [13] *= image_resize_rat;
			m [14] *= image_resize_rat;

			// m33 is scaled as well.
			m [15] *= image_resize_rat;

			this.transform.position = MathFunctions.PositionFromMatrix(m);
			this.transform.rotation = MathFunctions.QuaternionFromMatrix(m);
		}

		#endregion

	}
}
