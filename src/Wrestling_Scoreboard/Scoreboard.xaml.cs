/*
 * Shows the current bout in a resizable window. When registration is false, Window_Loaded starts a
 * one-second timer that counts the number in txtCount down and makes grdBlock visible once it
 * reaches 0. On every size change the font sizes and some widths are recomputed from grdMain's
 * height. Closing the window shuts down the whole application, and the media element replays its
 * video whenever it ends. registration is read only in Window_Loaded, so it has to be set before
 * the window loads.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Wrestling_Scoreboard
{
    /// <summary>
    /// The display window that presents the current bout to the audience.
    /// </summary>
    public partial class Scoreboard : Window
    {
        /// <summary>
        /// True when the copy is registered; otherwise a countdown runs.
        /// </summary>
        public bool registration;

        /// <summary>
        /// Drives the countdown of an unregistered copy.
        /// </summary>
        private DispatcherTimer TimerOneSecond = new DispatcherTimer();

        public Scoreboard()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached for every copy, but ticks only arrive after Start, which is
            // called only for an unregistered copy.
            TimerOneSecond.Tick += new EventHandler(TimerOneSecond_Tick);
            TimerOneSecond.Interval = new TimeSpan(0, 0, 1);

            if (registration)
            {
                txtUnregistered.Visibility = Visibility.Hidden;
                txtCount.Visibility = Visibility.Hidden;
            }
            else
            {
                TimerOneSecond.Start();
            }
        }

        private void TimerOneSecond_Tick(object sender, EventArgs e)
        {
            // This expects txtCount to hold an integer; each tick subtracts one, so "60" becomes
            // "59".
            txtCount.Text = (Convert.ToInt32(txtCount.Text) - 1).ToString();

            // Cover the display once the countdown has run out.
            if (txtCount.Text == "0")
            {
                // Stopping here holds the count at 0; another tick would show -1, and the equality
                // check would then never match again.
                TimerOneSecond.Stop();
                grdBlock.Visibility = Visibility.Visible;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // This ends the whole program, not just this window, including any other windows that
            // are open.
            Application.Current.Shutdown();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetFontSizes();
        }

        /// <summary>
        /// Scales all texts relative to the height of the main grid.
        /// </summary>
        private void SetFontSizes()
        {
            // Each size is a fixed fraction of this height. A height of 570 gives smallSize 30,
            // definitionSize 38, nameSize 47.5 and playerScoreSize 190.
            double height = grdMain.ActualHeight;
            double smallSize = height / 19d;
            double definitionSize = height / 15d;
            double nameSize = height / 12d;
            double teamScoreSize = height / 6d;
            double playerScoreSize = height / 3d;

            txtUpperHead.FontSize = smallSize;

            txtKG.FontSize = definitionSize;
            txtMatchNo.FontSize = definitionSize;
            txtMatchType.FontSize = definitionSize;

            txtTeamA.FontSize = nameSize;
            txtTeamB.FontSize = nameSize;

            txtPeriodLabel.FontSize = smallSize;
            txtPeriod.FontSize = height / 9d;
            // The width is 1.25 times the font size, so a height of 570 gives a font of about 63.3
            // and a width of about 79.2.
            txtPeriod.Width = txtPeriod.FontSize * 1.25d;

            txtTeamScoreA.FontSize = teamScoreSize;
            txtTeamScoreB.FontSize = teamScoreSize;
            // The width is four thirds of the font size, so a height of 570 gives a font of 95 and
            // a width of about 126.7.
            txtTeamScoreA.Width = teamScoreSize * 4d / 3d;
            txtTeamScoreB.Width = teamScoreSize * 4d / 3d;

            txtPlayerA.FontSize = nameSize;
            txtPlayerB.FontSize = nameSize;

            txtPlayerScoreA.FontSize = playerScoreSize;
            txtPlayerScoreB.FontSize = playerScoreSize;
            txtPlayerScoreA.Width = playerScoreSize;
            txtPlayerScoreB.Width = playerScoreSize;

            txtTime.FontSize = height / 4d;

            txtTimeAd.FontSize = smallSize;
            txtTimeAdLabel.FontSize = smallSize;
            txtInjuryLabel.FontSize = smallSize;
            txtInjuryA.FontSize = smallSize;
            txtInjuryB.FontSize = smallSize;

            grdTimeAd.Height = height / 7d;
            grdInjury.Height = height / 7d;
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loops the video shown in the media area.
        /// </summary>
        private void media_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinding to zero before Play restarts the video from its beginning, which keeps it
            // playing in a loop.
            media.Position = TimeSpan.Zero;
            media.Play();
        }
    }
}
