/*
 * Returns "de" in the editor and otherwise the device's default Java locale string, such as
 * "en_US", fetched through Android's JNI bridge.
 */
using UnityEngine;

public class SystemLocaleWrapper : MonoBehaviour
{
    public static string GetPreferredLocale()
    {
        if (Application.isEditor)
        {
            return "de";
        }

        // The using blocks release the JNI references once the string is read.
        using (var localeClass = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject preferredLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
            {
                return preferredLocale.Call<string>("toString");
            }
        }
    }


}
