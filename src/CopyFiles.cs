/*
 * Copies one file to a local destination by loading it through Unity's WWW and writing the bytes
 * out with a FileStream, creating the destination folder first if it is missing. The call returns
 * only after loading has finished.
 */
using UnityEngine;
using System.IO;

public class CopyFiles
{

    /// <summary>
    /// 文件路径copy功能,用于copy图片路径到读写路径
    /// </summary>
    /// <param name="pStrFilePath">图片本地路径</param>
    /// <param name="pPerFilePath">要Copy过去的路径</param>
    public static void Copy(string pStrFilePath, string pPerFilePath)
    {
        if (string.IsNullOrEmpty(pStrFilePath) || string.IsNullOrEmpty(pPerFilePath))
        {
            Debug.LogWarning("CopyFiles/Copy/copy file wrong! file path is null!");
            return;
        }
        //根据不同平台去相应的StreamingAssets文件夹里读取图片
        //这里我用WWW是因为Android平台普通的IO流你无法读取到图片文件，
        //貌似因为android把资源放在了内存里，手机没有识别到，所以用WWW比较好
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            pStrFilePath = "file://" + pStrFilePath;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            pStrFilePath = "file:///" + pStrFilePath;
        }
        //获取文件名
        string[] str = pPerFilePath.Split('/');
        //组成目标文件夹路径，这里一般再创建一个文件夹，以免跟一些小文件搞混了，看着不方便
        string path = pPerFilePath.Substring(0, pPerFilePath.Length - str[str.Length - 1].Length);
        //如果文件夹不存在，我们就创建
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
        //Copy图片到手机存储路径下
        WWW www = new WWW(pStrFilePath);
        // Spins until loading is done, blocking the calling thread, which makes Copy synchronous.
        while (!www.isDone) { }
        if (string.IsNullOrEmpty(www.error))
        {
            byte[] bytes = www.bytes;
            // An existing destination is replaced. The folder made above is the destination cut at
            // its last '/', so "a/b/c.png" gives "a/b/".
            if (File.Exists(pPerFilePath)) File.Delete(pPerFilePath);
            FileStream fs = File.Create(pPerFilePath);
            fs.Write(bytes, 0, bytes.Length);
            fs.Close();
            Debug.Log("CopyFiles/Copy/copy file success:" + pPerFilePath);
        }
        else
        {
            Debug.LogWarning("CopyFiles/Copy/copy file wrong !!!!   " + www.error);
        }
        www.Dispose();
    }

}
