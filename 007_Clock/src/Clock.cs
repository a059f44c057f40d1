/*
 * Shows a menu with a back entry, a date row and a time row, refreshes those rows four times a
 * second from a timer, and lets the user change the system clock. Choosing a row walks the user
 * through pick lists (year, month and day, or hour and minute) and builds the new moment from the
 * current one. It then sets the clock with sudo date on Unix or SetLocalTime elsewhere, and posts
 * a MSG_DATETIME message. The mfUpdate flag holds off the timer's refresh while a click is
 * handled. The nested Date and Time wrappers are the values stored in each row's Data.
 */
using System;
using System.Collections.Generic;
using MelmeZo.Forms;
using static MelmeZo.Message;

namespace Clock {
    public partial class Clock : MelmeZo.Forms.Component {
        /// <summary>
        /// Set at the start of a click so timerRefresh_Tick skips UpdateTime; cleared when nothing
        /// is selected and after a change is applied.
        /// </summary>
        private bool mfUpdate = false;

        public Clock() {
            InitializeComponent();
        }

        public override void OnLoaded(EventArgs e) {
            base.OnLoaded(e);
        }

        /// <summary>
        /// Builds the fixed layout that UpdateTime depends on: the back item at index 0, the
        /// date at 1 and the time at 2.
        /// </summary>
        private void InitList() {
            this.lstMain.Items.Clear();
            DateTime myNow = WindowsTime.Now;
            this.lstMain.Items.Add(new MelmeZo.Menu.MenuItem(MelmeZo.Menu.MENUITEM_TYP.BACK));
            MelmeZo.Menu.MenuItem myDate = new MelmeZo.Menu.MenuItem("Set date");
            myDate.Data.Add(new Date(myNow));
            this.lstMain.Items.Add(myDate);
            MelmeZo.Menu.MenuItem myTime = new MelmeZo.Menu.MenuItem("Set time");
            myTime.Data.Add(new Time(myNow));
            this.lstMain.Items.Add(myTime);
            this.lstMain.Refresh();
        }

        /// <summary>
        /// Puts fresh wrappers into Data[0] of items 1 and 2 and invalidates the list so it
        /// repaints; it depends on InitList having built those items first.
        /// </summary>
        private void UpdateTime() {
            DateTime myNow = DateTime.Now;
            this.lstMain.Items[1].Data[0] = new Date(myNow);
            this.lstMain.Items[2].Data[0] = new Time(myNow);
            this.lstMain.Invalidate();
        }

        /// <summary>
        /// Nothing selected returns at once, the back item closes the component, and any other item
        /// changes the clock and then posts myMsg.
        /// </summary>
        private void lstMain_Click(object sender, EventArgs e) {
            mfUpdate = true;
            DateTime myNow = DateTime.Now;
            MSG_DATETIME myMsg = new MSG_DATETIME();
            myMsg.State = MSG.STATE.COMMAND;
            if (lstMain.SelectedItem == null) {
                mfUpdate = false;
                return;
            }
            if (lstMain.SelectedItem.IsBack) {
                Close();
            }
            else {
                if (lstMain.SelectedItem.Text == "Set date") {
                    List<String> myItems = new List<String>();
                    for (Int32 i = 1900; i <= 2100; i++) {
                        myItems.Add(i.ToString());
                    }
                    String myYear = MelmeZo.Forms.ContextMenu.Show(myItems.ToArray(), myNow.Year.ToString());
                    myItems.Clear();
                    for (Int32 i = 1; i <= 12; i++) {
                        myItems.Add(i.ToString());
                    }
                    String myMonth = MelmeZo.Forms.ContextMenu.Show(myItems.ToArray(), myNow.Month.ToString());
                    myItems.Clear();
                    for (Int32 i = 1; i <= 31; i++) {
                        myItems.Add(i.ToString());
                    }
                    String myDay = MelmeZo.Forms.ContextMenu.Show(myItems.ToArray(), myNow.Day.ToString());
                    // Adding differences rather than building a new DateTime carries over the
                    // hour, minute and second. The steps run as year, then month, then day: from
                    // 15 Mar 2020, picking 2021/5/20 gives 15 Mar 2021, then 15 May 2021, then 20
                    // May 2021. A day past the month's end, such as 31 for April, gives its last
                    // day.
                    myNow = myNow.AddYears(Convert.ToInt32(myYear) - myNow.Year);
                    myNow = myNow.AddMonths(Convert.ToInt32(myMonth) - myNow.Month);
                    myNow = myNow.AddDays(Math.Min(Convert.ToInt32(myDay), DateTime.DaysInMonth(myNow.Year, myNow.Month)) - myNow.Day);
                    myMsg.NewDate = myNow;
                }
                else {
                    if (lstMain.SelectedItem.Text == "Set time") {
                        List<String> myItems = new List<String>();
                        for (Int32 i = 0; i < 24; i++) {
                            myItems.Add(i.ToString());
                        }
                        String myHours = MelmeZo.Forms.ContextMenu.Show(myItems.ToArray(), myNow.Hour.ToString());
                        myItems.Clear();
                        for (Int32 i = 0; i < 60; i++) {
                            myItems.Add(i.ToString());
                        }
                        String myMinutes = MelmeZo.Forms.ContextMenu.Show(myItems.ToArray(), myNow.Minute.ToString());
                        // Adding differences keeps the date, seconds and milliseconds: at
                        // 14:37:22, picking 9 and 5 gives 09:37:22, then 09:05:22.
                        myNow = myNow.AddHours(Convert.ToInt32(myHours) - myNow.Hour);
                        myNow = myNow.AddMinutes(Convert.ToInt32(myMinutes) - myNow.Minute);
                        myMsg.NewTime = myNow;
                    }
                }
                // On Unix the date command gets unpadded month/day/year and hour:minute with
                // seconds fixed at 00, so 9 May 2021 14:05 becomes "5/9/2021 14:5:00";
                // Process.Start returns without waiting for the command to finish.
                if (Environment.OSVersion.Platform == PlatformID.Unix) {
                    String myDateTime = myNow.Month + "/" + myNow.Day + "/" + myNow.Year + " " + myNow.Hour + ":" + myNow.Minute + ":" + "00";
                    System.Diagnostics.Process.Start("/usr/bin/sudo", "/bin/date -s \"" + myDateTime + "\"");    
                }
                else {
                    // Elsewhere the WindowsTime.Now setter passes the value to SetLocalTime.
                    WindowsTime.Now = myNow;
                }
                // Called directly, so the rows show the new value even though mfUpdate still holds
                // off the timer.
                UpdateTime();
                this.PostMessage(myMsg);
                mfUpdate = false;
            }
        }

