using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: registers the scenes, plays the intro, then reads commands from standard input
    /// and prints the screen after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            Engine.LoadScene(0);
            Console.Write(Host.Screen());
            Host.Wait(6f);
            Console.Write(Host.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                try
                {
                    Host.Command(line);
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                }
                Console.Write(Host.Screen());
            }
        }
    }
}
