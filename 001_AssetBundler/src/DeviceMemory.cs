/*
 * Decides once, at type initialization, whether system memory exceeds 900 MB; exactly 900 does not
 * count as large.
 */
using UnityEngine;


public class DeviceMemory {
    static bool isLarge = false;
    static DeviceMemory(){
        isLarge = SystemInfo.systemMemorySize > 900;
    }
    public static bool IsLarge
    {
        get
        {
            return isLarge;
        }
    }
}
