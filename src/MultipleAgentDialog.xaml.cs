/*
 * Shows a modal list of agents and reports whether the user confirmed a choice. The constructor
 * fills the combo box and preselects the first agent. Show blocks in ShowDialog until a button
 * handler records the result and closes the window.
 */
using Nortel.CCT;
using System.Collections.Generic;
using System.Windows;

namespace CustomDesktop
{
    /// <summary>
    /// Interaction logic for MultipleAgentDialog.xaml
    /// </summary>
    public partial class MultipleAgentDialog : Window
    {
        /// <summary>
        /// Null when the collection was empty and nothing is selected.
        /// </summary>
        public IAgent SelectedAgent { get { return cbAgents.SelectedItem as IAgent; } }

        public enum MultipleAgentDialogResult { OK, CANCEL }

        /// <summary>
        /// Starts as CANCEL, so closing the window without either button reports cancel.
        /// </summary>
        MultipleAgentDialogResult result = MultipleAgentDialogResult.CANCEL;

        public MultipleAgentDialog(ICollection<IAgent> agents)
        {
            InitializeComponent();
            foreach (IAgent agent in agents)
                cbAgents.Items.Add(agent);

            if (cbAgents.Items.Count > 0)
                cbAgents.SelectedIndex = 0;
        }

        public MultipleAgentDialogResult Show()
        {
            ShowDialog();
            return result;
        }

        private void BtnOKClick(object sender, RoutedEventArgs e)
        {
            result = MultipleAgentDialogResult.OK;
            Close();
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            result = MultipleAgentDialogResult.CANCEL;
            Close();
        }
    }
}
