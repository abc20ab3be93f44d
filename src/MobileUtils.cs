/*
 * Static device helpers. IsTablet is worked out on first read by CheckMobileDevice, which asks
 * Android for the screen's pixel size and dpi and compares the diagonal in inches with 6.5.
 * UseMobileGoals is the negation of IsTablet.
 */
using System;
using UnityEngine;

public static class MobileUtils
{
    private static bool s_IsTablet;
    private static bool s_Initialized = false;

    public static bool IsTablet
    {
        get
        {
            if (!s_Initialized)
                CheckMobileDevice();
            return s_IsTablet;
        }
        private set { s_IsTablet = value; }

    }

    public static bool UseMobileGoals
    {
        get { return !IsTablet; }
    }

    public static void CheckMobileDevice()
    {
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaClass displayMetrics = new AndroidJavaClass("android.util.DisplayMetrics");
            AndroidJavaObject displayMetricsObj = new AndroidJavaObject("android.util.DisplayMetrics");
            AndroidJavaObject currentActiviry = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject wm = currentActiviry.Call<AndroidJavaObject>("getWindowManager");
            AndroidJavaObject display = wm.Call<AndroidJavaObject>("getDefaultDisplay");
            display.Call("getMetrics", displayMetricsObj);
            int hPixels = displayMetricsObj.Get<int>("heightPixels");
            int wPixels = displayMetricsObj.Get<int>("widthPixels");
            float xdpi = displayMetricsObj.Get<float>("xdpi");
            float ydpi = displayMetricsObj.Get<float>("ydpi");

            // Dividing pixels by dots per inch gives inches per side; for example, 1200 by 1920
            // pixels at 224 dpi is 5.36 by 8.57 inches, a diagonal near 10.1, so the device counts
            // as a tablet.
            float x = wPixels / xdpi;
            float y = hPixels / ydpi;

            if (Mathf.Sqrt(x * x + (y * y)) >= 6.5f)
            {
                IsTablet = true;
            }
            else
            {
                IsTablet = false;
            }
        }
        catch (Exception e)
        {
            // Any exception from the Java calls falls back to tablet, and s_Initialized is still
            // set afterwards, so the check isn't repeated.
            Debug.Log("Android mobile util exception! " + e);
            IsTablet = true;
        }

        s_Initialized = true;
    }

    public static bool IsAppleIPad
    {
        get
        {
            return false;
        }
    }

    public static string BundleVersion
    {
        get
        {
            string bundleVersion = "1.0.0";

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity.custom.GameActivity"))
            {
                bundleVersion = jc.CallStatic<string>("getVersion");
            }
            return bundleVersion;
        }
    }

    public static bool IsSlowDevice()
    {
        // Frames per second come from the last unscaled frame time; for example, 0.06 s gives
        // about 16.7, which is below 20 and counts as slow. One long frame is enough.
        float fps = 1f / Time.unscaledDeltaTime;
        if (fps < 20)
        {
            return true;
        }
        return false;
    }
}
