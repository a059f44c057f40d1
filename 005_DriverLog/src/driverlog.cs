/*
 * Keeps a driver's logbook for one trip at a time. Four full-screen lists swap visibility to act
 * as a main menu, an info page, an input page and a target picker, and each value row is a
 * sub-item stored in mFields under a short key. GPS messages fill alternating latitude and
 * longitude slots; while the trip runs, the great-circle distance between the two latest fixes is
 * added to the driven kilometres. The run row's text holds the trip state, and saving copies eight
 * info fields into a book serialized to an XML file named after target, date and time, while a
 * separate dictionary goes to daten.xml.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelmeZo;
using static MelmeZo.Message;
using MelmeZo.Controls;
using MelmeZo.Forms;
using System.Xml.Serialization;

namespace DriverLog
{
    /// <summary>
    /// Derives from the MelmeZo component base, which supplies Config, AssemblyName, Visible, Hide
    /// and the message hook overridden below.
    /// </summary>
    public class DriverLog : MelmeZo.Forms.Component
    {
        // container for all labels
        Dictionary<string, MelmeZo.Controls.ListBox.ListBoxItem> mFields = new Dictionary<string, MelmeZo.Controls.ListBox.ListBoxItem>();
        //Strings
        private const string strNumbers = "0123456789";
        private const string strText = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz ";
        private const string strNumberText = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz 0123456789";
        private static string strEingaben;
        //strings end

        //doubles

        private double dintStrecke = 0.0;
        /// <summary>
        /// Breit slots hold latitudes and Lang slots longitudes, as OnMessage stores them; slots 1
        /// and 2 alternate, so the pair always spans the two latest values of each coordinate.
        /// </summary>
        private double dintLang1;
        private double dintLang2;
        private double dintBreit1;
        private double dintBreit2;
        /// <summary>
        /// Chooses the slot for the next latitude (Breit) or longitude (Lang): false means slot 1,
        /// true means slot 2.
        /// </summary>
        private bool iZaehlerLang = false;
        private bool iZaehlerBreit = false;
        /// <summary>
        /// Counts every coordinate received, latitude and longitude each adding one, whether or not
        /// a trip runs; Rechnen reads its parity to tell when a pair is complete.
        /// </summary>
        private ulong iZaelerRechnen = 0;

        //nodes
        private MelmeZo.Controls.ListBox drvlogMain;
        private MelmeZo.Controls.ListBox mainTargets;
        private MelmeZo.Controls.ListBox drvinfo;
        private MelmeZo.Controls.ListBox drveingabe;
        //Daten
        private SerializableDictionary<string, string> SFDaten = new SerializableDictionary<string, string>();
        /// <summary>
        /// The current trip's book; BookSave overwrites its eight keys from the info rows each
        /// time, and BookLoad replaces the whole object.
        /// </summary>
        private SerializableDictionary<string, string> SFBook = new SerializableDictionary<string, string>();

        /// <summary>
        /// Stays null in this class, so Dispose has nothing of its own to release.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// daten.xml is read before the base load runs.
        /// </summary>
        public override void OnLoaded(EventArgs e)
        {
            DataLoad();
            base.OnLoaded(e);
        }

        /// <summary>
        /// While a trip runs and the component is shown, closing only hides it, so the run state
        /// and distance survive; otherwise the book is saved before the real close.
        /// </summary>
        public override void Close()
        {
            if (mFields["run"].Text == "run" && base.Visible == true)
            {
                base.Hide();
            }
            else
            {
                BookSave();
                base.Close();
            }
        }
              

        private string BookFile(string Datum, string Time)
        {
            // BookLoad finds a file only when it is given the same date and time strings that
            // BookSave used to write it. A short date such as 12/13/2026 would name folders, so
            // its slashes become dashes.
            return mFields["target"].Text + " am " + Datum.Replace('/', '-') + " um " + Time + " Uhr.xml";
        }

        // The logbooks and daten.xml share the folder of the settings, whose name is lower-cased;
        // two folder names that differ only in case are mixed up under MONO_IOMAP.
        public void BookLoad(string Datum, string Time)
        {
            {
                // DeSerializeObject takes the object by ref and SFBook is reassigned from obj1, so
                // whatever it hands back becomes the book; the cast expects a string-to-string
                // SerializableDictionary.
                object obj1 = SFBook;
                MelmeZo.Runtime.DeSerializeObject(ref obj1,
                                                    base.AssemblyName.ToLower(),
                                                    BookFile(Datum, Time));
                SFBook = (SerializableDictionary<string, string>)obj1;
            }
        }

        public void BookSave()
        {
            {
                // The trip's fields go into the book before it is written.
                foreach (string field in new string[] { "date", "target", "issue", "aktdist", "kmstart", "kmtarget", "meet", "driver" })
                    SFBook[field] = mFields[field].Text;
                object obj1 = SFBook;
                string Datum, Time;
                Datum = DateTime.Now.Date.ToShortDateString();
                // Hours, minutes and seconds are joined with apostrophes and not zero-padded, so
                // 9:05:03 becomes 9'5'3; two saves for the same target within one second get the
                // same file name.
                Time = DateTime.Now.TimeOfDay.Hours.ToString() + "'" + DateTime.Now.TimeOfDay.Minutes.ToString() + "'" + DateTime.Now.TimeOfDay.Seconds.ToString();
                MelmeZo.Runtime.SerializeObject(ref obj1,
                                                    base.AssemblyName.ToLower(),
                                                    BookFile(Datum, Time));
            }
        }

        public void DataLoad()
        {
            {
                // Same by-ref round trip as BookLoad, with the fixed name daten.xml in the
                // settings folder.
                object obj1 = SFDaten;
                MelmeZo.Runtime.DeSerializeObject(ref obj1,
                                                    base.AssemblyName.ToLower(),
                                                    "daten.xml");
                SFDaten = (SerializableDictionary<string, string>)obj1;
            }
        }

        public void DataSave()
        {
            {
                object obj1 = SFDaten;
                // Writes whatever SFDaten holds; the main menu's save row puts the date into it
                // first.
                MelmeZo.Runtime.SerializeObject(ref obj1,
                                                    base.AssemblyName.ToLower(),
                                                    "daten.xml");
            }
        }

        public DriverLog()
        {
            // Must run first, because the four lists filled below are created there.
            InitializeComponent();

            // The home and business addresses that Heimat and Geschäft take as the target; they
            // are set in Config -> Components.
            Config.Add(new MelmeZo.Config.StringConfigElement() { Key = "HOME", Name = "Heimat", Editable = true });
            Config.Add(new MelmeZo.Config.StringConfigElement() { Key = "BUSINESS", Name = "Geschäft", Editable = true });
          
            // Each list starts with a back item at index 0 and a separator at index 1, so the
            // click handlers count their rows from 2.
            drvlogMain.Items.Add(new MelmeZo.Controls.ListBox.ListBoxBackItem());
            drvlogMain.Items.Add(new MelmeZo.Controls.ListBox.ListBoxSeperatorItem());
            // All four lists share mFields, so every field key must be unique across them;
            // Dictionary.Add throws on a duplicate.
            AddEntry(ref drvlogMain, "Info", "info");
            AddEntry(ref drvlogMain, "Eingabe", "input");
            AddEntry(ref drvlogMain, "Start", "run");
            AddEntry(ref drvlogMain, "Speichern", "save");

            drvinfo.Items.Add(new MelmeZo.Controls.ListBox.ListBoxBackItem());
            drvinfo.Items.Add(new MelmeZo.Controls.ListBox.ListBoxSeperatorItem());
            AddEntry(ref drvinfo, "Datum", "date");
            AddEntry(ref drvinfo, "Reiseziel", "target");
            AddEntry(ref drvinfo, "Reisezweck", "issue");
            AddEntry(ref drvinfo, "Gefahrene Km", "aktdist");
            drvinfo.Items.Add(new MelmeZo.Controls.ListBox.ListBoxSeperatorItem());
            AddEntry(ref drvinfo, "Kilometerstand Start", "kmstart");
            AddEntry(ref drvinfo, "Kilometerstand Ziel", "kmtarget");
            AddEntry(ref drvinfo, "aufgesuchte Person", "meet");
            AddEntry(ref drvinfo, "Fahrer", "driver");


            drveingabe.Items.Add(new MelmeZo.Controls.ListBox.ListBoxBackItem());
            drveingabe.Items.Add(new MelmeZo.Controls.ListBox.ListBoxSeperatorItem());
            // Rows land at indices 2 to 8 in this order; the tables in drveingabe_Click follow the
            // same order.
            AddEntry(ref drveingabe, "Fahrer", "driverin");
            AddEntry(ref drveingabe, "Startort", "startin");
            AddEntry(ref drveingabe, "Zielort", "targetin");
            AddEntry(ref drveingabe, "Grund", "issuein");
            AddEntry(ref drveingabe, "aufgesuchte Person", "meetin");
            AddEntry(ref drveingabe, "Start/Km", "startkmin");
            AddEntry(ref drveingabe, "Ziel/Km", "targetkmin");


            mainTargets.Items.Add(new MelmeZo.Controls.ListBox.ListBoxBackItem());
            mainTargets.Items.Add(new MelmeZo.Controls.ListBox.ListBoxSeperatorItem());
            // Indices here: Manuel 2, separator 3, Heimat 4, Geschäft 5, Ziel1 to Ziel5 at 6 to
            // 10.
            AddEntry(ref mainTargets, "Manuel", "manuel");
            mainTargets.Items.Add(new MelmeZo.Controls.ListBox.ListBoxSeperatorItem());
            AddEntry(ref mainTargets, "Heimat", "home");
            AddEntry(ref mainTargets, "Geschäft", "bigb");
            AddEntry(ref mainTargets, "Ziel1", "mt1");
            AddEntry(ref mainTargets, "Ziel2", "mt2");
            AddEntry(ref mainTargets, "Ziel3", "mt3");
            AddEntry(ref mainTargets, "Ziel4", "mt4");
            AddEntry(ref mainTargets, "Ziel5", "mt5");
            // The menu rows show no value; the run row's text also serves as the trip state and
            // starts empty, which counts as not running.
            mFields["info"].Text = "";
            mFields["input"].Text = "";
            mFields["run"].Text = "";
            mFields["save"].Text = "";
            mFields["date"].Text = DateTime.Now.Date.ToShortDateString();
        }

        /// <summary>
        /// Pairs a label item with a value sub-item that starts as "-" and is kept in mFields under
        /// field, so later code changes the shown value through mFields[field].Text.
        /// </summary>
        private void AddEntry(ref MelmeZo.Controls.ListBox lb,
                                string name, string field)
        {
            MelmeZo.Controls.ListBox.ListBoxItem lbi = new MelmeZo.Controls.ListBox.ListBoxItem(name);
            mFields.Add(field, new MelmeZo.Controls.ListBox.ListBoxItem("-"));
            lbi.SubItems.Add(mFields[field]);
            lb.Items.Add(lbi);
        }

        /// <summary>
        /// Spherical law of cosines: degrees are turned into radians, and the central angle is
        /// scaled by eradius, so the result is in that radius's unit. Example: one degree of
        /// longitude on the equator gives acos(cos 1°) ≈ 0.017453 rad, about 111.3.
        /// </summary>
        private double GetDistance(double Latitude1, double Longitude1, double Latitude, double Longitude)
        {
            const double pi = Math.PI;
            const double eradius = 6378.13720703125;

            Latitude = Latitude * pi / 180;
            Longitude = Longitude * pi / 180;
            double Latitude2 = Latitude1 * pi / 180;
            double Longitude2 = Longitude1 * pi / 180;
            // Rounding can push the cosine of nearly identical points a hair above 1, where Acos
            // returns NaN; Min caps it at 1 so the distance is 0.
            return eradius * Math.Acos(Math.Min(1.0,
                Math.Sin(Latitude2) * Math.Sin(Latitude)
                + Math.Cos(Latitude2) * Math.Cos(Latitude)
            * Math.Cos(Longitude2 - Longitude)
                ));
        }

        private void Rechnen(ulong count)
        { 
            // Coordinates arrive one at a time, so only even counts have a fresh lat/long pair.
            // Counts 1 to 3 are skipped because slot 2 is still unfilled at count 2. Example: the
            // first message with both coordinates reaches 2, the second reaches 4 and measures fix
            // 1 to fix 2, and the third reaches 6 and measures fix 2 to fix 3.
            if ((count > 3 && count % 2 == 0 && mFields["run"].Text == "run") || count == 0)
            {
                double calcStr = GetDistance(dintBreit1, dintLang1, dintBreit2, dintLang2);
                if (calcStr < 0)
                {
                    calcStr = calcStr * -1;
                }
                // The total is only ever added to, so a later run continues from the earlier sum;
                // rounding affects only the display, e.g. 12.345 shows as 12.3.
                dintStrecke = dintStrecke + calcStr;
                mFields["aktdist"].Text = Math.Round(dintStrecke, 1).ToString();
            }
        }

        /// <summary>
        /// Catch incoming Message
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override bool OnMessage(MSG msg)
        {
            switch (msg.Msg)
            {
                case MESSAGES.MSG_GPS:
                    MSG_GPS gps = (MSG_GPS)msg;

                    // A missing latitude leaves its slot and toggle unchanged, so the alternation
                    // stays in step with the values actually received.
                    if (gps.Latitude != null) { 
                        if(!iZaehlerBreit){
                        dintBreit1 = gps.Latitude.Value;
                        iZaehlerBreit = true;
                        iZaelerRechnen = iZaelerRechnen + 1;
                        Rechnen(iZaelerRechnen);
                        }else{
                        dintBreit2 = gps.Latitude.Value;
                        iZaehlerBreit = false;
                        iZaelerRechnen = iZaelerRechnen + 1;
                        Rechnen(iZaelerRechnen);
                        }
                    }

                    // Longitude follows the same alternation as latitude, and its Rechnen call
                    // usually completes the pair.
                    if (gps.Longitude != null) { 
                        if(!iZaehlerLang){
                        dintLang1 = gps.Longitude.Value;
                        iZaehlerLang = true;
                        iZaelerRechnen = iZaelerRechnen + 1;
                        Rechnen(iZaelerRechnen);
                        }else{
                        dintLang2 = gps.Longitude.Value;
                        iZaehlerLang = false;
                        iZaelerRechnen = iZaelerRechnen + 1;
                        Rechnen(iZaelerRechnen);
                        }
                    }
                    break;

                case MESSAGES.MSG_DARKNIGHT_CHANGED:
                    // Whichever list is visible repaints after the day/night change.
                    if (drvlogMain.Visible == true) drvlogMain.Refresh();
                    if (drvinfo.Visible == true) drvinfo.Refresh();
                    if (drveingabe.Visible == true) drveingabe.Refresh();
                    if (mainTargets.Visible == true) mainTargets.Refresh();
                    break;
            }
            // Every message, handled here or not, is passed on to the base class.
            return base.OnMessage(msg);
        }


        private void drvlogMain_Click(object sender, EventArgs e)
        {
            // The back item is index 0, so none of the index checks below also fire for it.
            if (drvlogMain.SelectedItem is MelmeZo.Controls.ListBox.ListBoxBackItem)
            {
                Close();
            }

            // Main menu rows: 2 Info, 3 Eingabe, 4 Start/Stop, 5 Speichern.
            if (drvlogMain.SelectedIndex.Equals(2))
            {
                drvinfo.Visible = true;
                drvlogMain.Visible = false;

            }

            if (drvlogMain.SelectedIndex.Equals(3))
            {

                drveingabe.Visible = true;
                drvlogMain.Visible = false;

            }

            if (drvlogMain.SelectedIndex.Equals(4))
            {
                // Pressing while running saves the book and sets "hold"; pressing while empty or
                // on hold sets "run", which lets Rechnen add distance.
                if (mFields["run"].Text == "run")
                {
                    BookSave();
                    drvlogMain.Items[4] = "Start";
                    mFields["run"].Text = "hold";
                }
                else
                {
                    drvlogMain.Items[4] = "Stop";
                    mFields["run"].Text = "run";
                }
            }

            if (drvlogMain.SelectedIndex.Equals(5))
            {
                {
                    // Keeps the date in daten.xml, then writes the trip book, which also gets a
                    // fresh time-stamped file name.
                    SFDaten["date"] = mFields["date"].Text;
                    DataSave();
                    BookSave();
                }
                
            }


            // Repaints after any change to the row texts above.
            drvlogMain.Refresh();
        }

        private void drvinfo_Click(object sender, EventArgs e)
        {
            // Only the back item reacts; the value rows here are for display only.
            if (drvinfo.SelectedItem is MelmeZo.Controls.ListBox.ListBoxBackItem)
            {
                drvlogMain.Visible = true;
                drvinfo.Visible = false;

            }

            drvinfo.Refresh();
        }

        private void drveingabe_Click(object sender, EventArgs e)
        {
            if (drveingabe.SelectedItem is MelmeZo.Controls.ListBox.ListBoxBackItem)
            {
                drvlogMain.Visible = true;
                drveingabe.Visible = false;
            }

            // Zielort opens the target list; every other row edits its value on the keyboard and
            // shows it in its Info row too.
            if (drveingabe.SelectedIndex.Equals(4))
            {
                mainTargets.Visible = true;
                drveingabe.Visible = false;
            }
            else if (drveingabe.SelectedIndex >= 2)
            {
                // Both tables are indexed by row (SelectedIndex minus 2). Null in fields marks
                // Zielort, which the branch above handles, and null in infos marks rows with no
                // Info counterpart. Example: Start/Km at index 7 gives row 5, editing startkmin
                // and copying it to kmstart.
                string[] fields = { "driverin", "startin", null, "issuein", "meetin", "startkmin", "targetkmin" };
                string[] infos = { "driver", null, null, "issue", "meet", "kmstart", "kmtarget" };
                int row = drveingabe.SelectedIndex - 2;
                // The keyboard dialog opens with the current text, and its return value replaces
                // it.
                mFields[fields[row]].Text = KeyboardDialog.Show(mFields[fields[row]].Text);
                if (infos[row] != null)
                    mFields[infos[row]].Text = mFields[fields[row]].Text;
            }

            drveingabe.Refresh();
        }

        private void mainTargets_Click(object sender, EventArgs e)
        {
            // Going back from the target picker leads to the main menu, not the input page.
            if (mainTargets.SelectedItem is MelmeZo.Controls.ListBox.ListBoxBackItem)
            {

                drvlogMain.Visible = true;
                mainTargets.Visible = false;

            }

            // The typed Manuel text becomes the trip target, which also names the book file.
            if (mainTargets.SelectedIndex.Equals(2))
            {
                mFields["manuel"].Text = KeyboardDialog.Show(mFields["manuel"].Text);
                mFields["target"].Text = mFields["manuel"].Text;
                drvlogMain.Visible = true;
                mainTargets.Visible = false;
            }

            if (mainTargets.SelectedIndex.Equals(4))
            {
                // Config is read at each pick, so a home address changed in the settings applies
                // the next time Heimat is chosen.
                mFields["home"].Text = ((MelmeZo.Config.StringConfigElement)Config["HOME"]).Value;
                mFields["target"].Text = mFields["home"].Text;
                drvlogMain.Visible = true;
                mainTargets.Visible = false;
            }

            if (mainTargets.SelectedIndex.Equals(5))
            {
                mFields["bigb"].Text = ((MelmeZo.Config.StringConfigElement)Config["BUSINESS"]).Value;
                mFields["target"].Text = mFields["bigb"].Text;
                drvlogMain.Visible = true;
                mainTargets.Visible = false;
            }

            mainTargets.Refresh();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the container only on an explicit dispose; the base class then does its own
            // cleanup.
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
            this.drvlogMain = new MelmeZo.Controls.ListBox();
            drvlogMain = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(drvlogMain);
            this.mainTargets = new MelmeZo.Controls.ListBox();
            mainTargets = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(mainTargets);
            this.drvinfo = new MelmeZo.Controls.ListBox();
            this.drvinfo = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(this.drvinfo);
            this.drveingabe = new MelmeZo.Controls.ListBox();
            this.drveingabe = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(this.drveingabe);
            this.SuspendLayout();

            // drvlogMain
            // 
            this.drvlogMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drvlogMain.Font = new System.Drawing.Font("Arial", 30F, System.Drawing.FontStyle.Bold);
            this.drvlogMain.Location = new System.Drawing.Point(0, 0);
            this.drvlogMain.Name = "drvlogMain";
            this.drvlogMain.Rows = 6;
            this.drvlogMain.SelectedIndex = -1;
            this.drvlogMain.SelectedItem = null;
            this.drvlogMain.Size = new System.Drawing.Size(150, 150);
            this.drvlogMain.TabIndex = 0;
            this.drvlogMain.Click += new System.EventHandler(this.drvlogMain_Click);
            // 
            // mainTargets
            // 
            this.mainTargets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTargets.Location = new System.Drawing.Point(0, 0);
            this.mainTargets.Name = "mainTargets";
            this.mainTargets.Rows = 6;
            this.mainTargets.SelectedIndex = -1;
            this.mainTargets.SelectedItem = null;
            this.mainTargets.Size = new System.Drawing.Size(150, 150);
            this.mainTargets.TabIndex = 1;
            this.mainTargets.Click += new System.EventHandler(this.mainTargets_Click);
            this.mainTargets.Visible = false;
            // 
            // drvinfo
            // 
            this.drvinfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drvinfo.Location = new System.Drawing.Point(0, 0);
            this.drvinfo.Name = "drvinfo";
            this.drvinfo.Rows = 6;
            this.drvinfo.SelectedIndex = -1;
            this.drvinfo.SelectedItem = null;
            this.drvinfo.Size = new System.Drawing.Size(150, 150);
            this.drvinfo.TabIndex = 2;
            this.drvinfo.Click += new System.EventHandler(this.drvinfo_Click);
            this.drvinfo.Visible = false;
            // 
            // drveingabe
            // 
            this.drveingabe.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drveingabe.Location = new System.Drawing.Point(0, 0);
            this.drveingabe.Name = "drveingabe";
            this.drveingabe.Rows = 6;
            this.drveingabe.SelectedIndex = -1;
            this.drveingabe.SelectedItem = null;
            this.drveingabe.Size = new System.Drawing.Size(150, 150);
            this.drveingabe.TabIndex = 3;
            this.drveingabe.Click += new System.EventHandler(this.drveingabe_Click);
            this.drveingabe.Visible = false;
            // 
            this.Controls.Add(this.drveingabe);
            this.Controls.Add(this.drvinfo);
            this.Controls.Add(this.mainTargets);
            this.Controls.Add(this.drvlogMain);
            this.Name = "DriverLog";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