        /// <summary>
        /// InitList must run before the timer starts, because every tick writes into items 1 and 2.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            this.InitList();
            this.timerRefresh.Start();
        }

        private void timerRefresh_Tick(object sender, EventArgs e) {
            if (!mfUpdate) {
                UpdateTime();
            }
        }

        /// <summary>
        /// Wraps a fixed moment for a row's Data and renders it as a short date; it never changes,
        /// so UpdateTime replaces it.
        /// </summary>
        public class Date {
            public DateTime Current;
            public Date(DateTime Current) {
                this.Current = Current;
            }
            public override string ToString() {
                return Current.ToShortDateString();
            }
        }

        /// <summary>
        /// Like Date, but renders the long time string.
        /// </summary>
        public class Time {
            public DateTime Current;
            public Time(DateTime Current) {
                this.Current = Current;
            }
            public override string ToString() {
                return Current.ToLongTimeString();
            }
        }

        public class WindowsTime {
            /// <summary>
            /// Mirrors the Win32 SYSTEMTIME layout: eight 16-bit fields whose declared order
            /// SetLocalTime relies on.
            /// </summary>
            private struct SYSTEMTIME {
                public ushort wYear;
                public ushort wMonth;
                public ushort wDayOfWeek;
                public ushort wDay;
                public ushort wHour;
                public ushort wMinute;
                public ushort wSecond;
                public ushort wMilliseconds;

                public void FromDateTime(DateTime time) {
                    wYear = (ushort)time.Year;
                    wMonth = (ushort)time.Month;
                    // DayOfWeek numbers Sunday as 0, the same convention SYSTEMTIME uses.
                    wDayOfWeek = (ushort)time.DayOfWeek;
                    wDay = (ushort)time.Day;
                    wHour = (ushort)time.Hour;
                    wMinute = (ushort)time.Minute;
                    // Seconds and milliseconds are zeroed, so 14:05:37 is set as 14:05:00,
                    // matching the Unix path's fixed :00.
                    wSecond = 0;
                    wMilliseconds = 0;
                }

                public DateTime ToDateTime() {
                    return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
                }

                public static DateTime ToDateTime(SYSTEMTIME time) {
                    return time.ToDateTime();
                }
            }
            [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
            private static extern bool SetLocalTime(ref SYSTEMTIME Time);
            public static DateTime Now {
                get {
                    return DateTime.Now;
                }
                set {
                    SYSTEMTIME time = new SYSTEMTIME();
                    time.FromDateTime(value);
                    // A false return and any thrown exception, such as Kernel32.dll failing to
                    // load, both end in the same message.
                    try {
                        if (!SetLocalTime(ref time))
                            MessageBox.Show("Could not set datetime.");
                    }
                    catch {
                        MessageBox.Show("Could not set datetime.");
                    }
                }
            }
        }
    }
}
