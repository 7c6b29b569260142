using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DashConnect.Controls
{
    public partial class StatusBlock : UserControl
    {
        /// <summary>
        /// Passed to the inner spinner through a binding that finds this control by type; defaults
        /// to gray.
        /// </summary>
        public static readonly DependencyProperty SpinnerForegroundProperty =
            DependencyProperty.Register(nameof(SpinnerForeground), typeof(Brush), typeof(StatusBlock), new PropertyMetadata(System.Windows.Media.Brushes.Gray));

        /// <summary>
        /// Colour and content of the message text, black and empty unless set; the practice panel
        /// sets Text and toggles Visibility per step.
        /// </summary>
        public static readonly DependencyProperty TextForegroundProperty =
            DependencyProperty.Register(nameof(TextForeground), typeof(Brush), typeof(StatusBlock), new PropertyMetadata(System.Windows.Media.Brushes.Black));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(StatusBlock), new PropertyMetadata(string.Empty));

        public StatusBlock()
        {
            InitializeComponent();
        }

        public Brush SpinnerForeground
        {
            get => (Brush)GetValue(SpinnerForegroundProperty);
            set => SetValue(SpinnerForegroundProperty, value);
        }

        public Brush TextForeground
        {
            get => (Brush)GetValue(TextForegroundProperty);
            set => SetValue(TextForegroundProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
