/*
 * Gives the pages their project subfolders, each under the project directory. Every getter creates
 * its folder when it is missing, so callers can write into the returned path at once.
 */
using System.IO;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// An opened project folder and the directories the pages keep their files in.
    /// </summary>
    public class Project
    {
        public Project(string directory)
        {
            this.Directory = directory;
        }

        public string Name { get; set; }
        public string Directory { get; }

        public string GetModuleDir() => this.GetDir("Module");
        public string GetOscConfigDir() => this.GetDir("Osc");
        public string GetContinuousDataDir() => this.GetDir("ContinuousData");
        public string GetTriggerDir() => this.GetDir("Trigger");

        private string GetDir(string name)
        {
            var dir = Path.Combine(this.Directory, name);
            // CreateDirectory does nothing when the folder already exists, so repeated calls are
            // harmless.
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
