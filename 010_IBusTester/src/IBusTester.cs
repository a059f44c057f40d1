/*
 * Records bus frames that arrive as code messages addressed to this component and offers a touch
 * menu to control the recording. OnMessage updates the serial-line icons, drops frames whose
 * sender or receiver is flagged in one of the two ignore lists, and hands the rest to WriteRow.
 * WriteRow puts each frame at the top of the visible log and appends it to HTML and CSV buffers,
 * which the "Save" entry writes to disk. lstConfig_Click drives the menu by swapping the items in
 * lstConfig and by posting requests to the bus component. The ignore flags outlive a session
 * through the SENDER and RECEIVER config keys: OnLoaded reads them back and Close stores them.
 */
using MelmeZo.Controls;
using MSG = MelmeZo.Message.MSG;
using MSG_CODE = MelmeZo.Message.MSG_CODE;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using MelmeZo.Forms;

namespace IBusTester
{
  public partial class IBusTester : Component
  {
    /// <summary>
    /// HTML table rows gathered by WriteRow since the last "Clear list", each starting with a
    /// newline; Save puts them between the header row and the closing table tag.
    /// </summary>
    String mtLogHTML = "";
    /// <summary>
    /// CSV lines, each ending in a newline, which Save writes after its header line. Like the HTML
    /// buffer, it grows with every logged row until "Clear list" empties it.
    /// </summary>
    String mtLogCSV = "";

    /// <summary>
    /// Keyed by display text, so Contains and the string indexer find devices by the names stored
    /// in the config. KeyedCollection rejects a second item with the same key; the names added in
    /// Init are all different.
    /// </summary>
    private class IBusDeviceList : KeyedCollection<String, IBusDevice>
    {
      protected override string GetKeyForItem( IBusDevice item )
      {
        return item.Text;
      }
    }

    /// <summary>
    /// A menu row for one device, whose first sub-item shows "Yes" or "No" for whether the device
    /// is ignored. The same instances are listed in the menu and read by OnMessage, so a click
    /// changes the filtering at once.
    /// </summary>
    private class IBusDevice : MelmeZo.Controls.ListBox.ListBoxItem
    {
      /// <summary>
      /// Every device shares these two static sub-items and does not own copies of them.
      /// </summary>
      public static MelmeZo.Controls.ListBox.ListBoxItem ListBoxYesItem = new MelmeZo.Controls.ListBox.ListBoxItem( "Yes" );
      public static MelmeZo.Controls.ListBox.ListBoxItem ListBoxNoItem = new MelmeZo.Controls.ListBox.ListBoxItem( "No" );

      public int DeviceID;
      private bool mStatus = false;

      public IBusDevice( int DeviceID, String Name )
        : base( Name )
      {
        this.DeviceID = DeviceID;
        // Adds the "No" entry so that SubItems[0] exists before the Status setter overwrites that
        // index.
        SubItems.Add( ListBoxNoItem );
      }

      public bool Status
      {
        set
        {
          // The flag and the shown sub-item are set together, so the row's Yes/No always matches
          // Status.
          mStatus = value;
          if ( mStatus )
            SubItems[0] = ListBoxYesItem;
          else
            SubItems[0] = ListBoxNoItem;
        }
        get
        {
          return mStatus;
        }
      }
    }

    /// <summary>
    /// The single menu row that switches recording on and off; it shows its state the same way
    /// IBusDevice does.
    /// </summary>
    private class Logging : MelmeZo.Controls.ListBox.ListBoxItem
    {
      public static MelmeZo.Controls.ListBox.ListBoxItem ListBoxYesItem = new MelmeZo.Controls.ListBox.ListBoxItem( "Yes" );
      public static MelmeZo.Controls.ListBox.ListBoxItem ListBoxNoItem = new MelmeZo.Controls.ListBox.ListBoxItem( "No" );

      private bool mStatus = false;

      public Logging()
        : base( "Logging" )
      {
        SubItems.Add( ListBoxNoItem );
      }

      public bool Status
      {
        set
        {
          mStatus = value;
          if ( mStatus )
            SubItems[0] = ListBoxYesItem;
          else
            SubItems[0] = ListBoxNoItem;
        }
        get
        {
          return mStatus;
        }
      }
    }

    /// <summary>
    /// A menu row that, when clicked, posts its Command string as the CodeString of a code message
    /// to the bus component.
    /// </summary>
    class ListBoxSendMessageItem : MelmeZo.Controls.ListBox.ListBoxItem
    {
      public String Command;

