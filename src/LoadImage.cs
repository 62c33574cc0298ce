/*
 * Reads an entire local file of any format into a byte array, which UiPanel_AnimalList turns into
 * preview textures.
 */
using System.IO;
using UnityEngine;

public class LoadImage
{
    /// <summary>打开本地IO下任意格式的图片</summary>
    /// <param name="path">本地路径</param>
    public static byte[] LoadByIO(string path)
    {
        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);

        fs.Close();
        fs.Dispose();
        fs = null;
        return bytes;
    }
}
