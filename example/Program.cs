using System;
using System.Net;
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
            // Web requests (the "more apps" check and icons) go through http_proxy; with none set,
            // they go to a closed port on this machine, so no outside address is reached.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")))
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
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
