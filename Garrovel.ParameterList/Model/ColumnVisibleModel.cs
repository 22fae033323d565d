/*
 * Holds one nullable flag for each column choice of the parameter grid. Each setter goes through
 * SetProperty, which raises PropertyChanged only when the value really changes, so bound columns
 * and menu checks follow the flag. The view model of the list reads IsCheckedAddress when it
 * filters rows.
 */
using Prism.Mvvm;

namespace Garrovel.ParameterList.Model
{
    /// <summary>
    /// Which columns the parameter grid shows; IsCheckedAddress also lets the search match
    /// addresses, and IsShowAddress offers that choice in the view settings.
    /// </summary>
    public class ColumnVisibleModel : BindableBase
    {
        /// <summary>
        /// Address display starts on, but address search starts off.
        /// </summary>
        private bool? _isShowAddress = true;
        /// <summary>
        /// Only true counts: SearchData compares IsCheckedAddress with true, so null, as from a
        /// three-state check box, acts like false.
        /// </summary>
        private bool? _isCheckedAddress = false;
        /// <summary>
        /// Data type through modified type start shown, and edit type, option and comment start
        /// hidden. The values are nullable so that three-state check boxes can bind to them
        /// directly.
        /// </summary>
        private bool? _viewDataType = true;
        private bool? _viewShowType = true;
        private bool? _viewUnit = true;
        private bool? _viewMinimum = true;
        private bool? _viewMaximum = true;
        private bool? _viewDefaultValue = true;
        private bool? _viewPrecision = true;
        private bool? _viewModifiedType = true;
        private bool? _viewEditType = false;
        private bool? _viewOption = false;
        private bool? _viewComment = false;

        public bool? IsShowAddress { get => _isShowAddress; set => SetProperty(ref _isShowAddress, value); }
        public bool? IsCheckedAddress { get => _isCheckedAddress; set => SetProperty(ref _isCheckedAddress, value); }
        public bool? ViewDataType { get => _viewDataType; set => SetProperty(ref _viewDataType, value); }
        public bool? ViewShowType { get => _viewShowType; set => SetProperty(ref _viewShowType, value); }
        public bool? ViewUnit { get => _viewUnit; set => SetProperty(ref _viewUnit, value); }
        public bool? ViewMinimum { get => _viewMinimum; set => SetProperty(ref _viewMinimum, value); }
        public bool? ViewMaximum { get => _viewMaximum; set => SetProperty(ref _viewMaximum, value); }
        public bool? ViewDefaultValue { get => _viewDefaultValue; set => SetProperty(ref _viewDefaultValue, value); }
        public bool? ViewPrecision { get => _viewPrecision; set => SetProperty(ref _viewPrecision, value); }
        public bool? ViewModifiedType { get => _viewModifiedType; set => SetProperty(ref _viewModifiedType, value); }
        public bool? ViewEditType { get => _viewEditType; set => SetProperty(ref _viewEditType, value); }
        public bool? ViewOption { get => _viewOption; set => SetProperty(ref _viewOption, value); }
        public bool? ViewComment { get => _viewComment; set => SetProperty(ref _viewComment, value); }
    }
}
