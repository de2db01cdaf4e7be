// Stand-in for UnityEngine.Screen (Unity engine): the window size in pixels, 1280x720 unless the host sets it.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        // Stand-in only: the host sets the window size.
        public static void SetSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
