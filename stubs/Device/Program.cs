// The phone's console: starts the phone on a data folder, reads commands from stdin one a line and prints the screen after each, until quit or EOF.
using System;
using System.Text;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            bool offline = false;
            bool warnings = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else if (args[i] == "--offline")
                {
                    offline = true;
                }
                else if (args[i] == "--warnings")
                {
                    warnings = true;
                }
                else
                {
                    Console.Error.WriteLine("usage: Device [--data DIR] [--offline] [--warnings]");
                    return 2;
                }
            }
            Console.OutputEncoding = Encoding.UTF8;
            Console.InputEncoding = Encoding.UTF8;
            using var phone = new Phone(data, offline) { ShowWarnings = warnings };
            phone.Start();
            Console.WriteLine(phone.Screen);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                Console.WriteLine(phone.Do(line));
            }
            return 0;
        }
    }
}
