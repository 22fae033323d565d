/*
 * Keeps a combo box, four labelled row buttons, a sliding highlight block and a connector line in
 * step with one SelectedIndex value over a list of channels. Both the combo box and a row click
 * write SelectedIndex, and its change callback pushes outside changes into the combo box and calls
 * UpdateView to set SelectedText and move the block and line. Only a row click raises
 * ButtonClicked. Assigning ChannelItems refreshes the combo source and the button labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Garrovel.FunctionChart.Control.View
{
    /// <summary>
    /// 多通道复合选择器控件。
    /// 顶部一个下拉选择通道，下方输出分时复用始终显示当前选中的通道文字。
    /// 仅操作按钮（如改变控制方式）才会将选定主机命令切换为对应的通道。
    /// </summary>
    public partial class MultiChannelSelector : UserControl
    {
        // 每行实际高度
        private const double CellHeight = 40.0;
        private const double AnimDuration = 0.25;
        /// <summary>
        /// Fixed Y of the line's end point at X 39; only the start point follows the selected row.
        /// </summary>
        private const double OutputDotY = 79.0;

        // 按钮容器边框控件数组（对应子项 0-3）
        private readonly Border[] _btns;
        /// <summary>
        /// True only while CmbSelector_SelectionChanged writes SelectedIndex, so the change
        /// callback does not write the combo box back and a nested selection event is ignored.
        /// </summary>
        private bool _isUpdating;

        // ── 路由点击事件 ──────────────────────────────────────────────
        public static readonly RoutedEvent ButtonClickedEvent = EventManager.RegisterRoutedEvent(
            "ButtonClicked",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(MultiChannelSelector));

        public event RoutedEventHandler ButtonClicked
        {
            add { AddHandler(ButtonClickedEvent, value); }
            remove { RemoveHandler(ButtonClickedEvent, value); }
        }

        // ── DependencyProperties ──────────────────────────────────────

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title), typeof(string), typeof(MultiChannelSelector),
                new PropertyMetadata("控制通道1主命令来源"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Only assigning a new list runs OnChannelItemsChanged; editing the same list in place
        /// refreshes neither the labels nor the combo box.
        /// </summary>
        public static readonly DependencyProperty ChannelItemsProperty =
            DependencyProperty.Register(
                nameof(ChannelItems), typeof(List<ChannelItem>), typeof(MultiChannelSelector),
                new PropertyMetadata(null, OnChannelItemsChanged));

        public List<ChannelItem> ChannelItems
        {
            get { return (List<ChannelItem>)GetValue(ChannelItemsProperty); }
            set { SetValue(ChannelItemsProperty, value); }
        }

        /// <summary>
        /// Defaults to 0; assigning the value it already holds runs no callback, so nothing moves.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(
                nameof(SelectedIndex), typeof(int), typeof(MultiChannelSelector),
                new FrameworkPropertyMetadata(0, OnSelectedIndexChanged));

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public static readonly DependencyProperty SelectedTextProperty =
            DependencyProperty.Register(
                nameof(SelectedText), typeof(string), typeof(MultiChannelSelector),
                new PropertyMetadata("0 [键盘]"));

        public string SelectedText
        {
            get { return (string)GetValue(SelectedTextProperty); }
            set { SetValue(SelectedTextProperty, value); }
        }

        // ── Constructor ───────────────────────────────────────────────
        private List<ChannelItem> _channels = new List<ChannelItem>();

        public MultiChannelSelector()
        {
            InitializeComponent();
            // _btns must be filled before ChannelItems is assigned below, because the change
            // callback calls UpdateButtonLabels, which indexes this array.
            _btns = new[] { Btn0, Btn1, Btn2, Btn3 };

            if (ChannelItems == null)
            {
                ChannelItems = GetDefaultChannels();
            }
            UpdateView(SelectedIndex, animate: false);
        }

        private static List<ChannelItem> GetDefaultChannels()
        {
            return new List<ChannelItem>
            {
                new ChannelItem { Id=0, Name="键盘", ButtonLabel="本地键盘" },
                new ChannelItem { Id=1, Name="端子", ButtonLabel="端子" },
                new ChannelItem { Id=2, Name="通信", ButtonLabel="通信" },
                new ChannelItem { Id=3, Name="通道1自定义", ButtonLabel="通道1自定义" }
            };
        }

        // ── DP Callbacks ──────────────────────────────────────────────
        private static void OnChannelItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-list value is ignored, leaving the previous _channels, combo items and
            // labels as they were.
            if (d is MultiChannelSelector control)
            {
                if (e.NewValue is List<ChannelItem> items)
                {
                    control._channels = items;
                    control.cmbSelector.ItemsSource = items;
                    control.UpdateButtonLabels();
                    // Only a combo box with nothing selected is moved to the first item; an empty
                    // list leaves it as it is.
                    if (control.cmbSelector.SelectedIndex < 0 && items.Count > 0)
                    {
                        control.cmbSelector.SelectedIndex = 0;
                    }
                }
            }
        }

        private void UpdateButtonLabels()
        {
            // Stops at the shorter of the buttons and the list: with two channels, Btn2 and Btn3
            // keep their earlier text.
            for (int index = 0; index < _btns.Length && index < _channels.Count; index++)
            {
                // A button whose child is not a Border holding a TextBlock is skipped silently.
                if (_btns[index].Child is Border inner && inner.Child is TextBlock tb)
                {
                    tb.Text = _channels[index].ButtonLabel;
                }
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiChannelSelector control)
            {
                int index = (int)e.NewValue;
                // A change that came from the combo box is not written back to it; changes from
                // code or a row click are pushed into it.
                if (!control._isUpdating)
                {
                    control.cmbSelector.SelectedIndex = index;
                }
                control.UpdateView(index, animate: true);
            }
        }

        // ── 事件处理 ──────────────────────────────────────────────────
        private void CmbSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdating) return;
            _isUpdating = true;
            // If the combo box loses its selection, -1 is stored, and UpdateView then shows row 0
            // while SelectedIndex stays -1.
            SelectedIndex = cmbSelector.SelectedIndex;
            _isUpdating = false;
        }

        private void UpdateView(int idx, bool animate)
        {
            // Example: -1 from a cleared combo box or 7 with four channels both show row 0.
            if (idx < 0 || idx >= _channels.Count) idx = 0;

            SelectedText = _channels[idx].DisplayText;

            double blockY = idx * CellHeight;

            if (animate)
            {
                var anim = new DoubleAnimation(blockY, new Duration(TimeSpan.FromSeconds(AnimDuration)))
                {
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                };
                // With only a target value, the slide starts from the block's current Y, so a
                // change mid-slide continues from there.
                SelBlockTransform.BeginAnimation(TranslateTransform.YProperty, anim);
            }
            else
            {
                SelBlockTransform.Y = blockY;
            }

            // Example: idx 2 gives blockY 80, so the line runs from (0, 100) to (39, 79).
            double lineY = blockY + 20; // 行中心（行高40）
            SelLine.X1 = 0; SelLine.Y1 = lineY;
            SelLine.X2 = 39; SelLine.Y2 = OutputDotY;
        }

        private void InputBtn_Click(object sender, MouseButtonEventArgs e)
        {
            // The row index comes from the Border's Tag string; a missing or non-numeric Tag does
            // nothing and raises no event.
            if (sender is Border b && b.Tag is string tagStr)
            {
                if (int.TryParse(tagStr, out int idx))
                {
                    // Clicking the row already selected still raises ButtonClicked, but the
                    // unchanged SelectedIndex runs no callback or animation.
                    SelectedIndex = idx;
                    RaiseEvent(new RoutedEventArgs(ButtonClickedEvent, this));
                }
            }
        }
    }
}
