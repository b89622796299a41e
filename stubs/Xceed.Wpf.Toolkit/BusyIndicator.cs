/*
 * Stand-in for the Extended WPF Toolkit's BusyIndicator, which no package registry here serves.
 * While IsBusy is set, the content is disabled and a wait text shows over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// While IsBusy is set, this control disables its content and shows a fixed wait text over it.
    /// The toolkit's control instead takes that text from its BusyContent property, which this stub
    /// lacks.
    /// </summary>
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public BusyIndicator()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var waitText = new FrameworkElementFactory(typeof(TextBlock));
            waitText.SetValue(TextBlock.TextProperty, "Please wait...");
            waitText.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            waitText.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            waitText.SetBinding(VisibilityProperty, new Binding("IsBusy")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            root.AppendChild(waitText);

            Template = new ControlTemplate(typeof(BusyIndicator)) { VisualTree = root };
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var content = ((BusyIndicator)d).Content as UIElement;
            if (content != null)
            {
                content.IsEnabled = !(bool)e.NewValue;
            }
        }
    }
}
