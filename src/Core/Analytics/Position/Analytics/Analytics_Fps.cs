/*
 * Pairs a measured frame rate and quality level with device details read from Unity's SystemInfo,
 * for the "fps" event.
 */
using UnityEngine;

public struct Analytics_Fps
{
    public int fps;
    public int qualityLevel;
    public string os;
    public int processorsCount;
    public int processorFrequency;
    public string processorType;
    public int graphicsMemorySize;
    public int systemMemorySize;

    /// <summary>
    /// Only fps and qualityLevel come from the caller. The six hardware fields are read from
    /// SystemInfo here, at construction.
    /// </summary>
    public Analytics_Fps(int fps, int qualityLevel)
    {
        this.fps = fps;
        this.qualityLevel = qualityLevel;
        os = SystemInfo.operatingSystem;
        processorsCount = SystemInfo.processorCount;
        processorFrequency = SystemInfo.processorFrequency;
        processorType = SystemInfo.processorType;
        graphicsMemorySize = SystemInfo.graphicsMemorySize;
        systemMemorySize = SystemInfo.systemMemorySize;
    }
}