      public ListBoxSendMessageItem( String name, String cmd )
        : base( name )
      {
        Command = cmd;
      }
    }

    /// <summary>
    /// Added to the start menu by reference, so the logging state survives each rebuild of the
    /// menu.
    /// </summary>
    private Logging mLogging = new Logging();
    // The lines' state last reported by the bus component, which the icons show.
    private bool mDTR = false;
    private bool mRTS = false;

    /// <summary>
    /// Devices whose Status is true are skipped by OnMessage; their names are saved to the config
    /// on Close.
    /// </summary>
    private IBusDeviceList mIgnoreSender;
    private IBusDeviceList mIgnoreReceiver;

    public IBusTester()
      : base()
    {
      // Must run first: StartMenu fills lstConfig, which is created here.
      InitializeComponent();

      mIgnoreSender = new IBusDeviceList();
      mIgnoreReceiver = new IBusDeviceList();
      Init( ref mIgnoreSender );
      Init( ref mIgnoreReceiver );

      StartMenu();
    }

    public override void OnLoaded( System.EventArgs e )
    {
      // Addresses the bus component by its receiver name and asks it to enable, before the saved
      // settings are applied.
      PostMessage( new MSG_CODE() { State = MSG.STATE.ENABLE, Receiver = "BMWIBus.IBus" } );
      base.OnLoaded( e );

      // Flags are only ever set to true here. A stored name that is not in the list fails Contains
      // and is skipped, and any device not named keeps "No".
      String[] names = (String[])Config["SENDER"].Value;

      if ( names != null )
      {
        foreach ( String name in names )
          if ( mIgnoreSender.Contains( name ) )
            mIgnoreSender[name].Status = true;
      }

      names = (String[])Config["RECEIVER"].Value;
      if ( names != null )
      {
        foreach ( String name in names )
          if ( mIgnoreReceiver.Contains( name ) )
            mIgnoreReceiver[name].Status = true;
      }

      // LIST_COUNT is an editable combo box, so free text is possible. A value that is not a
      // number keeps the rows as they are.
      if ( int.TryParse( Convert.ToString( Config["LIST_COUNT"].Value ), out int rows ) )
        lstLog.Rows = rows;
    }

    /// <summary>
    /// Only the log's row count follows later config changes; the ignore flags are read once, in
    /// OnLoaded.
    /// </summary>
    public override void OnConfigChanged( EventArgs e )
    {
      if ( int.TryParse( Convert.ToString( Config["LIST_COUNT"].Value ), out int rows ) )
        lstLog.Rows = rows;
    }

    /// <summary>
    /// While the component is visible and logging is on, closing only hides it, so frames keep
    /// being recorded and nothing is saved yet. Otherwise the ignore flags are written to the
    /// config and the base close runs.
    /// </summary>
    public override void Close()
    {
      if ( Visible && mLogging.Status )
      {
        Hide();
        return;
      }

      List<String> list = new List<String>();
      // Collects flagged names in list order; with only "Radio" and "IKE" flagged, SENDER becomes
      // { "Radio", "IKE" }, since Radio comes first in Init.
      for ( int i = 0; i < mIgnoreSender.Count; i++ )
        if ( mIgnoreSender[i].Status )
          list.Add( mIgnoreSender[i].Text );

      Config["SENDER"].Value = list.ToArray();

      list = new List<string>();
      for ( int i = 0; i < mIgnoreReceiver.Count; i++ )
        if ( mIgnoreReceiver[i].Status )
          list.Add( mIgnoreReceiver[i].Text );

      Config["RECEIVER"].Value = list.ToArray();

      base.Close();
    }

