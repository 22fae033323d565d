using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace Garrovel.ParameterList.ViewModels
{
    /// <summary>
    /// A node of a group tree: a parameter group, a custom group or a root entry.
    /// </summary>
    public class ParameterGroupEntity : BindableBase
    {
        private bool _isSelected;

        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public ObservableCollection<ParameterGroupEntity> Children { get; } = new ObservableCollection<ParameterGroupEntity>();
    }
}
