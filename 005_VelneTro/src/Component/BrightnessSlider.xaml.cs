/*
 * Previews screen brightness while the slider is dragged, then restores it. Drag start stores the
 * monitor's current brightness. During the drag, each new integer value goes to
 * mb.AdjustMonitorBrightness with the window handle. Drag completion sends the stored value back.
 * Outside a drag, value changes only update the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using PMHelperVista;

namespace VelneTro.Component
{
    /// <summary>
    /// BrightnessSlider.xaml 的交互逻辑
    /// </summary>
    public partial class BrightnessSlider : UserControl
    {
        private bool isDragBegin = false;

        /// <summary>
        /// Last value sent during a drag, where -1 means none yet. It is not reset when a drag
        /// ends, so a new drag starting at that same integer sends nothing until the value moves.
        /// </summary>
        private int currentValue = -1;

        private IntPtr handleWind;//窗体句柄，记录屏幕亮度

        private MonitorBrightness mb;

        /// <summary>
        /// Static, so every slider instance shares one restore value: the one read at the latest
        /// drag start.
        /// </summary>
        private static int currentBrightness;

        private bool captureFlag = true;  // 只用于处理漏掉事件拖拽事件

        /// <summary>
        /// 设置或获取滑块的值
        /// </summary>
        public int BrightnessValue
        {
            get { return (int)slider1.Value; }
            set { slider1.Value = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BrightnessSlider()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Window win = Window.GetWindow(this);
            // mb and handleWind are first assigned here, so the value and drag handlers need the
            // template applied before they run.
            handleWind = new WindowInteropHelper(win).Handle;//记录窗体句柄
            mb = new MonitorBrightness();
        }

        /// <summary>
        /// 当滑块值更改时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The flag is cleared for the body, so a ValueChanged raised again while the body runs
            // is skipped.
            if (captureFlag == true)
            {
                captureFlag = false;
                int i = (int)slider1.Value;
                txtBrightness.Text = i.ToString();

                // Example: dragging through 40.3 and then 40.8 casts both to 40, so the monitor is
                // adjusted once.
                if (isDragBegin == true && currentValue != i)
                {
                    mb.AdjustMonitorBrightness(i, handleWind);
                    currentValue = i;
                }
                captureFlag = true;
            }
        }

        /// <summary>
        /// 拖拽结束时，恢复监视器亮度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slider1_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            mb.AdjustMonitorBrightness(currentBrightness, handleWind);
            isDragBegin = false;
        }

        /// <summary>
        /// 获得当前监视器亮度
        /// </summary>
        /// <returns></returns>
        private int GetCurrentBrightness()
        {
            mb.LoadMonitorBrightness(handleWind);
            return mb.CurrentBrightness;
        }

        /// <summary>
        /// 拖拽操作开始时，记录当前亮度作为恢复值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slider1_DragStarted(object sender, DragStartedEventArgs e)
        {
            currentBrightness = GetCurrentBrightness();
            isDragBegin = true;
        }
    }
}
