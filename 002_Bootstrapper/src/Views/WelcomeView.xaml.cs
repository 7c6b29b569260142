using System.Windows.Controls;

namespace Bootstrapper.Views
{
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            // Loads the paired XAML, which holds only an empty grid.
            InitializeComponent();
        }
    }
}
