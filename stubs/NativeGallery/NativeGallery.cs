// Stand-in for the NativeGallery plug-in (the device's photo gallery): a pick answers with the
// picture the host chose, a save writes the encoded image to the path it is given.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);
    public delegate void MediaSaveCallback(string error);

    /// <summary>Set by the host: the file the user picks next; null = the user cancels. Cleared by each pick.</summary>
    public static string NextPickedImage { get; set; }

    public static Permission CheckPermission() { return Permission.Granted; }

    /// <summary>Calls back at once with NextPickedImage (null when the user cancelled) and clears it.</summary>
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1)
    {
        string path = NextPickedImage;
        NextPickedImage = null;
        callback?.Invoke(path);
        return Permission.Granted;
    }

    /// <summary>Writes the image (JPG when the name ends .jpg/.jpeg, else PNG) to filenameFormatted, creating
    /// its folders, then calls back with null or the error message.</summary>
    public static Permission SaveImageToGallery(Texture2D image, string album, string filenameFormatted, MediaSaveCallback callback = null)
    {
        string error = null;
        try
        {
            string ext = Path.GetExtension(filenameFormatted).ToLowerInvariant();
            byte[] bytes = ext == ".jpg" || ext == ".jpeg" ? image.EncodeToJPG() : image.EncodeToPNG();
            string folder = Path.GetDirectoryName(Path.GetFullPath(filenameFormatted));
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.WriteAllBytes(filenameFormatted, bytes);
        }
        catch (Exception e) { error = e.Message; }
        callback?.Invoke(error);
        return Permission.Granted;
    }
}
