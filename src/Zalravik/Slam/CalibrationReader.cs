/*
 * Loads four 4x4 stereo calibration tables (left and right projection, left and right pose offset)
 * from text files in a fixed folder. Each public getter joins its file name to the folder and
 * hands the path to the shared parser. When the file is absent, the getter returns a zero-filled
 * 16-element array instead.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Globalization;
namespace  Zalravik.Slam
{
    public class CalibrationReader
    {
        /// <summary>
        /// Folder that every calibration file name is joined to, so Path.Combine yields paths such
        /// as "/sdcard/calib_proj_left.txt".
        /// </summary>
        private const string _FILE_FOLDER = "/sdcard";
        private const string _FILE_NAME_CALIBRATION_PROJECIONT_L = "calib_proj_left.txt";
        private const string _FILE_NAME_CALIBRATION_PROJECTION_R = "calib_proj_right.txt";
        private const string _FILE_NAME_CALIBRATION_OFFSET_L = "calib_pose_left.txt";
        private const string _FILE_NAME_CALIBRATION_OFFSET_R = "calib_pose_right.txt";

        /// <summary>
        /// Callers get a 16-element array either way: the parsed values, or all zeros when the file
        /// is missing.
        /// </summary>
        public static float[] GetProjectionLeft()
        {
            float[] tProj;
            string filePath = Path.Combine(_FILE_FOLDER, _FILE_NAME_CALIBRATION_PROJECIONT_L);
            if (!m_GetFloatFromFile(filePath, out tProj))
            {
                tProj=new float[16];
            }
            return tProj;
        }

        public static float[] GetProjectionRight()
        {
            float[] tProj;
            string filePath = Path.Combine(_FILE_FOLDER, _FILE_NAME_CALIBRATION_PROJECTION_R);
            if (!m_GetFloatFromFile(filePath, out tProj))
            {
                tProj = new float[16];
            }
            return tProj;
        }

        public static float[] GetOffsetLeft()
        {
            float[] tProj;
            string filePath = Path.Combine(_FILE_FOLDER, _FILE_NAME_CALIBRATION_OFFSET_L);
            if (!m_GetFloatFromFile(filePath, out tProj))
            {
                tProj = new float[16];
            }
            return tProj;
        }

        public static float[] GetOffsetRight()
        {
            float[] tProj;
            string filePath = Path.Combine(_FILE_FOLDER, _FILE_NAME_CALIBRATION_OFFSET_R);
            if (!m_GetFloatFromFile(filePath, out tProj))
            {
                tProj = new float[16];
            }
            return tProj;
        }

        /// <summary>
        /// Returns false with a null array only when the file does not exist. Otherwise it fills a
        /// fresh 16-slot array, and any slots the file does not reach stay zero.
        /// </summary>
        private static bool m_GetFloatFromFile(string pFilePath, out float[] pArry)
        {
            float[] tProj = new float[16];
            if (File.Exists(pFilePath) == false)
            {
                pArry = null;
                return false;
            }
            FileStream tFileStream = File.OpenRead(pFilePath);
            byte[] buffer = new byte[tFileStream.Length];
            int hasRead = 0;
            // Read may return fewer bytes than requested, so the offset accumulates until the
            // whole file is in the buffer.
            while (hasRead < buffer.Length)
            {
                hasRead += tFileStream.Read(buffer, hasRead, (int)(tFileStream.Length - hasRead));
            }
            tFileStream.Close();
            string tStr = Encoding.UTF8.GetString(buffer);
            // Trimming first drops a trailing newline, so it does not become an empty last row;
            // each remaining line is one matrix row.
            string[] tSplitValue = tStr.Trim().Split('\n');
            for (int i = 0; i < tSplitValue.Length; i++)
            {
                // The per-line Trim also strips a carriage return left by Windows line endings.
                string[] tSplited = tSplitValue[i].Trim().Split(' ');
                for (int j = 0; j < tSplited.Length; j++)
                {
                    // Values are placed row-major using the row's value count as the stride, so
                    // with 4 rows of 4 numbers the value in row 2, column 3 lands at 2*4+3 = 11.
                    // The file writes decimals with a dot, whatever the device's locale.
                    tProj[i * tSplited.Length + j] = float.Parse(tSplited[j], CultureInfo.InvariantCulture);
                }
            }
            // The array is handed out only after every line has been parsed.
            pArry = tProj;
            return true;
        }
    }
}
