/*
 * On start, compares the version stored in a text file under the persistent data path with the
 * version set in code, then loads the Main scene. On the first run the file is only created. When
 * the versions differ, the directory at DataManagerHelper.dataPath is deleted with all its
 * contents and the file is rewritten with the current version.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClearZalravikImagesCache : MonoBehaviour
{
    private string localVersionSavePath;//固化在手机上的版本路径
    private string localVersion;//固化在手机上的版本
    private string currentVersion;//当前的版本

    private void Start()
    {
        currentVersion = "1.0.1";
        localVersionSavePath = Application.persistentDataPath + "/Version.txt";

        //1.判断文件是否存在
        if (!File.Exists(localVersionSavePath))
        {
            //创建一份文件
            CreateFiles(localVersionSavePath);
            DebugManager.Log("第一次安装App");
        }
        else
        {
            //2.读取文件里的版本号
            localVersion = Load(localVersionSavePath);

            // Versions are compared as whole numbers after the dots are dropped, so "1.0.1"
            // becomes 101.
            int lv = int.Parse(localVersion.Replace(".", null));
            int cv = int.Parse(currentVersion.Replace(".", null));
            if (lv != cv)
            {
                DebugManager.Log(this.GetType() + "/Start/覆盖安装");
                string dataPath = DataManagerHelper.dataPath;
                if (Directory.Exists(dataPath))
                {
                    Directory.Delete(dataPath, true);
                    DebugManager.Log(this.GetType() + "/Start/删除了创建出来的识别图!");
                }
                else
                {
                    DebugManager.Log(this.GetType() + "/Start/识别图片还没有创建出来!");
                }

                // Rewriting the file lets the next start find the current version and skip the
                // deletion.
                File.Delete(localVersionSavePath);
                CreateFiles(localVersionSavePath);
                SceneManager.LoadScene("Main");
            }
            else
            {
                DebugManager.Log(this.GetType() + "/Start/当前版本号一样");
                SceneManager.LoadScene("Main");
            }
        }
    }
    /// <summary>
    /// 读取文件里的版本号
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    private string Load(string filePath)
    {
        // Only the first 10 bytes are read, so the stored version text has to fit in them.
        FileStream fc = new FileStream(filePath, FileMode.Open);
        byte[] bytes = new byte[10];
        fc.Read(bytes, 0, bytes.Length);
        fc.Close();
        return new UTF8Encoding().GetString(bytes).Trim();
    }
    /// <summary>
    /// 创建文件
    /// </summary>
    /// <param name="filePath"></param>
    private void CreateFiles(string filePath)
    {
        FileStream fsWriter = new FileStream(filePath, FileMode.Create);
        StreamWriter sw = new StreamWriter(fsWriter);
        sw.WriteLine(currentVersion);
        sw.Close();
        fsWriter.Close();
        // CreateFiles loads Main itself, so the first-run branch reaches the scene through this
        // call.
        SceneManager.LoadScene("Main");
    }
}
