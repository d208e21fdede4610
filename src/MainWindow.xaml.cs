/*
 * Hosts a WinForms user control inside the WPF window's wfHost element. Window_Loaded creates the
 * control, links it back to this window and gives it keyboard focus. Window_Closing shuts it down
 * only while it is still rendering.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using CapstoneProjectCSharp;

namespace L08.WPFWindow
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private WinFormsUserControl userControl;

        public MainWindow()
        {
            InitializeComponent();
        }

        #region Event Handling

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            userControl = new WinFormsUserControl();
            userControl.ParentWindow = this;
            wfHost.Child = userControl;
            // Selecting and focusing the hosted control lets it receive keyboard input at once.
            userControl.Select();
            userControl.Focus();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Relies on Window_Loaded having already created userControl.
            if (userControl.IsRendering) userControl.Shutdown();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void checkboxNotifyResizes_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void checkboxDockViewport_Checked(object sender, RoutedEventArgs e)
        {
            if (wfHost != null)
            {
            }
        }
        #endregion
    }
}
