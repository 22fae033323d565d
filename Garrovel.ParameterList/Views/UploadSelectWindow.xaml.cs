/*
 * Modal dialog that lets the user pick parameters from a list; after the confirm handler sets
 * DialogResult to true, the caller reads the picks through ChosenVariables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using System.Windows.Controls;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// UploadSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UploadSelectWindow : WindowBase
    {
        public UploadSelectWindow()
        {
            this.InitializeComponent();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Assigned after the base handler runs, once the window source exists, so the base
            // window receives the named title panel.
            this.TitleBar = this.TitleBarPanel;
        }

        /// <summary>
        /// The parameters chosen in the list.
        /// </summary>
        public IList<Variable> ChosenVariables => this.UploadList.SelectedItems.Cast<Variable>().ToList();

        private void OnSure(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
    }

}
