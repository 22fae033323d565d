/*
 * Keeps a combo box, two labelled buttons, a sliding highlight block and a connector line in step
 * with one SelectedIndex value over a list of channels. The combo box writes SelectedIndex under
 * the _isUpdating guard, and the property's change callback pushes other changes back into the
 * combo box and calls UpdateView to set SelectedText and move the block and line. Assigning
 * ChannelItems refreshes the combo source and the two button labels. The click handler has an
 * empty body.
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
    /// 双通道复合选择器控件。
    /// 顶部一个下拉选择通道，下方输出分时复用始终显示当前选中的通道文字。
    /// </summary>
    public partial class TwoMultiChannelSelector : UserControl
    {
        // 每行实际高度
        private const double CellHeight = 40.0;
        private const double AnimDuration = 0.25;
        // 连接线 Y=40 对齐白色框的垂直中心点，跟其他节点保持相等高度
        private const double OutputDotY = 40.0;

        // 按钮容器边框控件数组（对应子项 0-1）
        private readonly Border[] _btns;
        /// <summary>
        /// True only while CmbSelector_SelectionChanged writes SelectedIndex, so the callback does
        /// not write the value back into the combo box.
        /// </summary>
        private bool _isUpdating;

        // ── DependencyProperties ──────────────────────────────────────

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title), typeof(string), typeof(TwoMultiChannelSelector),
                new PropertyMetadata("控制通道选择"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Only assigning a new list runs OnChannelItemsChanged; edits to the same list leave the
        /// combo box and button labels as they were.
        /// </summary>
        public static readonly DependencyProperty ChannelItemsProperty =
            DependencyProperty.Register(
                nameof(ChannelItems), typeof(List<ChannelItem>), typeof(TwoMultiChannelSelector),
                new PropertyMetadata(null, OnChannelItemsChanged));

        public List<ChannelItem> ChannelItems
        {
            get { return (List<ChannelItem>)GetValue(ChannelItemsProperty); }
            set { SetValue(ChannelItemsProperty, value); }
        }

        /// <summary>
        /// Defaults to 0; setting the current value again runs no callback.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(
                nameof(SelectedIndex), typeof(int), typeof(TwoMultiChannelSelector),
                new FrameworkPropertyMetadata(0, OnSelectedIndexChanged));

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public static readonly DependencyProperty SelectedTextProperty =
            DependencyProperty.Register(
                nameof(SelectedText), typeof(string), typeof(TwoMultiChannelSelector),
                new PropertyMetadata(""));

        public string SelectedText
        {
            get { return (string)GetValue(SelectedTextProperty); }
            set { SetValue(SelectedTextProperty, value); }
        }

        // ── Constructor ───────────────────────────────────────────────
        private List<ChannelItem> _channels = new List<ChannelItem>();

        public TwoMultiChannelSelector()
        {
            InitializeComponent();
            // Filled before ChannelItems is assigned, since its change callback calls
            // UpdateButtonLabels on this array.
            _btns = new[] { Btn0, Btn1 };

            if (ChannelItems == null)
            {
                ChannelItems = GetDefaultChannels();
            }
            // Placed without animation here; later changes animate.
            UpdateView(SelectedIndex, animate: false);
        }

        private static List<ChannelItem> GetDefaultChannels()
        {
            return new List<ChannelItem>
            {
                new ChannelItem { Id=0, Name="控制通道1", ButtonLabel="控制通道1" },
                new ChannelItem { Id=1, Name="控制通道2", ButtonLabel="控制通道2" }
            };
        }

        // ── DP Callbacks ──────────────────────────────────────────────
        private static void OnChannelItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TwoMultiChannelSelector control)
            {
                // A null or non-list value is ignored, keeping the previous channels and labels.
                if (e.NewValue is List<ChannelItem> items)
                {
                    control._channels = items;
                    control.cmbSelector.ItemsSource = items;
                    control.UpdateButtonLabels();
                    // Only a combo box with nothing selected is moved to the first item.
                    if (control.cmbSelector.SelectedIndex < 0 && items.Count > 0)
                    {
                        control.cmbSelector.SelectedIndex = 0;
                    }
                }
            }
        }

        private void UpdateButtonLabels()
        {
            // Example: with three channels only the first two labels are set; with one channel
            // Btn1 keeps its earlier text.
            for (int index = 0; index < _btns.Length && index < _channels.Count; index++)
            {
                // Buttons without a Border holding a TextBlock are skipped.
                if (_btns[index].Child is Border inner && inner.Child is TextBlock tb)
                {
                    tb.Text = _channels[index].ButtonLabel;
                }
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TwoMultiChannelSelector control)
            {
                int index = (int)e.NewValue;
                // Not written back when the change came from the combo box itself.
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
            // A cleared combo box stores -1; UpdateView then shows row 0 while SelectedIndex stays
            // -1.
            SelectedIndex = cmbSelector.SelectedIndex;
            _isUpdating = false;
        }

        private void UpdateView(int idx, bool animate)
        {
            // Example: idx 5 with two channels is shown as row 0.
            if (idx < 0 || idx >= _channels.Count) idx = 0;

            SelectedText = _channels[idx].DisplayText;

            // Example: idx 1 gives blockY 40.
            double blockY = idx * CellHeight;

            if (animate)
            {
                var anim = new DoubleAnimation(blockY, new Duration(TimeSpan.FromSeconds(AnimDuration)))
                {
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                };
                // Starts from the block's current Y, so a change during a slide continues from
                // there.
                SelBlockTransform.BeginAnimation(TranslateTransform.YProperty, anim);
            }
            else
            {
                SelBlockTransform.Y = blockY;
            }

            // Example: idx 1 draws from (0, 60) up to (39, 40); idx 0 draws from (0, 20) down to
            // it.
            double lineY = blockY + 20; // 行中心（行高40）
            SelLine.X1 = 0; SelLine.Y1 = lineY;
            SelLine.X2 = 39; SelLine.Y2 = OutputDotY;
        }

        /// <summary>
        /// With the empty body, clicking a button changes nothing; SelectedIndex moves only through
        /// the combo box or the property itself.
        /// </summary>
        private void InputBtn_Click(object sender, MouseButtonEventArgs e)
        {
            // 不用于双通道版
        }
    }
}
