/*
 * Defines file-protection levels and a setter. CheckFilePermission returns true for every input,
 * so SetFilePermission returns at once without changing the file.
 */
using UnityEngine;

public class iOSFilePermission
{
    public enum ProtectionType
    {
        None = 0,
        Complete = 1,
        CompleteUnlessOpen = 2,
        CompleteUntilFirstUserAuthentication = 3,
    }

    public static void SetFilePermission(string filePath, ProtectionType type = ProtectionType.Complete)
    {
        if (CheckFilePermission(filePath, type))
        {
            return;
        }
    }

    public static bool CheckFilePermission(string filePath, ProtectionType type)
    {
        return true;
    }


}
