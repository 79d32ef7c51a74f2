/*
 * Forwards mouse events from the result page's rating images to commands on the main window's view
 * model. Hovering or clicking an image passes that image's Tag to the hover or select command, and
 * leaving the panel runs the leave command with no argument.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace RAMinator
{
    // ##########################################################################
    public partial class PageResult : UserControl
    {
        // ######################################################################
        public PageResult()
        {
            this.InitializeComponent();
        }

        // ======================================================================
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            // The cast assumes the application's main window is a MainWindow; any other window
            // type makes it throw InvalidCastException.
            MainWindow main_window = (MainWindow)Application.Current.MainWindow;

            // CanExecute is always asked with null, while Execute gets the image's Tag, so the
            // command's availability cannot depend on which rating image is hovered.
            if (main_window.ViewModel.RatingHoverCommand.CanExecute(null))
                main_window.ViewModel.RatingHoverCommand.Execute(((Image)sender).Tag);
        }

        // ======================================================================
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow main_window = (MainWindow)Application.Current.MainWindow;

            if (main_window.ViewModel.RatingSelectCommand.CanExecute(null))
                main_window.ViewModel.RatingSelectCommand.Execute(((Image)sender).Tag);
        }

        // ======================================================================
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            MainWindow main_window = (MainWindow)Application.Current.MainWindow;

            if (main_window.ViewModel.RatingAreaLeaveCommand.CanExecute(null))
                main_window.ViewModel.RatingAreaLeaveCommand.Execute(null);
        }

    }
}
