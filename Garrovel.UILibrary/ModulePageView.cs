using System.Windows.Controls;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// A page shown for one drive module. Loading, showing and hiding (Loaded, Unloaded) and
    /// closing the page are passed on to its view model when the DataContext is a
    /// ModuleDataContextBase.
    /// </summary>
    public class ModulePageView : UserControl
    {
        public ModulePageView()
        {
            this.Loaded += (s, e) => (this.DataContext as ModuleDataContextBase)?.OnLoaded();
            this.Unloaded += (s, e) => (this.DataContext as ModuleDataContextBase)?.OnUnloaded();
        }

        public string ModuleGuid { get; private set; }

        public virtual void OnLoadPage(string moduleGuid)
        {
            this.ModuleGuid = moduleGuid;
            if (this.DataContext is ModuleDataContextBase viewModel)
            {
                viewModel.ModuleGuid = moduleGuid;
                viewModel.OnInitialized();
            }
        }

        public virtual void OnClosed()
        {
            if (this.DataContext is ModuleDataContextBase viewModel)
            {
                viewModel.OnClosed();
            }
        }
    }
}
