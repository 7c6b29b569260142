/*
 * Window whose code only loads its XAML layout and adds no behavior of its own.
 */
using DashConnect.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DashConnect
{
    public partial class TestSpinnerWindow : Window
    {
        public TestSpinnerWindow()
        {
            InitializeComponent();
        }
    }
}
