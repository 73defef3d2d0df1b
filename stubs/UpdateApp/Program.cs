// Stand-in for the maker's updater, which the program starts on every launch. The maker's update
// service can't be reached, so this takes the updater's arguments (program name, id, version,
// update server, a flag, auto-update), finds no update and exits.
using System;

namespace UpdateApp
{
    class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("{0} {1}: no update found.", args.Length > 0 ? args[0] : "", args.Length > 2 ? args[2] : "");
            return 0;
        }
    }
}
