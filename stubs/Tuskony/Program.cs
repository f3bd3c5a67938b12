// Stand-in for Tuskony, the outside program that the updater downloads and starts: it only says it started.
using System;

namespace RaldaTec
{
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("Tuskony started");
        }
    }
}
