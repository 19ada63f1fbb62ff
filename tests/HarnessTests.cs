/*
 * Builds on sibling build outputs of the harness and demo test, runs them as child dotnet
 * processes, and checks their console output and the testData.xml they write in the working
 * directory. Run is the shared launcher, and every test goes through it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Test;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An abstract base test, which the harness must skip.
    /// </summary>
    public abstract class TestBase : ITest
    {
        public abstract bool test();
    }

    /// <summary>
    /// A test that always fails; the harness loads it from a copy of this assembly.
    /// </summary>
    public class FailingTest : TestBase
    {
        public override bool test()
        {
            return false;
        }
    }

    public class HarnessTests
    {
        /// <summary>
        /// Four levels above the test's output directory; the harness and demo paths below hang off
        /// this root.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        static readonly string HarnessDir = Path.Combine(Root, "002_TextExec/bin/Debug/net10.0");
        static readonly string DemoDir = Path.Combine(Root, "001_Test/bin/Debug/net10.0");

        static string Run(string dll, string workDir)
        {
            // Only standard output is captured, so errors are checked through what the harness
            // prints there.
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\"") { WorkingDirectory = workDir, RedirectStandardOutput = true };
            using var p = Process.Start(info)!;
            // Reading to the end before WaitForExit keeps the child from blocking on a full output
            // pipe.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return output;
        }

        [Fact]
        public void HarnessWithShippedConfigRunsDemoTest1()
        {
            // Removing the old file first makes the XML assertions read only what this run wrote.
            File.Delete(Path.Combine(Root, "testData.xml"));
            string output = Run(Path.Combine(HarnessDir, "TextExec.dll"), Root);
            Assert.Contains("Executing tests from " + DemoDir, output);
            Assert.Contains("test DemoTest1 passed", output);
            string xml = File.ReadAllText(Path.Combine(Root, "testData.xml"));
            Assert.Contains($"<path>{DemoDir}</path><DemoTest1>status - passed</DemoTest1>", xml);
        }

        [Fact]
        public void DemoTest1RunsOnItsOwn()
        {
            Assert.Contains("DemoTest1 passed", Run(Path.Combine(DemoDir, "DemoTest1.dll"), Root));
        }

        [Fact]
        public void HarnessReportsFailureAndStopsAtMissingFolder()
        {
            // A private copy of the harness lets this test use its own config without touching the
            // shipped one.
            string work = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Directory.GetFiles(HarnessDir))
                File.Copy(file, Path.Combine(work, Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(work, "failing"));
            // This assembly holds FailingTest and the abstract TestBase, so the harness should
            // report only FailingTest.
            File.Copy(typeof(FailingTest).Assembly.Location, Path.Combine(work, "failing/Tests.dll"));
            // The keys order the folders: failing, then a nonexistent one, then the demo folder.
            File.WriteAllText(Path.Combine(work, "TextExec.dll.config"),
                "<configuration><appSettings><add key=\"1\" value=\"failing\" /><add key=\"2\" value=\"missing\" />" +
                $"<add key=\"3\" value=\"{DemoDir}\" /></appSettings></configuration>");

            string output = Run(Path.Combine(work, "TextExec.dll"), work);
            Assert.Contains("test FailingTest failed", output);
            Assert.Contains("Could not find a part of the path", output);
            // The missing folder ends the run, so the demo folder listed after it is never
            // reached.
            Assert.DoesNotContain("DemoTest1", output);
            string xml = File.ReadAllText(Path.Combine(work, "testData.xml"));
            Assert.Contains("<FailingTest>status - failed</FailingTest>", xml);
            Assert.Contains("<error>Could not find a part of the path '" + Path.Combine(work, "missing"), xml);
        }
    }
}
