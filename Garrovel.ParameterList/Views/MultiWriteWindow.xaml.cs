/*
 * Lets the user type one number and write it to every variable in a list. The window is its own
 * DataContext, and Init supplies the variables and the list view model whose ParameterListManager
 * does the write. When the "sure" command runs, the text is parsed once, copied into each
 * variable's SettingValue and sent as a single batch of address/value pairs. The window closes
 * afterwards, and also on "cancel" or any other non-empty parameter.
 */
using Garrovel.ParameterList.ViewModels;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// MultiWriteWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiWriteWindow : UILibrary.WindowBase, System.ComponentModel.INotifyPropertyChanged
    {
        private ParameterListControlViewModel _listViewModel;
        private IList<Variable> _variables;
        private string _multiWriteTB;
        public MultiWriteWindow()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this window from
            // the start.
            DataContext = this;
            InitializeComponent();
        }
        /// <summary>
        /// Must be called before the "sure" command runs; both fields are used there without being
        /// set anywhere else.
        /// </summary>
        public void Init(ParameterListControlViewModel viewModel, IList<Variable> variables)
        {
            _listViewModel = viewModel;
            _variables = variables;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.TitleBar = TitleBarPanel;
        }
        public string MultiWriteTB
        {
            get => _multiWriteTB;
            set => SetProperty(ref _multiWriteTB, value);
        }
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Returns false and raises no PropertyChanged when the new value equals the stored one
        /// under the default comparer.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// The callback runs after the field is stored but before PropertyChanged is raised, so
        /// listeners see any state the callback updates.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);

            return true;
        }
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        public System.Windows.Input.ICommand SettingCommand => new UIDelegateCommand<string?>(p =>
        {
            // A null or empty parameter returns without closing the window.
            if (string.IsNullOrEmpty(p)) return;
            switch (p)
            {
                case "sure":
                    // With no variables or blank text, the command returns early and the window
                    // stays open.
                    if (_variables == null || !_variables.Any()) return;
                    if (string.IsNullOrWhiteSpace(MultiWriteTB)) return;
                    // double.Parse uses the current culture and throws if the text is not a
                    // number, so nothing below it runs.
                    var value = double.Parse(MultiWriteTB);
                    List<Garrovel.ProjectData.ParamData> writeData = new();
                    foreach (var item in _variables)
                    {
                        item.SettingValue = value;
                        // For example, three variables and the text "2.5" give three ParamData
                        // entries with Value 2.5, each at its own variable's address, all sent in
                        // one WriteParameter call.
                        writeData.Add(new Garrovel.ProjectData.ParamData() { Address = item.Address, Value = value });
                    }
                    _listViewModel.ParameterListManager.WriteParameter(writeData.ToArray());
                    break;
                case "cancel":
                default:
                    break;
            }
            Close();
        });

    }



}
