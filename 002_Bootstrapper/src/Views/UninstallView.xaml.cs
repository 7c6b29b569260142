/*
 * Code-behind for a user control whose constructor only builds its layout.
 */
using System.Windows.Controls;

namespace Bootstrapper.Views
{
    public partial class UninstallView : UserControl
    {
        public UninstallView()
        {
            // Loads the paired XAML.
            InitializeComponent();
        }
    }
}
