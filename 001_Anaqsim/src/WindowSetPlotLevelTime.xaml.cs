/*
 * A modal dialog that picks the output level and, for transient models, a time step. The lists are
 * filled from Model.It, and on OK the choices are written straight into Window1's static
 * plottedLevel and plottedStrengthIndex.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Anaqsim
{
    /// <summary>
    /// Set which output levels and time steps to show in output windows
    /// </summary>
    public partial class WindowSetPlotLevelTime : Window
    {
        public WindowSetPlotLevelTime(int currentPlotLevel, int currentPlotStrengthIndex)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            for (int i = 1; i <= Model.It.MaximumLevel; i++)
            {
                comboBoxPlotLevel.Items.Add(i);
            }

            // A level outside 1 to MaximumLevel falls back to level 1.
            if (currentPlotLevel <= Model.It.MaximumLevel && currentPlotLevel >= 1) comboBoxPlotLevel.SelectedItem = currentPlotLevel;
            else comboBoxPlotLevel.SelectedItem = 1;

            if (Model.It.Steady)
            {
                comboBoxTimeStep.Visibility = Visibility.Hidden;
                labelTimeStep.Visibility = Visibility.Hidden;
            }
            else
            {
                comboBoxTimeStep.Visibility = Visibility.Visible;
                labelTimeStep.Visibility = Visibility.Visible;
                for (int i = 1; i <= Model.It.MaxSolveTimeStep + 1; i++)
                {
                    comboBoxTimeStep.Items.Add(Model.It.PeriodAndStepandTime[i]);
                }
                // Clamps the requested index to the last solved step. The index is zero-based,
                // with item k taken from PeriodAndStepandTime[k + 1].
                comboBoxTimeStep.SelectedIndex = Math.Min(currentPlotStrengthIndex, comboBoxTimeStep.Items.Count - 1);
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // With no level selected, level 1 is used.
            if (comboBoxPlotLevel.SelectedItem == null) Window1.plottedLevel = 1;
            else Window1.plottedLevel = (int)comboBoxPlotLevel.SelectedItem;
            // Steady models, and transient ones with no step chosen, use strength index 0.
            if (Model.It.Steady || comboBoxTimeStep.SelectedItem == null) Window1.plottedStrengthIndex = 0;
            else Window1.plottedStrengthIndex = comboBoxTimeStep.SelectedIndex;
            Close();
        }
    }
}
