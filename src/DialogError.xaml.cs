/*
 * Shows an exception's message in a window with two buttons, one that opens the trace file and one
 * that closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Controls;


namespace RAMinator
{
    public partial class DialogError : Window
    {
        public DialogError(Exception ex)
        {
            InitializeComponent();
            // Only ex.Message reaches the label, so a null ex throws here.
            this.lblMessageText.Text = ex.Message;
        }
        #region Events
        private void cmdOpenTrace_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor is set and cleared within the handler, also when Process.Start
            // throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The path comes from Trace.GetFileName, and Process.Start opens it with the
                // program associated with that file.
                System.Diagnostics.Process.Start(Trace.GetFileName());
                // Marked handled only if the start did not throw.
                e.Handled = true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
