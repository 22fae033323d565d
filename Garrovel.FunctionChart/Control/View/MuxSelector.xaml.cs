/*
 * Keeps a combo box, a sliding highlight block and a connector line in step with one SelectedIndex
 * value over a list of channels. The combo box writes SelectedIndex under the _isUpdating guard,
 * and the property's change callback pushes other changes back into the combo box and calls
 * UpdateView, which sets SelectedText and moves the block and line. The constructor installs two
 * default channels when none are set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Garrovel.FunctionChart.Control.View
{
    /// <summary>
    /// 简易分时复用选择器控件（单纯切换逻辑，无额外按钮回调）。
    /// 适用于 通讯报警状态 / 故障报警状态 等简单切换场景。
    /// 内部动画与 MultiChannelSelector 完全一致。
    /// </summary>
    public partial class MuxSelector : UserControl
    {
        private const double CellHeight = 40.0;
        private const double AnimDuration = 0.25;
        private const double OutputDotY = 40.0; // 对齐白/绿色边框中心 Y=40 (O)

        /// <summary>
        /// True only while CmbSelector_SelectionChanged writes SelectedIndex, so the callback does
        /// not echo the value back into the combo box.
        /// </summary>
        private bool _isUpdating;

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                nameof(Title), typeof(string), typeof(MuxSelector),
                new PropertyMetadata("控制通道选择"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Only assigning a new list runs OnChannelItemsChanged; editing the same list in place
        /// does not update the combo box.
        /// </summary>
        public static readonly DependencyProperty ChannelItemsProperty =
            DependencyProperty.Register(
                nameof(ChannelItems), typeof(List<ChannelItem>), typeof(MuxSelector),
                new PropertyMetadata(null, OnChannelItemsChanged));

        public List<ChannelItem> ChannelItems
        {
            get { return (List<ChannelItem>)GetValue(ChannelItemsProperty); }
            set { SetValue(ChannelItemsProperty, value); }
        }

        /// <summary>
        /// Defaults to 0; a value equal to the current one runs no callback.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(
                nameof(SelectedIndex), typeof(int), typeof(MuxSelector),
                new FrameworkPropertyMetadata(0, OnSelectedIndexChanged));

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Stays empty only until UpdateView runs with a non-empty list.
        /// </summary>
        public static readonly DependencyProperty SelectedTextProperty =
            DependencyProperty.Register(
                nameof(SelectedText), typeof(string), typeof(MuxSelector),
                new PropertyMetadata(""));

        public string SelectedText
        {
            get { return (string)GetValue(SelectedTextProperty); }
            set { SetValue(SelectedTextProperty, value); }
        }
        // ── Constructor ───────────────────────────────────────────────
        private List<ChannelItem> _channels = new List<ChannelItem>();

        public MuxSelector()
        {
            InitializeComponent();
            // Assigning defaults here runs OnChannelItemsChanged, which needs cmbSelector, so
            // InitializeComponent must come first.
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
                new ChannelItem { Id=0, Name="控制通道1", ButtonLabel="控制通道1" },
                new ChannelItem { Id=1, Name="控制通道2", ButtonLabel="控制通道2" }
            };
        }

        // ── DP callbacks ──────────────────────────────────────────────
        private static void OnChannelItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MuxSelector control)
            {
                // A null or non-list value is ignored, keeping the previous channels.
                if (e.NewValue is List<ChannelItem> items)
                {
                    control._channels = items;
                    control.cmbSelector.ItemsSource = items;
                    // Only a combo box with nothing selected is moved to the first item.
                    if (control.cmbSelector.SelectedIndex < 0 && items.Count > 0)
                    {
                        control.cmbSelector.SelectedIndex = 0;
                    }
                }
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MuxSelector control)
            {
                int index = (int)e.NewValue;
                // Skipped when the change came from the combo box itself, so no second selection
                // change is set off.
                if (!control._isUpdating)
                {
                    control.cmbSelector.SelectedIndex = index;
                }
                // Animates for every change, including changes made from code.
                control.UpdateView(index, animate: true);
            }
        }

        // ── Event Handlers ────────────────────────────────────────────
        private void CmbSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdating) return;
            _isUpdating = true;
            // A cleared combo box stores -1 here; UpdateView then shows row 0 while SelectedIndex
            // stays -1.
            SelectedIndex = cmbSelector.SelectedIndex;
            _isUpdating = false;
        }

        private void UpdateView(int idx, bool animate)
        {
            // Indexes outside the list are shown as row 0; an empty list has no row to show.
            if (_channels.Count == 0) return;
            if (idx < 0 || idx >= _channels.Count) idx = 0;

            SelectedText = _channels[idx].DisplayText;

            // Example: idx 1 gives blockY 40, the top of the second row.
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

            // Example: idx 0 draws from (0, 20) down to (39, 40); idx 1 draws from (0, 60) up to
            // it.
            double lineY = blockY + 20; // 行中心
            SelLine.X1 = 0; SelLine.Y1 = lineY;
            SelLine.X2 = 39; SelLine.Y2 = OutputDotY;
        }
    }
}
