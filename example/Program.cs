using System;
using System.IO;

namespace Sydalin.DAM.Example
{
    /// <summary>
    /// The host's part: the photo editor that loads Sydalin.DAM.Core is not here, so this program
    /// does what the host does and reports it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var catalogFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "catalog");
            var library = typeof(Sydalin.DAM.Core.Managers.PreviewNameGenerator).Assembly;
            Console.WriteLine($"Loaded {library.GetName().Name} {library.GetName().Version}");
            Console.WriteLine($"Catalog folder: {catalogFolder}");
            return 0;
        }
    }
}
