/*
 * Shows a menu with the current date and time, refreshed by a 250 ms timer, and lets the user pick
 * new values to set the system clock. InitList builds the Back, date and time items once in
 * OnLoad. UpdateTime then rewrites the Data of items 1 and 2 in place, so it depends on that
 * order. A click gathers choices from pick lists that return the chosen string, then applies the
 * result through sudo date on Unix or SetLocalTime on Windows, and posts a MSG_DATETIME. The
 * mfUpdate flag makes the timer skip its refresh while a click is being handled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MelmeZo.Data;
using MelmeZo.Config;
using static MelmeZo.Message;
using MelmeZo.Controls;
using static MelmeZo.Menu;
using MelmeZo.Forms;
using MelmeZo.Interfaces;
using MenuItem = MelmeZo.Menu.MenuItem;

namespace Clock
{
	public class Clock : MelmeZo.Forms.Component, NoMainRegion
	{
		private System.ComponentModel.IContainer components = null;

		private Timer timerRefresh;

		private MelmeZo.Controls.Menu lstMain;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lstMain = new MelmeZo.Controls.Menu();
			this.lstMain = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(this.lstMain);
			this.timerRefresh = new Timer(this.components);
			this.SuspendLayout();
			// 
			// lstMain
			// 
			this.lstMain.BackColor = System.Drawing.Color.Transparent;
			this.lstMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstMain.Location = new System.Drawing.Point(0, 0);
			this.lstMain.Name = "lstMain";
			this.lstMain.SelectedIndex = 0;
			this.lstMain.SelectedItem = null;
			this.lstMain.Size = new System.Drawing.Size(150, 150);
			this.lstMain.TabIndex = 0;
			this.lstMain.Click += new System.EventHandler(this.lstMain_Click);
			// 
			// timerRefresh
			// 
			this.timerRefresh.Interval = 250;
			this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);

			// 
			// Clock
			// 
			this.Controls.Add(this.lstMain);
			this.Name = "Clock";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Set by lstMain_Click while it works so that timerRefresh_Tick leaves the items alone,
		/// and cleared again when the click finishes or finds no selection.
		/// </summary>
		private bool mfUpdate = false;


		public Clock()
			: base()

		{

			InitializeComponent();
		}

		public override void OnLoaded(EventArgs e)
		{
			base.OnLoaded(e);
		}

		/// <summary>
		/// Rebuilds the list from scratch: index 0 is Back, index 1 a Date and index 2 a Time, each
		/// held as Data[0]. UpdateTime writes to these indices, so this must run first and the
		/// order must be kept.
		/// </summary>
		private void InitList()
		{
			lstMain.Items.Clear();

			DateTime Current = Clock.WindowsTime.Now;

			lstMain.Items.Add(new MenuItem(MENUITEM_TYP.BACK));

			MenuItem mi = new MenuItem("Set date");
			mi.Data.Add(new Date(Current));
			lstMain.Items.Add(mi);

			mi = new MenuItem("Set time");
			mi.Data.Add(new Time(Current));
			lstMain.Items.Add(mi);

			lstMain.Refresh();
		}

		private void UpdateTime()
		{

			DateTime Current = System.DateTime.Now;

			// The entries are replaced with new wrapper objects rather than changed in place;
			// Invalidate then repaints the list with the new text.
			lstMain.Items[1].Data[0] = new Date(Current);
			lstMain.Items[2].Data[0] = new Time(Current);

			lstMain.Invalidate();

		}

		#region Indirect Methods

		/// <summary>
		/// Wraps a DateTime so that the item's data renders in short date form through ToString;
		/// Time below does the same in long time form.
		/// </summary>
		public class Date
		{
			public DateTime Current;

			public Date(DateTime Current)
			{
				this.Current = Current;
			}

			public override string ToString()
			{
				return Current.ToShortDateString();
			}
		}

		public class Time
		{
			public DateTime Current;

			public Time(DateTime Current)
			{
				this.Current = Current;
			}

			public override string ToString()
			{
				return Current.ToLongTimeString();
			}
		}

		#endregion

		#region Direct Method

		/// <summary>
		/// Reads and writes the local clock on Windows. The getter returns DateTime.Now; the setter
		/// copies the value into SYSTEMTIME and calls SetLocalTime.
		/// </summary>
		public class WindowsTime
		{

			/// <summary>
			/// Sequential layout of eight ushort fields in the order of the Win32 SYSTEMTIME
			/// structure, so it can be passed by reference to SetLocalTime.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			private struct SYSTEMTIME
			{
				public ushort wYear;
				public ushort wMonth;
				public ushort wDayOfWeek;
				public ushort wDay;
				public ushort wHour;
				public ushort wMinute;
				public ushort wSecond;
				public ushort wMilliseconds;

				public void FromDateTime(DateTime time)
				{
					wYear = (ushort)time.Year;
					wMonth = (ushort)time.Month;
					wDayOfWeek = (ushort)time.DayOfWeek;
					wDay = (ushort)time.Day;
					wHour = (ushort)time.Hour;
					wMinute = (ushort)time.Minute;
					// Seconds and milliseconds are zeroed, so a new clock value always lands on a
					// whole minute: 14:37:52 is set as 14:37:00.
					wSecond = 0;
					wMilliseconds = 0;
				}

				public DateTime ToDateTime()
				{
					return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
				}

				public static DateTime ToDateTime(SYSTEMTIME time)
				{
					return time.ToDateTime();
				}
				
			}

			[System.Runtime.InteropServices.DllImport("Kernel32.dll")]
			private static extern bool SetLocalTime(ref SYSTEMTIME Time);

			public static DateTime Now
			{
				set
				{
					SYSTEMTIME ST = new SYSTEMTIME();
					ST.FromDateTime(value);

					// A false return and any exception from the call, such as the DLL not being
					// found, both end in the same message box; nothing is rethrown.
					try
					{
						if (!SetLocalTime(ref ST))
							MelmeZo.Forms.MessageBox.Show("Could not set datetime.");
					}
					catch (Exception)
					{
						MelmeZo.Forms.MessageBox.Show("Could not set datetime.");
					}
				}

				get
				{
					return DateTime.Now;
				}
			}
		}

		#endregion

		private void lstMain_Click(object sender, EventArgs e)
		{
			mfUpdate = true;
			// The pickers start from the current local time, and fields that are not picked keep
			// their value: Set time keeps today's date, and Set date keeps the current time of
			// day.
			DateTime Current = System.DateTime.Now;

			if (this.lstMain.SelectedItem == null)
			{
				mfUpdate = false;
				return;
			}

			MSG_DATETIME msg = new MSG_DATETIME();
			msg.State = MSG.STATE.PRESET;

			if (lstMain.SelectedItem.IsBack)
			{
				Close();
				return;
			}
			else if (lstMain.SelectedItem.Text == "Set date")
			{

				List<string> vals = new List<string>();

				// Years offered run from 1900 to 2100 inclusive.
				for (int i = 1900; i <= 2100; i++) vals.Add(i.ToString());
				string Year = MelmeZo.Forms.ContextMenu.Show(vals.ToArray(), Current.Year.ToString());

				vals.Clear();

				for (int i = 1; i <= 12; i++) vals.Add(i.ToString());
				string Month = MelmeZo.Forms.ContextMenu.Show(vals.ToArray(), Current.Month.ToString());

				vals.Clear();

				// All 31 days are offered for every month; the clamp below handles days the month
				// lacks.
				for (int i = 1; i <= 31; i++) vals.Add(i.ToString());
				string Day = MelmeZo.Forms.ContextMenu.Show(vals.ToArray(), Current.Day.ToString());


				// Each delta uses the already-shifted value: from 2020-03-10, picking 2021/4/15
				// gives 2021-03-10, then Apr 10, then 2021-04-15. AddYears and AddMonths clamp the
				// day to the target month's length, so the day goes last; a day past the month's
				// end, such as 31 for April, gives its last day.
				Current = Current.AddYears(Convert.ToInt32(Year) - Current.Year);
				Current = Current.AddMonths(Convert.ToInt32(Month) - Current.Month);
				Current = Current.AddDays(Math.Min(Convert.ToInt32(Day), DateTime.DaysInMonth(Current.Year, Current.Month)) - Current.Day);

				msg.NewDate = Current;

			}
			else if (lstMain.SelectedItem.Text == "Set time")
			{

				List<string> vals = new List<string>();

				for (int i = 0; i < 24; i++) vals.Add(i.ToString());
				string Hour = MelmeZo.Forms.ContextMenu.Show(vals.ToArray(), Current.Hour.ToString());

				vals.Clear();

				for (int i = 0; i < 60; i++) vals.Add(i.ToString());
				string Minute = MelmeZo.Forms.ContextMenu.Show(vals.ToArray(), Current.Minute.ToString());

				// Adding the difference moves only the hour and minute within the same day. At
				// 10:45, picking 8 and 5 gives -2 hours to 8:45, then -40 minutes to 8:05.
				Current = Current.AddHours(Convert.ToInt32(Hour) - Current.Hour);
				Current = Current.AddMinutes(Convert.ToInt32(Minute) - Current.Minute);

				msg.NewTime = Current;

			}

			if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
			{
				// Built in month/day/year order without zero padding and with seconds fixed at 00,
				// so 2021-04-15 09:05 becomes 4/15/2021 9:5:00. The process is started and not
				// waited on.
				string Parameter = Current.Month + "/" + Current.Day + "/" + Current.Year + " " + Current.Hour + ":" + Current.Minute + ":00";
				System.Diagnostics.Process.Start("/usr/bin/sudo", "/bin/date -s \"" + Parameter + "\"");
			}
			else
				Clock.WindowsTime.Now = Current;

			// Reloads the shown values from the clock right after setting it and before the
			// message is posted.
			UpdateTime();

			PostMessage(msg);

			mfUpdate = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			this.InitList();
			timerRefresh.Start();
		}

		/// <summary>
		/// Fires every 250 ms, the interval set in InitializeComponent.
		/// </summary>
		private void timerRefresh_Tick(object sender, EventArgs e)
		{
			if (!mfUpdate)
			{
				UpdateTime();
			}
		}
	}
}
