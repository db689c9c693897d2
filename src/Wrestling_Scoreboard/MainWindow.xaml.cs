/*
 * Runs the operator console of a match scoreboard. A 100 ms periodic timer counts the main clock
 * down and moves a net-time display up or down. One-second dispatcher timers run two injury
 * clocks. Each change is copied onto every open Scoreboard window by looping over
 * Application.Current.Windows. Settings are kept in an INI file and lookup lists in a SQLite file,
 * both under the common application data folder, so Window_Loaded creates that folder before it
 * reads any settings. A licence check turns the Windows product ID into a six-digit number and
 * compares it with a stored key, and an optional HttpListener turns PIN-prefixed request URLs into
 * the same clock and score calls that the keyboard shortcuts use.
 */
using Ini;
using Microsoft.Win32;
using Multimedia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using WinForm = System.Windows.Forms;
using WpfApp = System.Windows.Application;

namespace Wrestling_Scoreboard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// State of the Scoreboard window as btnNext sees it: 0 means none has been opened, 1 means
        /// a small 300 by 300 topmost window, 2 means maximized and borderless. BtnNext_Click moves
        /// from 0 to 1, then toggles between 1 and 2.
        /// </summary>
        int scoreboardStatus = 0;
        /// <summary>
        /// Holds the main clock value. Only its time of day matters: "2:00" parses to 00:02:00 on
        /// the current date. Timer_Tick subtracts 100 ms from it on each tick and rebuilds txtTime
        /// from it, so the text is an output and not the source of truth while the clock runs.
        /// </summary>
        DateTime lastMainTime;
        /// <summary>
        /// Holds the net-time value. It starts at 0:00, and Timer_Tick adds or removes 100 ms per
        /// tick depending on timerAdActive and on which side's brush txtTimeAd.Foreground holds.
        /// </summary>
        DateTime lastAdTime;

        /// <summary>
        /// One dialog is shared by both side colour buttons, so the colour picked last for one side
        /// is preselected when the other side's button opens it.
        /// </summary>
        WinForm.ColorDialog ColorDialog = new WinForm.ColorDialog();

        /// <summary>
        /// True while the main clock is shown as seconds and tenths ("ss.f"). BtnSetTime_Click sets
        /// it when the minutes are 0, and TxtTime_TextChanged sets it when the display reaches
        /// 0:59. Period changes, resets, new game and the automatic timeout clear it.
        /// </summary>
        bool timerSensitive = false;
        /// <summary>
        /// Periodic multimedia timer behind both the main clock and the net-time display. Start and
        /// stop of the match clock all go through it, so the net time only moves while the main
        /// clock runs.
        /// </summary>
        Timer mmTimer;

        /// <summary>
        /// Side the net time is credited to: 0 means none and the display stays idle, 1 means side
        /// A, 2 means side B. BtnTimeAdA_Click and BtnTimeAdB_Click set it, and the net-time reset
        /// and new game clear it.
        /// </summary>
        int timerAdActive = 0;

        /// <summary>
        /// The invariant culture keeps ParseExact and ToString on the clock formats independent of
        /// regional settings, so the separator in "ss.f" is always a dot.
        /// </summary>
        CultureInfo provider = CultureInfo.InvariantCulture;
        /// <summary>
        /// Seconds and tenths for the last minute. For example, 00:00:05.3 prints as "05.3", and
        /// Timer_Tick treats "00.0" as time up in this mode.
        /// </summary>
        String formatShortSecOnly = "ss.f";
        /// <summary>
        /// Minutes without a leading zero, then two-digit seconds. For example, 00:02:05 prints
        /// "2:05" and 00:00:59.9 prints "0:59". Tenths are truncated, so "0:00" appears as soon as
        /// less than one second remains.
        /// </summary>
        String formatShort = "m:ss";

        /// <summary>
        /// Period length as "m:ss" text. It is loaded back into the main clock by period changes,
        /// timer reset and new game, and rebuilt by GetSettings and
        /// CboxResetTimeMin_SelectionChanged.
        /// </summary>
        String resetTime;
        /// <summary>
        /// Injury clock length as "m:ss" text. It is copied into both injury displays by their
        /// reset buttons, by new game and whenever the injury minutes combo changes.
        /// </summary>
        String injuryTime;
        /// <summary>
        /// Length of the automatic timeout. Timer_Tick loads it into the main clock when a
        /// seconds-mode period ends and chkAutoTimeout is checked.
        /// </summary>
        String timeout;
        /// <summary>
        /// Constants used by the activation arithmetic in GetRegistrationCode, CheckRegistration
        /// and BtnActivationCodeEnter_Click. Changing any of them changes which registration codes
        /// are shown and which activation keys match.
        /// </summary>
        int activationKey1 = 87319;
        int activationKey2 = 49183;
        int activationKey3 = 3472847;
        /// <summary>
        /// Text placed before the number in the registration code shown to the user. Entered and
        /// stored keys have a prefix of the same length cut off before decoding.
        /// </summary>
        String activationKey4 = "W360";

        /// <summary>
        /// Stays false while Window_Loaded fills combo boxes and check boxes from the INI file. The
        /// settings handlers test it so that these startup assignments are not written straight
        /// back as if the user had changed them.
        /// </summary>
        bool windowLoaded = false;
        /// <summary>
        /// Set only by CheckRegistration when the stored key matches this machine. It decides the
        /// trial block at load, is handed to each new Scoreboard window and controls the upload
        /// time limit.
        /// </summary>
        bool registration = false;

        /// <summary>
        /// Wrong activation attempts left. Each mismatch decrements it, and the app shuts down when
        /// it hits 0, so the fourth wrong code ends the session. Input that throws before the
        /// comparison, such as a code that is too short or not numeric, does not use up an attempt.
        /// </summary>
        int loginEntry = 4;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets up timers, the database, combo contents and saved settings in a fixed order. It
        /// then checks for a newer version, the administrator role and the licence, and finally
        /// applies the trial launch counter.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region timer
            // With Period 100 and Resolution 0, Timer_Tick runs every tenth of a second, matching
            // the 100 ms steps it applies to lastMainTime and lastAdTime.
            mmTimer = new Timer();
            mmTimer.Mode = TimerMode.Periodic;
            mmTimer.Period = 100;
            mmTimer.Resolution = 0;
            // Timer_Tick writes to WPF controls, which belong to the window's dispatcher thread.
            // The adapter wraps this window's Dispatcher as the synchronizing object so ticks are
            // handed to that thread.
            mmTimer.SynchronizingObject = new DispatcherWinFormsCompatAdapter(this.Dispatcher);
            mmTimer.Tick += Timer_Tick;
            // The trial countdown and both injury clocks step in whole seconds, so their intervals
            // are one second and each tick removes exactly one second of display.
            timerControlBlock.Tick += timerControlBlock_Tick;
            timerControlBlock.Interval = new TimeSpan(0, 0, 1);
            timerInjuryA.Tick += timerInjuryA_Tick;
            timerInjuryA.Interval = new TimeSpan(0, 0, 1);
            timerInjuryB.Tick += timerInjuryB_Tick;
            timerInjuryB.Interval = new TimeSpan(0, 0, 1);
            timer7_webServiceReg.Tick += timer7_webServiceReg_Tick;
            // The upload timer fires every 5 seconds, so the 60-tick limit applied to unregistered
            // copies in timer7_webServiceReg_Tick equals 5 minutes of uploading.
            timer7_webServiceReg.Interval = new TimeSpan(0, 0, 5);
            #endregion

            // Shows the full four-part assembly version. The same string is compared with the
            // downloaded version and with the INI key "Sets/version".
            txtVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            tabAbout.Focus(); // Mousewheel scrolls tabs not comboboxes

            // DBConfig must run first because it creates the common data folder that holds the INI
            // file used by GetSettings. FillTimeCBoxes must add the combo items before GetSettings
            // selects them by text.
            DBConfig();
            FillTimeCBoxes();

            GetSettings();
            // Net time starts at midnight of the current date, the zero that Timer_Tick and the
            // resets use.
            lastAdTime = DateTime.ParseExact("0:00", formatShort, provider);

            // From here on, the settings handlers treat combo and check box changes as user edits
            // and persist them.
            windowLoaded = true;

            #region check product version
            // Downloads a small XML document and compares its "version" element with the running
            // version. Any failure, such as no network, a missing element or a document with a DTD
            // (prohibited by the reader settings), lands in the catch and blanks the notice.
            try
            {
                XmlDocument doc = new XmlDocument();
                using (XmlReader reader = XmlReader.Create("http://www.evvidex.com/versionwrestling.xml", new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                {
                    doc.Load(reader);
                }
                XmlNodeList node = doc.GetElementsByTagName("version");
                XmlNodeList nodeMessage = doc.GetElementsByTagName("message");

                // Any difference counts, newer or older, because the comparison is a plain string
                // inequality on the full version text.
                if (Assembly.GetExecutingAssembly().GetName().Version.ToString() != node[0].InnerText)
                {
                    txtAppUpdate.Foreground = Brushes.Red;
                    txtAppUpdate.Text = "New version is available. Please download and install. Activation code will be the same";
                }
            }
            catch { txtAppUpdate.Text = ""; }
            #endregion

            // For an administrator, grdActivation is hidden. Otherwise it stays as the markup
            // declares it, and BtnActivateGetAdmin_Click can relaunch the app elevated.
            WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            bool isAdmin = pricipal.IsInRole(WindowsBuiltInRole.Administrator);
            if (isAdmin)
            {
                grdActivation.Visibility = Visibility.Hidden;
            }

            // GetRegistrationCode only fills the displayed code. CheckRegistration sets
            // registration, which the trial branch below depends on, so it must run before that
            // branch.
            GetRegistrationCode();
            CheckRegistration();

            // btnNext is enabled only after the licence check has run, so the first Scoreboard
            // window always receives the final registration value.
            btnNext.IsEnabled = true;

            // Trial launch counter. Each unregistered launch adds one to "Dynamics/r", and from 5
            // upward the block overlay and its countdown start. For example, a stored 4 becomes 5
            // and blocks. timerControlBlock_Tick writes 0 when its countdown ends, so the next
            // four launches run unblocked. A stored value that Convert.ToInt32 rejects lands in
            // the catch, which writes 1.
            if (!registration)
            { //trial version
                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                try
                {
                    int count = Convert.ToInt32(ini.IniReadValue("Dynamics", "r"));
                    count++;
                    ini.IniWriteValue("Dynamics", "r", count.ToString());

                    if (count >= 5)
                    {
                        grdBlock.Visibility = Visibility.Visible;
                        timerControlBlock.Start();
                    }
                }
                catch { ini.IniWriteValue("Dynamics", "r", "1"); }
            }
            else
            { //loaded registered logo
                // Registered copies skip the counter entirely and only show the registered marker.
                grdRegisteredVersion.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Turns the machine's product ID into the displayed registration code. It keeps only the
        /// digits, drops leading zeros and keeps the first six. For example,
        /// "00330-80000-00000-AA123" gives "003308000000000123", then "3308000000000123", then
        /// "330800". That number is transformed with activationKey3 and prefixed with
        /// activationKey4. Any failure only shows the Code-102 message.
        /// </summary>
        private void GetRegistrationCode()
        {
            string strDiskDriveID = "";
            int registrationCodeNumber = 0;
            try
            {
                RegistryKey hklm = null;
                // Opening the view that matches the OS stops a 32-bit process from being
                // redirected to the 32-bit registry view on 64-bit Windows. All callers therefore
                // read the same ProductId.
                if (Environment.Is64BitOperatingSystem)
                {
                    hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                }
                RegistryKey win = hklm.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");


                // A missing key or value makes GetValue or ToString throw, and the catch shows the
                // Code-102 message instead of a code.
                string qwerty = win.GetValue("ProductId").ToString();

                // Removes dashes and letters so that only the numeric part of the product ID feeds
                // the arithmetic.
                for (int i = 0; i < qwerty.Length; i++)
                {
                    if (Char.IsNumber(qwerty[i]))
                    {
                        strDiskDriveID += qwerty[i].ToString();
                    }
                }

                // Trims leading zeros so that Convert.ToInt32 of the six-digit slice keeps six
                // significant digits. An all-zero string is left unchanged because the loop never
                // finds a non-zero digit.
                for (int i = 0; i < strDiskDriveID.Length; i++)
                {
                    if (strDiskDriveID.Substring(i, 1) != "0")
                    {
                        strDiskDriveID = strDiskDriveID.Substring(i, strDiskDriveID.Length - i);
                        break;
                    }
                }
                // Throws when fewer than six digits remain, which ends in the catch.
                // CheckRegistration and BtnActivationCodeEnter_Click repeat this exact slicing and
                // must stay in step with it.
                strDiskDriveID = strDiskDriveID.Substring(0, 6);

                registrationCodeNumber = Convert.ToInt32(strDiskDriveID);
                // The input has at most six digits, so the result stays below about 16.9 million
                // and fits in an int. CheckRegistration compares keys against the untransformed
                // six-digit number, not against this value.
                registrationCodeNumber = (registrationCodeNumber + activationKey3) * 3 + activationKey3;


                strDiskDriveID = activationKey4 + registrationCodeNumber.ToString();

                lblRegistrationCode.Text = strDiskDriveID;
            }
            catch
            {
                MessageBox.Show("Code-102: An error occured while accessing WinRegistry.\nCheck administrative privileges =>\n(for the first time, close app, right click exe file\nand select Run as administrator; then, enter code again)");
            }
            strDiskDriveID = "";
        }

        /// <summary>
        /// Recomputes the same six-digit machine number as GetRegistrationCode. It then reads the
        /// saved key, cuts off the prefix, decodes the rest with activationKey1 and compares. Any
        /// exception, such as no saved key, a non-numeric key or a short product ID, is swallowed
        /// and leaves registration false.
        /// </summary>
        private void CheckRegistration()
        {
            string strDiskDriveID = "";
            try
            {
                RegistryKey hklm = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                }
                RegistryKey win = hklm.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");

                string qwerty = win.GetValue("ProductId").ToString();

                for (int i = 0; i < qwerty.Length; i++)
                {
                    if (Char.IsNumber(qwerty[i]))
                    {
                        strDiskDriveID += qwerty[i].ToString();
                    }
                }

                for (int i = 0; i < strDiskDriveID.Length; i++)
                {
                    if (strDiskDriveID.Substring(i, 1) != "0")
                    {
                        strDiskDriveID = strDiskDriveID.Substring(i, strDiskDriveID.Length - i);
                        break;
                    }
                }
                // Must match the slicing in GetRegistrationCode and BtnActivationCodeEnter_Click,
                // or a key accepted at entry will not be recognised here.
                strDiskDriveID = strDiskDriveID.Substring(0, 6);

                int registrationCodeNumber = Convert.ToInt32(strDiskDriveID);

                Microsoft.Win32.RegistryKey hklm2 = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    hklm2 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    hklm2 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                }
                // Same subkey string that BtnActivationCodeEnter_Click writes with CreateSubKey.
                // The two literals must stay identical for a saved key to be found.
                RegistryKey key = hklm2.OpenSubKey("SOFTWARE\\\\Evvidex\\\\Wrestling");

                // OpenSubKey returns null when the subkey does not exist yet, so on a
                // never-activated machine this line throws and the silent catch leaves the copy
                // unregistered.
                string activationKeyCode = key.GetValue("Key").ToString();

                // Drops the first four characters whatever they are, then converts the rest. For
                // example, a 4-character prefix followed by "1234567" leaves "1234567". A key of
                // fewer than four characters makes Substring throw.
                int activationKeyNumber = activationKeyCode.Length - 4;
                activationKeyCode = activationKeyCode.Substring(4, activationKeyNumber);
                int decodeActivationKey = Convert.ToInt32(activationKeyCode);
                // Integer division truncates, so an odd difference rounds toward zero before the
                // final subtraction.
                decodeActivationKey = ((decodeActivationKey - activationKey1) / 2) - activationKey1;
                if (registrationCodeNumber == decodeActivationKey)
                {
                    registration = true;
                }
            }
            catch
            {

            }
            strDiskDriveID = "";
        }

        /// <summary>
        /// Applies stored settings to the controls, then derives resetTime, injuryTime and timeout
        /// from the selected combo values. Each derived value falls back to a built-in default when
        /// the combos hold no usable selection. Runs once from Window_Loaded before windowLoaded is
        /// set, so the handlers that fire here do not write back.
        /// </summary>
        private void GetSettings()
        {
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Settings", "settings", "true");

            // Each value is applied only when non-empty, so missing keys keep the defaults set by
            // FillTimeCBoxes. Setting Text on these combos is relied on to select the matching
            // item, which the SelectedValue reads below need.
            if (ini.IniReadValue("ResetTime", "min") != "") cboxResetTimeMin.Text = ini.IniReadValue("ResetTime", "min");
            if (ini.IniReadValue("ResetTime", "sec") != "") cboxResetTimeSec.Text = ini.IniReadValue("ResetTime", "sec");
            if (ini.IniReadValue("InjuryTime", "min") != "") cboxInjuryTimeMin.Text = ini.IniReadValue("InjuryTime", "min");
            if (ini.IniReadValue("InjuryTime", "sec") != "") cboxInjuryTimeSec.Text = ini.IniReadValue("InjuryTime", "sec");

            if (ini.IniReadValue("Timeout", "min") != "") cboxTimeoutMin.Text = ini.IniReadValue("Timeout", "min");
            if (ini.IniReadValue("Timeout", "sec") != "") cboxTimeoutSec.Text = ini.IniReadValue("Timeout", "sec");
            if (ini.IniReadValue("UpperText", "text") != "") txtTextField.Text = ini.IniReadValue("UpperText", "text");

            if (ini.IniReadValue("Sound", "buzzer") != "") txtBuzzerPath.Text = ini.IniReadValue("Sound", "buzzer");
            if (ini.IniReadValue("Sound", "buzzerPeriod") != "") txtBuzzerPeriodPath.Text = ini.IniReadValue("Sound", "buzzerPeriod");


            // The stored flag is inverted: ChkStopTimerWhenInjury_Unchecked writes "true", and
            // here "true" unchecks the box, so an absent key leaves the markup's initial state.
            if (ini.IniReadValue("Injury", "stopTimer") == "true") chkStopTimerWhenInjury.IsChecked = false;
            if (ini.IniReadValue("Timeout", "autoTimeout") == "true") chkAutoTimeout.IsChecked = true;

            if (ini.IniReadValue("Labels", "period") != "") txtLabelPeriod.Text = ini.IniReadValue("Labels", "period");
            if (ini.IniReadValue("Labels", "timeAd") != "") txtLabelTimeAd.Text = ini.IniReadValue("Labels", "timeAd");
            if (ini.IniReadValue("Labels", "injury") != "") txtLabelInjury.Text = ini.IniReadValue("Labels", "injury");



            if (ini.IniReadValue("Media", "selectedMedia") != "") txtSelectedMedia.Text = ini.IniReadValue("Media", "selectedMedia");


            // Shows the what's-new panel once per version. btnNewVersion_Click stores the current
            // version, which hides it on later launches.
            if (ini.IniReadValue("Sets", "version") != Assembly.GetExecutingAssembly().GetName().Version.ToString()) grdNewVersion.Visibility = Visibility.Visible;

            // Restores which panel, net time or injury, the operator last showed first.
            // BtnTimeAd_Click and BtnInjury_Click persist this choice.
            if (ini.IniReadValue("InjuryTime", "first") == "true")
            {
                btnTimeAd.Background = Brushes.White;
                btnInjury.Background = Brushes.LimeGreen;
                grdTimeAd.Visibility = Visibility.Collapsed;
                grdInjury.Visibility = Visibility.Visible;
            }

            
            // Builds "m:ss" with two-digit seconds. For example, minutes "2" and seconds "5" give
            // "2:05". ParseExact rejects a bad combination. If a stored value matched no combo
            // item, SelectedValue is null and ToString throws. Either way the catch falls back to
            // 2:00.
            try
            { 
                String strTemp = cboxResetTimeSec.SelectedValue.ToString();
                if (cboxResetTimeSec.SelectedValue.ToString().Length == 1) strTemp = "0" + cboxResetTimeSec.SelectedValue.ToString();
                resetTime = cboxResetTimeMin.SelectedValue.ToString()+":"+ strTemp;
                lastMainTime = DateTime.ParseExact(resetTime, formatShort, provider);
                txtTime.Text = resetTime; 
            }
            catch
            {
                txtTime.Text = "2:00";
                lastMainTime = DateTime.ParseExact(txtTime.Text, formatShort, provider);
                resetTime = txtTime.Text;
            }

            try
            {
                // The parse result is discarded. The call only validates the text, so a bad value
                // jumps to the 2:00 fallback before the displays are changed.
                String strTemp = cboxInjuryTimeSec.SelectedValue.ToString();
                if (cboxInjuryTimeSec.SelectedValue.ToString().Length == 1) strTemp = "0" + cboxInjuryTimeSec.SelectedValue.ToString();
                DateTime.ParseExact(cboxInjuryTimeMin.SelectedValue.ToString() + ":" + strTemp, formatShort, provider);
                txtInjuryA.Text = txtInjuryB.Text = injuryTime = cboxInjuryTimeMin.SelectedValue.ToString() + ":" + strTemp;
            } 
            catch
            {
                txtInjuryA.Text = txtInjuryB.Text = injuryTime = "2:00";
            }

            // Same validation as above. An invalid or missing selection gives a one-minute
            // timeout.
            try
            {
                String strTemp = cboxTimeoutSec.SelectedValue.ToString();
                if (cboxTimeoutSec.SelectedValue.ToString().Length == 1) strTemp = "0" + cboxTimeoutSec.SelectedValue.ToString();
                DateTime.ParseExact(cboxTimeoutMin.SelectedValue.ToString() + ":" + strTemp, formatShort, provider);
                timeout = cboxTimeoutMin.SelectedValue.ToString() + ":" + strTemp;
            }
            catch { timeout = "1:00"; }

            // OnLoad reads the whole file during EndInit so the file is not held open afterwards.
            // IgnoreImageCache makes a re-selected path be read fresh. A missing or unreadable
            // file is ignored and leaves no background.
            if (ini.IniReadValue("Media", "backgroundImage") != "")
            {
                String path = ini.IniReadValue("Media", "backgroundImage");
                try
                {
                    Uri fileUri = new Uri(path, UriKind.Absolute);
                    BitmapImage bImg = new BitmapImage();
                    bImg.BeginInit();
                    bImg.CacheOption = BitmapCacheOption.OnLoad;
                    bImg.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bImg.UriSource = fileUri;
                    bImg.EndInit();
                    imgBack.Source = bImg;
                }
                catch
                {

                }
            }
            
        }

        /// <summary>
        /// One-second countdown for the trial block overlay. Each tick lowers the number in
        /// txtCount, whose starting value comes from the markup.
        /// </summary>
        DispatcherTimer timerControlBlock = new DispatcherTimer();
        private void timerControlBlock_Tick(object sender, EventArgs e)
        {
            // Works on the displayed text directly, so txtCount must hold an integer or
            // Convert.ToInt32 throws inside the tick.
            txtCount.Text = (Convert.ToInt32(txtCount.Text) - 1).ToString();
            if (txtCount.Text == "0")
            {
                // At zero the timer stops and the overlay hides, so the trial copy becomes usable
                // for the rest of the session.
                timerControlBlock.Stop();
                grdBlock.Visibility = Visibility.Hidden;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                // Resets the launch counter so the block appears again only after the counter
                // climbs back to 5.
                ini.IniWriteValue("Dynamics", "r", "0");
            }
        }

        /// <summary>
        /// Runs every 100 ms while the match clock runs. It moves the main clock down and renders
        /// it in the current format, handles the two end-of-time texts, then steps the net time for
        /// the active side. The end checks compare rendered text, so they depend on formatShort,
        /// formatShortSecOnly and the invariant culture.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Rendering from the decremented DateTime instead of parsing txtTime keeps tenths that
            // the "m:ss" display hides.
            lastMainTime = lastMainTime.AddMilliseconds(-100);


            // timerSensitive switches the display to tenths. For example, 00:00:42.7 shows as
            // "42.7" when true and as "0:42" when false.
            if (timerSensitive)
                txtTime.Text = lastMainTime.ToString(formatShortSecOnly, provider);
            else
                txtTime.Text = lastMainTime.ToString(formatShort, provider);

            // End of a seconds-mode run, usually a period. The clock stops and the end sound
            // plays. With auto timeout checked, the timeout length is loaded and started straight
            // away on the same timer.
            if (txtTime.Text == "00.0")
            {
                mmTimer.Stop();
                PlayEndOfPeriodSound();
                if (chkAutoTimeout.IsChecked == true)
                {
                    // The yellow background marks a running timeout. It stops TxtTime_TextChanged
                    // from switching to tenths at 0:59, and it is cleared when the timeout reaches
                    // "0:00".
                    txtTime.Text = timeout;
                    timerSensitive = false;
                    lastMainTime = DateTime.ParseExact(txtTime.Text, formatShort, provider);
                    txtTime.Background = Brushes.Yellow;
                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window.GetType() == typeof(Scoreboard))
                        {
                            (window as Scoreboard).txtTime.Background = Brushes.Yellow;
                            (window as Scoreboard).txtTime.Foreground = Brushes.Black;
                        }
                    }
                    // StartTimer refuses a timeout of "0:00", so a zero-length timeout leaves the
                    // clock stopped.
                    StartTimer();
                }
            }

            // Minutes-mode end, reached when less than one second remains, for example at
            // 00:00:00.9. This covers timeouts, since they run in minutes mode. The clock stops,
            // the sound plays and the timeout colouring is removed on the console and on each
            // Scoreboard.
            if (txtTime.Text == "0:00")
            {
                mmTimer.Stop();
                PlayEndOfPeriodSound();
                txtTime.Background = Brushes.Transparent;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).txtTime.Background = Brushes.Transparent;
                        (window as Scoreboard).txtTime.Foreground = Brushes.White;
                    }
                }
            }


            // Net-time state lives in txtTimeAd.Foreground: Yellow means idle at zero, and the
            // side A or side B brush means that side is ahead. Comparisons are by brush reference,
            // so the state only holds while the foreground is the very object in grdColorA or
            // grdColorB.Background. Here an idle display adopts the active side's brush.
            if ((txtTimeAd.Foreground == Brushes.Yellow) && (timerAdActive != 0))
            {

                if (timerAdActive == 1)
                    txtTimeAd.Foreground = grdColorA.Background;
                else
                    txtTimeAd.Foreground = grdColorB.Background;


            }

            // Time counts up while the side credited with the lead also has control. For example,
            // with A active and the display in A's brush, 0:10 becomes 0:10.1 after one tick.
            if ((txtTimeAd.Foreground == grdColorA.Background) && (timerAdActive == 1))
            {
                lastAdTime = lastAdTime.AddMilliseconds(100);
                txtTimeAd.Text = lastAdTime.ToString(formatShort, provider);
            }
            if ((txtTimeAd.Foreground == grdColorB.Background) && (timerAdActive == 2))
            {
                lastAdTime = lastAdTime.AddMilliseconds(100);
                txtTimeAd.Text = lastAdTime.ToString(formatShort, provider);
            }

            // Reaching the "0:00" text, which happens once under a second remains, returns the
            // display to idle. On the next tick it adopts the active side's brush and counts up
            // again from the leftover tenths.
            if (txtTimeAd.Text == "0:00")
            {
                txtTimeAd.Foreground = Brushes.Yellow;
            }

            // Time counts down while the other side has control. For example, the display in A's
            // brush with B active goes 0:10, 0:09.9, and so on, until it reaches zero and
            // ownership can switch.
            if ((txtTimeAd.Foreground == grdColorA.Background) && (timerAdActive == 2))
            {
                lastAdTime = lastAdTime.AddMilliseconds(-100);
                txtTimeAd.Text = lastAdTime.ToString(formatShort, provider);
            }
            if ((txtTimeAd.Foreground == grdColorB.Background) && (timerAdActive == 1))
            {
                lastAdTime = lastAdTime.AddMilliseconds(-100);
                txtTimeAd.Text = lastAdTime.ToString(formatShort, provider);
            }

        }

        /// <summary>
        /// Injury clock for side A, started by BtnInjuryStartA_Click and ticking once per second.
        /// </summary>
        DispatcherTimer timerInjuryA = new DispatcherTimer();
        private void timerInjuryA_Tick(object sender, EventArgs e)
        {
            // Re-parses the displayed text each second, so resets and combo changes take effect
            // while it runs. For example, "2:00" becomes "1:59". It stops itself at "0:00".
            txtInjuryA.Text = DateTime.ParseExact(txtInjuryA.Text, formatShort, provider).AddSeconds(-1).ToString(formatShort, provider);
            if (txtInjuryA.Text == "0:00") timerInjuryA.Stop();
        }

        /// <summary>
        /// Injury clock for side B, mirroring side A against txtInjuryB.
        /// </summary>
        DispatcherTimer timerInjuryB = new DispatcherTimer();
        private void timerInjuryB_Tick(object sender, EventArgs e)
        {
            txtInjuryB.Text = DateTime.ParseExact(txtInjuryB.Text, formatShort, provider).AddSeconds(-1).ToString(formatShort, provider);
            if (txtInjuryB.Text == "0:00") timerInjuryB.Stop();
        }

        /// <summary>
        /// Closing the console ends the whole application, which also closes any open Scoreboard
        /// windows.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WpfApp.Current.Shutdown();
        }

        /// <summary>
        /// Minute combos offer 0 to 9 and second combos 0 to 59. The reset and injury minute combos
        /// skip 0, so a period or injury time is at least one minute, while set time, net time and
        /// timeout can start at zero minutes.
        /// </summary>
        private void FillTimeCBoxes()
        {
            for (int i = 0; i < 10; i++)
            {
                cboxTimeMin.Items.Add(i.ToString());
                cboxTimeAdMin.Items.Add(i.ToString());
                cboxTimeoutMin.Items.Add(i.ToString());
                if (i != 0)
                {
                    cboxResetTimeMin.Items.Add(i.ToString());
                    cboxInjuryTimeMin.Items.Add(i.ToString());
                }
            }

            for (int i = 0; i < 60; i++)
            {
                cboxTimeSec.Items.Add(i.ToString());
                cboxTimeAdSec.Items.Add(i.ToString());
                cboxResetTimeSec.Items.Add(i.ToString());
                cboxInjuryTimeSec.Items.Add(i.ToString());
                cboxTimeoutSec.Items.Add(i.ToString());
            }

            // Defaults are 2:00 for the period, 2:00 for injury and 1:00 for the timeout.
            // GetSettings may overwrite them with stored values.
            cboxResetTimeMin.Text = "2";
            cboxResetTimeSec.Text = "0";
            cboxInjuryTimeMin.Text = "2";
            cboxInjuryTimeSec.Text = "0";

            cboxTimeoutMin.Text = "1";
            cboxTimeoutSec.Text = "0";
        }

        /// <summary>
        /// Creates the common data folder and, on first run only, writes the database bundled as a
        /// resource. Existing list data is never overwritten. Windows accepts either path
        /// separator, so the "/" and "\" paths name the same folder.
        /// </summary>
        private void DBConfig()
        {
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"/Wrestling Scoreboard"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"/Wrestling Scoreboard");
            }
            if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\db.db"))
            {
                File.WriteAllBytes(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"/Wrestling Scoreboard/db.db", Wrestling_Scoreboard.Properties.Resources.db);
            }

            GetDB();
            
        }

        /// <summary>
        /// Reloads the five lookup tables and binds each one to its management list and to its
        /// picker combos. Add and delete handlers call it again to refresh. Any failure is
        /// swallowed and leaves the previous bindings in place.
        /// </summary>
        private void GetDB()
        {
            try
            {
                string cs = @"data source=" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\db.db;";

                using (SQLiteConnection conn = new SQLiteConnection(cs))
                {

                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    conn.Open();

                    // Rows are sorted by their text column so lists and combos show entries
                    // alphabetically.
                    cmd.CommandText = "SELECT * FROM [match_detail] ORDER BY Field ASC";
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds, "match_detail");

                    // Lists use ID as SelectedValue so delete handlers can remove the exact row.
                    // Combos use Field so the selection handlers can copy the text straight into
                    // the scoreboard fields.
                    listMatchDetail.SelectedValuePath = "ID";
                    listMatchDetail.DisplayMemberPath = "Field";
                    listMatchDetail.ItemsSource = ds.Tables["match_detail"].AsDataView();
                    cboxMatchDetail.SelectedValuePath = "Field";
                    cboxMatchDetail.DisplayMemberPath = "Field";
                    cboxMatchDetail.ItemsSource = ds.Tables["match_detail"].AsDataView();


                    cmd.CommandText = "SELECT * FROM [match_no] ORDER BY Field ASC";
                    adapter = new SQLiteDataAdapter(cmd);
                    ds = new DataSet();
                    adapter.Fill(ds, "match_no");

                    listMatchNo.SelectedValuePath = "ID";
                    listMatchNo.DisplayMemberPath = "Field";
                    listMatchNo.ItemsSource = ds.Tables["match_no"].AsDataView();
                    cboxMatchNo.SelectedValuePath = "Field";
                    cboxMatchNo.DisplayMemberPath = "Field";
                    cboxMatchNo.ItemsSource = ds.Tables["match_no"].AsDataView();


                    cmd.CommandText = "SELECT * FROM [match_type] ORDER BY Field ASC";
                    adapter = new SQLiteDataAdapter(cmd);
                    ds = new DataSet();
                    adapter.Fill(ds, "match_type");

                    listMatchType.SelectedValuePath = "ID";
                    listMatchType.DisplayMemberPath = "Field";
                    listMatchType.ItemsSource = ds.Tables["match_type"].AsDataView();
                    cboxMatchType.SelectedValuePath = "Field";
                    cboxMatchType.DisplayMemberPath = "Field";
                    cboxMatchType.ItemsSource = ds.Tables["match_type"].AsDataView();

                    // Both team pickers are bound to the same table so either side can choose any
                    // team. Players below work the same way.
                    cmd.CommandText = "SELECT * FROM [team] ORDER BY Field ASC";
                    adapter = new SQLiteDataAdapter(cmd);
                    ds = new DataSet();
                    adapter.Fill(ds, "team");

                    listTeams.SelectedValuePath = "ID";
                    listTeams.DisplayMemberPath = "Field";
                    listTeams.ItemsSource = ds.Tables["team"].AsDataView();
                    cboxTeamA.SelectedValuePath = "Field";
                    cboxTeamA.DisplayMemberPath = "Field";
                    cboxTeamA.ItemsSource = ds.Tables["team"].AsDataView();
                    cboxTeamB.SelectedValuePath = "Field";
                    cboxTeamB.DisplayMemberPath = "Field";
                    cboxTeamB.ItemsSource = ds.Tables["team"].AsDataView();


                    cmd.CommandText = "SELECT * FROM [player] ORDER BY Field ASC";
                    adapter = new SQLiteDataAdapter(cmd);
                    ds = new DataSet();
                    adapter.Fill(ds, "player");

                    listPlayers.SelectedValuePath = "ID";
                    listPlayers.DisplayMemberPath = "Field";
                    listPlayers.ItemsSource = ds.Tables["player"].AsDataView();
                    cboxPlayerA.SelectedValuePath = "Field";
                    cboxPlayerA.DisplayMemberPath = "Field";
                    cboxPlayerA.ItemsSource = ds.Tables["player"].AsDataView();
                    cboxPlayerB.SelectedValuePath = "Field";
                    cboxPlayerB.DisplayMemberPath = "Field";
                    cboxPlayerB.ItemsSource = ds.Tables["player"].AsDataView();
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Opens the Scoreboard window on first use, then toggles it between maximized and small.
        /// Each maximize copies current colours, logos, background, clock text and net-time
        /// indicators, because those are not carried over by TextSync.
        /// </summary>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (scoreboardStatus == 0)
            {
                scoreboardStatus = 1;
                Scoreboard showWindow = new Scoreboard();
                // The registration flag is handed over before Show so the window has it from the
                // start.
                showWindow.registration = registration;
                showWindow.Width = 300;
                showWindow.Height = 300;
                showWindow.Topmost = true;
                showWindow.Show();
                btnNext.Content = "Maximize";
                chkHideWindowsButtons.IsEnabled = true;
                // Copies all current texts right after opening. Later edits reach the window
                // through the TextChanged handlers.
                TextSync();
                chkHideTeamNames.IsEnabled = true;
                chkHideTeamScores.IsEnabled = true;
                chkHideWindowsButtons.IsEnabled = true;
                chkHidePeriod.IsEnabled = true;
                btnShowTimeAd.IsEnabled = true;
                btnShowInjury.IsEnabled = true;
            }
            else if (scoreboardStatus == 1)
            {
                // Maximize: borderless, not topmost, helper grids hidden, and visual state pushed
                // that may have changed while the window was small.
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).WindowStyle = WindowStyle.None;
                        (window as Scoreboard).WindowState = WindowState.Maximized;
                        (window as Scoreboard).Topmost = false;
                        (window as Scoreboard).grdHelp.Visibility = Visibility.Hidden;
                        (window as Scoreboard).grdTimeAd.Visibility = Visibility.Hidden;
                        (window as Scoreboard).grdInjury.Visibility = Visibility.Hidden;
                        (window as Scoreboard).grdBlock.Visibility = Visibility.Hidden;
                        (window as Scoreboard).txtTeamScoreA.Background = txtTeamScoreA.Background;
                        (window as Scoreboard).txtPlayerScoreA.Background = txtPlayerScoreA.Background;
                        (window as Scoreboard).txtInjuryA.Background = txtInjuryA.Background;
                        (window as Scoreboard).txtTeamScoreB.Background = txtTeamScoreB.Background;
                        (window as Scoreboard).txtPlayerScoreB.Background = txtPlayerScoreB.Background;
                        (window as Scoreboard).txtInjuryB.Background = txtInjuryB.Background;
                        (window as Scoreboard).imgA.Source = imgA.Source;
                        (window as Scoreboard).imgB.Source = imgB.Source;
                        (window as Scoreboard).imgB.Source = imgB.Source;
                        (window as Scoreboard).imgBack.Source = imgBack.Source;

                        // With a background image, the main grid is made transparent so the image
                        // behind it shows.
                        if ((window as Scoreboard).imgBack.Source != null) (window as Scoreboard).grdMain.Background = Brushes.Transparent;

                        (window as Scoreboard).txtTime.Text = txtTime.Text;
                        // Shows the arrow for whichever side the net time is credited to. With
                        // timerAdActive 0, neither arrow is changed.
                        if (timerAdActive == 1)
                        {
                            (window as Scoreboard).grdTimeAd.Visibility = Visibility.Visible;
                            (window as Scoreboard).imgTimeAdLeft.Visibility = Visibility.Visible;
                            (window as Scoreboard).imgTimeAdRight.Visibility = Visibility.Hidden;
                        }
                        if (timerAdActive == 2)
                        {
                            (window as Scoreboard).grdTimeAd.Visibility = Visibility.Visible;
                            (window as Scoreboard).imgTimeAdLeft.Visibility = Visibility.Hidden;
                            (window as Scoreboard).imgTimeAdRight.Visibility = Visibility.Visible;
                        }

                    }
                }
                scoreboardStatus = 2;
                btnNext.Content = "Minimize";
            }
            else if (scoreboardStatus == 2)
            {
                // Restores the small bordered topmost window and its help grid, returning to state
                // 1.
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).WindowStyle = WindowStyle.SingleBorderWindow;
                        (window as Scoreboard).Width = 300;
                        (window as Scoreboard).Height = 300;
                        (window as Scoreboard).Topmost = true;
                        (window as Scoreboard).grdHelp.Visibility = Visibility.Visible;
                    }
                }
                scoreboardStatus = 1;
                btnNext.Content = "Maximize";
            }
        }

        /// <summary>
        /// Copies every text field and label from the console to each open Scoreboard. With no
        /// Scoreboard open, the loop does nothing.
        /// </summary>
        private void TextSync()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtUpperHead.Text = txtTextField.Text;
                    (window as Scoreboard).txtKG.Text = txtKG.Text;
                    (window as Scoreboard).txtMatchNo.Text = txtMatchNo.Text;
                    (window as Scoreboard).txtMatchType.Text = txtMatchType.Text;
                    (window as Scoreboard).txtTeamA.Text = txtTeamA.Text;
                    (window as Scoreboard).txtTeamB.Text = txtTeamB.Text;
                    (window as Scoreboard).txtPlayerA.Text = txtPlayerA.Text;
                    (window as Scoreboard).txtPlayerB.Text = txtPlayerB.Text;
                    (window as Scoreboard).txtPeriod.Text = txtPeriod.Text;
                    (window as Scoreboard).txtTeamScoreA.Text = txtTeamScoreA.Text;
                    (window as Scoreboard).txtTeamScoreB.Text = txtTeamScoreB.Text;
                    (window as Scoreboard).txtPlayerScoreA.Text = txtPlayerScoreA.Text;
                    (window as Scoreboard).txtPlayerScoreB.Text = txtPlayerScoreB.Text;
                    (window as Scoreboard).txtPeriodLabel.Text = txtLabelPeriod.Text;
                    (window as Scoreboard).txtTimeAdLabel.Text = txtLabelTimeAd.Text;
                    (window as Scoreboard).txtInjuryLabel.Text = txtLabelInjury.Text;
                }
            }

        }


        /// <summary>
        /// Shared handler for the mirrored text boxes, so any edit there is pushed to the
        /// scoreboard immediately.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextSync();
        }

        /// <summary>
        /// When the minutes display reaches "0:59", the clock switches to tenths for the last
        /// minute. A yellow background means a timeout is running, which stays in minutes mode. The
        /// new text is then mirrored to each Scoreboard.
        /// </summary>
        private void TxtTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((txtTime.Text == "0:59") && (txtTime.Background != Brushes.Yellow))
                timerSensitive = true;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtTime.Text = txtTime.Text;
                }
            }
        }

        /// <summary>
        /// Copies the net-time foreground as well, because that brush shows which side is ahead. It
        /// only happens when the text changes.
        /// </summary>
        private void TxtTimeAd_TextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtTimeAd.Text = txtTimeAd.Text;
                    (window as Scoreboard).txtTimeAd.Foreground = txtTimeAd.Foreground;
                }
            }
        }



        /// <summary>
        /// The button's Tag selects the direction: "+" adds a point and "-" removes one. Team B and
        /// both player handlers follow the same pattern.
        /// </summary>
        private void BtnTeamScoreA_Click(object sender, RoutedEventArgs e)
        {
            Button selected_button = (Button)sender;
            if (selected_button.Tag.ToString() == "+")
            {
                AddScoreTeamA();
            }
            if (selected_button.Tag.ToString() == "-")
            {
                MinusScoreTeamA();
            }
        }

        /// <summary>
        /// Non-numeric text is left untouched, and scores never drop below zero.
        /// </summary>
        private void MinusScoreTeamA()
        {
            int score;
            if (Int32.TryParse(txtTeamScoreA.Text, out score))
                if (score>0) txtTeamScoreA.Text = (score - 1).ToString();
        }

        /// <summary>
        /// Also called by the Q shortcut and by the remote command "sh1".
        /// </summary>
        private void AddScoreTeamA()
        {
            int score;
            if (Int32.TryParse(txtTeamScoreA.Text, out score))
                txtTeamScoreA.Text = (score + 1).ToString();
        }

        private void BtnTeamScoreB_Click(object sender, RoutedEventArgs e)
        {
            Button selected_button = (Button)sender;
            if (selected_button.Tag.ToString() == "+")
            {
                AddScoreTeamB();
            }
            if (selected_button.Tag.ToString() == "-")
            {
                MinusScoreTeamB();
            }
        }

        private void MinusScoreTeamB()
        {
            int score;
            if (Int32.TryParse(txtTeamScoreB.Text, out score))
                if (score > 0) txtTeamScoreB.Text = (score - 1).ToString();
        }

        private void AddScoreTeamB()
        {
            int score;
            if (Int32.TryParse(txtTeamScoreB.Text, out score))
                txtTeamScoreB.Text = (score + 1).ToString();
        }

        private void BtnPlayerScoreA_Click(object sender, RoutedEventArgs e)
        {
            Button selected_button = (Button)sender;
            if (selected_button.Tag.ToString() == "+")
            {
                AddScorePlayerA();
            }
            if (selected_button.Tag.ToString() == "-")
            {
                MinusScorePlayerA();
            }
        }

        private void MinusScorePlayerA()
        {
            int score;
            if (Int32.TryParse(txtPlayerScoreA.Text, out score))
                if (score > 0) txtPlayerScoreA.Text = (score - 1).ToString();
        }

        private void AddScorePlayerA()
        {
            int score;
            if (Int32.TryParse(txtPlayerScoreA.Text, out score))
                txtPlayerScoreA.Text = (score + 1).ToString();
        }

        private void BtnPlayerScoreB_Click(object sender, RoutedEventArgs e)
        {
            Button selected_button = (Button)sender;
            if (selected_button.Tag.ToString() == "+")
            {
                AddScorePlayerB();
            }
            if (selected_button.Tag.ToString() == "-")
            {
                MinusScorePlayerB();
            }
        }

        private void MinusScorePlayerB()
        {
            int score;
            if (Int32.TryParse(txtPlayerScoreB.Text, out score))
                if (score > 0) txtPlayerScoreB.Text = (score - 1).ToString();
        }

        private void AddScorePlayerB()
        {
            int score;
            if (Int32.TryParse(txtPlayerScoreB.Text, out score))
                txtPlayerScoreB.Text = (score + 1).ToString();
        }

        /// <summary>
        /// Team name visibility is toggled on the console and on each Scoreboard together.
        /// </summary>
        private void ChkHideTeamNames_Checked(object sender, RoutedEventArgs e)
        {
            txtTeamA.Visibility = Visibility.Hidden;
            txtTeamB.Visibility = Visibility.Hidden;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtTeamA.Visibility = Visibility.Hidden;
                    (window as Scoreboard).txtTeamB.Visibility = Visibility.Hidden;
                }
            }
        }

        private void ChkHideTeamNames_Unchecked(object sender, RoutedEventArgs e)
        {
            txtTeamA.Visibility = Visibility.Visible;
            txtTeamB.Visibility = Visibility.Visible;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtTeamA.Visibility = Visibility.Visible;
                    (window as Scoreboard).txtTeamB.Visibility = Visibility.Visible;
                }
            }
        }


        /// <summary>
        /// The console hides whole score grids, while the Scoreboard hides only the score text
        /// boxes.
        /// </summary>
        private void ChkHideTeamScores_Checked(object sender, RoutedEventArgs e)
        {
            grdTeamScoresA.Visibility = Visibility.Hidden;
            grdTeamScoresB.Visibility = Visibility.Hidden;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtTeamScoreA.Visibility = Visibility.Hidden;
                    (window as Scoreboard).txtTeamScoreB.Visibility = Visibility.Hidden;
                }
            }
        }

        private void ChkHideTeamScores_Unchecked(object sender, RoutedEventArgs e)
        {
            grdTeamScoresA.Visibility = Visibility.Visible;
            grdTeamScoresB.Visibility = Visibility.Visible;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtTeamScoreA.Visibility = Visibility.Visible;
                    (window as Scoreboard).txtTeamScoreB.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Only affects the Scoreboard's own close and minimize buttons; the console has none to
        /// hide.
        /// </summary>
        private void ChkHideWindowsButtons_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).btnClose.Visibility = Visibility.Hidden;
                    (window as Scoreboard).btnMinimize.Visibility = Visibility.Hidden;
                }
            }
        }

        private void ChkHideWindowsButtons_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).btnClose.Visibility = Visibility.Visible;
                    (window as Scoreboard).btnMinimize.Visibility = Visibility.Visible;
                }
            }
        }



        /// <summary>
        /// Changes the period number without going below zero, then always stops the clock and
        /// reloads the full period length, clearing tenths mode and timeout colouring.
        /// </summary>
        private void BtnPeriod_Click(object sender, RoutedEventArgs e)
        {
            Button selected_button = (Button)sender;
            if (selected_button.Tag.ToString() == "+")
            {
                int score;
                if (Int32.TryParse(txtPeriod.Text, out score))
                    txtPeriod.Text = (score + 1).ToString();
            }
            if (selected_button.Tag.ToString() == "-")
            {
                int score;
                if (Int32.TryParse(txtPeriod.Text, out score))
                    if (score > 0) txtPeriod.Text = (score - 1).ToString();
            }
            mmTimer.Stop();
            txtTime.Text = resetTime;
            lastMainTime = DateTime.ParseExact(txtTime.Text, formatShort, provider);
            timerSensitive = false;
            txtTime.Background = Brushes.Transparent;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtTime.Background = Brushes.Transparent;
                    (window as Scoreboard).txtTime.Foreground = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Period display visibility is toggled on the console and on each Scoreboard together.
        /// </summary>
        private void ChkHidePeriod_Checked(object sender, RoutedEventArgs e)
        {
            grdPeriod.Visibility = Visibility.Hidden;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).grdPeriod.Visibility = Visibility.Hidden;
                }
            }
        }

        private void ChkHidePeriod_Unchecked(object sender, RoutedEventArgs e)
        {
            grdPeriod.Visibility = Visibility.Visible;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).grdPeriod.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Sets the main clock by hand without starting it. Minutes "0" switch to tenths. For
        /// example, seconds "5" give "05.0", and minutes "1" with seconds "5" give "1:05". An empty
        /// combo is ignored. "0" and "0" give "00.0", which StartTimer refuses to run.
        /// </summary>
        private void BtnSetTime_Click(object sender, RoutedEventArgs e)
        {
            if ((cboxTimeMin.Text != "") && (cboxTimeSec.Text != ""))
            {
                string second = cboxTimeSec.Text;
                if (cboxTimeSec.Text.Length == 1) second = "0" + cboxTimeSec.Text;

                if (cboxTimeMin.Text == "0")
                {
                    txtTime.Text = second + ".0";
                    timerSensitive = true;
                    lastMainTime = DateTime.ParseExact(txtTime.Text, formatShortSecOnly, provider);
                }
                    
                else
                {
                    txtTime.Text = cboxTimeMin.Text + ":" + second;
                    timerSensitive = false;
                    lastMainTime = DateTime.ParseExact(txtTime.Text, formatShort, provider);
                }
                    
            }
        }

        /// <summary>
        /// Sets the net-time value without changing the side state. A non-yellow foreground keeps
        /// counting from the new value for the side it already holds.
        /// </summary>
        private void BtnSetTimeAd_Click(object sender, RoutedEventArgs e)
        {
            if ((cboxTimeAdMin.Text != "") && (cboxTimeAdSec.Text != ""))
            {
                string second = cboxTimeAdSec.Text;
                if (cboxTimeAdSec.Text.Length == 1) second = "0" + cboxTimeAdSec.Text;


                txtTimeAd.Text = cboxTimeAdMin.Text + ":" + second;
                lastAdTime = DateTime.ParseExact(txtTimeAd.Text, formatShort, provider);
            }
        }

        /// <summary>
        /// Converts the WinForms colour to a WPF colour component by component and applies new
        /// brushes to side A's controls. Replacing grdColorA.Background gives a new brush object,
        /// and the net-time foreground is compared with it by reference.
        /// </summary>
        private void BtnSetColorA_Click(object sender, RoutedEventArgs e)
        {
            WinForm.DialogResult dialogResult = ColorDialog.ShowDialog();

            if (dialogResult == WinForm.DialogResult.OK)
            {
                txtTeamScoreA.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                txtPlayerScoreA.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                grdColorA.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                txtInjuryA.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));

                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).txtTeamScoreA.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                        (window as Scoreboard).txtPlayerScoreA.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                        (window as Scoreboard).txtInjuryA.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                    }
                }

            }
        }

        /// <summary>
        /// Same as side A, for side B's controls and grdColorB.
        /// </summary>
        private void BtnSetColorB_Click(object sender, RoutedEventArgs e)
        {
            WinForm.DialogResult dialogResult = ColorDialog.ShowDialog();

            if (dialogResult == WinForm.DialogResult.OK)
            {
                txtTeamScoreB.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                txtPlayerScoreB.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                grdColorB.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                txtInjuryB.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));

                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).txtTeamScoreB.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                        (window as Scoreboard).txtPlayerScoreB.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                        (window as Scoreboard).txtInjuryB.Background = new SolidColorBrush(Color.FromArgb(ColorDialog.Color.A, ColorDialog.Color.R, ColorDialog.Color.G, ColorDialog.Color.B));
                    }
                }

            }
        }

        /// <summary>
        /// Restores the bundled default logo for side A on the console and on each Scoreboard.
        /// </summary>
        private void BtnResetLogoA_Click(object sender, RoutedEventArgs e)
        {
            BitmapImage _imageBitmap = new BitmapImage();
            _imageBitmap.BeginInit();
            _imageBitmap.UriSource = new Uri("images/wrestling.png", UriKind.Relative);
            _imageBitmap.EndInit();
            imgA.Source = _imageBitmap;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).imgA.Source = imgA.Source;
                }
            }
        }

        private void BtnResetLogoB_Click(object sender, RoutedEventArgs e)
        {
            BitmapImage _imageBitmap = new BitmapImage();
            _imageBitmap.BeginInit();
            _imageBitmap.UriSource = new Uri("images/wrestling.png", UriKind.Relative);
            _imageBitmap.EndInit();
            imgB.Source = _imageBitmap;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).imgB.Source = imgB.Source;
                }
            }
        }

        /// <summary>
        /// Loads any chosen file as side A's logo. If it cannot be decoded, the bundled default is
        /// used instead. Either result is mirrored to each Scoreboard.
        /// </summary>
        private void BtnSetLogoA_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                String path = openFileDialog.FileName;
                try
                {
                    Uri fileUri = new Uri(path, UriKind.Absolute);
                    BitmapImage bImg = new BitmapImage();
                    bImg.BeginInit();
                    bImg.CacheOption = BitmapCacheOption.OnLoad;
                    bImg.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bImg.UriSource = fileUri;
                    bImg.EndInit();
                    imgA.Source = bImg;
                }
                catch { //wrong img
                    BitmapImage _imageBitmap = new BitmapImage();
                    _imageBitmap.BeginInit();
                    _imageBitmap.UriSource = new Uri("images/wrestling.png", UriKind.Relative);
                    _imageBitmap.EndInit();
                    imgA.Source = _imageBitmap;
                }
                

                foreach (Window windowExist in Application.Current.Windows)
                {
                    if (windowExist.GetType() == typeof(Scoreboard))
                    {
                        (windowExist as Scoreboard).imgA.Source = imgA.Source;
                    }
                }


            }
        }

        private void BtnSetLogoB_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                String path = openFileDialog.FileName;
                try
                {
                    Uri fileUri = new Uri(path, UriKind.Absolute);
                    BitmapImage bImg = new BitmapImage();
                    bImg.BeginInit();
                    bImg.CacheOption = BitmapCacheOption.OnLoad;
                    bImg.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bImg.UriSource = fileUri;
                    bImg.EndInit();
                    imgB.Source = bImg;
                }
                catch
                { //wrong img
                    BitmapImage _imageBitmap = new BitmapImage();
                    _imageBitmap.BeginInit();
                    _imageBitmap.UriSource = new Uri("images/wrestling.png", UriKind.Relative);
                    _imageBitmap.EndInit();
                    imgB.Source = _imageBitmap;
                }

                foreach (Window windowExist in Application.Current.Windows)
                {
                    if (windowExist.GetType() == typeof(Scoreboard))
                    {
                        (windowExist as Scoreboard).imgB.Source = imgB.Source;
                    }
                }
            }
        }



        /// <summary>
        /// Inserts one text row. Only the value is bound as a parameter; the table name is spliced
        /// into the SQL text, so callers pass one of the five fixed table names. Errors show a
        /// generic message.
        /// </summary>
        private void AddListItemToDB(String tableName, String val)
        {
            try
            {
                string cs = @"data source=" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\db.db;";
                using (SQLiteConnection conn = new SQLiteConnection(cs))
                {

                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    conn.Open();
                    cmd.CommandText = @"INSERT INTO [" + tableName + "] (FIELD) VALUES (@val)";
                    cmd.Parameters.AddWithValue("@val", val);
                    cmd.ExecuteNonQuery();
                }
                
            }
            catch
            {
                MessageBox.Show("An Error Occured");
            }
        }

        /// <summary>
        /// Empty input is ignored. After inserting, the box is cleared and GetDB rebinds lists and
        /// combos to show the new row.
        /// </summary>
        private void BtnAddListMatchDetail_Click(object sender, RoutedEventArgs e)
        {
            if (txtAddListMatchDetail.Text != "")
            {
                AddListItemToDB("match_detail", txtAddListMatchDetail.Text);
                txtAddListMatchDetail.Text = "";
                GetDB();
            }
        }

        private void BtnAddListMatchNo_Click(object sender, RoutedEventArgs e)
        {
            if (txtAddListMatchNo.Text != "")
            {
                AddListItemToDB("match_no", txtAddListMatchNo.Text);
                txtAddListMatchNo.Text = "";
                GetDB();
            }
        }

        private void BtnAddListMatchType_Click(object sender, RoutedEventArgs e)
        {
            if (txtAddListMatchType.Text != "")
            {
                AddListItemToDB("match_type", txtAddListMatchType.Text);
                txtAddListMatchType.Text = "";
                GetDB();
            }
        }

        private void BtnAddListTeams_Click(object sender, RoutedEventArgs e)
        {
            if (txtAddListTeams.Text != "")
            {
                AddListItemToDB("team", txtAddListTeams.Text);
                txtAddListTeams.Text = "";
                GetDB();
            }
        }

        private void BtnAddListPlayers_Click(object sender, RoutedEventArgs e)
        {
            if (txtAddListPlayers.Text != "")
            {
                AddListItemToDB("player", txtAddListPlayers.Text);
                txtAddListPlayers.Text = "";
                GetDB();
            }
        }

        /// <summary>
        /// Copies the chosen text into its field, then clears the selection so the same entry can
        /// be picked again. Clearing fires this handler once more, and the null check makes that
        /// call return at once.
        /// </summary>
        private void CboxMatchDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxMatchDetail.SelectedValue == null) return;
            txtKG.Text = cboxMatchDetail.SelectedValue.ToString();
            cboxMatchDetail.SelectedValue = null;
        }

        private void CboxMatchNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxMatchNo.SelectedValue == null) return;
            txtMatchNo.Text = cboxMatchNo.SelectedValue.ToString();
            cboxMatchNo.SelectedValue = null;
        }

        private void CboxMatchType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxMatchType.SelectedValue == null) return;
            txtMatchType.Text = cboxMatchType.SelectedValue.ToString();
            cboxMatchType.SelectedValue = null;
        }

        private void CboxTeamA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxTeamA.SelectedValue == null) return;
            txtTeamA.Text = cboxTeamA.SelectedValue.ToString();
            cboxTeamA.SelectedValue = null;
        }

        private void CboxTeamB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxTeamB.SelectedValue == null) return;
            txtTeamB.Text = cboxTeamB.SelectedValue.ToString();
            cboxTeamB.SelectedValue = null;
        }

        private void CboxPlayerA_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxPlayerA.SelectedValue == null) return;
            txtPlayerA.Text = cboxPlayerA.SelectedValue.ToString();
            cboxPlayerA.SelectedValue = null;
        }

        private void CboxPlayerB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxPlayerB.SelectedValue == null) return;
            txtPlayerB.Text = cboxPlayerB.SelectedValue.ToString();
            cboxPlayerB.SelectedValue = null;
        }


        /// <summary>
        /// Deletes by the row ID that the lists expose as SelectedValue. The table name is spliced
        /// into the SQL as in AddListItemToDB.
        /// </summary>
        private void DeleteListItemFromDB(String tableName, String val)
        {
            try
            {
                string cs = @"data source=" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\db.db;";
                using (SQLiteConnection conn = new SQLiteConnection(cs))
                {

                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    conn.Open();
                    cmd.CommandText = @"DELETE FROM [" + tableName + "] WHERE ID=@id";
                    cmd.Parameters.AddWithValue("@id", val);
                    cmd.ExecuteNonQuery();
                }
                
            }
            catch
            {
                MessageBox.Show("An Error Occured");
            }
        }
        /// <summary>
        /// Does nothing without a selection. After deleting, GetDB refreshes the bindings.
        /// </summary>
        private void BtnDeleteListMatchDetail_Click(object sender, RoutedEventArgs e)
        {
            if (listMatchDetail.SelectedItem != null)
            {
                DeleteListItemFromDB("match_detail", listMatchDetail.SelectedValue.ToString());
                GetDB();
            }
        }

        private void BtnDeleteListMatchNo_Click(object sender, RoutedEventArgs e)
        {
            if (listMatchNo.SelectedItem != null)
            {
                DeleteListItemFromDB("match_no", listMatchNo.SelectedValue.ToString());
                GetDB();
            }
        }

        private void BtnDeleteListMatchType_Click(object sender, RoutedEventArgs e)
        {
            if (listMatchType.SelectedItem != null)
            {
                DeleteListItemFromDB("match_type", listMatchType.SelectedValue.ToString());
                GetDB();
            }
        }

        private void BtnDeleteListTeams_Click(object sender, RoutedEventArgs e)
        {
            if (listTeams.SelectedItem != null)
            {
                DeleteListItemFromDB("team", listTeams.SelectedValue.ToString());
                GetDB();
            }
        }

        private void BtnDeleteListPlayers_Click(object sender, RoutedEventArgs e)
        {
            if (listPlayers.SelectedItem != null)
            {
                DeleteListItemFromDB("player", listPlayers.SelectedValue.ToString());
                GetDB();
            }
        }


        /// <summary>
        /// Credits the net time to side A from the next tick on. The arrow updates at once only if
        /// the net-time panel is already visible on the Scoreboard; otherwise showing the panel
        /// sets it.
        /// </summary>
        private void BtnTimeAdA_Click(object sender, RoutedEventArgs e)
        {
            btnTimeAdA.Background = Brushes.LimeGreen;
            btnTimeAdB.Background = Brushes.White;
            timerAdActive = 1;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    if ((window as Scoreboard).grdTimeAd.Visibility == System.Windows.Visibility.Visible)
                    {
                        (window as Scoreboard).imgTimeAdLeft.Visibility = Visibility.Visible;
                        (window as Scoreboard).imgTimeAdRight.Visibility = Visibility.Hidden;
                    }
                }
            }

        }

        /// <summary>
        /// Credits the net time to side B, mirroring BtnTimeAdA_Click.
        /// </summary>
        private void BtnTimeAdB_Click(object sender, RoutedEventArgs e)
        {
            btnTimeAdA.Background = Brushes.White;
            btnTimeAdB.Background = Brushes.LimeGreen;
            timerAdActive = 2;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    if ((window as Scoreboard).grdTimeAd.Visibility == System.Windows.Visibility.Visible)
                    {
                        (window as Scoreboard).imgTimeAdLeft.Visibility = Visibility.Hidden;
                        (window as Scoreboard).imgTimeAdRight.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            StartTimer();
        }


        /// <summary>
        /// Refuses to start on either end text, so a finished period or timeout must be reset or
        /// set before running again.
        /// </summary>
        private void StartTimer()
        {
            if ((txtTime.Text != "00.0") && (txtTime.Text != "0:00")) mmTimer.Start();
        }

        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            PauseTimer();
        }




        /// <summary>
        /// Stopping the one timer freezes both the main clock and the net time.
        /// </summary>
        private void PauseTimer()
        {
            mmTimer.Stop();
        }

        /// <summary>
        /// Returns the net time to idle: zero value, yellow foreground and no side selected.
        /// </summary>
        private void BtnResetTimeAd_Click(object sender, RoutedEventArgs e)
        {
            txtTimeAd.Text = "0:00";
            lastAdTime = DateTime.ParseExact("0:00", formatShort, provider);
            btnTimeAdA.Background = Brushes.White;
            btnTimeAdB.Background = Brushes.White;
            txtTimeAd.Foreground = Brushes.Yellow;
            timerAdActive = 0;
        }

        /// <summary>
        /// Asks for confirmation, then stops the clock and reloads the period length in minutes
        /// mode without timeout colouring.
        /// </summary>
        private void BtnResetTime_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Timer reset, confirm?", "", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            if (result == MessageBoxResult.Yes)
            {
                mmTimer.Stop();
                txtTime.Text = resetTime;
                lastMainTime = DateTime.ParseExact(txtTime.Text, formatShort, provider);
                timerSensitive = false;
                txtTime.Background = Brushes.Transparent;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).txtTime.Background = Brushes.Transparent;
                        (window as Scoreboard).txtTime.Foreground = Brushes.White;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds resetTime when the minutes change. For example, minutes "3" with seconds "0"
        /// give "3:00". The running clock is unchanged until the next reset, period change or new
        /// game.
        /// </summary>
        private void CboxResetTimeMin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((windowLoaded) && (cboxResetTimeSec.SelectedValue!=null))
            {
                String strTemp = cboxResetTimeSec.SelectedValue.ToString();
                if (cboxResetTimeSec.SelectedValue.ToString().Length == 1) strTemp = "0" + cboxResetTimeSec.SelectedValue.ToString();
                resetTime = cboxResetTimeMin.SelectedValue.ToString() + ":" + strTemp;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("ResetTime", "min", cboxResetTimeMin.SelectedValue.ToString());
                ini.IniWriteValue("ResetTime", "sec", cboxResetTimeSec.SelectedValue.ToString());

            }

        }

        private void TxtTextField_MouseLeave(object sender, MouseEventArgs e)
        {
            
        }





        /// <summary>
        /// Stores an empty path, which GetSettings skips, so the text box keeps "Default" and the
        /// bundled sound is used.
        /// </summary>
        private void BtnBuzzerDefault_Click(object sender, RoutedEventArgs e)
        {
            txtBuzzerPath.Text = "Default";

            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Sound", "buzzer", "");
        }

        private void BtnBuzzerSelect_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Wav Files | *.wav";
            if (openFileDialog.ShowDialog() == true)
            {
                txtBuzzerPath.Text = openFileDialog.FileName;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Sound", "buzzer", openFileDialog.FileName);
            }
        }

        private void BtnBuzzer_Click(object sender, RoutedEventArgs e)
        {
            PlayBuzzer();
        }

        /// <summary>
        /// Plays the bundled sound for "Default", otherwise the chosen file. If playing the file
        /// throws, the path is forgotten in the INI file and the bundled sound plays instead, so
        /// the next press skips the failing file.
        /// </summary>
        private void PlayBuzzer()
        {

            if (txtBuzzerPath.Text == "Default")
            {
                SoundPlayer s = new SoundPlayer(Properties.Resources.buzz);
                s.Play();
            }
            else
            {
                try
                {
                    SoundPlayer s = new SoundPlayer(txtBuzzerPath.Text);
                    s.Play();
                }
                catch
                {
                    txtBuzzerPath.Text = "Default";
                    IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                    ini.IniWriteValue("Sound", "buzzer", "");

                    SoundPlayer s = new SoundPlayer(Properties.Resources.buzz);
                    s.Play();
                }
            }
        }

        /// <summary>
        /// Same as PlayBuzzer, but for the end-of-period sound and its own INI key.
        /// </summary>
        private void PlayEndOfPeriodSound()
        {
            if (txtBuzzerPeriodPath.Text == "Default")
            {
                SoundPlayer s = new SoundPlayer(Properties.Resources.buzz);
                s.Play();
            }
            else
            {
                try
                {
                    SoundPlayer s = new SoundPlayer(txtBuzzerPeriodPath.Text);
                    s.Play();
                }
                catch
                {
                    txtBuzzerPeriodPath.Text = "Default";
                    IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                    ini.IniWriteValue("Sound", "buzzerPeriod", "");

                    SoundPlayer s = new SoundPlayer(Properties.Resources.buzz);
                    s.Play();
                }
            }
        }

        private void BtnBuzzerPeriodSelect_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Wav Files | *.wav";
            if (openFileDialog.ShowDialog() == true)
            {
                txtBuzzerPeriodPath.Text = openFileDialog.FileName;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Sound", "buzzerPeriod", openFileDialog.FileName);
            }
        }

        private void BtnBuzzerPeriodDefault_Click(object sender, RoutedEventArgs e)
        {
            txtBuzzerPeriodPath.Text = "Default";

            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Sound", "buzzerPeriod", "");

        }

        /// <summary>
        /// Opens a fixed web search about extending displays. If no browser can be started, the
        /// click does nothing.
        /// </summary>
        private void BtnExtendDisplayHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("https://www.google.com/search?q=extend+these+displays");
            }
            catch { }
        }

        private void BtnWebSite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.evvidex.com");
            }
            catch { }
        }

        /// <summary>
        /// A non-administrator relaunches the executable with elevation and the current instance
        /// shuts down. It shuts down even when RunElevated returns false.
        /// </summary>
        private void BtnActivateGetAdmin_Click(object sender, RoutedEventArgs e)
        {
            WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            bool isAdmin = pricipal.IsInRole(WindowsBuiltInRole.Administrator);
            if (!isAdmin)
            {
                RunElevated(WinForm.Application.ExecutablePath);
                WpfApp.Current.Shutdown();
            }
        }

        /// <summary>
        /// The "runas" verb asks Windows to start the program elevated. A Win32Exception, such as a
        /// declined prompt, is swallowed and reported as false.
        /// </summary>
        static bool RunElevated(string fileName)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.Verb = "runas";
            processInfo.FileName = fileName;
            try
            {
                Process.Start(processInfo);
                return true;
            }
            catch (Win32Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks an entered activation code against this machine. It rebuilds the six-digit number
        /// the same way GetRegistrationCode does, then decodes the code's numeric part with both
        /// key constants. A match is stored in the registry and the app restarts for
        /// CheckRegistration to see it. A mismatch uses up one attempt.
        /// </summary>
        private void BtnActivationCodeEnter_Click(object sender, RoutedEventArgs e)
        {
            string strDiskDriveID = "";
            try
            {
                RegistryKey hklm = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                }
                RegistryKey win = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");

                string qwerty = win.GetValue("ProductId").ToString();

                for (int i = 0; i < qwerty.Length; i++)
                {
                    if (Char.IsNumber(qwerty[i]))
                    {
                        strDiskDriveID += qwerty[i].ToString();
                    }
                }

                for (int i = 0; i < strDiskDriveID.Length; i++)
                {
                    if (strDiskDriveID.Substring(i, 1) != "0")
                    {
                        strDiskDriveID = strDiskDriveID.Substring(i, strDiskDriveID.Length - i);
                        break;
                    }
                }
                strDiskDriveID = strDiskDriveID.Substring(0, 6);

                int registrationCodeNumber = Convert.ToInt32(strDiskDriveID);

                // The entered code must be a four-character prefix followed by digits that fit in
                // an int. Anything else throws and reaches the final catch.
                String activationKeyCode = txtActivationCodeEnter.Text;
                int activationKeyNumber = activationKeyCode.Length - 4;
                activationKeyCode = activationKeyCode.Substring(4, activationKeyNumber);
                int decodeActivationKey = Convert.ToInt32(activationKeyCode);
                decodeActivationKey = ((decodeActivationKey - activationKey1) / 2) - activationKey1;

                int decodeActivationKey2 = Convert.ToInt32(activationKeyCode); //this stands for previous version codes
                decodeActivationKey2 = ((decodeActivationKey2 - activationKey2) / 2) - activationKey2;

                // Either decoding may match. Both use integer division, so truncation applies to
                // each.
                if ((registrationCodeNumber == decodeActivationKey) || (registrationCodeNumber == decodeActivationKey2))
                {
                    try
                    {
                        Microsoft.Win32.RegistryKey hklm2 = null;
                        if (Environment.Is64BitOperatingSystem)
                        {
                            hklm2 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                        }
                        else
                        {
                            hklm2 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                        }
                        // Creating a key under HKEY_LOCAL_MACHINE needs write access, usually
                        // administrator rights. Without it, the Code-102 message explains how to
                        // retry.
                        RegistryKey key = hklm2.CreateSubKey("SOFTWARE\\\\Evvidex\\\\Wrestling");
                        key.SetValue("Key", txtActivationCodeEnter.Text);
                        MessageBox.Show("You have activated successfully. App needs to be reset.");
                        // The app ends after saving so the next launch runs CheckRegistration with
                        // the new key.
                        WpfApp.Current.Shutdown();
                    }
                    catch
                    {
                        MessageBox.Show("Code-102: An error occured while accessing WinRegistry.\nCheck administrative privileges =>\n(for the first time, close app, right click exe file\nand select Run as administrator; then, enter code again)");
                    }
                }
                else
                {
                    // Each mismatch reports the remaining attempts. At zero the app shuts down,
                    // and the counter starts again at 4 on the next launch.
                    loginEntry--;
                    MessageBox.Show("Wrong code. Remaining Login Attempt("+loginEntry+") Please Check.");
                    if (loginEntry == 0) WpfApp.Current.Shutdown();
                }
            }
            catch { MessageBox.Show("An Error Occured"); }
        }

        /// <summary>
        /// Console shortcuts: S starts, P pauses, Q and W add team points, Z and X add player
        /// points, B sounds the buzzer. They are ignored while a watched text box has focus, so
        /// typing those letters does not trigger them.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (!isWritingToTextBox)
            {
                if (e.Key == Key.S) { StartTimer(); }
                if (e.Key == Key.P) { PauseTimer(); }

                if (e.Key == Key.Q) { AddScoreTeamA(); }
                if (e.Key == Key.W) { AddScoreTeamB(); }
                if (e.Key == Key.Z) { AddScorePlayerA(); }
                if (e.Key == Key.X) { AddScorePlayerB(); }

                if (e.Key == Key.B) { PlayBuzzer(); }
            }
            
        }

        /// <summary>
        /// Set by the GotFocus handler and cleared by the LostFocus handlers of the text fields.
        /// </summary>
        bool isWritingToTextBox = false;

        private void TxtTextField_GotFocus(object sender, RoutedEventArgs e)
        {
            isWritingToTextBox = true;
        }

        

        private void TxtTextField_LostFocus(object sender, RoutedEventArgs e)
        {
            isWritingToTextBox = false;
        }

        /// <summary>
        /// Shows the net-time panel and stores an empty "first" flag, so the next launch opens on
        /// this panel.
        /// </summary>
        private void BtnTimeAd_Click(object sender, RoutedEventArgs e)
        {
            btnTimeAd.Background = Brushes.LimeGreen;
            btnInjury.Background = Brushes.White;
            grdTimeAd.Visibility = Visibility.Visible;
            grdInjury.Visibility = Visibility.Collapsed;

            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("InjuryTime", "first", "");
        }

        /// <summary>
        /// Shows the injury panel and stores "true", which GetSettings reads to open on the injury
        /// panel next time.
        /// </summary>
        private void BtnInjury_Click(object sender, RoutedEventArgs e)
        {
            btnTimeAd.Background = Brushes.White;
            btnInjury.Background = Brushes.LimeGreen;
            grdTimeAd.Visibility = Visibility.Collapsed;
            grdInjury.Visibility = Visibility.Visible;

            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("InjuryTime", "first", "true");
        }

        /// <summary>
        /// Rebuilds injuryTime and reloads both injury displays at once, even while an injury clock
        /// runs. It then persists the pair.
        /// </summary>
        private void CboxInjuryTimeMin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((windowLoaded) && (cboxInjuryTimeSec.SelectedValue != null))
            {
                String strTemp = cboxInjuryTimeSec.SelectedValue.ToString();
                if (cboxInjuryTimeSec.SelectedValue.ToString().Length == 1) strTemp = "0" + cboxInjuryTimeSec.SelectedValue.ToString();
                txtInjuryA.Text = txtInjuryB.Text = injuryTime = cboxInjuryTimeMin.SelectedValue.ToString() + ":" + strTemp;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("InjuryTime", "min", cboxInjuryTimeMin.SelectedValue.ToString());
                ini.IniWriteValue("InjuryTime", "sec", cboxInjuryTimeSec.SelectedValue.ToString());
            }
        }

        /// <summary>
        /// Toggles the net-time panel on the Scoreboard. The reference check against Brushes.White
        /// decides the state. Showing it hides the injury panel and sets the arrow for the active
        /// side; hiding it also hides both arrows.
        /// </summary>
        private void BtnShowTimeAd_Click(object sender, RoutedEventArgs e)
        {
            if (btnShowTimeAd.Background == Brushes.White)
            {
                btnShowTimeAd.Background = Brushes.LimeGreen;
                btnShowInjury.Background = Brushes.White;

                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).grdInjury.Visibility = Visibility.Hidden;
                        (window as Scoreboard).grdTimeAd.Visibility = Visibility.Visible;
                        if (timerAdActive == 1)
                        {
                            (window as Scoreboard).imgTimeAdLeft.Visibility = Visibility.Visible;
                            (window as Scoreboard).imgTimeAdRight.Visibility = Visibility.Hidden;
                        }
                        if (timerAdActive == 2)
                        {
                            (window as Scoreboard).imgTimeAdLeft.Visibility = Visibility.Hidden;
                            (window as Scoreboard).imgTimeAdRight.Visibility = Visibility.Visible;
                        }
                    }
                }

            }
            else
            {
                btnShowTimeAd.Background = Brushes.White;

                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).grdTimeAd.Visibility = Visibility.Hidden;
                        (window as Scoreboard).imgTimeAdLeft.Visibility = Visibility.Hidden;
                        (window as Scoreboard).imgTimeAdRight.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the injury panel on the Scoreboard. Showing it hides the net-time panel and
        /// marks that button off.
        /// </summary>
        private void BtnShowInjury_Click(object sender, RoutedEventArgs e)
        {
            if (btnShowInjury.Background == Brushes.White)
            {
                btnShowInjury.Background = Brushes.LimeGreen;
                btnShowTimeAd.Background = Brushes.White;

                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).grdInjury.Visibility = Visibility.Visible;
                        (window as Scoreboard).grdTimeAd.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                btnShowInjury.Background = Brushes.White;

                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).grdInjury.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Either injury display changing pushes both to each Scoreboard.
        /// </summary>
        private void TxtInjury_TextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).txtInjuryA.Text = txtInjuryA.Text;
                    (window as Scoreboard).txtInjuryB.Text = txtInjuryB.Text;
                }
            }
        }

        /// <summary>
        /// Starts side A's injury clock unless it is already at zero. It also stops the match clock
        /// when the stop-on-injury box is checked.
        /// </summary>
        private void BtnInjuryStartA_Click(object sender, RoutedEventArgs e)
        {
            if (txtInjuryA.Text != "0:00")
            {
                timerInjuryA.Start();
                if (chkStopTimerWhenInjury.IsChecked == true) mmTimer.Stop();
            }
        }

        private void BtnInjuryStartB_Click(object sender, RoutedEventArgs e)
        {
            if (txtInjuryB.Text != "0:00")
            {
                timerInjuryB.Start();
                if (chkStopTimerWhenInjury.IsChecked == true) mmTimer.Stop();
            }
        }

        private void BtnInjuryPauseA_Click(object sender, RoutedEventArgs e)
        {
            timerInjuryA.Stop();
        }

        private void BtnInjuryPauseB_Click(object sender, RoutedEventArgs e)
        {
            timerInjuryB.Stop();
        }

        /// <summary>
        /// Stops the clock before reloading the length, so a pending tick does not count down the
        /// fresh value.
        /// </summary>
        private void BtnInjuryResetA_Click(object sender, RoutedEventArgs e)
        {
            timerInjuryA.Stop();
            txtInjuryA.Text = injuryTime;
        }

        private void BtnInjuryResetB_Click(object sender, RoutedEventArgs e)
        {
            timerInjuryB.Stop();
            txtInjuryB.Text = injuryTime;
        }

        /// <summary>
        /// Stores the inverted flag: checked writes empty and unchecked writes "true", which is how
        /// GetSettings reads it back.
        /// </summary>
        private void ChkStopTimerWhenInjury_Checked(object sender, RoutedEventArgs e)
        {
            if (windowLoaded)
            {
                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Injury", "stopTimer", "");
            }
        }

        private void ChkStopTimerWhenInjury_Unchecked(object sender, RoutedEventArgs e)
        {
            if (windowLoaded)
            {
                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Injury", "stopTimer", "true");
            }
        }


        /// <summary>
        /// Clears the typing flag so shortcuts work again, and saves the header text on leaving the
        /// field.
        /// </summary>
        private void TxtUpperText_LostFocus(object sender, RoutedEventArgs e)
        {
            isWritingToTextBox = false;
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("UpperText", "text", txtTextField.Text);
        }

        private void TxtLabelPeriod_LostFocus(object sender, RoutedEventArgs e)
        {
            isWritingToTextBox = false;
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Labels", "period", txtLabelPeriod.Text);
        }



        private void TxtLabelTimeAd_LostFocus(object sender, RoutedEventArgs e)
        {
            isWritingToTextBox = false;
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Labels", "timeAd", txtLabelTimeAd.Text);
        }

        private void TxtLabelInjury_LostFocus(object sender, RoutedEventArgs e)
        {
            isWritingToTextBox = false;
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Labels", "injury", txtLabelInjury.Text);
        }


        /// <summary>
        /// After confirmation, it resets period and scores, restores the period and injury lengths,
        /// stops all clocks, clears timeout colouring and returns the net time to idle.
        /// </summary>
        private void BnNewGame_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("New Game, confirm?", "", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            if (result == MessageBoxResult.Yes)
            {
                txtPeriod.Text = "1";
                txtTeamScoreA.Text = "0";
                txtTeamScoreB.Text = "0";
                txtPlayerScoreA.Text = "0";
                txtPlayerScoreB.Text = "0";
                
                mmTimer.Stop();
                txtTime.Text = resetTime;
                lastMainTime = DateTime.ParseExact(txtTime.Text, formatShort, provider);

                timerInjuryA.Stop();
                timerInjuryB.Stop();
                txtInjuryA.Text = injuryTime;
                txtInjuryB.Text = injuryTime;

                timerSensitive = false;
                txtTimeAd.Text = "0:00";
                txtTime.Background = Brushes.Transparent;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).txtTime.Background = Brushes.Transparent;
                        (window as Scoreboard).txtTime.Foreground = Brushes.White;
                    }
                }
                lastAdTime = DateTime.ParseExact("0:00", formatShort, provider);
                btnTimeAdA.Background = Brushes.White;
                btnTimeAdB.Background = Brushes.White;
                txtTimeAd.Foreground = Brushes.Yellow;
                timerAdActive = 0;
            }

        }

        /// <summary>
        /// Rebuilds the timeout length from both combos and persists it. The Sec handler below does
        /// the same, so either combo changing keeps timeout current.
        /// </summary>
        private void CboxTimeoutMin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((windowLoaded) && (cboxTimeoutSec.SelectedValue != null))
            {
                String strTemp = cboxTimeoutSec.SelectedValue.ToString();
                if (cboxTimeoutSec.SelectedValue.ToString().Length == 1) strTemp = "0" + cboxTimeoutSec.SelectedValue.ToString();
                timeout = cboxTimeoutMin.SelectedValue.ToString() + ":" + strTemp;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Timeout", "min", cboxTimeoutMin.SelectedValue.ToString());
                ini.IniWriteValue("Timeout", "sec", cboxTimeoutSec.SelectedValue.ToString());
            }
        }

        private void CboxTimeoutSec_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((windowLoaded) && (cboxTimeoutSec.SelectedValue != null))
            {
                String strTemp = cboxTimeoutSec.SelectedValue.ToString();
                if (cboxTimeoutSec.SelectedValue.ToString().Length == 1) strTemp = "0" + cboxTimeoutSec.SelectedValue.ToString();
                timeout = cboxTimeoutMin.SelectedValue.ToString() + ":" + strTemp;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Timeout", "min", cboxTimeoutMin.SelectedValue.ToString());
                ini.IniWriteValue("Timeout", "sec", cboxTimeoutSec.SelectedValue.ToString());
            }
        }

        /// <summary>
        /// Persists the automatic timeout choice that GetSettings restores at startup.
        /// </summary>
        private void ChkAutoTimeout_Checked(object sender, RoutedEventArgs e)
        {
            if (windowLoaded)
            {
                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Timeout", "autoTimeout", "true");
            }
        }

        private void ChkAutoTimeout_Unchecked(object sender, RoutedEventArgs e)
        {
            if (windowLoaded)
            {
                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Timeout", "autoTimeout", "");
            }
        }

        /// <summary>
        /// Remembers the chosen media path for playback. It is only played when btnPlayMedia_Click
        /// runs.
        /// </summary>
        private void btnSelectMedia_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Media Files|*.PNG;*.JPG;*.MP4;*.WMV";
            if (openFileDialog.ShowDialog() == true)
            {
                txtSelectedMedia.Text = openFileDialog.FileName;

                IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                ini.IniWriteValue("Media", "selectedMedia", txtSelectedMedia.Text);
            }

        }

        private void btnResetMedia_Click(object sender, RoutedEventArgs e)
        {
            txtSelectedMedia.Text = "";
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Media", "selectedMedia", "");
        }

        /// <summary>
        /// Plays the chosen media full-window on each Scoreboard. An empty or invalid path makes
        /// the Uri constructor throw, and that window is skipped.
        /// </summary>
        private void btnPlayMedia_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    try
                    {
                        (window as Scoreboard).media.Source = new System.Uri(txtSelectedMedia.Text);
                        (window as Scoreboard).media.Play();
                        (window as Scoreboard).grdMedia.Visibility = Visibility.Visible;
                    }
                    catch { }
                }
            }
        }

        private void btnStopMedia_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).media.Stop();
                    (window as Scoreboard).grdMedia.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Loads the chosen file as background and persists its path only on success. Each
        /// Scoreboard then receives whatever imgBack holds and a transparent main grid, even when
        /// loading failed.
        /// </summary>
        private void btnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                String path = openFileDialog.FileName;
                try
                {
                    Uri fileUri = new Uri(path, UriKind.Absolute);
                    BitmapImage bImg = new BitmapImage();
                    bImg.BeginInit();
                    bImg.CacheOption = BitmapCacheOption.OnLoad;
                    bImg.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bImg.UriSource = fileUri;
                    bImg.EndInit();
                    imgBack.Source = bImg;

                    IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                    ini.IniWriteValue("Media", "backgroundImage", path);
                }
                catch
                { //wrong img

                }

                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Scoreboard))
                    {
                        (window as Scoreboard).imgBack.Source = imgBack.Source;
                        (window as Scoreboard).grdMain.Background = Brushes.Transparent;

                    }
                }
            }
        }

        /// <summary>
        /// Removes the background on the console and on each Scoreboard, restores the solid main
        /// grid fill and clears the stored path.
        /// </summary>
        private void btnResetImage_Click(object sender, RoutedEventArgs e)
        {
            imgBack.Source = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(Scoreboard))
                {
                    (window as Scoreboard).imgBack.Source = imgBack.Source;
                    (window as Scoreboard).grdMain.Background = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FF242424"));

                }
            }
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Media", "backgroundImage", "");
        }





        #region  ************************ WEB REMOTE CONTROL  ************************
        /// <summary>
        /// The "+" wildcard listens on every host name at port 3070, the same port shown in
        /// txtWebRemoteUrl. Registering it can need elevation, which the catch in
        /// BtnWebRemote_Click handles.
        /// </summary>
        const string Prefix = "http://+:3070/";

        /// <summary>
        /// Static, so the callback chain and the stop branch share a single listener.
        /// </summary>
        static HttpListener Listener = null;

        /// <summary>
        /// Four-digit PIN generated on each start. A request URL must contain it for any command to
        /// run.
        /// </summary>
        private string webRemoteKey;
        private static RandomNumberGenerator randomNumber = RandomNumberGenerator.Create();

        /// <summary>
        /// Picks each character from "123456789" with the cryptographic generator, so the PIN never
        /// contains 0. For example, length 4 might give "5728".
        /// </summary>
        public static string RandomNo(int length)
        {
            return new string(Enumerable.Repeat("123456789", length).Select(s => s[NextSecure(s.Length)]).ToArray());
        }

        /// <summary>
        /// Reduces a random 32-bit value modulo max. For example, a value of 1000 with max 9 gives
        /// index 1, the character "2".
        /// </summary>
        private static int NextSecure(int max)
        {
            byte[] bytes = new byte[4];
            randomNumber.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)max);
        }

        /// <summary>
        /// Start opens the listener, begins accepting requests and shows a fresh PIN and this
        /// machine's address. Stop closes the listener. A failure while starting offers to relaunch
        /// the app elevated.
        /// </summary>
        private void BtnWebRemote_Click(object sender, RoutedEventArgs e)
        {
            if (btnWebRemote.Content.ToString() == "Start")
            {
                if (!HttpListener.IsSupported)
                {
                    return;
                }
                try
                {
                    Listener = new HttpListener();
                    Listener.Prefixes.Add(Prefix);
                    Listener.Start();
                    // Starts the asynchronous accept chain. GetContextCallback re-arms it for each
                    // request.
                    Listener.BeginGetContext(new AsyncCallback(GetContextCallback), null);
                    btnWebRemote.Content = "Stop";
                    pnlWebRemote.Visibility = Visibility.Visible;
                    webRemoteKey = RandomNo(4);
                    lblWebRemoteKey.Text = "PIN: " + webRemoteKey;
                    txtWebRemoteUrl.Text = "http://" + GetLocalIPAddress() + ":3070";
                }
                catch
                {
                    // On confirmation, a non-administrator stores a web flag in the INI file and
                    // relaunches elevated. An administrator answering yes gets no further action.
                    MessageBoxResult result = MessageBox.Show("App will restart and configure web remote control.\nThis process is required only once.\nConfirm?", "", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

                    if (result == MessageBoxResult.Yes)
                    {
                        WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                        bool isAdmin = pricipal.IsInRole(WindowsBuiltInRole.Administrator);
                        if (!isAdmin)
                        {
                            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
                            ini.IniWriteValue("Dynamics", "web", "1");


                            RunElevated(WinForm.Application.ExecutablePath);
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                }
            }
            else
            {
                // Stopping the listener ends the accept chain: the pending callback's
                // EndGetContext throws and its catch swallows the exception.
                Listener.Stop();
                btnWebRemote.Content = "Start";
                pnlWebRemote.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Runs off the UI thread for each request. It re-arms the listener, applies the request's
        /// command on the UI thread, then serves the remote page with the current names filled in.
        /// Any exception, including the one after Stop, is swallowed.
        /// </summary>
        private void GetContextCallback(IAsyncResult ar)
        {
            try
            {

                HttpListenerContext context = Listener.EndGetContext(ar);
                // Re-arming before the work lets the next request be accepted while this one is
                // still being answered.
                Listener.BeginGetContext(new AsyncCallback(GetContextCallback), null);

                SetTextWebRemote(context.Request.RawUrl);

                string text = Wrestling_Scoreboard.Properties.Resources.remotewithcode;

                // The text boxes belong to the UI thread, so they are read inside
                // Dispatcher.Invoke. The names are HTML-encoded before being placed in the page.
                this.Dispatcher.Invoke(() => {
                    text = text.Replace("leftSideTeam", WebUtility.HtmlEncode(txtTeamA.Text));
                    text = text.Replace("rightSideTeam", WebUtility.HtmlEncode(txtTeamB.Text));
                    text = text.Replace("leftSidePlayer", WebUtility.HtmlEncode(txtPlayerA.Text));
                    text = text.Replace("rightSidePlayer", WebUtility.HtmlEncode(txtPlayerB.Text));
                });

                byte[] buffer = Encoding.UTF8.GetBytes(text);

                HttpListenerResponse response = context.Response;
                response.ContentType = "text/html";
                // The length is the UTF-8 byte count, not the character count, so names with
                // non-ASCII letters are not cut off.
                response.ContentLength64 = buffer.Length;
                response.StatusCode = (int)HttpStatusCode.OK;
                response.OutputStream.Write(buffer, 0, buffer.Length);
                // You must close the output stream.
                response.OutputStream.Close();

            }
            catch { }
        }

        /// <summary>
        /// Marshals the raw request URL onto the UI thread, shows it and runs the command there,
        /// because the commands touch controls.
        /// </summary>
        public void SetTextWebRemote(string text)
        {
            this.Dispatcher.Invoke(() => {
                txtWebRemoteRequest.Text = text;
                webRemoteControl();
            });
        }

        /// <summary>
        /// Runs a command only when the URL contains the current PIN. The command is the text after
        /// the first occurrence of the PIN. For example, "/1234sh1" with PIN "1234" gives "sh1",
        /// which adds a point for team A. Unknown text does nothing.
        /// </summary>
        private void webRemoteControl()
        {
            if (txtWebRemoteRequest.Text.Contains(webRemoteKey))
            {
                string myMessage = txtWebRemoteRequest.Text;
                // The 4 is the PIN length from RandomNo(4), so the slice starts right after the
                // PIN and runs to the end of the URL.
                string myCommand = myMessage.Substring(myMessage.IndexOf(webRemoteKey) + 4, (myMessage.Length - myMessage.IndexOf(webRemoteKey) - 4));

                if (myCommand == "mcs") StartTimer();
                if (myCommand == "mcp") PauseTimer();
                if (myCommand == "sh1") AddScoreTeamA();
                if (myCommand == "sa1") AddScoreTeamB();
                if (myCommand == "shc") MinusScoreTeamA();
                if (myCommand == "sac") MinusScoreTeamB();
                if (myCommand == "ph1") AddScorePlayerA();
                if (myCommand == "pa1") AddScorePlayerB();
                if (myCommand == "phc") MinusScorePlayerA();
                if (myCommand == "pac") MinusScorePlayerB();
            }

        }

        /// <summary>
        /// Returns the first IPv4 address of this host for the displayed remote URL. With none, it
        /// throws, and the exception is handled by the caller's catch.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        private void btnWebRemoteOpenLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(txtWebRemoteUrl.Text);
            }
            catch { }
        }


        #endregion

        
        /// <summary>
        /// The web service controls are usable only while this box is checked.
        /// </summary>
        private void chkActivateWEBService_Checked(object sender, RoutedEventArgs e)
        {
            grpWebService.IsEnabled = true;
        }

        /// <summary>
        /// Unchecking also stops the upload timer and resets its button.
        /// </summary>
        private void chkActivateWEBService_Unchecked(object sender, RoutedEventArgs e)
        {
            grpWebService.IsEnabled = false;
            timer7_webServiceReg.Stop();
            btnStartWEBService.Content = "Start";
        }


        /// <summary>
        /// Upload timer, every 5 seconds. unregisteredCount only grows and is not reset on stop, so
        /// ticks from every session in one run add up.
        /// </summary>
        DispatcherTimer timer7_webServiceReg = new DispatcherTimer();
        int unregisteredCount = 0;
        /// <summary>
        /// Uploads the current state on every tick. An unregistered copy reaching 60 ticks, which
        /// is 5 minutes, disables the feature and shows the register warning.
        /// </summary>
        private void timer7_webServiceReg_Tick(object sender, EventArgs e)
        {
            if (!registration) unregisteredCount++;
            ToCloud();

            if (unregisteredCount >= 60)
            {
                chkActivateWEBService.IsEnabled = false;
                chkActivateWEBService.IsChecked = false;
                grpWebService.IsEnabled = false;
                timer7_webServiceReg.Stop();
                btnStartWEBService.Content = "Start";
                lblRegisterWarning.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fire-and-forget upload. The form values are read synchronously on the UI thread before
        /// the first await. Network or server failures are swallowed and the response body is read
        /// and ignored.
        /// </summary>
        private async void ToCloud()
        {

            var values = new Dictionary<string, string>
            {
                {"domain",txtWebServiceId.Text},
                { "a1", txtWebServiceMatch.Text },
                { "a2", txtTime.Text },
                { "a3", txtTeamA.Text },
                { "a4", txtTeamB.Text },
                { "a5", txtTeamScoreA.Text },
                { "a6", txtTeamScoreB.Text },
                { "a7", txtPlayerA.Text },
                { "a8", txtPlayerB.Text },
                { "a9", txtPlayerScoreA.Text },
                { "a10", txtPlayerScoreB.Text },
                { "a11", DateTime.Now.ToShortTimeString() }
            };

            try
            {

                var content = new FormUrlEncodedContent(values);

                var response = await remoteClient.PostAsync("https://www.evvidex.com/cloud/upload.php", content);

                var responseString = await response.Content.ReadAsStringAsync();
                
            }
            catch { }

        }

        private void btnLinkWEBService_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.evvidex.com/livegamewrestling.html");
            }
            catch { }
        }

        /// <summary>
        /// Loads the stored service ID, or creates and stores a new one when it is shorter than 4
        /// characters. It then toggles the upload timer.
        /// </summary>
        private void btnStartWEBService_Click(object sender, RoutedEventArgs e)
        {
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            txtWebServiceId.Text = ini.IniReadValue("Sets", "wsid");
            if (txtWebServiceId.Text.Length < 4)
            {
                string wssidNew;
                var random = new Random();
                // Next(0, 9) excludes 9, so each of the eight digits is between 0 and 8. For
                // example, the result could be "40728153".
                wssidNew = random.Next(0, 9).ToString() + random.Next(0, 9).ToString() + random.Next(0, 9).ToString() + random.Next(0, 9).ToString() + random.Next(0, 9).ToString() + random.Next(0, 9).ToString() + random.Next(0, 9).ToString() + random.Next(0, 9).ToString();
                txtWebServiceId.Text = wssidNew;
                ini.IniWriteValue("Sets", "wsid", wssidNew);
            }

            if (btnStartWEBService.Content.ToString() == "Start")
            {
                timer7_webServiceReg.Start();
                btnStartWEBService.Content = "Stop";
            }
            else
            {
                timer7_webServiceReg.Stop();
                btnStartWEBService.Content = "Start";
            }

        }

        /// <summary>
        /// One shared client is reused for every upload instead of being created per tick.
        /// </summary>
        static readonly HttpClient remoteClient = new HttpClient();

        /// <summary>
        /// Stores the current version so GetSettings hides the what's-new panel until the version
        /// changes.
        /// </summary>
        private void btnNewVersion_Click(object sender, RoutedEventArgs e)
        {
            grdNewVersion.Visibility = Visibility.Hidden;
            IniFile ini = new IniFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Wrestling Scoreboard\settings.ini");
            ini.IniWriteValue("Sets", "version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }





    }
}
