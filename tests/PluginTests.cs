using System.IO;
using Xunit;

namespace BriteRex
{
    public class PluginTests
    {
        private static readonly string LogFile = Path.ChangeExtension(typeof(Plugin).Assembly.Location, ".log");

        [Fact]
        public void InitializeLogsBesideTheDllAndDisposeDeletesTheLog() {
            var plugin = new Plugin();
            plugin.Initialize();
            var log = File.ReadAllText(LogFile);
            Assert.Contains("[Plugin.Initialize()] OS: ", log);
            Assert.Contains("[Plugin.Initialize()] .Net: ", log);
            Assert.Contains("[Plugin.Initialize()] 64-bit", log);
            Assert.Contains("[Plugin.Initialize()] BriteRex, version 1.0.", log);
            Assert.DoesNotContain("01-Jan-2000", log);
            plugin.Dispose();
            Assert.False(File.Exists(LogFile));
        }
    }
}
