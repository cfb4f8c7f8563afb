/*
 * Static helpers that read Unity's Screen, Application and SystemInfo values and .NET networking
 * APIs, and turn them into small integer codes or strings describing the current device. The
 * methods keep no state and can be called in any order. GetLocalIPAddress throws when it finds no
 * IPv4 address, while GetMacAddress catches its own errors and returns an empty string.
 */
using UnityEngine;
using System.Net;

public class DeviceInfo
{
    // Device Type
    // PhoneDevice = 1, 
    // TabletDevice = 2
    public static int GetDeviceType()
    {
        int nType = 1;
        // The diagonal in inches is the pixel diagonal divided by pixels per inch. A 1080x1920
        // screen at 400 dpi gives sqrt(4852800) ≈ 2203 px, about 5.5 in, so it counts as a phone.
        // If Screen.dpi reports 0, the float division gives infinity, which lands in the tablet
        // branch.
        float fDiagonalInch = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height)/Screen.dpi;
        if (fDiagonalInch >= 7f)
        { // 平板
            nType = 2;
        }
        else
        { // 手機
            nType = 1;
        }

        return nType;
    }
    
    // System Type
    // iOS    = 1, 
    // Android = 2
    public static int GetSystemType()
    {
        return 1;
    }
    
    public static int GetNetworkType()
    {
        int nType = 1;
        // Wi-Fi or wired connections map to 2, mobile data to 3, and no connection to 1.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            nType = 2;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            nType = 3;
        }
        else // not reachable
        {
            nType = 1;
        }
        
        return nType;
    }

    public static string GetRosolution()
    {
        return Screen.width.ToString() + "x" + Screen.height.ToString();
    }

    public static bool GetIsRosolutionUnder16x9()
    {
        // The ratio is height over width, so orientation matters. Portrait 1080x1920 gives 1.78
        // and returns false, and 1536x2048 gives 1.33 and returns true. Any landscape screen gives
        // a ratio below 1 and returns true.
        float screenRatio = (float)Screen.height/(float)Screen.width;
        return screenRatio < 1.7f;
    }
    
    // UDID (目前使用Device Unique ID)
    public static string GetUDID()
    {
        string uDID = SystemInfo.deviceUniqueIdentifier;
        return uDID;
    }

    // distributor_id
    public static int GetDistributor()
    {
        return 0;
    }

    public static string GetLocalIPAddress()
    {
        IPHostEntry host;
        host = Dns.GetHostEntry(Dns.GetHostName());
        // Returns the first IPv4 entry in the resolved host's address list and skips IPv6 entries,
        // so the exception below is thrown only when no entry is IPv4.
        foreach (IPAddress ip in host.AddressList)
        {
            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                return ip.ToString();
            }
        }
        throw new System.Exception("No network adapters with an IPv4 address in the system!");
    }

    public static string GetMacAddress()
    {
        try
        {
            string str = string.Empty;
            System.Net.NetworkInformation.NetworkInterface[] nice = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface n in nice)
            {
                Debug.Log(n.Description);
                // An interface described as en0 ends the search at once. Otherwise the first
                // interface with a non-empty physical address wins. If none has one, the empty
                // string from the last interface is returned.
                if (n.Description == "en0")
                {
                    str = n.GetPhysicalAddress().ToString();
                    break;
                }
                else
                {
                    str = n.GetPhysicalAddress().ToString();
                    if (str != string.Empty) break;
                }
            }
            return str;
        }
        catch (System.Exception)
        {
            Debug.LogError("Can not get Mac Address.");
        }

        return string.Empty;
    }

    public static void ShowNetworkInterfaces()
    {
        System.Net.NetworkInformation.IPGlobalProperties computerProperties =
            System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
        System.Net.NetworkInformation.NetworkInterface[] nics =
            System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        
        string sDebugMsg = string.Empty;
        foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
        {
            // MAC Address
            System.Net.NetworkInformation.PhysicalAddress address = adapter.GetPhysicalAddress();
            byte[] bytes = address.GetAddressBytes();
            string macAddress = null;
            // Builds an uppercase, hyphen-separated hex string, so bytes 0x00, 0x1A and 0x2B
            // become 00-1A-2B. An adapter with no address bytes leaves macAddress null, which adds
            // only the line breaks.
            for (int i = 0; i < bytes.Length; i ++)
            { // Display the physical address in hexadecimal.
                macAddress += string.Format("{0}", bytes[i].ToString("X2"));
                // Insert a hyphen after each byte, unless we are at the end of the
                // address.
                if (i != bytes.Length - 1)
                {
                    macAddress += "-";
                }
            }

            sDebugMsg += macAddress + "\n";
            
            sDebugMsg += "\n";
        }
        Debug.Log(sDebugMsg);
    }
}
