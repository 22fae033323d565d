using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Garrovel.FunctionPointAgent;
using Garrovel.ProjectAgent;
using Garrovel.UILibrary;
using Garrovel.WpfDocking.Windows.Docking;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;

namespace Garrovel.Shell
{
    /// <summary>
    /// The start: opens the sample project on the simulated drive, loads the page modules and
    /// shows, in one window, each registered page that a project module has as a function point.
    /// </summary>
    public class App : Application
    {
        // The page modules; a module's RegisterTypes registers its page by type.
        private static readonly Type[] ModuleTypes =
        {
            typeof(MotorParam.MotorParamModule),
            typeof(DataRecorder.DataRecorderModule),
            typeof(EthercatCommunicationParam.EthercatCommunicationParamModule),
            typeof(ParameterList.ParamListModule),
            typeof(TriggerOsc.TriggerOscModule),
        };

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Themes.Load("Dark");
            var projectAgent = ProjectAgentContainer.OpenProject(
                Path.Combine(AppContext.BaseDirectory, "SampleProject"), new SimulatedDrive.SimulatedDrive());

            var container = new ContainerExtension();
            ViewModelLocationProvider.SetDefaultViewModelFactory(t => container.Resolve(t));
            var modules = ModuleTypes.Select(t => (IModule)container.Resolve(t)).ToList();
            modules.ForEach(m => m.RegisterTypes(container));
            modules.ForEach(m => m.OnInitialized(container));

            var pageTypes = ModuleTypes.SelectMany(t => t.Assembly.GetTypes())
                .Where(t => typeof(ModulePageView).IsAssignableFrom(t) && container.IsRegistered(t)
                    && t.GetCustomAttribute<PagePropertyAttribute>() != null)
                .ToList();

            // Every page stays in the window (only the chosen one visible), so each is loaded once;
            // each sits in a DockItem, which a chart's full-screen request floats.
            var names = new ListBox { Width = 220 };
            var host = new DockControl { ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid))) };
            var dock = new DockPanel();
            DockPanel.SetDock(names, Dock.Left);
            dock.Children.Add(names);
            dock.Children.Add(host);
            names.SelectionChanged += (s, args) =>
            {
                foreach (UIElement child in host.Items) child.Visibility = child == host.Items[names.SelectedIndex] ? Visibility.Visible : Visibility.Collapsed;
            };
            var window = new Window { Title = projectAgent.Project.Name, Content = dock, Width = 1200, Height = 800 };
            var pages = new List<(ModulePageView Page, string ModuleGuid)>();
            foreach (var module in projectAgent.ModuleAgent.GetModules())
            {
                foreach (var pageType in pageTypes.Where(t => FunctionPointAgentContainer.FunctionPointAgent.HasFunctionPoint(
                    module.Guid, t.GetCustomAttribute<PagePropertyAttribute>().PageId)))
                {
                    var page = (ModulePageView)container.Resolve(pageType);
                    pages.Add((page, module.Guid));
                    names.Items.Add(module.Name + " - " + pageType.Name);
                    host.Items.Add(new DockItem { Content = page });
                }
                // FuncChartPage has no page id: each module shows it with its own CmdSourceViewModel.
                var chartPage = new ModulePageView { Content = new FunctionChart.View.Pages.FuncChartPage(), DataContext = new FunctionChart.ViewModel.CmdSourceViewModel() };
                pages.Add((chartPage, module.Guid));
                names.Items.Add(module.Name + " - FuncChartPage");
                host.Items.Add(new DockItem { Content = chartPage });
            }

            window.Closed += (s, args) => pages.ForEach(p => p.Page.OnClosed());
            names.SelectedIndex = 0;
            window.Show();
            pages.ForEach(p => p.Page.OnLoadPage(p.ModuleGuid));
        }
    }
}
