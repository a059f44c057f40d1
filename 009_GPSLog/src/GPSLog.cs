/*
 * Records GPS fixes into a track while logging is on, shows them in a list, and can export them
 * with start and end markers as a KML file. Incoming MSG_GPS messages feed the track list and the
 * on-screen log only between StartLog and StopLog. The track and markers live in mtGPS and
 * mtMarker and are copied into the "GPS" and "MARKER" config entries on close. OnLoaded fills them
 * back from config. One list item carries the text "Start" or "Stop", and the click handler picks
 * the action by the current text of the clicked item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

namespace GPSLog
{
    public partial class GPSLog : MelmeZo.Forms.Component
    {
        //For writing kml files
        List<MelmeZo.Config.StringDictionaryConfigElement.ValueItem> mtMarker = new List<MelmeZo.Config.StringDictionaryConfigElement.ValueItem>();
        /// <summary>
        /// Track points, each stored as "longitude, latitude,0", the coordinate order KML expects;
        /// for example longitude 8.5 and latitude 47.25 give "8.5, 47.25,0".
        /// </summary>
        List<string> mtGPS = new List<string>();
        /// <summary>
        /// True while logging; OnMessage ignores GPS messages when this is false.
        /// </summary>
        bool mfLog = false;
        /// <summary>
        /// Kept as a field so StartLog and StopLog can change its text in place, which also changes
        /// what a click on it does.
        /// </summary>
        private MelmeZo.Controls.ListBox.ListBoxItem mStartStop = new MelmeZo.Controls.ListBox.ListBoxItem("Start");

        /// <summary>
        /// Set again by StartLog so the first usable fix of each run becomes a start marker.
        /// </summary>
        bool mfLogStart = true; 
        public GPSLog()
            : base()
        {
            InitializeComponent();
            // The back item comes first; a click on it closes the page.
            this.lstSelect.Items.Add(new MelmeZo.Controls.ListBox.ListBoxBackItem());            
            this.lstSelect.Items.Add(this.mStartStop);
            this.lstSelect.Items.Add(new MelmeZo.Controls.ListBox.ListBoxItem("Clear"));
            this.lstSelect.Items.Add(new MelmeZo.Controls.ListBox.ListBoxItem("Save"));
            this.lstSelect.Refresh();       
        }

        public override void Close()
        {
            // While logging, closing a visible page only hides it, so logging keeps running and
            // nothing is saved yet; closing it while hidden stops logging and saves.
            if (mfLog && !Visible)
            {
                this.StopLog();
                ((MelmeZo.Config.StringListConfigElement)Config["GPS"]).Value = this.mtGPS.ToArray();
                ((MelmeZo.Config.StringDictionaryConfigElement)Config["MARKER"]).Value = this.mtMarker.ToArray();
                base.Close();
            }
            else if (mfLog)
            {
                base.Hide();
            }
            else
            {
                ((MelmeZo.Config.StringListConfigElement)Config["GPS"]).Value = this.mtGPS.ToArray();
                ((MelmeZo.Config.StringDictionaryConfigElement)Config["MARKER"]).Value = this.mtMarker.ToArray();
                base.Close();
            }
        }

        /// <summary>
        /// Copies both config values into the working lists, replacing whatever they held.
        /// </summary>
        public override void OnLoaded(EventArgs e)
        {
            //Load Gps locations after loading the page
            if (Config["GPS"] != null && Config["GPS"].Value != null)
            {
                this.mtGPS = new List<string>(((MelmeZo.Config.StringListConfigElement)Config["GPS"]).Value);
                foreach (string t in this.mtGPS)
                {
                    // Inserting at index 0 puts the last stored point on top, the same order
                    // OnMessage keeps for new points.
                    this.lstLog.Items.Insert(0, t);
                }

                this.lstLog.Refresh();
            }
            // Markers are restored without being shown; they appear only in the saved file.
            if (Config["MARKER"] != null && Config["MARKER"].Value != null)
                this.mtMarker = new List<MelmeZo.Config.StringDictionaryConfigElement.ValueItem>(((MelmeZo.Config.StringDictionaryConfigElement)Config["MARKER"]).Value);
        }

        public override bool OnMessage(MelmeZo.Message.MSG msg)
        {
            if (this.mfLog && (msg is MelmeZo.Message.MSG_GPS))
            {
                MelmeZo.Message.MSG_GPS tGPS = (MelmeZo.Message.MSG_GPS)msg;
                //Start Marker
                if (this.mfLogStart)
                {
                    // If the first message after starting has no position, no start marker is
                    // written, because the flag is cleared below anyway.
                    if ((tGPS.Latitude != null) && (tGPS.Longitude != null))
                        this.mtMarker.Add(new MelmeZo.Config.StringDictionaryConfigElement.ValueItem(DateTime.Now.ToString("u"), string.Format(CultureInfo.InvariantCulture, "{0:##.########}, {1:##.########},0", tGPS.Longitude.Value, tGPS.Latitude.Value)));

                    this.mfLogStart = false;
                }
                
                //Add Entry                
                if ((tGPS.Latitude != null) && (tGPS.Longitude != null))
                {
                    // Rounded to at most eight decimals, so 8.123456789 becomes 8.12345679.
                    this.mtGPS.Add(string.Format(CultureInfo.InvariantCulture,"{0:##.########}, {1:##.########},0", tGPS.Longitude.Value, tGPS.Latitude.Value));
                    // The list text has a space before the trailing 0, unlike the stored point, so
                    // the two strings differ.
                    this.lstLog.Items.Insert(0, string.Format(CultureInfo.InvariantCulture, "{0:##.########}, {1:##.########}, 0", tGPS.Longitude.Value, tGPS.Latitude.Value));
                }
                this.lstLog.Refresh();
            }
            // Every message, GPS or not, is handed on to the base class whatever happened above.
            return base.OnMessage(msg);
        }

    
        /// <summary>
        /// Builds the whole KML document as one string: fixed styles, one placemark per marker,
        /// then one line placemark holding the full track.
        /// </summary>
        private void SaveKml()
        {
            // Nothing is written when there are no markers, even if track points exist; a run that
            // is started always yields one marker once a fix with a position arrives.
            if (this.mtMarker.Count == 0) return;
            //Select Directory
            string tDir = MelmeZo.Forms.OpenDirDialog.Show(System.IO.Directory.GetCurrentDirectory());
            // An empty result from the directory dialog is treated as cancel.
            if (tDir.Length == 0) return;
            // The time uses hyphens because colons are not allowed in Windows file names.
            string tFile = System.IO.Path.Combine(tDir, DateTime.Now.ToString("dd.MM.yyyy HH-mm-ss") + ".kml");

            try
            {
                //Save File as kml
                string tKML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                              "<kml xmlns=\"http://earth.google.com/kml/2.2\">" +
                              "<Document>" +
                              "<name>Test.kml</name>" +
                              "<Style id=\"sh_ylw-pushpin_copy1\">" +
                              "<IconStyle>" +
                              "<scale>1.3</scale>" +
                              "<Icon><href>http://maps.google.com/mapfiles/kml/pushpin/ylw-pushpin.png</href></Icon>" +
                              "<hotSpot x=\"20\" y=\"2\" xunits=\"pixels\" yunits=\"pixels\"/>" +
                              "</IconStyle>" +
                              "</Style>" +
                              "<StyleMap id=\"msn_ylw-pushpin_copy0\">" +
                              "<Pair>" +
                              "<key>normal</key>" +
                              "<styleUrl>#sn_ylw-pushpin_copy0</styleUrl>" +
                              "</Pair>" +
                              "<Pair>" +
                              "<key>highlight</key>" +
                              "<styleUrl>#sh_ylw-pushpin_copy0</styleUrl>" +
                              "</Pair>" +
                              "</StyleMap>" +
                              "<Style id=\"sh_ylw-pushpin_copy0\">" +
                              "<IconStyle>" +
                              "<scale>1.18182</scale>" +
                              "<Icon><href>http://maps.google.com/mapfiles/kml/pushpin/ylw-pushpin.png</href></Icon>" +
                              "<hotSpot x=\"20\" y=\"2\" xunits=\"pixels\" yunits=\"pixels\"/>" +
                              "</IconStyle>" +
                              "</Style>" +
                              "<Style id=\"sn_ylw-pushpin_copy1\">" +
                              "<IconStyle>" +
                              "<scale>1.1</scale>" +
                              "<Icon><href>http://maps.google.com/mapfiles/kml/pushpin/ylw-pushpin.png</href></Icon>" +
                              "<hotSpot x=\"20\" y=\"2\" xunits=\"pixels\" yunits=\"pixels\"/>" +
                              "</IconStyle>" +    
                              "</Style>" +
                              "<StyleMap id=\"msn_ylw-pushpin_copy1\">" +
                              "<Pair>" +
                              "<key>normal</key>" +
                              "<styleUrl>#sn_ylw-pushpin_copy1</styleUrl>" +
                              "</Pair>" +
                              "<Pair>" +
                              "<key>highlight</key>" +
                              "<styleUrl>#sh_ylw-pushpin_copy1</styleUrl>" +
                              "</Pair>" +
                              "</StyleMap>" +
                              "<Style id=\"sn_ylw-pushpin_copy0\">" +
                              "<IconStyle>" +
                              "<Icon><href>http://maps.google.com/mapfiles/kml/pushpin/ylw-pushpin.png</href></Icon>" +
                              "<hotSpot x=\"20\" y=\"2\" xunits=\"pixels\" yunits=\"pixels\"/>" +
                              "</IconStyle>" +
                              "</Style>" +
                              "<Folder>" + 
                              "<name>Temporäre Orte</name>" +
                              "<open>1</open>";
                foreach (var t in this.mtMarker)
                {
                   
                    // The marker value is "longitude, latitude,0", so piece 0 is the longitude and
                    // piece 1 the latitude with its leading space.
                    string[] tCoord = t.Value.Split(',');
                    tKML += "<Placemark>" +
                            "<name>" + t.Key + "</name>" +
                            "<LookAt><longitude>" + tCoord[0] + "</longitude><latitude>" + tCoord[1] + "</latitude><altitude>0</altitude><range>1462.218434777095</range><tilt>0</tilt><heading>0</heading><altitudeMode>relativeToGround</altitudeMode></LookAt><styleUrl>#msn_ylw-pushpin_copy0</styleUrl>" +
                            "<Point>" +
                            "<coordinates>";
                    // The whole stored string goes into coordinates unchanged, already in
                    // longitude, latitude, altitude order.
                    tKML += t.Value;
                    tKML += "</coordinates>" +
                            "</Point></Placemark>";
                }
                tKML += "<Placemark><name>Strecke</name><styleUrl>#msn_ylw-pushpin_copy1</styleUrl>" +
                        "<LineString>" +
                        "<tessellate>1</tessellate>" +
                        "<coordinates>";
                // Points are joined by line breaks; KML accepts whitespace between coordinate
                // tuples, and each tuple keeps its own internal comma and space.
                tKML += string.Join("\n", this.mtGPS.ToArray());
                tKML +="</coordinates></LineString></Placemark>";
                tKML += "</Folder></Document></kml>";
                // WriteAllText replaces a file of the same name. A failure is shown to the user.
                System.IO.File.WriteAllText(tFile, tKML);
                MelmeZo.Forms.MessageBox.Show(string.Format(MelmeZo.Language.GetString("File saved as {0}."), tFile));
            }
            catch (Exception ex)
            {
                // Any failure from building or writing is shown as a message instead of being
                // thrown.
                MelmeZo.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Items are told apart by type for the back item and by text for the rest, so renaming an
        /// item's text changes which branch runs.
        /// </summary>
        private void lstSelect_Click(object sender, EventArgs e)
        {
            //Back
            if (this.lstSelect.SelectedItem.GetType().Equals(typeof(MelmeZo.Controls.ListBox.ListBoxBackItem)))
            {
                this.Close();
            }
            else if (((MelmeZo.Controls.ListBox.ListBoxItem)this.lstSelect.SelectedItem).Text == "Save")
                this.SaveKml();
            else if (((MelmeZo.Controls.ListBox.ListBoxItem)this.lstSelect.SelectedItem).Text == "Clear")
            {
                // Clearing drops markers and track together, so a later save has nothing to write
                // until a new run adds a marker.
                this.mtMarker.Clear();
                this.mtGPS.Clear();
                this.lstLog.Items.Clear();
                this.lstLog.Refresh();
            }
            else if (((MelmeZo.Controls.ListBox.ListBoxItem)this.lstSelect.SelectedItem).Text == "Start")
                this.StartLog();
            else if (((MelmeZo.Controls.ListBox.ListBoxItem)this.lstSelect.SelectedItem).Text == "Stop")
                this.StopLog();
        }

        /// <summary>
        /// Existing points and markers are kept, so a new run appends to the earlier track.
        /// </summary>
        private void StartLog()
        {
            this.mfLog = true;
            this.mfLogStart = true;
            // The same item now reads "Stop", so the next click on it goes to StopLog.
            this.mStartStop.Text = "Stop";            
            this.lstSelect.Refresh();
        }

        /// <summary>
        /// Adds an end marker at the last recorded point, then flips the item back to "Start".
        /// </summary>
        private void StopLog()
        {
            this.mfLog = false;
            // With no points there is no end marker, and the list is left untouched.
            if (this.mtGPS.Count > 0)
            {
                string tLastPoint = this.mtGPS[this.mtGPS.Count - 1];
                string[] tCoord = tLastPoint.Split(',');
                // The pieces are already strings, so the numeric format leaves them as they are.
                // The latitude piece loses the space that followed the comma.
                this.mtMarker.Add(new MelmeZo.Config.StringDictionaryConfigElement.ValueItem(DateTime.Now.ToString("u"), string.Format(CultureInfo.InvariantCulture,"{0:##.########}, {1:##.########},0",tCoord[0], tCoord[1].Trim())));
            }
            this.mStartStop.Text = "Start";                       
            this.lstSelect.Refresh();
        }
    }
}
