/*
 * Checks the plug-in end to end against the native library. Initialize must write a log beside the
 * assembly with OS, runtime, bitness, version and load-count lines, and must list csum and cinv
 * with their arities and descriptions. Evaluation must compute a result, refuse a wrong arity and
 * turn a native error into an exception that is also logged. Dispose must delete the log and leave
 * no terms listed.
 */
using System;
using System.IO;
using System.Linq;
using SMath.Manager;
using SMath.Math.Numeric;
using Xunit;

namespace BriteRex
{
    // The bridge's state is static, so these tests stay in one class and run one at a time.
    public class PluginTests
    {
        /// <summary>
        /// The assembly path with its extension swapped for .log, the same file the example prints.
        /// </summary>
        private static readonly string LogFile = Path.ChangeExtension(typeof(Plugin).Assembly.Location, ".log");

        [Fact]
        public void InitializeLogsBesideTheDllAndListsTheNativeFunctions() {
            var plugin = new Plugin();
            plugin.Initialize();
            var log = File.ReadAllText(LogFile);
            Assert.Contains("[Plugin.Initialize()] OS: ", log);
            Assert.Contains("[Plugin.Initialize()] .Net: ", log);
            Assert.Contains("[Plugin.Initialize()] 64-bit", log);
            Assert.Contains("[Plugin.Initialize()] BriteRex, version 1.0.", log);
            Assert.DoesNotContain("01-Jan-2000", log);
            Assert.Contains("[Plugin.Initialize()] Successfully. 2 function(s) loaded.", log);
            var terms = plugin.GetTermsHandled(new SessionProfile()).Select(t => $"{t.Text}({t.ArgsCount}) {t.Description}");
            // The order follows the native function table.
            Assert.Equal(new[] { "csum(2) Complex sum a + b", "cinv(1) Complex inverse 1/z" }, terms);
            plugin.Dispose();
        }

        [Fact]
        public void NumericEvaluationComputesRefusesAndReportsErrors() {
            var plugin = new Plugin();
            plugin.Initialize();
            var result = new TNumber();
            Assert.True(plugin.NumericEvaluation(new Term("csum", TermType.Function, 2), new[] { new TNumber(1, 2), new TNumber(3, -1) }, ref result));
            // Adding 1+2i and 3-1i gives 4+1i.
            Assert.Equal((4.0, 1.0), (result.Re, result.Im));
            // csum exists only with two arguments, so this is refused rather than thrown.
            Assert.False(plugin.NumericEvaluation(new Term("csum", TermType.Function, 1), new[] { new TNumber(1, 2) }, ref result));
            var e = Assert.Throws<Exception>(() => plugin.NumericEvaluation(new Term("cinv", TermType.Function, 1), new[] { new TNumber(0, 0) }, ref result));
            // Inverting zero makes the native function return a code whose low and high halves are
            // both 1.
            Assert.Equal("cinv: error 1 in argument 1", e.Message);
            Assert.Contains("[ERROR] [Plugin.NumericEvaluation()] cinv(1) cinv: error 1 in argument 1", File.ReadAllText(LogFile));
            plugin.Dispose();
        }

        [Fact]
        public void DisposeDeletesTheLogAndFreesTheFunctions() {
            var plugin = new Plugin();
            plugin.Initialize();
            Assert.True(File.Exists(LogFile));
            plugin.Dispose();
            Assert.False(File.Exists(LogFile));
            // After Dispose, GetTermsHandled returns no terms.
            Assert.Empty(plugin.GetTermsHandled(new SessionProfile()));
        }
    }
}
