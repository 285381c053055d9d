using System;
using UnityEngine;

namespace Host
{
    /// <summary>The start program: plays Unity's part for the game and runs frames on the simulated clock.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Engine.Reset();
            Engine.RunSeconds(1f);
            Console.WriteLine("[host] ran " + Time.frameCount + " frames");
            return 0;
        }
    }
}
