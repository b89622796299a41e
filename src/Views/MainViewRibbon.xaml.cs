/*
 * Code-behind for the main ribbon window; after loading it lines up the preferences help panel
 * with the preferences button.
 */
using System.Windows.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;

namespace SelviRex.Views
{
  public partial class MainViewRibbon : RibbonWindow
  {
    public MainViewRibbon()
    {
      InitializeComponent();
      this.Loaded += MainViewRibbon_Loaded;
    }

    /// <summary>
    /// Waits for Loaded because positions and ActualWidth are zero before layout.
    /// </summary>
    private void MainViewRibbon_Loaded(object sender, RoutedEventArgs e)
    {
      Point position = btnPreferences.TransformToAncestor(LayoutRoot).Transform(new Point(0, 0));
      var centerX = position.X + btnPreferences.ActualWidth / 2;
      btnPreferencesHelpPanel.Margin = new Thickness(centerX, 0, 0, 0);
    }
  }
}
