/*
 * Hands the process to CfxRuntime.ExecuteProcess and, if that throws, prints the exception and
 * waits for Enter.
 */
using System;
using Chromium;
using Chromium.Remote;

namespace CfxRenderProcess
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                CfxRuntime.ExecuteProcess();
            }
            catch(Exception ex) 
            {
                Console.WriteLine(ex.ToString());
                // Keeps the console open so the error can be read before exit.
                Console.ReadLine();
            }
        }
    }
}
