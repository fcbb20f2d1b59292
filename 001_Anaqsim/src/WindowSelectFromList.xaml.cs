/*
 * A modal picker that lists the given names for single or multiple selection. It preselects from
 * starttext, which is split on commas in multiple mode and taken whole in single mode. OK accepts
 * the selection unless it is empty and the caller disallowed that.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Anaqsim
{
    /// <summary>
    /// This utility selects names to delete or change in a list
    /// </summary>
    public partial class WindowSelectFromList : Window
    {
        /// <summary>
        /// When false, OK is refused until at least one item is selected.
        /// </summary>
        private bool AllowNoSelection;

        public WindowSelectFromList(string windowTitle, string starttext, string[] namelist, bool multiSelect, bool allowNoSelection)
        {
            InitializeComponent();
            Title = windowTitle;
            Owner = Application.Current.MainWindow;

            listBoxSelect.ItemsSource = namelist;
            AllowNoSelection = allowNoSelection;

            if (multiSelect)
            {
                listBoxSelect.SelectionMode = SelectionMode.Multiple;
                listBoxSelect.SelectedItems.Clear();
                // A null starttext leaves nothing selected.
                if (starttext != null) foreach (string item in starttext.Split(Constant.Comma, StringSplitOptions.RemoveEmptyEntries)) listBoxSelect.SelectedItems.Add(item);
            }
            else
            {
                listBoxSelect.SelectionMode = SelectionMode.Single;
                if (starttext != null) listBoxSelect.SelectedItem = starttext;
            }
            listBoxSelect.Focus();
        }

        private void buttonAOK_Click(object sender, RoutedEventArgs e)
        {
            // The message is shown and the dialog stays open, with DialogResult left unset.
            if (!AllowNoSelection && listBoxSelect.SelectedItems.Count < 1)
            {
                MessageBox.Show("Must select at least one.", "Selection error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                listBoxSelect.Focus();
                return;
            }
            DialogResult = true;
        }
    }
}
