// Stand-in for the maker's 3D viewer view.exe, which can't be had here. It renders nothing and
// parses no mesh: it takes the arguments PolygonEditor passes ([/i] model1 [model2]), reads each
// model file and prints its path and size. When a file can't be read, the reason is the first
// line of standard output and the exit code is 1.
using System;
using System.IO;
using System.Linq;

namespace view
{
    class Program
    {
        static int Main(string[] args)
        {
            string[] paths = args.Length > 0 && args[0] == "/i" ? args.Skip(1).ToArray() : args;
            long[] sizes = new long[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                try
                {
                    sizes[i] = File.ReadAllBytes(paths[i]).LongLength;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return 1;
                }
            }

            for (int i = 0; i < paths.Length; i++)
            {
                Console.WriteLine("{0} {1} bytes", paths[i], sizes[i]);
            }
            return 0;
        }
    }
}