    /// <summary>
    /// The list is cleared first, so calling this again rebuilds the same 24 entries in the same
    /// order.
    /// </summary>
    private void Init( ref IBusDeviceList lst )
    {
      lst.Clear();
      lst.Add( new IBusDevice( 0x00, "Broadcast" ) );
      lst.Add( new IBusDevice( 0x18, "CD-Changer" ) );
      lst.Add( new IBusDevice( 0x30, "Speech input" ) );
      lst.Add( new IBusDevice( 0x3B, "Navigation Unit" ) );
      lst.Add( new IBusDevice( 0x3F, "Window" ) );
      lst.Add( new IBusDevice( 0x43, "Menu-Screen" ) );
      lst.Add( new IBusDevice( 0x50, "MFL - Steering wheel" ) );
      lst.Add( new IBusDevice( 0x60, "Park Distance Control" ) );
      lst.Add( new IBusDevice( 0x68, "Radio" ) );
      lst.Add( new IBusDevice( 0x6A, "Digital Sound Processor" ) );
      lst.Add( new IBusDevice( 0x72, "Electrical seats" ) );
      lst.Add( new IBusDevice( 0x7F, "GPS module" ) );
      lst.Add( new IBusDevice( 0x80, "IKE" ) );
      lst.Add( new IBusDevice( 0xBB, "TV-Module" ) );
      lst.Add( new IBusDevice( 0xBF, "Light Control Module" ) );
      lst.Add( new IBusDevice( 0xC0, "MID" ) );
      lst.Add( new IBusDevice( 0xC8, "Telephone" ) );
      lst.Add( new IBusDevice( 0xD0, "Navigation Location" ) );
      lst.Add( new IBusDevice( 0xE7, "OBC Check Control" ) );
      lst.Add( new IBusDevice( 0xED, "Lights - Wipers - Seat" ) );
      lst.Add( new IBusDevice( 0xF0, "Boardmonitor button" ) );
      lst.Add( new IBusDevice( 0xFF, "Broadcast High" ) );
      lst.Add( new IBusDevice( 0xAC, "CISIBus" ) );
      lst.Add( new IBusDevice( 0xCC, "MelmeZo" ) );
    }

