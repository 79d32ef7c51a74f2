/*
 * Code-behind for the welcome page, which only loads its XAML-defined content and adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;


namespace RAMinator
{
    // ##########################################################################
    public partial class PageWelcome : UserControl
    {
        // ######################################################################
        public PageWelcome()
        {
            this.InitializeComponent();
        }

    }
}
