/*
 * Initializes the service container, repeats its menu until Menu returns false, then shuts the
 * container down.
 */
using System;
using Marea;

namespace Marea
{
    class Program
    {
        [MTAThread]
        static void Main(string[] args)
        {
            ServiceContainer main_container = ServiceContainer.GetInstance();
            main_container.Initialize();
            do { } while (main_container.Menu());
            main_container.Shutdown();
        }
    }
}
