/*
 * Gives each test its own copy of the sample project, in a new folder under the temp path, opened
 * on its own simulated drive. It also provides helpers that read a function variable straight from
 * the drive and wait on a condition. The assembly attribute runs tests one at a time, so two tests
 * never reach the static ProjectAgentContainer and event containers at once.
 */
using System;
using System.IO;
using System.Threading;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garrovel.Tests
{
    /// <summary>
    /// Opens a copy of the sample project on a new simulated drive through the program's own set-up.
    /// </summary>
    public sealed class TestProject
    {
        public IProjectAgent Agent { get; }
        public SimulatedDrive.SimulatedDrive Drive { get; } = new SimulatedDrive.SimulatedDrive();
        public string Directory { get; }

        public TestProject()
        {
            // The N format gives 32 hex digits without hyphens, which makes the folder name unique
            // per project.
            Directory = Path.Combine(Path.GetTempPath(), "garrovel-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(Path.Combine(AppContext.BaseDirectory, "SampleProject"), Directory);
            // The drive created with the property is passed in, so tests can set and read its
            // registers directly.
            Agent = ProjectAgentContainer.OpenProject(Directory, Drive);
        }

        /// <summary>
        /// Looked up by a fixed guid of the sample project on each access.
        /// </summary>
        public Module Module => Agent.ModuleAgent.GetModule("6f1c2a54-3b1e-4d8a-9c61-0a2d5e7b9f10");
        public Module Module2 => Agent.ModuleAgent.GetModule("b83e0d27-91f4-4c55-a7d2-5e6f18c3a4b2");

        public double ReadFunctionVariable(Module module, string id)
        {
            // The id is resolved to an address through the module's own manager, and the value is
            // then read from the drive itself.
            var address = module.FunctionVariableManager.GetFunctionVariableById(id).Address;
            return Drive.SyncReadVar(module.Guid, new ReadParamData { Address = address, Quantity = 1 }).Value;
        }

        /// <summary>
        /// The condition is tested before the deadline, so one that turns true at the last poll
        /// still passes. After timeoutMs (10 s by default), the failed Assert ends the test.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(20);
            }
        }

        private static void CopyDirectory(string source, string target)
        {
            System.IO.Directory.CreateDirectory(target);
            // File.Copy does not overwrite, which holds here because the target folder is new.
            foreach (var file in System.IO.Directory.GetFiles(source)) File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            foreach (var dir in System.IO.Directory.GetDirectories(source)) CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
        }
    }
}
