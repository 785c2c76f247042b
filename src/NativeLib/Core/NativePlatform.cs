/*
 * Platform queries for device identity, with the Android path calling through JNI into the current
 * Unity activity.
 */
using System.Security.Cryptography;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace NativeLib.Core
{
    public class NativePlatform
    {
        public static uint MemoryUsage()
        {
            return 0;
        }

        public static string DeviceId
        {
            get
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    // checkCallingOrSelfPermission returns 0 for a granted permission; only then
                    // is getDeviceId read from the phone service, and otherwise a fixed string is
                    // returned.
                    if (Current().Call<int>("checkCallingOrSelfPermission", "android.permission.READ_PHONE_STATE") == 0)
                    {
                        return Current().Call<AndroidJavaObject>("getSystemService", "phone").Call<string>("getDeviceId");
                    }
                    else
                    {
                        return "11111111111111";
                    }
                }

                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        /// <summary>
        /// Returns null on every platform except Android, so callers must use its result only on
        /// Android, as DeviceId does.
        /// </summary>
        public static AndroidJavaObject Current()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>(
                    "currentActivity");
            }

            return null;
        }
    }
}
