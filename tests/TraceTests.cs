/*
 * Checks tracing through ShardEngineDebug. A TraceModule is registered under a name with its own
 * file and console listeners, each with a level filter. A DebugLogScope makes that name the
 * current scope while it is alive, and DebugLog and LogException write through the current scope's
 * module. Console output goes to a StringWriter so it can be read. Each test closes the
 * TraceSource before reading the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using CoreUtil;
using Xunit;

namespace CoreUtil.Tests
{
    public class TraceTests
    {
        [Fact]
        public void ScopedModuleWritesTimeStampedLinesToFileAndConsole()
        {
            // A fresh file name for each run keeps runs from reading each other's output.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // The file takes every level but the console only errors, so the information line
            // reaches the file alone and the exception reaches both.
            var module = new TraceModule("trace-test")
                .AddDebugLogFileListener(file, SourceLevels.All)
                .AddDebugConsoleListener(SourceLevels.Error);
            ShardEngineDebug.AddTraceModule("trace-test", module);

            var console = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(console);
            try
            {
                using (new DebugLogScope("trace-test"))
                {
                    Assert.Equal("trace-test", ShardEngineDebug.GetCurrentScope());
                    ShardEngineDebug.DebugLog(TraceEventType.Information, "hello from the test");
                    ShardEngineDebug.LogException(new InvalidOperationException("broken thing"));
                }
            }
            finally
            {
                // Restoring Console.Out in finally keeps later tests writing to the real console
                // even if logging throws.
                Console.SetOut(oldOut);
            }
            module.TraceSource.Close();

            string log = File.ReadAllText(file);
            File.Delete(file);
            // File lines start with a UTC timestamp ending in Z, while console lines use a short
            // month/day time prefix before the exception type and message.
            Assert.Matches(@"\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d+Z hello from the test", log);
            Assert.Contains("broken thing", log);
            Assert.DoesNotContain("hello from the test", console.ToString());
            Assert.Matches(@"\d\d/\d\d \d\d:\d\d:\d\d: System.InvalidOperationException: broken thing", console.ToString());
        }

        [Fact]
        public void ScopesNestAndUnknownScopesLogNothing()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            var module = new TraceModule("outer-scope").AddDebugLogFileListener(file, SourceLevels.All);
            ShardEngineDebug.AddTraceModule("outer-scope", module);
            Assert.Equal("", ShardEngineDebug.GetCurrentScope());

            using (new DebugLogScope("outer-scope"))
            {
                using (new DebugLogScope("no-such-module"))
                {
                    // An unregistered name makes the current scope null, and messages logged there
                    // are dropped.
                    Assert.Null(ShardEngineDebug.GetCurrentScope());
                    ShardEngineDebug.DebugLog(TraceEventType.Information, "lost message");
                }
                using (new DebugLogScope(""))
                {
                    // An empty name leaves the enclosing scope current.
                    Assert.Equal("outer-scope", ShardEngineDebug.GetCurrentScope());
                }
                ShardEngineDebug.DebugLog(TraceEventType.Information, "kept message");
            }
            Assert.Equal("", ShardEngineDebug.GetCurrentScope());
            module.TraceSource.Close();

            string log = File.ReadAllText(file);
            File.Delete(file);
            Assert.DoesNotContain("lost message", log);
            Assert.Contains("kept message", log);
        }
    }
}
