/*
 * Renders the attached camera into an offscreen texture of resWidth by resHeight and saves it as a
 * PNG; a request comes from SnapPicture or the L key and is handled once in the next LateUpdate.
 */
using UnityEngine;
using System;

public class ScreenShot : MonoBehaviour
{
    public int resWidth = 2550;
    public int resHeight = 3300;

    private bool takeHiResShot;

    /// <summary>
    /// Builds a path in a screenshots folder one level above Application.dataPath, named with the
    /// size and a timestamp to the second, so two shots in the same second share a name.
    /// </summary>
    public static string ScreenShotName(int width, int height)
    {
        return string.Format("{0}/../screenshots/screen_{1}x{2}_{3}.png",
                             Application.dataPath,
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public void SnapPicture()
    {
        takeHiResShot = true;
    }

    void LateUpdate()
    {
        // The OR keeps a request already made through SnapPicture.
        takeHiResShot |= Input.GetKeyDown("l");
        if (takeHiResShot)
        {
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            GetComponent<Camera>().targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);            
            GetComponent<Camera>().Render();
            RenderTexture.active = rt;
            // ReadPixels copies from RenderTexture.active, so rt must be active here.
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            // The camera goes back to rendering on screen before rt is destroyed.
            GetComponent<Camera>().targetTexture = null;
            RenderTexture.active = null; // added to avoid errors
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename = ScreenShotName(resWidth, resHeight);
            FileUtils.WriteAllBytes(string.Empty, string.Empty, filename, bytes);
            
            if (Context.debugFlag)
            {
                Debug.Log(string.Format("Took screenshot to: {0}", filename));
            }
            takeHiResShot = false;
        }
    }
}
