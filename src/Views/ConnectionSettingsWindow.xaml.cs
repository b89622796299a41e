/*
 * Edits the stored connection profiles: add, change and remove rows; Save writes them through
 * ConnectionSettings.Save and closes with DialogResult true, Cancel closes with false.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SelviRex.Models;

namespace SelviRex.Views
{
    public partial class ConnectionSettingsWindow : Window
    {
        /// <summary>
        /// Copies the stored rows into an observable collection that the grid edits in place.
        /// Adding and removing rows changes only this collection until Save passes the grid's items
        /// to ConnectionSettings.Save.
        /// </summary>
        private readonly ObservableCollection<ConnectionSettingsData> rows;

        public ConnectionSettingsWindow()
        {
            InitializeComponent();
            rows = new ObservableCollection<ConnectionSettingsData>(new ConnectionSettings().GetRows());
            dgConnections.ItemsSource = rows;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var row = new ConnectionSettingsData("", "", "");
            rows.Add(row);
            dgConnections.SelectedItem = row;
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected the cast gives null, and removing null finds nothing and
            // changes nothing.
            rows.Remove(dgConnections.SelectedItem as ConnectionSettingsData);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Commits the row still being edited, so a value that was typed but not yet confirmed
            // is included in what Save writes.
            dgConnections.CommitEdit(DataGridEditingUnit.Row, true);
            new ConnectionSettings().Save(dgConnections.Items);
            DialogResult = true;
        }
    }
}
