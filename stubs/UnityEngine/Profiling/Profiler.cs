// Stand-in for UnityEngine.Profiling.Profiler, Recorder and Sampler (Unity engine): memory figures of this process
// from the .NET runtime; there is no native profiler, so no sampler exists and recorders are invalid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool supported { get { return false; } }
        /// <summary>
        /// Setting enabled only stores the flag and nothing is ever recorded, whereas Unity starts
        /// capturing profiler data when it is enabled on a supported build.
        /// </summary>
        public static bool enabled { get; set; }
        public static bool enableBinaryLog { get; set; }
        public static string logFile { get; set; } = "";
        public static long usedHeapSize { get { return GC.GetTotalMemory(false); } }

        public static long GetAllocatedMemoryForGraphicsDriver()
        {
            return 0;
        }

        public static long GetRuntimeMemorySize(Object o)
        {
            return 0;
        }

        public static long GetTotalAllocatedMemory()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetTotalReservedMemory()
        {
            return Environment.WorkingSet;
        }

        public static long GetTotalUnusedReservedMemory()
        {
            return Math.Max(0, Environment.WorkingSet - GC.GetTotalMemory(false));
        }

        public static long GetMonoUsedSize()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetMonoHeapSize()
        {
            return GC.GetGCMemoryInfo().HeapSizeBytes;
        }
    }

    public class Sampler
    {
        public string name { get; private set; }
        public bool isValid { get { return false; } }

        public static int GetNames(List<string> names)
        {
            names.Clear();
            return 0;
        }

        public static Sampler Get(string name)
        {
            return new Sampler { name = name };
        }
    }

    public class Recorder
    {
        public bool isValid { get { return false; } }
        public bool enabled { get; set; }
        public int sampleBlockCount { get { return 0; } }
        public long elapsedNanoseconds { get { return 0; } }

        public static Recorder Get(string samplerName)
        {
            return new Recorder();
        }

        public void CollectFromAllThreads()
        {
        }

        public void FilterToCurrentThread()
        {
        }
    }
}
