/*
 * Static helpers report device facts read from Unity's SystemInfo, Application and Screen and from
 * .NET network interfaces, while several members return fixed values whatever the device; they
 * keep no state and need no call order.
 */
using UnityEngine;

public class Device {
    public static string getSystem() {
        return SystemInfo.operatingSystem;
    }

    public static string getUniqueId() {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string getModel() {
        // Any platform other than Android or iPhone player, editors included, yields "pc".
        if (Application.platform == RuntimePlatform.Android) {
            return "android";
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return "ios";
        } else {
            return "pc";
        }
    }
    // 是否进行root等操作
    public static bool isRoot() {
        return false ;
    }

    public static string getMac() {
        var devices = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        foreach (var item in devices) {
            System.Net.NetworkInformation.PhysicalAddress address = item.GetPhysicalAddress() ;

            // Interfaces whose address text is empty are skipped, so the first non-empty one wins;
            // with none, "0" is returned.
            if (address.ToString() != "") {
                return address.ToString();
            }
        }
        return "0";
    }

    public static string getResolution() {
        // A 1920 by 1080 screen gives "1920*1080".
        return Screen.width + "*" + Screen.height;
    }

    public static string getSDK() {
        // Returns the same string as getSystem.
        return SystemInfo.operatingSystem;
    }

    public static int getNetType() {
        return 1;
    }

    public static int getNetSubType() {
        return 0;
    }
    // 获取网络名
    public static string getNetName() {
        return "WIFI";
    }

    public static string getSimCardId() {
        return "0" ;
    }

    public static long getAvailSize() {
        // int.MaxValue widens to the long 2147483647.
        return int.MaxValue ;
    }

}
