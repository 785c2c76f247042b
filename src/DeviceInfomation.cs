/*
 * Scores device capability from Unity's SystemInfo and pulls numbers out of device strings.
 * GetGrade builds an integer score from memory, cores, shadows, texture limits, shader level and
 * the graphics API version, which it reads through GetNumberFromString. GetNumberFromString
 * returns the first run of digits in a string, and getAPIFromString reads a two-digit level after
 * an "API-" marker.
 */
using UnityEngine;

public class DeviceInfomation : MonoBehaviour
{
    private bool HasHighEndGPU()
    {
        int gpuModelNumber = GetNumberFromString(SystemInfo.graphicsDeviceName);
        if (gpuModelNumber <= 20)
        {
            gpuModelNumber = 10000;
        }
        if (SystemInfo.deviceType == DeviceType.Console || SystemInfo.deviceType == DeviceType.Desktop)
        {
            return true;
        }
        if (SystemInfo.graphicsDeviceVendor.IndexOf("Imagination") < 0 && SystemInfo.graphicsDeviceVendor.IndexOf("Qualcom") < 0 && SystemInfo.graphicsDeviceVendor.IndexOf("ARM") < 0 && SystemInfo.graphicsDeviceVendor.IndexOf("Broadcom") < 0)
        {
            return true;
        }
        return true;
    }

    private int GetGrade()
    {
        // Memory tiers set a base, and later checks add to it or replace it, so their order
        // matters: 800 MB gets 6 from its tier, then +2 for at least 300, giving 8.
        int score = 0;
        if (SystemInfo.systemMemorySize >= 1024)
        {
            score = 10;
        }
        if (SystemInfo.systemMemorySize < 400)
        {
            score = -10;
        }
        // Exactly 400 MB matches no tier, so the base stays 0 before the +2.
        if (SystemInfo.systemMemorySize > 400 && SystemInfo.systemMemorySize <= 550)
        {
            score = 2;
        }
        if (SystemInfo.systemMemorySize > 550 && SystemInfo.systemMemorySize <= 700)
        {
            score = 4;
        }
        if (SystemInfo.systemMemorySize > 700 && SystemInfo.systemMemorySize < 1024)
        {
            score = 6;
        }
        if (SystemInfo.systemMemorySize >= 300)
        {
            score += 2;
        }
        // This overwrites all earlier memory scoring, so 150 MB ends at -1 rather than -10.
        if (SystemInfo.systemMemorySize < 170)
        {
            score = -1;
        }
        // Two cores change nothing; one core costs 3, and three or more add the core count, so 8
        // cores add 8.
        if (SystemInfo.processorCount == 1)
        {
            score -= 3;
        }
        if (SystemInfo.processorCount >= 3)
        {
            score += SystemInfo.processorCount;
        }
        if (SystemInfo.supportsShadows)
        {
            score += 3;
        }
        if (SystemInfo.npotSupport == NPOTSupport.Restricted)
        {
            score -= 3;
        }
        // Takes the first digit run of the version string, so "OpenGL ES 3.0" gives 3.
        int openGLVersionCode = GetNumberFromString(SystemInfo.graphicsDeviceVersion);
        if (openGLVersionCode >= 3)
        {
            score += 2;
        }
        if (openGLVersionCode == 1)
        {
            score -= 2;
        }
        // Sizes from 4000 to 5000 inclusive leave the score unchanged.
        if (SystemInfo.maxTextureSize < 4000)
        {
            score -= 2;
        }
        else if (SystemInfo.maxTextureSize > 5000)
        {
            score += 2;
        }
        // Shader levels from 30 to 39 leave the score unchanged.
        if (SystemInfo.graphicsShaderLevel < 30)
        {
            score -= 3;
        }
        else if (SystemInfo.graphicsShaderLevel >= 40)
        {
            score += 3;
        }
        
        return score;
    }

    /// <summary>
    /// Reads exactly two characters after "API-", so "... API-28 ..." gives 28, while "API-8)"
    /// fails to parse and gives -1; fewer than two characters after the marker make Substring
    /// throw.
    /// </summary>
    public static int getAPIFromString(string operatingSystem)
    {
        int index = operatingSystem.IndexOf("API-");
        if (index == -1)
        {
            return -1;
        }
        string apiStr = operatingSystem.Substring(index + 4, 2);
        int api = 0;
        if (int.TryParse(apiStr, out api))
        {
            return api;
        }
        return -1;
    }
    
    /// <summary>
    /// Returns the first contiguous digit run as an int, so "Adreno 640" gives 640; null, empty or
    /// digit-free input gives 0, as does a run too long for int, because TryParse fails.
    /// </summary>
    private int GetNumberFromString(string stringToParse)
    {
        int number = 0;
        if (string.IsNullOrEmpty(stringToParse))
        {
            return number;
        }
        string numberStr = "";
        // Starts true when the string begins with a digit, so that leading run is appended
        // directly.
        bool first = char.IsDigit(stringToParse[0]);
        for (int i = 0; i < stringToParse.Length; i++)
        {
            if (char.IsDigit(stringToParse[i]))
            {
                if (first)
                {
                    numberStr += stringToParse[i];
                }
                else
                {
                    // The first digit after non-digits restarts the buffer and marks that a run
                    // has begun.
                    numberStr = stringToParse[i].ToString();
                    first = true;
                }
                continue;
            }
            // The first non-digit after a run ends the scan, so later numbers are ignored.
            if (first)
            {
                break;
            }
        }
        int.TryParse(numberStr, out number);
        return number;
    }
}
