using UnityEngine;
using Xunit;

// The engine stand-in keeps one world per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the player loop as the host does, at a fixed frame time and faster than real time.
    public static class Frames
    {
        public const float FrameTime = 1f / 60f;

        public static void Run(float seconds)
        {
            for (int i = Mathf.CeilToInt(seconds / FrameTime); i > 0; i--)
                EngineLoop.Frame(FrameTime);
        }
    }
}
