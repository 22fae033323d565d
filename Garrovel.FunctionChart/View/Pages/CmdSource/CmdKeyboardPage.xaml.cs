/*
 * Code-behind that links five text boxes on the keyboard command page to an edit cycle in
 * CmdKeyboardViewModel. When one of the boxes gains focus, OnGotFocus calls StartEdit with that
 * box's parameter key. When it loses focus, OnLostFocus calls FinishedEdit with the same key. The
 * internal FinishedEdit(string) works the other way: given a key, it pushes keyboard focus off the
 * matching box, so other code holding this page can end an edit. Keys are the box names without
 * the TextBox suffix, and all three switches must use the same set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garrovel.FunctionChart.ViewModel;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    public partial class CmdKeyboardPage : UserControl
    {
        #region - 构造函数 -
        /// <summary>
        /// 构 造 函 数
        /// </summary>
        public CmdKeyboardPage()
        {
            InitializeComponent();
        }
        #endregion


        #region - 事 件 -
        /// <summary>
        /// The view model is read from DataContext at each event rather than cached, so a
        /// DataContext replaced later is still used. If the DataContext is not a
        /// CmdKeyboardViewModel, the event does nothing. A box whose name has no case here, for
        /// example one added in XAML without a case, also does nothing.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            CmdKeyboardViewModel viewModel = this.DataContext as CmdKeyboardViewModel;
            if (viewModel is not null)
            {
                switch (textBox.Name)
                {
                    case nameof(RunLedUpperDisplayTextBox):
                        viewModel.StartEdit("RunLedUpperDisplay");
                        break;
                    case nameof(StopLedUpperDisplayTextBox):
                        viewModel.StartEdit("StopLedUpperDisplay");
                        break;
                    case nameof(OutputDisplayFilterCoeffTextBox):
                        viewModel.StartEdit("OutputDisplayFilterCoeff");
                        break;
                    case nameof(KeyboardDefaultFreqAddrTextBox):
                        viewModel.StartEdit("KeyboardDefaultFreqAddr");
                        break;
                    case nameof(KeyboardRealtimeFreqAddrTextBox):
                        viewModel.StartEdit("KeyboardRealtimeFreqAddr");
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same name-to-key mapping as OnGotFocus but reports the end of editing, so a key
        /// started on focus is finished when the box loses focus.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            CmdKeyboardViewModel viewModel = this.DataContext as CmdKeyboardViewModel;
            if (viewModel is not null)
            {
                switch (textBox.Name)
                {
                    case nameof(RunLedUpperDisplayTextBox):
                        viewModel.FinishedEdit("RunLedUpperDisplay");
                        break;
                    case nameof(StopLedUpperDisplayTextBox):
                        viewModel.FinishedEdit("StopLedUpperDisplay");
                        break;
                    case nameof(OutputDisplayFilterCoeffTextBox):
                        viewModel.FinishedEdit("OutputDisplayFilterCoeff");
                        break;
                    case nameof(KeyboardDefaultFreqAddrTextBox):
                        viewModel.FinishedEdit("KeyboardDefaultFreqAddr");
                        break;
                    case nameof(KeyboardRealtimeFreqAddrTextBox):
                        viewModel.FinishedEdit("KeyboardRealtimeFreqAddr");
                        break;
                }
            }
        }
        #endregion


        #region - 方 法 -
        /// <summary>
        /// Ends editing by sending focus to the next element in tab order. Focusable is switched
        /// off only around MoveFocus so the box itself cannot be picked as the target. It is then
        /// restored so the user can click back into the box later. A null box is ignored.
        /// </summary>
        private void FinishedEdit(TextBox textBox)
        {
            if (textBox is not null)
            {
                textBox.Focusable = false;
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                textBox.Focusable = true;
            }
        }

        /// <summary>
        /// Lets other code close an edit by key; unknown keys are ignored. Moving focus away raises
        /// the box's LostFocus event, so wherever OnLostFocus is attached to that event, the view
        /// model's FinishedEdit for the same key follows.
        /// </summary>
        internal void FinishedEdit(string parameter)
        {
            switch (parameter)
            {
                case "RunLedUpperDisplay":
                    FinishedEdit(RunLedUpperDisplayTextBox);
                    break;
                case "StopLedUpperDisplay":
                    FinishedEdit(StopLedUpperDisplayTextBox);
                    break;
                case "OutputDisplayFilterCoeff":
                    FinishedEdit(OutputDisplayFilterCoeffTextBox);
                    break;
                case "KeyboardDefaultFreqAddr":
                    FinishedEdit(KeyboardDefaultFreqAddrTextBox);
                    break;
                case "KeyboardRealtimeFreqAddr":
                    FinishedEdit(KeyboardRealtimeFreqAddrTextBox);
                    break;
            }
        }
        #endregion
    }
}
