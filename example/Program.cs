using System;
using System.IO;
using System.Linq;
using SMath.Manager;
using SMath.Math.Numeric;

namespace BriteRex
{
    /// <summary>
    /// Does the host's part: starts the plug-in, lists its functions, evaluates the function named
    /// on the command line on the numbers after it (each re or re:im), prints the log and stops.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args) {
            var plugin = new Plugin();
            plugin.Initialize();
            foreach (var term in plugin.GetTermsHandled(new SessionProfile())) {
                Console.WriteLine($"{term.Text}({term.ArgsCount}) - {term.Description}");
            }

            if (args.Length > 0) {
                var numbers = args.Skip(1).Select(a => a.Split(':')).Select(p => new TNumber(double.Parse(p[0]), p.Length > 1 ? double.Parse(p[1]) : 0)).ToArray();
                var result = new TNumber();
                try {
                    if (plugin.NumericEvaluation(new Term(args[0], TermType.Function, numbers.Length), numbers, ref result)) {
                        Console.WriteLine($"{args[0]} = {result.Re}{result.Im:+0.##########;-0.##########}i");
                    } else {
                        Console.WriteLine($"{args[0]}({numbers.Length}) is not handled");
                    }
                } catch (Exception e) {
                    Console.WriteLine("Error: " + e.Message);
                }
            }

            Console.Write(File.ReadAllText(Path.ChangeExtension(typeof(Plugin).Assembly.Location, ".log")));
            plugin.Dispose();
        }
    }
}
