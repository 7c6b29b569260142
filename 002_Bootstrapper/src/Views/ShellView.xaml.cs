using System.Windows;

namespace Bootstrapper.Views
{
    /// <summary>
    /// The wizard's window: the progress, the version and the current step's view, chosen by the
    /// DataTemplate of its view-model.
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
