using System.Windows.Controls;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// A page shown for one drive module. Loading and closing the page are passed on to its view
    /// model when the DataContext is a ModuleDataContextBase.
    /// </summary>
    public class ModulePageView : UserControl
    {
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
