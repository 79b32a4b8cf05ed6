// Fake miner executable for the tests: echoes its arguments, reports a pool connection failure
// when its pool is "unreachable", else prints a hashrate line every 100 ms; ends after 2 minutes.
using System;
using System.Threading;

static class FakeMiner
{
    static void Main(string[] args)
    {
        var line = string.Join(" ", args);
        Console.WriteLine("args: " + line);
        if (line.Contains("unreachable"))
        {
            Console.WriteLine("Could not connect to pool");
            Thread.Sleep(60000);
            return;
        }
        for (int i = 0; i < 1200; i++)
        {
            Console.WriteLine("Total speed: 120.0 H/s");
            Thread.Sleep(100);
        }
    }
}
