// The start program: plays Unity's part and the phone's. It builds the scenes, loads Loader, then
// reads typed commands from standard input, one a line, until quit, end of input or the game quits.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Session session = new Session();
            session.Start();
            bool echo = Console.IsInputRedirected;
            string line;
            while (!session.Finished && null != (line = Console.ReadLine()))
            {
                if (echo && line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line.Trim());
                }
                session.Execute(line);
            }
            session.End();
            return 0;
        }
    }
}
