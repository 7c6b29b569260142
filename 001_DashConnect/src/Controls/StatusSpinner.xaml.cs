using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DashConnect.Controls
{
    public partial class StatusSpinner : UserControl
    {
        /// <summary>
        /// Stroke colour for the dashed ellipse, which finds this control by type; gray unless set.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(nameof(Foreground), typeof(Brush), typeof(StatusSpinner), new PropertyMetadata(System.Windows.Media.Brushes.Gray));

        public StatusSpinner()
        {
            InitializeComponent();
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }
    }
}
