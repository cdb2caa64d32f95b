/*
 * Saves a numbered screenshot when E is pressed, skipping existing files and upscaling captures
 * for two specific screen widths.
 */
using System.IO;
using UnityEngine;

public class TakeScreenShot : MonoBehaviour
{
    private int screenshotCount;

    private void Update()
    {
        if (Input.GetKeyDown("e")) {
            string filename;
            // The counter persists between presses, so if screenshot1.png exists, the first press
            // writes screenshot2.png.
            do
            {
                screenshotCount++;
                filename = "screenshot" + screenshotCount + ".png";

            } while (File.Exists(filename));


            if (Screen.width == 414)
            {
                ScreenCapture.CaptureScreenshot(filename, 3);
            }

            else if (Screen.width == 512)
            {
                ScreenCapture.CaptureScreenshot(filename, 4);
            }

            else
            {
                ScreenCapture.CaptureScreenshot(filename, 1);
            }
        }
    }
}
