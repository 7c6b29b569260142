/*
 * Code-behind for a user control whose constructor only builds its layout.
 */
using System.Windows.Controls;

namespace Bootstrapper.Views
{
    public partial class ExactView : UserControl
    {
        public ExactView()
        {
            // Loads the paired XAML.
            InitializeComponent();
        }
    }
}
