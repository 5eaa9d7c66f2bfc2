using Evvezo.Acm;
using UnityEngine;

namespace Evvezo.ACM
{
    public class EventData :  SingletonAcm<EventData>
    {
        public static string VERSION_SDK = "2.0.1";
        public static string DEVICE_ADVERTISING_ID = "DeviceAdvertisingId";
        public static string URL_API_REQUEST = "https://content-storage.example/initEvent";

        public string GetVersionApk()
        {
            return Application.version;
        }

        public string GetBundleId()
        {
            return Application.identifier;
        }

        public string GetProductName()
        {
            return Application.productName;
        }

        public string GetVersionSdk()
        {
            return VERSION_SDK;
        }

        public string GetPlatform()
        {
            string returnPlatform = string.Empty;
#if UNITY_STANDALONE_WIN
            returnPlatform = "PC";
#elif UNITY_STANDALONE_OSX
        returnPlatform = "OSX";
#elif UNITY_EDITOR
            returnPlatform = "unityeditor";
#elif UNITY_ANDROID
            returnPlatform = "android";
#elif UNITY_IOS
            returnPlatform = "ios";
#endif
            return returnPlatform;
        }

        public string GetDeviceLanguage()
        {
            return Application.systemLanguage.ToString();
        }

        public string GetDeviceIp()
        {
            return IPManager.GetLocalIPAddress();
        }

        public string GetDeviceInfo()
        {
            return SystemInfo.deviceModel + ' ' + SystemInfo.operatingSystem;
        }


    }
}
