/*
 * Drives the timer window through reflection, reading and writing its private fields and calling
 * its private handlers directly instead of through real clicks or timer ticks. Windows come from
 * Open, which records them so Dispose can stop their countdown and dispose them. Dialog steps
 * register Answer before the handler runs, because the handler then blocks in a modal loop. TickAt
 * makes timing exact by moving the stored target and firing one tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TrifoliumTimer {
  public class Form1Tests : IDisposable {
    /// <summary>
    /// Only private instance members are found; any other name makes the lookup return null and the
    /// helper throw.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    readonly List<Form1> opened = new List<Form1>();

    // A countdown left running would tick inside the next test's dialogs.
    public void Dispose() {
      foreach (Form1 f in opened) {
        Get<Timer>(f, "mainTimer").Stop();
        f.Dispose();
      }
    }

    // Started by the command-line test: runs the program's own start with these arguments and prints
    // what the window shows once it is up.
    static void Main(string[] args) {
      // Runs once the loop goes idle with the window up, prints the clock and the mute flag, then
      // exits so the child process ends.
      Application.Idle += (s, e) => {
        Form1 f = (Form1)Application.OpenForms[0];
        Console.WriteLine(Time(f) + " " + Get<bool>(f, "muteFlag"));
        Application.Exit();
      };
      // Blocks in the program's message loop until the Idle handler exits it.
      typeof(Form1).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }

    static T Get<T>(object o, string name) {
      return (T)o.GetType().GetField(name, Private).GetValue(o);
    }

    static void Set(object o, string name, object value) {
      o.GetType().GetField(name, Private).SetValue(o, value);
    }

    static void Call(object o, string name, params object[] args) {
      o.GetType().GetMethod(name, Private).Invoke(o, args);
    }

    // Runs one of Form1's event handlers, as its control or timer does.
    static void Click(Form1 f, string handler) {
      Call(f, handler, null, EventArgs.Empty);
    }

    static string Time(Form1 f) {
      return Get<Label>(f, "labelHour").Text + ":" + Get<Label>(f, "labelMin").Text + ":" + Get<Label>(f, "labelSec").Text;
    }

    /// <summary>
    /// An empty time skips initTime and keeps the window's startup value.
    /// </summary>
    Form1 Open(string time = "") {
      Form1 f = new Form1(new string[0]);
      opened.Add(f);
      f.Show();
      if (time != "") Call(f, "initTime", time);
      return f;
    }

    static Button Button(Form1 f, string name) {
      return Get<Button>(f, name);
    }

    // Ticks the countdown as if the target were this many seconds away.
    static void TickAt(Form1 f, double seconds) {
      // The tick then sees exactly this many seconds left; a negative value means the target has
      // already passed.
      Set(f, "estimated", DateTime.Now.AddSeconds(seconds));
      Click(f, "mainTimer_Tick");
    }

    static Color BarAt(Form1 f, double fraction) {
      Bitmap bar = (Bitmap)Get<Panel>(f, "panelProgress").BackgroundImage;
      // Reads the pixel at y = 1 at a fraction of the width, e.g. 0.95 on a 200-pixel bar reads x
      // = 190.
      return bar.GetPixel((int)(bar.Width * fraction), 1);
    }

    static bool Alarm(Form1 f) {
      return Get<System.Media.SoundPlayer>(f, "player") != null;
    }

    // Acts on the dialog of type T as soon as it is shown, from inside its modal loop.
    static void Answer<T>(Action<T> act) where T : Form {
      // ShowDialog blocks the test, but its modal loop still dispatches this timer's ticks, so
      // polling every 50 ms can reach the dialog.
      Timer t = new Timer { Interval = 50 };
      t.Tick += (s, e) => {
        // A tick before the dialog is visible finds nothing and polling continues; stopping before
        // acting makes the action run once.
        T d = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
        if (d == null) return;
        t.Stop();
        act(d);
      };
      t.Start();
    }

    [Fact]
    public void StartShowsZeroWithStartEnabled() {
      Form1 f = Open();
      Assert.Equal("00:00:00", Time(f));
      Assert.True(Button(f, "buttonStart").Enabled);
      Assert.False(Button(f, "buttonStop").Enabled);
    }

    [Fact]
    public void CommandLineSetsTimeAndMute() {
      // The assembly's own Main starts the program; 99 minutes and 99 seconds are 6039 s, shown as
      // 01:40:39, option names match in any case, and the later --mute=maybe leaves mute on.
      ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Form1Tests).Assembly.Location + "\" --TIME=0:99:99 --Mute=true --mute=maybe");
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      using (Process p = Process.Start(info)) {
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.Equal("01:40:39 True", output.Trim());
      }
    }

    [Fact]
    public void TimeArgumentRules() {
      Form1 f = Open();
      // Four parts or a non-number give zero; two parts read as minutes and seconds, where 100
      // minutes shows as 0; a negative minute shows as 0 while hour and second stay.
      foreach (string[] c in new[] {
          new[] { "1:2:3:4", "00:00:00" }, new[] { "1:x", "00:00:00" },
          new[] { "100:5", "00:00:05" }, new[] { "7:-1:2", "07:00:02" } }) {
        Call(f, "initTime", c[0]);
        Assert.Equal(c[1], Time(f));
      }
    }

    [Fact]
    public void ClickingDigitsSetsFieldsThroughDialog() {
      Form1 f = Open();
      foreach (string label in new[] { "labelMin_Click", "labelSec_Click" }) {
        Answer<NumInputDialog>(d => {
          d.Controls.OfType<NumericUpDown>().Single().Value = 99;
          d.AcceptButton.PerformClick();
        });
        // The answer is queued first because the handler waits in ShowDialog until the dialog
        // closes.
        Click(f, label);
      }
      Assert.Equal("01:40:39", Time(f));

      // Cancel must keep the time even though the box was changed.
      Answer<NumInputDialog>(d => {
        d.Controls.OfType<NumericUpDown>().Single().Value = 5;
        ((Button)d.CancelButton).PerformClick();
      });
      Click(f, "labelHour_Click");
      Assert.Equal("01:40:39", Time(f));
    }

    [Fact]
    public void CountdownRoundsUpBlinksColonAndShrinksBar() {
      Form1 f = Open("3");
      Click(f, "buttonStart_Click");
      Assert.True(Get<Timer>(f, "mainTimer").Enabled);
      Assert.True(Button(f, "buttonStop").Enabled);
      Assert.False(Button(f, "buttonReset").Enabled);

      // The bar follows the shown second: 2.3 s left shows 3 of 3 and is full at 95%; 1.7 s shows
      // 2 of 3, about 67%, so 0.6 is filled and 0.7 is gray.
      TickAt(f, 2.3);
      Assert.Equal("00:00:03", Time(f));
      Assert.False(Get<Label>(f, "labelSecColon").Visible);
      Assert.Equal(Color.LightSkyBlue.ToArgb(), BarAt(f, 0.95).ToArgb());

      TickAt(f, 1.7);
      Assert.Equal("00:00:02", Time(f));
      Assert.True(Get<Label>(f, "labelSecColon").Visible);
      Assert.Equal(Color.LightSkyBlue.ToArgb(), BarAt(f, 0.6).ToArgb());
      Assert.Equal(Color.Gray.ToArgb(), BarAt(f, 0.7).ToArgb());
    }

    [Fact]
    public void PauseKeepsRemainingSecondsAndResumes() {
      Form1 f = Open("10");
      Click(f, "buttonStart_Click");
      TickAt(f, 7.4);
      Click(f, "buttonStart_Click");
      Assert.False(Get<Timer>(f, "mainTimer").Enabled);
      Assert.True(Button(f, "buttonReset").Enabled);

      Click(f, "buttonStart_Click");
      Assert.True(Get<Timer>(f, "mainTimer").Enabled);
      Assert.False(Button(f, "buttonReset").Enabled);
      // Resuming from 7.4 s left restores the shown 8 s, not 7.4; the range allows for time spent
      // before this check.
      double left = (Get<DateTime>(f, "estimated") - DateTime.Now).TotalSeconds;
      Assert.InRange(left, 7.5, 8.0);
    }

    [Fact]
    public void StopEndsCountdownAndAlarm() {
      Form1 f = Open("5");
      Click(f, "buttonStart_Click");
      TickAt(f, 2.4);
      Click(f, "buttonStop_Click");
      Assert.Equal("00:00:05", Time(f));
      Assert.False(Get<Timer>(f, "mainTimer").Enabled);

      Click(f, "buttonStart_Click");
      TickAt(f, -0.2);
      Click(f, "buttonStop_Click");
      Assert.False(Alarm(f));
      Assert.Equal("00:00:05", Time(f));
      Assert.True(Button(f, "buttonStart").Enabled);
      Assert.False(Button(f, "buttonStop").Enabled);
    }

    [Fact]
    public void ResetClearsTheSetTime() {
      Form1 f = Open("1:2:3");
      Click(f, "buttonStart_Click");
      Click(f, "buttonStart_Click");
      // Reset is tried while paused and must zero the stored hour, min and sec, not only the
      // labels.
      Click(f, "buttonReset_Click");
      Assert.Equal("00:00:00", Time(f));
      Assert.False(Get<bool>(f, "isPaused"));
      Assert.Equal(0, Get<int>(f, "hour") + Get<int>(f, "min") + Get<int>(f, "sec"));
    }

    [Fact]
    public void ExpiryAlarmsBlinksAndStopsAfterAMinute() {
      Form1 f = Open("5");
      Click(f, "buttonStart_Click");
      // Past the target the clock shows zero and start is disabled; 61 s past, the alarm ends and
      // the set time returns.
      TickAt(f, -0.2);
      Assert.False(Button(f, "buttonStart").Enabled);
      Assert.True(Alarm(f));
      Assert.Equal("00:00:00", Time(f));
      Assert.Equal(Color.PaleGreen.ToArgb(), BarAt(f, 0.95).ToArgb());

      TickAt(f, -0.7);
      Assert.Equal(Color.Gray.ToArgb(), BarAt(f, 0.05).ToArgb());

      TickAt(f, -61);
      Assert.False(Alarm(f));
      Assert.Equal("00:00:05", Time(f));
      Assert.True(Button(f, "buttonStart").Enabled);
    }

    [Fact]
    public void MuteTogglesAndSilencesAlarm() {
      Form1 f = Open("5");
      Click(f, "buttonStart_Click");
      TickAt(f, -0.2);
      Image sound = Button(f, "buttonMute").Image;
      // Muting silences a playing alarm and swaps the icon; a later expiry while muted plays
      // nothing.
      Click(f, "buttonMute_Click");
      Assert.True(Get<bool>(f, "muteFlag"));
      Assert.False(Alarm(f));
      Assert.NotSame(sound, Button(f, "buttonMute").Image);

      Click(f, "buttonMute_Click");
      Click(f, "buttonMute_Click");
      Assert.True(Get<bool>(f, "muteFlag"));
      Assert.Equal(16, new Bitmap(Button(f, "buttonMute").Image).Width);

      Click(f, "buttonStop_Click");
      Click(f, "buttonStart_Click");
      TickAt(f, -0.2);
      Assert.False(Alarm(f));
    }

    [Fact]
    public void AboutShowsNameAndVersion() {
      string text = null;
      Form1 f = Open();
      Answer<About>(d => {
        text = d.Controls.OfType<Label>().Single().Text;
        d.AcceptButton.PerformClick();
      });
      Click(f, "buttonInfo_Click");
      Assembly program = typeof(Form1).Assembly;
      // Application.ProductVersion is taken from the informational version attribute, so both
      // parts must match.
      Assert.Equal(program.GetCustomAttribute<AssemblyProductAttribute>().Product + " "
        + program.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, text);
      Assert.Empty(Application.OpenForms.OfType<About>());
    }

    [Fact]
    public void ClosingStopsAlarm() {
      Form1 f = Open("5");
      Click(f, "buttonStart_Click");
      TickAt(f, -0.2);
      Assert.True(Alarm(f));
      // Closing while the alarm plays must clear the player.
      f.Close();
      Assert.False(Alarm(f));
    }
  }
}
