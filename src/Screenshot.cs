/*
 * Captures what a set of cameras render into one Texture2D. Shot points each camera at a shared
 * RenderTexture and renders them in array order, so later cameras draw over earlier ones as their
 * clear flags allow, then copies the result into a reused texture and restores the cameras.
 */
using UnityEngine;

public class Screenshot {
    private static Texture2D _shot;
    private static Texture2D m_Shot {
        get {
            // Both buffers are sized from the screen and made again when its resolution or
            // orientation has changed since.
            if (_shot == null || _shot.width != Screen.width || _shot.height != Screen.height) {
                _shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            }
            return _shot;
        }
    }

    private static RenderTexture tempTex {
        get {
            if (_tempTex == null || _tempTex.width != Screen.width || _tempTex.height != Screen.height) {
                if (_tempTex != null) Object.Destroy(_tempTex);
                _tempTex = new RenderTexture(Screen.width, Screen.height, 24);
            }
            return _tempTex;
        }
    }

    private static RenderTexture _tempTex = null;

    public static Texture2D Shot(Camera[] cam) {


        for (int i = 0; i < cam.Length; i++) {
            cam[i].targetTexture = tempTex;
            cam[i].Render();
        }


        // ReadPixels copies from the active render texture, so it is set before the read and
        // cleared after.
        RenderTexture.active = tempTex;

        m_Shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        m_Shot.Apply();

        for (int i = 0; i < cam.Length; i++) {
            cam[i].targetTexture = null;
        }


        RenderTexture.active = null;

        // While the screen size holds, the same texture object is returned each time, so the next
        // Shot overwrites the pixels of the one returned before.
        return m_Shot;
    }

}
