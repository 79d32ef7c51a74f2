/*
 * Code-behind for the main window: exposes the view model, slides from the welcome page to the
 * result page, and runs the language selection popup. SwipePages sets both frames' left-margin
 * animations from the window width and starts the slideRightToLeft storyboard.
 * Storyboard_Completed then collapses the welcome frame. The popup opens on a click or after a
 * hover delay, and closes on Escape, a resize or a window move.
 */
using RAMinator.ViewModel;
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace RAMinator
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public AppViewModel ViewModel
        {
            get
            {
                // A plain cast: it gives null if DataContext is unset and throws
                // InvalidCastException for any other type. App sets an AppViewModel before Show.
                return (AppViewModel)DataContext;
            }
        }

        public void SwipePages()
        {
            ThicknessAnimation[] anims;
            double marginoffset = this.ActualWidth; // overall width of one page (from left to right)

            var storyboard = (Storyboard)this.Resources["slideRightToLeft"];
            var children = storyboard.Children;
            // Cast throws if any child is not a ThicknessAnimation; the first child must animate
            // the welcome page and the second the result page.
            anims = children.Cast<ThicknessAnimation>().ToArray();
            var animWelcome = anims[0];
            var animSummary = anims[1];

            animWelcome.From = new Thickness(0.0, 0.0, 0.0, 0.0);
            // Moves left by twice the width: a width of 800 gives a margin from 0 to -1600, fully
            // out of view.
            animWelcome.To = new Thickness(-marginoffset * 2, 0.0, 0.0, 0.0);

            // Starts 10 past the right edge (810 for a width of 800) and ends at 0.
            animSummary.From = new Thickness(marginoffset + 10, 0.0, 0.0, 0.0);
            animSummary.To = new Thickness(0.0, 0.0, 0.0, 0.0);

            // The start margins are applied directly, so the result frame is already off-screen
            // when it becomes visible.
            framePageWelcome.Margin = animWelcome.From.Value;
            framePageResult.Margin = animSummary.From.Value;
            framePageResult.Visibility = Visibility.Visible;

            storyboard.Begin();
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            framePageWelcome.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Registered with ContentControl as owner type; the wrapper property below reads and
        /// writes it on this window.
        /// </summary>
        public static readonly DependencyProperty SubTitelPropertyProperty = DependencyProperty.Register("SubTitelProperty", typeof(string), typeof(ContentControl), null);
        public string SubTitelProperty
        {
            get { return (string)GetValue(SubTitelPropertyProperty); }
            set { SetValue(SubTitelPropertyProperty, value); }
        }

        private void LanguageMouseEnter(object sender, RoutedEventArgs e)
        {
            // Sicherstellen, dass Menü auch geöffnet bleibt, wenn die Maus kurz gestreift wird
            UIElement target = sender as UIElement;
            // Detaches from MouseLeave while the delayed check runs, so further leave events start
            // no extra tasks; it is attached again after the check.
            target.MouseLeave -= LanguageMouseEnter;

            // The delay runs off the UI thread so the window stays responsive, and the popup is
            // touched only through Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {
                // kurze Verzögerung, bis Menü tatsächlich anfängt zu leuchten
                Thread.Sleep(400);

                // Aufruf ist nicht Thread sicher, InvokeRequired funktioniert aber irgendwie nicht, deshlab Dispatcher ...
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Opens only if the pointer is still over the target after 400 ms, so a brief
                    // pass does not open the menu.
                    if (target.IsMouseOver)
                    {
                        LanguageSelection.IsOpen = true;
                        // Focus goes into the popup so that key presses such as Escape reach
                        // LanguageSelectionKeyDown.
                        butLangDE.Focus();
                    }
                    target.MouseLeave += LanguageMouseEnter;
                }));
            });
        }

        private void LanguageMouseClick(object sender, RoutedEventArgs e)
        {
            LanguageSelection.IsOpen = true;
            butLangDE.Focus();
        }

        private void LanguageSelectionKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Focus returns to the opener button first, so it is not left inside the closed
                // popup.
                cmdSelectLanguage.Focus();
                CloseLanguageSelection(sender, null);
            }
        }

        /// <summary>
        /// Shared close helper that ignores its event arguments, so callers pass null.
        /// </summary>
        private void CloseLanguageSelection(object sender, SizeChangedEventArgs e)
        {
            if (LanguageSelection.IsOpen)
            {
                LanguageSelection.IsOpen = false;
            }
        }

        private void Windows_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CloseLanguageSelection(sender, null);
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            CloseLanguageSelection(sender, null);
        }

        private void LanguageSelection_OnClosed(object sender, EventArgs e)
        {
            if (LanguageSelection.IsOpen)
            {
                LanguageSelection.IsOpen = false;
            }
        }
    }
}
