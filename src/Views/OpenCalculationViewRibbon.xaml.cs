/*
 * Ends this ribbon dialog with a result: Open sets true and Cancel sets false, which the
 * ShowDialog caller receives.
 */
#region

using System.Windows;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls.Ribbon;

#endregion

namespace SelviRex.Views {
    /// <summary>
    /// Interaction logic for OpenCalculationViewRibbon.xaml
    /// </summary>
    public partial class OpenCalculationViewRibbon {
        public OpenCalculationViewRibbon() {
            InitializeComponent();
        }

        private void OpenCalculation_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the window, and WPF throws if the window was not opened
            // with ShowDialog.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
    }
}
