using System;

namespace Examples
{
    // Runs the example class named by the first argument: its static Run(string[] args).
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Type example = args.Length == 0 ? null : Type.GetType("Examples." + args[0], false, true);
            if (example == null)
            {
                Console.Error.WriteLine("usage: Examples.exe <example> [arguments]");
                Environment.Exit(2);
            }
            example.GetMethod("Run").Invoke(null, new object[] { args });
        }
    }
}
