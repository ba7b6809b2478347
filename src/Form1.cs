/*
 * A countdown timer window where the user sets hours, minutes and seconds by clicking the labels
 * or with --time and --mute on the command line, then starts, pauses, resumes, stops or resets it.
 * Starting fixes an absolute end time in estimated, and each tick of a 5 ms WinForms timer
 * recomputes the remainder from the clock. Pause and resume rebuild the end time from the last
 * shown remainder kept in timerH/M/S. At zero the window flashes in the taskbar, a looping alarm
 * plays unless muted, and the progress bar blinks until sixty seconds past zero, when stopTimer
 * restores the setup. Save writes a shortcut that relaunches with the current setting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace TrifoliumTimer {
  public partial class Form1 : Form {
    private System.Media.SoundPlayer player;
    private System.Windows.Forms.Timer mainTimer = new System.Windows.Forms.Timer();
    /// <summary>
    /// The configured duration. It is redisplayed on stop and written into saved shortcuts, and the
    /// labels can edit it whenever mainTimer is not running, including while paused.
    /// </summary>
    private int hour, min, sec;
    /// <summary>
    /// timerH/M/S hold the remaining time as last shown by the tick, rounded up to whole seconds,
    /// and resumeTimer rebuilds the end time from them.
    /// </summary>
    private int timerH, timerM, timerS, timerMS;
    private bool isPaused = false; 
    /// <summary>
    /// totalSec is the run length in whole seconds measured at start and is the denominator of the
    /// progress fraction. prevSec is the last drawn remaining-second count, so the bar redraws once
    /// per second, and -1 forces the first draw.
    /// </summary>
    private int totalSec, prevSec;
    /// <summary>
    /// blinkFlag picks the bar colour and tracks the blink phase after expiry. alertFlag makes the
    /// expiry actions run once per run, and muteFlag suppresses the alarm.
    /// </summary>
    private bool blinkFlag, alertFlag, muteFlag = false;

    private System.Reflection.Assembly assembly;

    public const uint FLASHW_STOP = 0;
    public const uint FLASHW_CAPTION = 1;
    public const uint FLASHW_TRAY = 2;
    public const uint FLASHW_ALL = 3;
    public const uint FLASHW_TIMER = 4;
    public const uint FLASHW_TIMERNOFG = 12;

    [DllImport("user32.dll")]
    static extern int FlashWindowEx(ref FLASHWINFO pwfi);

    private DateTime estimated;

    /// <summary>
    /// The sequential layout matches the native FLASHWINFO passed by reference, and cbSize must
    /// hold its marshalled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FLASHWINFO {
      public UInt32 cbSize;
      public IntPtr hwnd;
      public UInt32 dwFlags;
      public UInt32 uCount;
      public UInt32 dwTimeout;
    }

    public Form1(string[] args) {
      InitializeComponent();

      panelProgress.BackgroundImage = new Bitmap(panelProgress.Width, panelProgress.Height);

      // Reads the process command line, whose first element is the executable path and matches no
      // prefix. Prefixes match case-insensitively, and Substring(7) drops the seven-character
      // prefix, so "--time=1:30" passes "1:30", meaning 1 min 30 s.
      string[] clargs = System.Environment.GetCommandLineArgs();
      foreach (string arg in clargs) {
        string tmpArg = arg.ToLower();
        if (tmpArg.StartsWith("--time=")) {
          initTime(arg.Substring(7));
        }
        else if (tmpArg.StartsWith("--mute=")) {
          // An unparsable --mute value is ignored and the sound stays on.
          try {
            mute(bool.Parse(arg.Substring(7)));
          }
          catch (Exception) { }
        }
      }

      assembly = System.Reflection.Assembly.GetExecutingAssembly();

      drawProgress(0.0);

      drawButtonBackground(buttonStart);
      drawButtonBackground(buttonStop);
    }

    private void labelHour_Click(object sender, EventArgs e) {
      if (mainTimer.Enabled)
        return;

      // The dialog opens with the current value, and only OK stores the result, which
      // updateTimeLabel then normalizes.
      NumInputDialog num = new NumInputDialog(hour);

      num.ShowDialog(this);

      if (num.DialogResult == DialogResult.OK) {
        hour = num.number;
        updateTimeLabel();
      }

      num.Dispose();
    }

    private void labelMin_Click(object sender, EventArgs e) {
      if (mainTimer.Enabled)
        return;

      NumInputDialog num = new NumInputDialog(min);

      num.ShowDialog(this);

      if (num.DialogResult == DialogResult.OK) {
        min = num.number;
        updateTimeLabel();
      }

      num.Dispose();
    }

    private void labelSec_Click(object sender, EventArgs e) {
      if (mainTimer.Enabled)
        return;

      NumInputDialog num = new NumInputDialog(sec);

      num.ShowDialog(this);

      if (num.DialogResult == DialogResult.OK) {
        sec = num.number;
        updateTimeLabel();
      }

      num.Dispose();
    }

    private void updateTimeLabel() {
      // Normalizes overflowing fields through TimeSpan. For example, min 90 and sec 75 become
      // 1:31:15. Hours are total hours, so a value over 99 shows three digits.
      TimeSpan ts = new TimeSpan(hour, min, sec);
      hour = (int)Math.Floor(ts.TotalHours);
      min = ts.Minutes;
      sec = ts.Seconds;
      labelHour.Text = String.Format("{0:D2}", hour);
      labelMin.Text = String.Format("{0:D2}", min);
      labelSec.Text = String.Format("{0:D2}", sec);
    }

    private void Form1_Load(object sender, EventArgs e) {
      // A short interval keeps the colon blink and second changes prompt. Values come from the
      // clock, not from counting ticks, so late ticks cause no drift.
      mainTimer.Interval = 5;
      mainTimer.Tick += new EventHandler(mainTimer_Tick);

      updateTimeLabel();
    }

    /// <summary>
    /// Accepts "s", "m:s" or "h:m:s". More than three parts or any parse failure gives zero, and
    /// with no argument (as from reset) all fields become zero.
    /// </summary>
    private void initTime(string str = "") {
      hour = 0;
      min = 0;
      sec = 0;

      if (str != String.Empty) {
        try {
          string[] param = str.Split(':');
          if (param.Length == 0 || param.Length > 3) {
            hour = min = sec = 0;
          }
          else if (param.Length == 1) {
            sec = int.Parse(param[0]);
          }
          else if (param.Length == 2) {
            min = int.Parse(param[0]);
            sec = int.Parse(param[1]);
          }
          else if (param.Length == 3) {
            hour = int.Parse(param[0]);
            min = int.Parse(param[1]);
            sec = int.Parse(param[2]);
          }
        }
        catch (System.Exception) {
          hour = min = sec = 0;
        }
      }

      // Each field outside 0–99 is zeroed on its own, so "5:120" gives 5 min 0 s.
      if (hour > 99 || hour < 0) hour = 0;
      if (min > 99 || min < 0) min = 0;
      if (sec > 99 || sec < 0) sec = 0;

      labelHour.Text = String.Format("{0:D2}", hour);
      labelMin.Text = String.Format("{0:D2}", min);
      labelSec.Text = String.Format("{0:D2}", sec);
    }

    private void mainTimer_Tick(object sender, EventArgs e) {
      TimeSpan ts = estimated - DateTime.Now;

      if (ts.TotalMilliseconds <= 0.0) {
        if (!alertFlag) {
          buttonStart.Enabled = false;

          FLASHWINFO fInfo = new FLASHWINFO();
          fInfo.cbSize = Convert.ToUInt32(Marshal.SizeOf(fInfo));
          fInfo.hwnd = this.Handle;
          // Flashes the taskbar button until the window comes to the foreground. A dwTimeout of 0
          // uses the default cursor blink rate.
          fInfo.dwFlags = FLASHW_TRAY | FLASHW_TIMERNOFG;
          fInfo.uCount = 5;
          fInfo.dwTimeout = 0;            
          FlashWindowEx(ref fInfo);
          labelSecColon.Visible = true;
          playAlarm();

          alertFlag = true;
        }
        
        labelHour.Text = "00";
        labelMin.Text = "00";
        labelSec.Text = "00";

        // After expiry ts is negative, so ts.Milliseconds lies in (-1000, 0]. The bar is full
        // green in the first half of each overdue second and gray in the second half, and it
        // redraws only when the phase changes.
        if (blinkFlag && ts.Milliseconds < -500) {
          blinkFlag = false;
          drawProgress(0);
        }
        else if (!blinkFlag && ts.Milliseconds >= -500) {
          blinkFlag = true;
          drawProgress(1.0);
        }

        // Past 60 s overdue, stopTimer silences the alarm and restores the configured time.
        if (ts.TotalSeconds < -60) {
          stopTimer();
        }

        return;
      }

      // The colon is hidden while the fractional part is at most 500 ms and shown above that,
      // giving one blink per second.
      if (labelSecColon.Visible && ts.Milliseconds <= 500) {
        labelSecColon.Visible = false;
      }
      else if (!labelSecColon.Visible && ts.Milliseconds > 500) {
        labelSecColon.Visible = true;
      }

      // Rounds up to the next whole second, so 2.4 s left shows 00:00:03 (400 ms plus 600) and
      // 00:00:00 appears only at expiry.
      if (ts.Milliseconds > 0)
        ts = ts.Add(TimeSpan.FromMilliseconds(1000 - ts.Milliseconds));

      // Stored for resume, so a pause drops the partial second and resumes from the whole second
      // shown.
      timerH = (int)Math.Floor(ts.TotalHours);
      timerM = ts.Minutes;
      timerS = ts.Seconds;

      labelHour.Text = String.Format("{0:D2}", (int)Math.Floor(ts.TotalHours));
      labelMin.Text = String.Format("{0:D2}", ts.Minutes);
      labelSec.Text = String.Format("{0:D2}", ts.Seconds);

      int remainingSec = (int)Math.Ceiling(ts.TotalSeconds);

      if (prevSec != remainingSec) {
        // The fraction falls from 1 toward 0. For example, with totalSec 90 and 45 s left, 0.5
        // fills half the bar.
        drawProgress(ts.TotalSeconds / totalSec);
      }
      prevSec = remainingSec;

    }

    private delegate void drawProgressDelegate(double progress);
    private void drawProgress(double progress) {

      // When called off the UI thread, it re-runs itself on the form's thread through a
      // synchronous Invoke.
      if (panelProgress.InvokeRequired) {
        drawProgressDelegate d = new drawProgressDelegate(drawProgress);
        this.Invoke(d, progress);
      }

      else {
        // Skips zero-size panels, because a Bitmap cannot be created with a non-positive size.
        if (panelProgress.Width <= 0 || panelProgress.Height <= 0) return;

        Bitmap img = new Bitmap(panelProgress.Width, panelProgress.Height);
        Graphics g = Graphics.FromImage(img);
        g.Clear(Color.Gray);

        // Fill width in pixels. For example, a progress of 0.25 on a 200 px panel fills 50 px,
        // blue while counting and green in the blink's on-phase.
        int l = (int)Math.Round(img.Width * progress);
        SolidBrush sb;

        if (!blinkFlag)
          sb = new SolidBrush(Color.LightSkyBlue);
        else
          sb = new SolidBrush(Color.PaleGreen);

        g.FillRectangle(sb, 0, 0, l, img.Height);

        // The previous image is disposed before replacement, since a new bitmap is made on every
        // redraw.
        if (panelProgress.BackgroundImage != null) panelProgress.BackgroundImage.Dispose();
        panelProgress.BackgroundImage = img;
        g.Dispose();
        sb.Dispose();
      }
    }

    private void drawButtonBackground(Button button) {

      Bitmap img = new Bitmap(button.Width, button.Height);
      Graphics g = Graphics.FromImage(img);
      g.Clear(Color.Transparent);

      SolidBrush sb = new SolidBrush(button.FlatAppearance.BorderColor);
      Pen p = new Pen(sb, 1);

      // Width and height minus one keep the right and bottom edges of the 1 px border inside the
      // bitmap.
      g.DrawRectangle(p, 0, 0, button.Width - 1, button.Height - 1);

      if (button.BackgroundImage != null) button.BackgroundImage.Dispose();
      button.BackgroundImage = img;
      g.Dispose();
      p.Dispose();
      sb.Dispose();
    }
    private void buttonStart_Click(object sender, EventArgs e) {
      // The Start button cycles: while running it pauses, while paused it resumes, and otherwise
      // it starts.
      if (mainTimer.Enabled) {
        pauseTimer();
        return;
      }

      if (isPaused) {
        resumeTimer();
        return;
      }

      if (!mainTimer.Enabled) {
        startTimer();
        return;
      }
    }

    private void playAlarm() {

      // Any earlier player is stopped first so only one loop plays. When muted, nothing plays.
      if (player != null) {
        stopAlarm();
      }

      if (muteFlag) return;

      player = new System.Media.SoundPlayer(Properties.Resources.alarm);

      player.PlayLooping();
    }

    private void stopAlarm() {

      if (player != null) {
        player.Stop();
        player.Dispose();
        player = null;
      }
    }

    private void startTimer() {

      if (!mainTimer.Enabled) {
        buttonStart.Image = Properties.Resources.pause;
        buttonStop.Enabled = true;
        DateTime dt = DateTime.Now;

        timerH = hour;
        timerM = min;
        timerS = sec;

        dt = dt.AddHours(timerH);
        dt = dt.AddMinutes(timerM);
        dt = dt.AddSeconds(timerS);

        estimated = dt;

        // Measured after the end time is set, so 0:01:30 gives slightly under 90 s, and the
        // ceiling yields totalSec 90.
        TimeSpan ts = dt - DateTime.Now;

        totalSec = (int)Math.Ceiling(ts.TotalSeconds);
        prevSec = -1;

        mainTimer.Start();

        buttonReset.Enabled = false;
      }
    }

    /// <summary>
    /// Restores the configured duration rather than the remainder, clears the run flags and stops
    /// the sound. The Stop button, reset and the overdue limit all call it.
    /// </summary>
    private void stopTimer() {
      if (mainTimer.Enabled)
        mainTimer.Stop();

      buttonStart.Image = Properties.Resources.start;
      buttonStart.Enabled = true;
      buttonStop.Enabled = false;

      drawProgress(0.0);

      labelHour.Text = String.Format("{0:D2}", hour);
      labelMin.Text = String.Format("{0:D2}", min);
      labelSec.Text = String.Format("{0:D2}", sec);
      buttonReset.Enabled = true;

      isPaused = false;
      alertFlag = false;
      blinkFlag = false;
      labelSecColon.Visible = true;

      stopAlarm();
    }

    /// <summary>
    /// Leaves estimated stale, and resumeTimer replaces it from timerH/M/S.
    /// </summary>
    private void pauseTimer() {
      if (mainTimer.Enabled) {
        mainTimer.Stop();
        isPaused = true;
        buttonStart.Image = Properties.Resources.start;
        buttonReset.Enabled = true;
      }
    }

    private void resumeTimer() {
      if (!mainTimer.Enabled) {
        // The new end time is now plus the last shown remainder. totalSec is kept, so the bar
        // continues from the same fraction.
        DateTime dt = DateTime.Now;

        dt = dt.AddHours(timerH);
        dt = dt.AddMinutes(timerM);
        dt = dt.AddSeconds(timerS);

        estimated = dt;

        mainTimer.Start();
        isPaused = false;
        buttonStart.Image = Properties.Resources.pause;
        buttonReset.Enabled = false;
      }
    }

    private void buttonReset_Click(object sender, EventArgs e) {
      resetTimer();
    }

    private void resetTimer() {
      stopTimer();


      drawProgress(0.0);
      // Zeroes the configured duration after stopTimer has redisplayed it.
      initTime();

      labelSecColon.Visible = true;
      alertFlag = false;
      blinkFlag = false;
    }

    private void Save_Click(object sender, EventArgs e) {
      SaveFileDialog myDialog = new SaveFileDialog();

      myDialog.FileName = "";
      myDialog.Filter = "lnk File(*.lnk)|*.lnk";
      myDialog.FilterIndex = 0;
      myDialog.RestoreDirectory = true;
      myDialog.OverwritePrompt = true;
      myDialog.CheckPathExists = true;

      if (myDialog.ShowDialog() == DialogResult.OK) {
        // For example, 1 h 5 min unmuted gives "--time=1:5:0 --mute=false", which the constructor
        // parses back to the same setting.
        string args = string
          .Format("--time={0}:{1}:{2} --mute={3}",
            hour,
            min,
            sec,
            muteFlag.ToString().ToLower()
          );
        saveShortcut(myDialog.FileName, args);
      }
    }

    public void saveShortcut(string shortcutPath, string args = "") {
      string targetPath = Application.ExecutablePath;

      // Creates the COM shell object through late binding, whose CreateShortcut writes the
      // shortcut file on Save.
      Type shellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
      dynamic shell = Activator.CreateInstance(shellType);
      dynamic shortcut = shell.CreateShortcut(shortcutPath);

      shortcut.TargetPath = targetPath;
      // ",0" selects the first icon embedded in the executable.
      shortcut.IconLocation = Application.ExecutablePath + ",0";
      shortcut.Arguments = args;
      shortcut.WorkingDirectory = Application.StartupPath;

      shortcut.Save();
      // Releases both COM wrappers once the shortcut is saved.
      Marshal.FinalReleaseComObject(shortcut);
      Marshal.FinalReleaseComObject(shell);
    }

    private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e) { 

    }

    private void mute(bool value) {
      // Muting also stops an alarm that is already playing. Unmuting only changes the flag and
      // icon and does not restart a stopped alarm.
      if (value) {
        muteFlag = true;
        stopAlarm();
        buttonMute.Image = Properties.Resources.mute;
      }
      else {
        muteFlag = false;
        buttonMute.Image = Properties.Resources.sound;
      }
    }

    private void toggleMute() {
      // The toggle for the mute button, with the same effects as mute.
      if (muteFlag) {
        muteFlag = false;
        if (buttonMute.Image != null) buttonMute.Image.Dispose();
        buttonMute.Image = Properties.Resources.sound;
      }
      else {
        muteFlag = true;
        stopAlarm();
        buttonMute.Image = Properties.Resources.mute;
      }
    }

    private void buttonMute_Click(object sender, EventArgs e) {
      toggleMute();
    }

    private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
	    // Stops any looping alarm before the window closes.
	    stopAlarm();
    }

    private void buttonInfo_Click(object sender, EventArgs e) {
      About frm = new About();
      frm.ShowDialog();
      frm.Dispose();
    }

    private void buttonStop_Click(object sender, EventArgs e) {
      stopTimer();
    }
  }
}
