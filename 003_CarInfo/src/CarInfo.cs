/*
 * Shows a car information screen: it keeps a merged copy of the latest car data and GPS values and
 * lists them as rows in a full-size list. On load it posts a request for car info. Replies and
 * other messages from other senders arrive in OnMessage, which copies only the fields they carry
 * into mCarInfo and mGPS and then rebuilds the list. Clicking a row either closes the screen (the
 * back row) or, for a few rows, opens a context menu and posts a request message carrying only the
 * chosen value. Rows are matched by their display text, so the labels in RefreshValues and the
 * cases in lbMain_Click must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using MelmeZo;
using MelmeZo.Controls;
using static MelmeZo.Message;
using MelmeZo.Forms;

#pragma warning disable 0169

namespace CarInfo
{
    /// <summary>
    /// A screen component that displays the stored values and turns row clicks into request
    /// messages.
    /// </summary>
    public class CarInfo : Component
    {
        /// <summary>
        /// The only child control; RefreshValues throws away and rebuilds its items on every
        /// update.
        /// </summary>
        private ListBox lbMain;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Holds every car value received so far. A null field means no message has supplied it
        /// yet, and its row is left out of the list.
        /// </summary>
        private MSG_CAR_INFO mCarInfo = new MSG_CAR_INFO();
        /// <summary>
        /// Holds every GPS value received so far, following the same null-means-hidden rule as
        /// mCarInfo.
        /// </summary>
        private MSG_GPS mGPS = new MSG_GPS();

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the list and keeps the instance returned by Runtime.UpdateControl, so all the
        /// settings below apply to that returned object rather than the freshly constructed one.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbMain = new ListBox();
            this.lbMain = (ListBox)Runtime.UpdateControl(this.lbMain);
            this.SuspendLayout();
            // 
            // lbMain
            // 
            this.lbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbMain.Location = new Point(0, 0);
            this.lbMain.Name = "lbMain";
            this.lbMain.Rows = 8;
            this.lbMain.SelectedIndex = -1;
            this.lbMain.SelectedItem = null;
            this.lbMain.Size = new Size(800, 600);
            this.lbMain.TabIndex = 0;
            this.lbMain.Click += new EventHandler(this.lbMain_Click);
            // 
            // CarInfo
            // 
            this.Controls.Add(this.lbMain);
            this.Name = "BMWInfo";
            this.Size = new Size(800, 600);
            this.ResumeLayout(false);
        }

        public CarInfo()
        {
            InitializeComponent();

            // Both dictionaries are created before any message arrives, because the merge in
            // OnMessage and the loops in RefreshValues use them without null checks.
            mCarInfo.Temperature = new Dictionary<string, float>();
            mCarInfo.Consumption = new Dictionary<string, float>();

            // Starts the list with the back row alone, so the user can leave before any data has
            // arrived.
            lbMain.Items.Add(new ListBox.ListBoxBackItem());
            lbMain.Refresh();
        }

        public override void OnLoaded(EventArgs e)
        {
            // Replies come back asynchronously through OnMessage, which fills the list.
            PostMessage(MESSAGES.WM_GET_CAR_INFO);
        }

        /// <summary>
        /// Rebuilds every row from the stored values in a fixed order, with the back row first. The
        /// selection is saved and restored as an index, not as an item, so it points to whatever
        /// row now sits at that position.
        /// </summary>
        private void RefreshValues()
        {
            int sel = lbMain.SelectedIndex;
            lbMain.Items.Clear();
            lbMain.Items.Add(new ListBox.ListBoxBackItem());
            if (mCarInfo.Speed != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Speed", string.Format("{0} {1}", mCarInfo.Speed.Value, Language.GetString("mph"))));
            if (mCarInfo.MotorSpeed != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("MotorSpeed", string.Format("{0} {1}", mCarInfo.MotorSpeed.Value, Language.GetString("U/min"))));
            if (mCarInfo.Odometer != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Odometer", string.Format("{0} {1}", mCarInfo.Odometer.Value, Language.GetString("Miles"))));
            // The "##.0" format has no required leading digit. For example, 21.37 shows as "21.4"
            // and 0.5 shows as ".5".
            foreach (KeyValuePair<string, float> kvp in mCarInfo.Temperature)
                lbMain.Items.Add(new ListBox.ListBoxItem(kvp.Key + " Temperature", string.Format("{0:##.0} {1}", kvp.Value, Language.GetString("°C"))));
            // The "Consumption " + key label is rebuilt in lbMain_Click to find which key was
            // clicked.
            foreach (KeyValuePair<string, float> kvp in mCarInfo.Consumption)
                lbMain.Items.Add(new ListBox.ListBoxItem("Consumption " + kvp.Key, string.Format("{0:##.0} {1}", kvp.Value, Language.GetString("l/100 km"))));
            if (mCarInfo.Range != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Range", string.Format("{0} {1}", mCarInfo.Range.Value, Language.GetString("Miles"))));
            if (mCarInfo.Distance != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Distance", string.Format("{0} {1}", mCarInfo.Distance.Value, Language.GetString("Miles"))));
            // Hours and minutes are each padded to two digits; for example, 7 and 5 display as
            // "07:05".
            if (mCarInfo.Arrival != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Arrival", string.Format("{0:00}:{1:00}", mCarInfo.Arrival.Value.Hours, mCarInfo.Arrival.Value.Minutes)));
            // A limit of zero or below displays as "---" instead of a number.
            if (mCarInfo.Limit != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Limit", string.Format("{0} {1}", mCarInfo.Limit.Value > 0 ? mCarInfo.Limit.Value.ToString() : "---", Language.GetString("Miles"))));
            if (mCarInfo.AverageSpeed != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("AverageSpeed", string.Format("{0:##.0} {1}", mCarInfo.AverageSpeed.Value, Language.GetString("mph"))));
            if (mCarInfo.Heating != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Heating", string.Format("{0}", Language.GetString(mCarInfo.Heating.Value ? "On" : "Off"))));
            if (mCarInfo.Condition != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Condition", string.Format("{0}", Language.GetString(mCarInfo.Condition.Value ? "On" : "Off"))));
            // Rounds to four decimals and appends the hemisphere letter from the flag; for
            // example, 48.13716 with north set shows "48.1372° N".
            if (mGPS.Latitude != null)
                lbMain.Items.Add(new ListBox.ListBoxItem(Language.GetString("Latitude"), string.Format("{0:##.0000}° {1}", mGPS.Latitude.Value, mGPS.LatitudeNorth? "N" : "S")));
            if (mGPS.Longitude != null)
                lbMain.Items.Add(new ListBox.ListBoxItem(Language.GetString("Longitude"), string.Format("{0:##.0000}° {1}", mGPS.Longitude.Value, mGPS.LongitudeEast? "E" : "W")));
            // The string forms are added as separate rows, so a message that supplies both the
            // number and the string gives two Latitude rows.
            if (mGPS.LatitudeString != null)
                lbMain.Items.Add(new ListBox.ListBoxItem(Language.GetString("Latitude"), mGPS.LatitudeString));
            if (mGPS.LongitudeString != null)
                lbMain.Items.Add(new ListBox.ListBoxItem(Language.GetString("Longitude"), mGPS.LongitudeString));
            if (mGPS.City != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("City", mGPS.City));
            if (mGPS.Street != null)
                lbMain.Items.Add(new ListBox.ListBoxItem("Street", mGPS.Street));
            if (mGPS.Altitude != null)
                lbMain.Items.Add(new ListBox.ListBoxItem(Language.GetString("Altitude"), mGPS.Altitude));
            if (mGPS.UTCtime != null)
                lbMain.Items.Add(new ListBox.ListBoxItem(Language.GetString("UTC"), mGPS.UTCtime));
            lbMain.Refresh();
            // Set after Refresh so the previous position is selected again in the rebuilt list.
            lbMain.SelectedIndex = sel;
        }



        /// <summary>
        /// Messages whose Sender is this component are skipped. Every message is still passed on to
        /// the base handler, and its result is returned.
        /// </summary>
        public override bool OnMessage(MSG msg)
        {
            if (msg.Sender != this)
            {
                if (msg is MSG_GPS)
                {
                    var tmp = msg as MSG_GPS;
                    // The hemisphere flag is copied only together with a non-null value, so a
                    // message without a latitude cannot change the stored direction.
                    if (tmp.Latitude != null)
                    {
                        mGPS.Latitude = tmp.Latitude;
                        mGPS.LatitudeNorth = tmp.LatitudeNorth;
                    }
                    if (tmp.LatitudeString != null)
                        mGPS.LatitudeString = tmp.LatitudeString;
                    if (tmp.Longitude != null)
                    {
                        mGPS.Longitude = tmp.Longitude;
                        mGPS.LongitudeEast = tmp.LongitudeEast;
                    }
                    if (tmp.LongitudeString != null)
                        mGPS.LongitudeString = tmp.LongitudeString;
                    if (tmp.City != null)
                        mGPS.City = tmp.City;
                    if (tmp.Street != null)
                        mGPS.Street = tmp.Street;
                    if (tmp.Street != null)
                        mGPS.Street = tmp.Street;
                    if (tmp.UTCtime != null)
                        mGPS.UTCtime = tmp.UTCtime;
                    if (tmp.Altitude != null)
                        mGPS.Altitude = tmp.Altitude;
                    RefreshValues();
                }
                else if (msg is MSG_CAR_INFO)
                {
                    var tmp = msg as MSG_CAR_INFO;
                    // Each nullable field overwrites the stored value only when present, so a
                    // partial message leaves every other value as it was.
                    if (tmp.PDCActive != null)
                        mCarInfo.PDCActive = tmp.PDCActive;
                    if (tmp.ReverseGear != null)
                        mCarInfo.ReverseGear = tmp.ReverseGear;
                    if (tmp.Speed != null)
                        mCarInfo.Speed = tmp.Speed;
                    if (tmp.MotorSpeed != null)
                        mCarInfo.MotorSpeed = tmp.MotorSpeed;
                    if (tmp.AverageSpeed != null)
                        mCarInfo.AverageSpeed = tmp.AverageSpeed;
                    if (tmp.Odometer != null)
                        mCarInfo.Odometer = tmp.Odometer;
                    // Merges key by key: existing keys are updated, new keys are added and keys
                    // missing from the message are kept. For example, stored {A:20} plus a message
                    // {B:30} gives {A:20, B:30}.
                    if (tmp.Temperature != null)
                    {
                        foreach (KeyValuePair<string, float> kvp in tmp.Temperature)
                        {
                            if (!mCarInfo.Temperature.ContainsKey(kvp.Key))
                                mCarInfo.Temperature.Add(kvp.Key, kvp.Value);
                            else
                                mCarInfo.Temperature[kvp.Key] = kvp.Value;
                        }
                    }
                    if (tmp.Consumption != null)
                    {
                        foreach (KeyValuePair<string, float> kvp in tmp.Consumption)
                        {
                            if (!mCarInfo.Consumption.ContainsKey(kvp.Key))
                                mCarInfo.Consumption.Add(kvp.Key, kvp.Value);
                            else
                                mCarInfo.Consumption[kvp.Key] = kvp.Value;
                        }
                    }
                    if (tmp.Heating != null)
                        mCarInfo.Heating = tmp.Heating;
                    if (tmp.Condition != null)
                        mCarInfo.Condition = tmp.Condition;
                    if (tmp.Range != null)
                        mCarInfo.Range = tmp.Range;
                    if (tmp.Distance != null)
                        mCarInfo.Distance = tmp.Distance;
                    if (tmp.Arrival != null)
                        mCarInfo.Arrival = tmp.Arrival;
                    if (tmp.Limit != null)
                        mCarInfo.Limit = tmp.Limit;
                    RefreshValues();
                }
            }
            return base.OnMessage(msg);
        }


        /// <summary>
        /// Handles a click on the currently selected row: the back row closes the screen, and a few
        /// named rows offer a menu that sends a change request.
        /// </summary>
        private void lbMain_Click(object sender, EventArgs e)
        {
            if (lbMain.SelectedItem is ListBox.ListBoxBackItem)
            {
                this.Close();
                return;
            }
            // A fresh request message in which only the field set below is filled; every other
            // field stays null, matching the non-null merge rule used for incoming data.
            var tmp = new MSG_CAR_INFO();
            tmp.State = MSG.STATE.Request;
            // Identifies the row by its display label from RefreshValues. Rows with no matching
            // case, such as Speed or the temperature rows, do nothing.
            string txt = ((ListBox.ListBoxItem)lbMain.SelectedItem).Text;
            switch (txt)
            {
                case "Distance":
                    // Show returns the chosen label. Any other return value matches no case, so no
                    // message is posted.
                    switch (MelmeZo.Forms.ContextMenu.Show("Reset"))
                    {
                        case "Reset":
                            // Zero is sent as the requested new distance value.
                            tmp.Distance = 0;
                            PostMessage(tmp);
                            break;
                    }
                    break;
                case "AverageSpeed":
                    switch (MelmeZo.Forms.ContextMenu.Show("Reset"))
                    {
                        case "Reset":
                            tmp.AverageSpeed = 0;
                            PostMessage(tmp);
                            break;
                    }
                    break;
                // Offers both states; each choice posts a request carrying only the chosen Heating
                // value.
                case "Heating":
                    switch (MelmeZo.Forms.ContextMenu.Show("On", "Off"))
                    {
                        case "On":
                            tmp.Heating = true;
                            PostMessage(tmp);
                            break;
                        case "Off":
                            tmp.Heating = false;
                            PostMessage(tmp);
                            break;
                    }
                    break;
                case "Condition":
                    switch (MelmeZo.Forms.ContextMenu.Show("On", "Off"))
                    {
                        case "On":
                            tmp.Condition = true;
                            PostMessage(tmp);
                            break;
                        case "Off":
                            tmp.Condition = false;
                            PostMessage(tmp);
                            break;
                    }
                    break;
            }
            // Finds the consumption key by rebuilding each row label; for example, key "Avg"
            // matches "Consumption Avg". The posted dictionary holds only that key, set to 0.
            if (txt.StartsWith("Consumption"))
            {
                tmp.Consumption = new Dictionary<string, float>();
                foreach (KeyValuePair<string, float> kvp in mCarInfo.Consumption)
                {
                    if ("Consumption " + kvp.Key == txt)
                    {
                        switch (MelmeZo.Forms.ContextMenu.Show("Reset"))
                        {
                            case "Reset":
                                tmp.Consumption.Add(kvp.Key, 0.0f);
                                PostMessage(tmp);
                                break;
                        }
                    }
                }
            }

        }
    }

}
