/*
 * Builds the agents for one project folder and publishes them in static containers. OpenProject
 * reads Project.json and fills each listed module from the device description of its electronic
 * tag. It then wires the black box, oscilloscope, variable and custom group agents to the shared
 * module list, device info agent and drive. Last, it connects each module to set its online flag.
 * ProjectAgent holds the last opened project, whose black box agent the next OpenProject releases.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Garrovel.BlackBoxAgent;
using Garrovel.BootInfoAgent;
using Garrovel.FunctionPointAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.ProjectAgent
{
    public static class ProjectAgentContainer
    {
        /// <summary>
        /// The shape of Project.json; a file without Modules gives an empty list.
        /// </summary>
        private class ProjectFile
        {
            public string Name { get; set; }
            public List<Module> Modules { get; set; } = new List<Module>();
        }

        public static IProjectAgent ProjectAgent { get; private set; }

        /// <summary>
        /// Opens the project folder (its Project.json lists the modules), creates the project agent
        /// with its agents on the drive it is handed, connects each module and fills the other
        /// agent containers. The start and the tests both set the program up through this.
        /// </summary>
        public static IProjectAgent OpenProject(string projectDir, IDriveAgent driveAgent)
        {
            // ProjectAgent is null on the first open, so only a later open releases the previous
            // black box agent.
            ProjectAgent?.BlackBoxAgent.Release();
            var deviceInfoAgent = new DeviceInfoAgent();
            BootInfoAgentContainer.DeviceInfoAgent = deviceInfoAgent;
            BootInfoAgentContainer.BootInfoAgent = new BootInfoAgentImpl(deviceInfoAgent);

            var projectFile = JsonSerializer.Deserialize<ProjectFile>(File.ReadAllText(Path.Combine(projectDir, "Project.json")));
            foreach (var module in projectFile.Modules)
            {
                // A tag with no device description leaves Version null and gives an empty function
                // variable manager.
                var deviceInfo = deviceInfoAgent.GetDeviceInfo(module.ElectronicTag);
                module.Version = deviceInfo?.Version;
                module.FunctionVariableManager = new FunctionVariableManager(deviceInfo?.FunctionVariables ?? Enumerable.Empty<ConfigData.FunctionParam>());
            }

            var agent = new ProjectAgentImpl
            {
                Project = new Project(projectDir) { Name = projectFile.Name },
                ModuleAgent = new ModuleAgent(projectFile.Modules),
                BlackBoxAgent = BlackBoxAgentFactory.CreateBlackBoxAgent(),
            };
            agent.BlackBoxAgent.Initialize(agent.ModuleAgent, driveAgent);
            agent.ContinuousOscAgent = new ContinuousOscAgent(agent.Project, agent.ModuleAgent, deviceInfoAgent, driveAgent);
            agent.TriggerOscAgent = new TriggerOscAgent(agent.ModuleAgent, deviceInfoAgent, driveAgent);
            agent.VarManagerAgent = new VarManagerAgent(agent.ModuleAgent, deviceInfoAgent, driveAgent);
            agent.CustomVarGroupManagerAgent = new CustomVarGroupManagerAgent(agent.Project.GetModuleDir());
            // The drive gets the new black box agent, and the static containers point at the new
            // agents before any module connects.
            driveAgent.BlackBoxAgent = agent.BlackBoxAgent;
            ProjectAgent = agent;
            FunctionPointAgentContainer.FunctionPointAgent = new FunctionPointAgentImpl(agent.ModuleAgent, deviceInfoAgent);

            // Modules connect last, one by one, and each IsOnline is what Connect returned.
            foreach (var module in projectFile.Modules) module.IsOnline = driveAgent.Connect(module.Guid);
            return agent;
        }
    }
}
