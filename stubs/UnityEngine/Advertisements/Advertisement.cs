// Stand-in for UnityEngine.Advertisements (not Unity's code): an ad is always ready, and showing
// one only says so on the console.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady() { return true; }

        public static void Show() { System.Console.WriteLine("ad shown"); }
    }
}
