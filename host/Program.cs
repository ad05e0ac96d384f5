// The program's start: it plays the part of Unity's player (README, "Start").
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
