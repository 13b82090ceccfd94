// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here. It holds only the two
// members that CoreUtil calls: Debug.Log writes the message to standard output, and Color holds
// its four float channels.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
