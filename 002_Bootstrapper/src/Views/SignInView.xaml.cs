using System.Windows.Controls;

namespace Bootstrapper.Views
{
    public partial class SignInView : UserControl
    {
        public SignInView()
        {
            // Loads the paired XAML, which holds only an empty grid.
            InitializeComponent();
        }
    }
}
