/*
 * Dialog for choosing which parameter list columns are shown, bound to its own nullable-boolean
 * properties. InitUI copies the current flags from the list view model's ColumnVisibleModel into
 * the window, and the user edits them through bindings. SettingCommand then acts on the command
 * parameter: "sure" writes each changed flag back, clears DataList and calls SearchData to reload
 * the list, while "cancel" only closes. InitUI must run first; until it stores a view model, the
 * command returns early and the window stays open.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Windows.Input;
using Garrovel.UILibrary;
using Garrovel.ParameterList.ViewModels;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows;

namespace Garrovel.ParameterList.Views
{
    public partial class ViewSettingWindow : WindowBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by InitUI. SettingCommand applies the confirmed flags to this view model and
        /// triggers its reload.
        /// </summary>
        private ParameterListControlViewModel _listViewModel;

        public ViewSettingWindow()
        {
            // Set before InitializeComponent so that bindings created while the XAML loads resolve
            // against this window's properties.
            this.DataContext = this;
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.TitleBar = this.TitleBarPanel;
        }

        /// <summary>
        /// Loads the dialog from the view model; call it before showing the window so the
        /// checkboxes start from the current column state.
        /// </summary>
        public void InitUI(ParameterListControlViewModel viewModel)
        {
            // On a null model or null column model, nothing is stored, so the field defaults below
            // stay in effect and SettingCommand does nothing.
            if (viewModel == null || viewModel.ColumnVisibleModel==null)
            {
                return;
            }
            this._listViewModel = viewModel;
            // IsShowAddress is read in here, but the "sure" branch does not copy it back; only
            // IsCheckedAddress goes back to the model.
            this.IsShowAddress = this._listViewModel.ColumnVisibleModel.IsShowAddress;
            this.IsCheckedAddress = this._listViewModel.ColumnVisibleModel.IsCheckedAddress;
            this.ViewDataType = this._listViewModel.ColumnVisibleModel.ViewDataType;
            this.ViewShowType = this._listViewModel.ColumnVisibleModel.ViewShowType;
            this.ViewUnit = this._listViewModel.ColumnVisibleModel.ViewUnit;
            this.ViewMinimum = this._listViewModel.ColumnVisibleModel.ViewMinimum;
            this.ViewMaximum = this._listViewModel.ColumnVisibleModel.ViewMaximum;
            this.ViewDefaultValue = this._listViewModel.ColumnVisibleModel.ViewDefaultValue;
            this.ViewPrecision = this._listViewModel.ColumnVisibleModel.ViewPrecision;
            this.ViewModifiedType = this._listViewModel.ColumnVisibleModel.ViewModifiedType;
            this.ViewEditType = this._listViewModel.ColumnVisibleModel.ViewEditType;
            this.ViewOption = this._listViewModel.ColumnVisibleModel.ViewOption;
            this.ViewComment = this._listViewModel.ColumnVisibleModel.ViewComment;
        }

        private bool _btnSureEnable = true;
        public bool BtnSureEnable
        {
            get { return this._btnSureEnable; }
            set { this.SetProperty(ref this._btnSureEnable, value); }
        }


        /// <summary>
        /// Every read of this property builds a new command instance around the same lambda, which
        /// captures this window.
        /// </summary>
        public ICommand SettingCommand
        {
            get
            {
                return new UIDelegateCommand<string>((string p) =>
                {
                    // A null or empty parameter returns before Close, so the window stays open.
                    if (string.IsNullOrEmpty(p))
                    {
                        return;
                    }
                    // Without a stored view model the command likewise returns before Close, so
                    // even "cancel" leaves the window open.
                    if (this._listViewModel == null ||
                        this._listViewModel.ColumnVisibleModel == null)
                    {
                        return;
                    }
                    switch (p)
                    {
                        case "sure":
                            // The rows are cleared before the flags change, and the SearchData
                            // call at the end refills them under the new column settings.
                            this._listViewModel.DataList.Clear();
                            // Each flag is assigned only when it differs from the model's value,
                            // so unchanged columns cause no setter calls on the model.
                            if (!this._listViewModel.ColumnVisibleModel.IsCheckedAddress.Equals(this.IsCheckedAddress))
                            {
                                this._listViewModel.ColumnVisibleModel.IsCheckedAddress = this.IsCheckedAddress;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewDataType.Equals(this.ViewDataType))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewDataType = this.ViewDataType;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewShowType.Equals(this.ViewShowType))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewShowType = this.ViewShowType;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewUnit.Equals(this.ViewUnit))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewUnit = this.ViewUnit;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewMinimum.Equals(this.ViewMinimum))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewMinimum = this.ViewMinimum;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewMaximum.Equals(this.ViewMaximum))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewMaximum = this.ViewMaximum;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewDefaultValue.Equals(this.ViewDefaultValue))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewDefaultValue = this.ViewDefaultValue;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewPrecision.Equals(this.ViewPrecision))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewPrecision = this.ViewPrecision;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewModifiedType.Equals(this.ViewModifiedType))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewModifiedType = this.ViewModifiedType;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewEditType.Equals(this.ViewEditType))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewEditType = this.ViewEditType;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewOption.Equals(this.ViewOption))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewOption = this.ViewOption;
                            }
                            if (!this._listViewModel.ColumnVisibleModel.ViewComment.Equals(this.ViewComment))
                            {
                                this._listViewModel.ColumnVisibleModel.ViewComment = this.ViewComment;
                            }
                            // Runs even when no flag changed, so confirming always reloads the
                            // list.
                            this._listViewModel.SearchData();
                            break;
                        // Cancel discards the edits; the window's copies are dropped and the model
                        // keeps its values.
                        case "cancel":
                            break;
                    }
                    // Reached for "sure", "cancel" and any other non-empty parameter, since the
                    // switch has no default that skips closing.
                    this.Close();
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares with EqualityComparer&lt;T&gt;.Default. Equal values leave storage untouched,
        /// raise no event and return false. The property name comes from the calling setter through
        /// CallerMemberName.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            this.RaisePropertyChanged(propertyName);
            return true;

        }

        /// <summary>
        /// Same as the overload above, except that onChanged, when not null, runs after the store
        /// and before PropertyChanged is raised.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            onChanged?.Invoke();
            this.RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Called with no argument from a property, this raises PropertyChanged for that property's
        /// own name.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Virtual so that a derived window can intercept notifications. The null-conditional skips
        /// raising when nothing is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            this.PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Each field initialiser is the state the dialog shows only if InitUI never loads a model;
        /// once InitUI runs, the model's values replace these.
        /// </summary>
        private bool? _isCheckedAddress = false;
        public bool? IsCheckedAddress
        {
            get { return this._isCheckedAddress; }
            set { this.SetProperty(ref this._isCheckedAddress, value); }
        }

        private bool? _isShowAddress = false;
        public bool? IsShowAddress
        {
            get { return this._isShowAddress; }
            set { this.SetProperty(ref this._isShowAddress, value); }
        }

        /// <summary>
        /// Six of these flags (data type through modified type) start as true, while the edit type,
        /// option and comment flags below start as false.
        /// </summary>
        private bool? _viewDataType = true;
        public bool? ViewDataType
        {
            get { return this._viewDataType; }
            set { this.SetProperty(ref this._viewDataType, value); }
        }

        private bool? _viewShowType = true;
        public bool? ViewShowType
        {
            get { return this._viewShowType; }
            set { this.SetProperty(ref this._viewShowType, value); }
        }

        private bool? _viewUnit = true;
        public bool? ViewUnit
        {
            get { return this._viewUnit; }
            set { this.SetProperty(ref this._viewUnit, value); }
        }

        private bool? _viewMinimum = true;
        public bool? ViewMinimum
        {
            get { return this._viewMinimum; }
            set { this.SetProperty(ref this._viewMinimum, value); }
        }

        private bool? _viewMaximum = true;
        public bool? ViewMaximum
        {
            get { return this._viewMaximum; }
            set { this.SetProperty(ref this._viewMaximum, value); }
        }

        private bool? _viewDefaultValue = true;
        public bool? ViewDefaultValue
        {
            get { return this._viewDefaultValue; }
            set { this.SetProperty(ref this._viewDefaultValue, value); }
        }

        private bool? _viewPrecision = true;
        public bool? ViewPrecision
        {
            get { return this._viewPrecision; }
            set { this.SetProperty(ref this._viewPrecision, value); }
        }
        
        private bool? _viewModifiedType = true;
        public bool? ViewModifiedType
        {
            get { return this._viewModifiedType; }
            set { this.SetProperty(ref this._viewModifiedType, value); }
        }

        /// <summary>
        /// Nullable booleans match a CheckBox IsChecked binding, which can also carry null for the
        /// indeterminate state.
        /// </summary>
        private bool? _viewEditType = false;
        public bool? ViewEditType
        {
            get { return this._viewEditType; }
            set { this.SetProperty(ref this._viewEditType, value); }
        }

        private bool? _viewOption = false;
        public bool? ViewOption
        {
            get { return this._viewOption; }
            set { this.SetProperty(ref this._viewOption, value); }
        }

        private bool? _viewComment = false;
        public bool? ViewComment
        {
            get { return this._viewComment; }
            set { this.SetProperty(ref this._viewComment, value); }
        }
    }
}