    /// <summary>
    /// The Text of each plain item here is the key matched by the switch in lstConfig_Click, so
    /// renaming an entry requires the same change there.
    /// </summary>
    private void StartMenu()
    {
      lstConfig.Items.Clear();
      lstConfig.Items.Add( new ListBox.ListBoxItem( "List" ) );
      lstConfig.Items.Add( mLogging );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Ignore Sender" ) );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Ignore Receiver" ) );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Serial Port" ) );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Close" ) );

      // Every menu builder ends by selecting the first row and redrawing the list.
      lstConfig.SelectedIndex = 0;
      lstConfig.Refresh();
    }

    /// <summary>
    /// Each submenu begins with a back item, which lstConfig_Click routes back to StartMenu.
    /// </summary>
    private void SerialPortMenu()
    {
      lstConfig.Items.Clear();
      lstConfig.Items.Add( new ListBox.ListBoxBackItem() );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Enable/Disable RTS" ) );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Enable/Disable DTR" ) );
      lstConfig.SelectedIndex = 0;
      lstConfig.Refresh();
    }

    private void ListMenu()
    {
      lstConfig.Items.Clear();
      lstConfig.Items.Add( new ListBox.ListBoxBackItem() );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Clear list" ) );
      lstConfig.Items.Add( new ListBox.ListBoxItem( "Save" ) );
      lstConfig.SelectedIndex = 0;
      lstConfig.Refresh();
    }

    /// <summary>
    /// Lists the device objects themselves, so a click toggles the very item that mIgnoreSender
    /// holds.
    /// </summary>
    private void SenderMenu()
    {
      lstConfig.Items.Clear();
      lstConfig.Items.Add( new ListBox.ListBoxBackItem() );
      foreach ( IBusDevice dev in mIgnoreSender )
      {
        lstConfig.Items.Add( dev );
      }
      lstConfig.SelectedIndex = 0;
      lstConfig.Refresh();
    }

    private void ReceiverMenu()
    {
      lstConfig.Items.Clear();
      lstConfig.Items.Add( new ListBox.ListBoxBackItem() );
      foreach ( IBusDevice dev in mIgnoreReceiver )
      {
        lstConfig.Items.Add( dev );
      }
      lstConfig.SelectedIndex = 0;
      lstConfig.Refresh();
    }

    /// <summary>
    /// Builds a row with one sub-item holding subName, the same two-column shape that WriteRow uses
    /// for log rows.
    /// </summary>
    private ListBox.ListBoxItem CreateListBoxItem( String name, String subName )
    {
      ListBox.ListBoxItem item = new ListBox.ListBoxItem( name );
      item.SubItems.Add( new ListBox.ListBoxItem( subName ) );

      return item;
    }

    /// <summary>
    /// Linear search of the current menu; returns the first item whose Text matches exactly, or
    /// null if none does.
    /// </summary>
    private ListBox.ListBoxItem GetItemByName( String value )
    {
      foreach ( ListBox.ListBoxItem item in lstConfig.Items )
        if ( item.Text == value )
          return item;
      return null;
    }

    /// <summary>
    /// Gives the label for the extra HTML column. The whole string must match exactly, so a frame
    /// that differs in any byte, space or letter case gets an empty label.
    /// </summary>
    private String GetKnownMessage( String CodeString )
    {
      switch ( CodeString )
      {
        case "F0 04 68 48 24 F0": return "Eject Press";
        case "F0 04 68 48 A4 70": return "Eject Release";
        case "F0 04 68 48 64 B0": return "Eject Longer";
        case "F0 04 68 48 14 C0": return "Reverse Play Press";
        case "F0 04 68 48 94 40": return "Reverse Play Release";
        case "F0 04 68 48 54 80": return "Reverse Play Longer";
        case "F0 04 FF 48 08 4B": return "Telefon Press";
        case "F0 04 FF 48 88 CB": return "Telefon Release";
        case "F0 04 FF 48 48 0B": return "Telefon Longer";
        case "F0 04 FF 48 07 44": return "Clock";
        case "F0 04 FF 48 34 77": return "Menu Press";
        case "F0 04 FF 48 B4 F7": return "Menu Release";
        case "F0 04 FF 48 74 37": return "Menu Longer";
        case "F0 04 3B 48 05 82": return "Menu Turn Press";
        case "F0 04 3B 48 85 02": return "Menu Turn Release";
        case "F0 04 3B 48 45 C2": return "Menu Turn Longer";
        case "F0 04 3B 49 01 87": return "Menu Turn Left";
        case "F0 04 3B 49 81 07": return "Menu Turn Right";
        case "F0 04 68 48 06 D2": return "Power Press";
        case "F0 04 68 48 86 52": return "Power Release";
        case "F0 04 68 48 46 92": return "Power Longer";
        case "F0 04 68 48 30 E4": return "RAD/BM Press";
        case "F0 04 68 48 B0 64": return "RAD/BM Release";
        case "F0 04 68 48 70 A4": return "RAD/BM Longer";
        case "F0 04 68 48 44 90": return "Ton Longer";
        case "F0 04 68 48 20 F4": return "Select Press";
        case "F0 04 68 48 A0 74": return "Select Release";
        case "F0 04 68 48 60 B4": return "Select Longer";
        case "F0 04 68 48 10 C4": return "Arrow Left Press";
        case "F0 04 68 48 90 44": return "Arrow Left Release";
        case "F0 04 68 48 50 84": return "Arrow Left Longer";
        case "F0 04 68 48 00 D4": return "Arrow Right Press";
        case "F0 04 68 48 80 54": return "Arrow Right Release";
        case "F0 04 68 48 40 94": return "Arrow Right Longer";
        case "F0 04 68 48 33 E7": return "Dolby Press";
        case "F0 04 68 48 B3 67": return "Dolby Release";
        case "F0 04 68 48 73 A7": return "Dolby Longer";
        case "F0 04 68 48 23 F7": return "Mode Press";
        case "F0 04 68 48 A3 77": return "Mode Release";
        case "F0 04 68 48 63 B7": return "Mode Longer";
        case "F0 04 68 48 21 F5": return "AM Press";
        case "F0 04 68 48 A1 75": return "AM Release";
        case "F0 04 68 48 61 B5": return "AM Longer";
        case "F0 04 68 48 31 E5": return "FM Press";
        case "F0 04 68 48 B1 65": return "FM Release";
        case "F0 04 68 48 71 A5": return "FM Longer";
        case "F0 04 68 48 22 F6": return "RDS Press";
        case "F0 04 68 48 A2 76": return "RDS Release";
        case "F0 04 68 48 62 B6": return "RDS Longer";
        case "F0 04 68 48 32 E6": return "TP Press";
        case "F0 04 68 48 B2 66": return "TP Release";
        case "F0 04 68 48 72 A6": return "TP Longer";
        case "F0 04 68 48 11 C5": return "1 Press";
        case "F0 04 68 48 91 45": return "1 Release";
        case "F0 04 68 48 51 85": return "1 Longer";
        case "F0 04 68 48 01 D5": return "2 Press";
        case "F0 04 68 48 81 55": return "2 Release";
        case "F0 04 68 48 41 95": return "2 Longer";
        case "F0 04 68 48 12 C6": return "3 Press";
        case "F0 04 68 48 92 46": return "3 Release";
        case "F0 04 68 48 52 86": return "3 Longer";
        case "F0 04 68 48 02 D6": return "4 Press";
        case "F0 04 68 48 82 56": return "4 Release";
        case "F0 04 68 48 42 96": return "4 Longer";
        case "F0 04 68 48 13 C7": return "5 Press";
        case "F0 04 68 48 93 47": return "5 Release";
        case "F0 04 68 48 53 87": return "5 Longer";
        case "F0 04 68 48 03 D7": return "6 Press";
        case "F0 04 68 48 83 57": return "6 Release";
        case "F0 04 68 48 43 97": return "6 Longer";
        case "3F 05 00 0C 52 01 65": return "Driver Front: Open";
        case "3F 05 00 0C 41 01 76": return "Driver Rear: Open";

        case "50 04 68 3B 08 0F": return "Previous";
        case "50 04 68 3B 01 06": return "Next";

        case "50 04 68 32 11 1F": return "Plus";
        case "50 04 68 32 10 1E": return "Minus";
        default: return "";
      }
    }

    /// <summary>
    /// Processes all incoming messages.
    /// </summary>
    /// <param name="msg">MSG message to process.</param>
    /// <returns>True if the message was processed successfull otherwise false.</returns>
    public override bool OnMessage( MSG msg )
    {
      // Only code messages meant for this instance are handled here; every other message goes to
      // the base class.
      if ( msg.Receiver == this && msg is MSG_CODE )
      {
        MSG_CODE code = (MSG_CODE)msg;

        // Each line field is nullable and updates its icon only when present. DTR and RTS are also
        // stored, because the menu toggles send their inverse; CTS is only shown.
        if ( code.DTR != null ) picDTR.BackgroundImage = ( mDTR = code.DTR.Value ) ? Properties.Resources.plug : Properties.Resources.delete2;
        if ( code.RTS != null ) picRTS.BackgroundImage = ( mRTS = code.RTS.Value ) ? Properties.Resources.plug : Properties.Resources.delete2;
        if ( code.CTS != null ) picCTS.BackgroundImage = code.CTS.Value ? Properties.Resources.plug : Properties.Resources.delete2;

        // A reply with the lines' state only carries no frame, so it adds no row.
        if ( mLogging.Status && code.CodeString != null )
        {
          String CodeString = code.CodeString != null ? code.CodeString : "";
          // A missing sender or receiver becomes an empty string, which matches no device name, so
          // such a frame is never filtered out.
          String Sender = code.DataSender != null ? code.DataSender : "";
          String Receiver = code.DataReceiver != null ? code.DataReceiver : "";
          // A match in either list drops the frame but still returns true, so the base class does
          // not see it either.
          foreach ( IBusDevice item in mIgnoreReceiver )
            if ( item.Status && item.Text == Receiver )
              return true;

          foreach ( IBusDevice item in mIgnoreSender )
            if ( item.Status && item.Text == Sender )
              return true;

          WriteRow( DateTime.Now, CodeString, Sender, Receiver );
        }
        return true;
      }

      return base.OnMessage( msg );
    }

    private void WriteRow( DateTime cTime, String CodeString, String Sender, String Receiver )
    {
      // Newest row goes to index 0 and is selected. The visible row uses the "T" time format,
      // while the export buffers use "G"; both depend on the current culture.
      ListBox.ListBoxItem item = new ListBox.ListBoxItem( cTime.ToString( "T" ) + " " + Sender + "->" + Receiver );
      item.SubItems.Add( new ListBox.ListBoxItem( CodeString ) );
      lstLog.Items.Insert( 0, item );
      lstLog.SelectedIndex = 0;
      lstLog.Refresh();
      // The HTML row has a fifth column from GetKnownMessage; the CSV line keeps four fields,
      // matching its header "Time;Code;Sender;Receiver".
      mtLogHTML += "\n" + "<tr><td>" + cTime.ToString( "G" ) + "</td><td>" + CodeString + "</td><td>" + Sender + "</td><td>" + Receiver + "</td><td>" + GetKnownMessage( CodeString ) + "</td></tr>";
      mtLogCSV += cTime.ToString( "G" ) + ";" + CodeString + ";" + Sender + ";" + Receiver + "\n";
    }

    private void lstConfig_Click( object sender, EventArgs e )
    {
      // Branches compare the exact runtime type, so IBusDevice and Logging rows reach only their
      // own branches, and the text switch handles plain ListBoxItem rows only.
      Type type = lstConfig.SelectedItem.GetType();

      if ( type.Equals( typeof( IBusDevice ) ) )
      {
        ((IBusDevice)lstConfig.SelectedItem).Status = !((IBusDevice)lstConfig.SelectedItem).Status;
        // Redraws the changed Yes/No without rebuilding the menu, so the selection stays where it
        // was.
        lstConfig.Invalidate();
      }
      else if ( type.Equals( typeof( Logging ) ) )
      {
        ((Logging)lstConfig.SelectedItem).Status = !((Logging)lstConfig.SelectedItem).Status;
        lstConfig.Invalidate();
      }
      else if ( type.Equals( typeof( ListBox.ListBoxBackItem ) ) )
      {
        StartMenu();
      }
      else if ( type.Equals( typeof( ListBoxSendMessageItem ) ) )
      {
        PostMessage( new MSG_CODE() { CodeString = ((ListBoxSendMessageItem)lstConfig.SelectedItem).Command, Receiver = "BMWIBus.IBus" } );
      }
      else if ( type.Equals( typeof( ListBox.ListBoxItem ) ) )
      {
        switch ( ((ListBox.ListBoxItem)lstConfig.SelectedItem).Text )
        {
          case "Save":
            {
              // An empty path means no folder was chosen, and nothing is written.
              String path = OpenDirDialog.Show( System.IO.Directory.GetCurrentDirectory() );
              if ( path.Length > 0 )
              {

                // Both files share one name built from the current time; the time part uses
                // hyphens rather than colons, which Windows does not allow in file names.
                String name = DateTime.Now.ToString( "dd.MM.yyyy HH-mm-ss" );
                String pathtofile = System.IO.Path.Combine( path, name + ".html" );
                String pathtocsv = System.IO.Path.Combine( path, name + ".csv" );
                try
                {
                  // The HTML file is written first. If either write throws, the catch below ends
                  // the branch and no message box is shown.
                  System.IO.File.WriteAllText( pathtofile, "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">" +
                    "<html xmlns=\"http://www.w3.org/1999/xhtml\">" +
                    "<head>" +
                    "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\" />" +
                    "<title>Unbenanntes Dokument</title>" +
                    "<style type=\"text/css\">" +
                    "<!--" +
                    "table {" +
                    "	font-family: Verdana, Arial, Helvetica, sans-serif;" +
                    "}" +
                    "th {" +
                    "	background-color: #FFFFCC;" +
                    "text-align:center; }" +
                    "td {" +
                    "text-align:center; border:1px solid gray;}" +
                    "-->" +
                    "</style>" +
                    "</head>" +
                    "<body>" +
                    "<table width=\"90%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">" +
                    "  <tr>" +
                    "    <th>Time</th>" +
                    "    <th>Message</th>" +
                    "    <th>Sender</th>" +
                    "    <th>Receiver</th>" +
                    "    <th>MelmeZo Message </th>" +
                    "  </tr>" +
                      mtLogHTML +
                    "</table>" +
                    "</body>" +
                    "</html>" );
                  System.IO.File.WriteAllText( pathtocsv, "Time;Code;Sender;Receiver\n" + mtLogCSV );

                  MessageBox.Show( String.Format( MelmeZo.Language.GetString( "File saved as {0} and {1}." ), pathtofile, pathtocsv ) );
                }
                catch
                {
                }
              }
            } break;
          case "Clear list":
            {
              // Empties both export buffers and the visible log together, so a later Save holds
              // only rows logged after this point.
              mtLogHTML = "";
              mtLogCSV = "";
              lstLog.Items.Clear();
              lstLog.Refresh();
            }
            break;
          case "Serial Port":
            SerialPortMenu();
            break;
          case "Ignore Receiver":
            ReceiverMenu();
            break;
          case "Ignore Sender":
            SenderMenu();
            break;
          case "List":
            ListMenu();
            break;
          // Goes through the overridden Close, which only hides the component while logging is on.
          case "Close":
            Close();
            break;
          case "Enable/Disable RTS":
            // The request is the inverse of the reported state: a line that is off is asked to
            // switch on. The icon itself changes only when the bus answers with a code message.
            PostMessage( new MSG_CODE() { Receiver = "BMWIBus.IBus", RTS = !mRTS } );
            break;
          // Same pattern as RTS: the request is the inverse of the last reported DTR state.
          case "Enable/Disable DTR":
            PostMessage( new MSG_CODE() { Receiver = "BMWIBus.IBus", DTR = !mDTR } );
            break;
        }
      }
    }
  }
}
