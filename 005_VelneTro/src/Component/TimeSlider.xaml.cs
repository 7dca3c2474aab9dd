using System.Windows;
using System.Windows.Controls;

namespace VelneTro.Component
{
    /// <summary>
    /// TimeSlider.xaml 的交互逻辑
    /// </summary>
    public partial class TimeSlider : UserControl
    {
        /// <summary>
        /// 时间，单位为分钟，0 表示从不。A stored value above the slider's range widens the range,
        /// so it reads back unchanged.
        /// </summary>
        public int TimeValue
        {
            get { return (int)slider1.Value; }
            set
            {
                if (value > slider1.Maximum)
                {
                    slider1.Maximum = value;
                }
                slider1.Value = value;
            }
        }

        public TimeSlider()
        {
            InitializeComponent();
        }

        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int minute = (int)slider1.Value;
            txtTime.Text = minute == 0 ? "从不" : minute + "分钟";
        }
    }
}
