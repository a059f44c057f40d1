/*
 * Shows one directory's contents in a list and lets the user move through directories with clicks
 * and Backspace. OpenDirectory does all loading: it maps the requested path onto an allowed area
 * under the parent of the user's Music folder and fills the inner list with a back entry, sorted
 * subdirectories, matching files and removable drives. It then raises DirectoryChanged. The filter
 * properties are only read when a directory is opened, so changes show after the next Refresh or
 * CurrentDirectory assignment. In the designer, EndInit skips loading; at run time it does the
 * first load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using MelmeZo.Interfaces;

namespace MelmeZo.Controls
{
    /// <summary>
    /// Wraps one inner list and forwards selection, search and row members to it; Items is that
    /// list's own collection.
    /// </summary>
    public class DirListBox : UserControl, System.ComponentModel.ISupportInitialize, Interfaces.Control
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Dispose( bool disposing )
        {
            // base.Dispose sits in finally, so it still runs if disposing the designer components
            // throws.
            try
            {
                if( disposing && components != null )
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.lstDir = new ListBox();
            this.lstDir = (ListBox)Runtime.UpdateControl(this.lstDir);

            this.SuspendLayout();

            this.lstDir.Dock = DockStyle.Fill;
            this.lstDir.Location = new System.Drawing.Point( 0, 0 );
            this.lstDir.Name = "lstDir";
            this.lstDir.Rows = 0;
            this.lstDir.SelectedIndex = 0;
            this.lstDir.SelectedItem = null;
            this.lstDir.Size = new System.Drawing.Size( 150, 150 );
            this.lstDir.TabIndex = 0;

            this.Controls.Add( this.lstDir );
            this.Name = "DirListBox";

            this.ResumeLayout( false );
        }


        /* Members */
        private ListBox lstDir;
        /// <summary>
        /// Empty until EndInit or OpenDirectory sets it; EndInit swaps an empty value for the
        /// process working directory, and OpenDirectory(null) sets it to null.
        /// </summary>
        private string mtLastDir = "";
        private bool mfListFiles = true;
        /// <summary>
        /// Semicolon-separated wildcards, turned into a regular expression each time files are
        /// listed.
        /// </summary>
        private string mtSearchPattern = "*.*";
        private bool mfListDirectories = true;
        private bool mfListDevices = false;
        private bool mfShowBackButtonOnRoot = false;
        /// <summary>
        /// Only compared with the opened path to choose the back entry's target.
        /// </summary>
        private string mtBaseDirectory = null;

        /* Events */
        public event EventHandler DirectoryChanged;
        /// <summary>
        /// Hides UserControl's event; raised with the inner list as sender.
        /// </summary>
        public new event EventHandler SelectedIndexChanged;


        /* Constructors */
        public DirListBox() { /* Init UI */
            // Must come first: it creates lstDir, which the handlers below attach to.
            InitializeComponent();
            this.SetStyle( ControlStyles.OptimizedDoubleBuffer, true );

            /* Init Events */
            this.lstDir.Click += new System.EventHandler( lstDir_Click );
            this.lstDir.SelectedIndexChanged += new System.EventHandler(
                lstDir_SelectedIndexChanged );
            // The inner list holds the focus, so its keys are passed on here; Tab stays a key of
            // the list instead of moving the focus.
            this.lstDir.PreviewKeyDown += ( sender, e ) => e.IsInputKey |= e.KeyCode == Keys.Tab;
            this.lstDir.KeyDown += ( sender, e ) => this.OnKeyDown( e );
            this.lstDir.KeyUp += ( sender, e ) => this.OnKeyUp( e );
        }

        /* New methods */
        public string BaseDirectory
        {
            get { return this.mtBaseDirectory; }
            set { this.mtBaseDirectory = value; }
        }

        private void lstDir_SelectedIndexChanged( Object sender, EventArgs e ) {
            if( this.SelectedIndexChanged != null )
                this.SelectedIndexChanged( sender, e ); }

        protected override void OnKeyDown( KeyEventArgs e ) {
            // Backspace goes up only when row 0 is a back entry; it opens that entry's target, the
            // parent of the directory it holds.
            if( e.KeyCode == Keys.Back && this.Items.Count > 0 && this.Items[ 0 ] is ElementBack )
                this.OpenDirectory( ( (ElementBack)this.Items[ 0 ] ).GetFullName );
            base.OnKeyDown( e ); }

        protected override void OnMouseClick( MouseEventArgs e ) {
            // A right click posts a message to the application instead of opening a menu here.
            if( e.Button == MouseButtons.Right )
                Message.PostMessage( this, Message.MESSAGES.USER_RIGHT_CLICK );
            base.OnMouseClick( e ); }
        /// <summary>
        /// Handles no message and returns false for each one; subclasses can override it.
        /// </summary>
        public virtual bool OnMessage( Message.MSG msg ) { return false; }

        public void Search( string initialText, bool caseSensitive ) { this.lstDir.Search( initialText, caseSensitive ); }
        public bool IsFiltered() { return this.lstDir.IsFiltered; }
        public void Reset() { this.lstDir.Reset(); }

        public virtual void Select( object obj ) { this.lstDir.Select( obj ); }
        public virtual void Select( string text ) { this.lstDir.Select( text ); }
		public virtual int SelectedIndex { 
			get { return this.lstDir.SelectedIndex; }
			set { this.lstDir.SelectedIndex = value; }
		}
        public virtual bool SelectNext() { return this.lstDir.SelectNext(); }
        public virtual bool SelectPrev() { return this.lstDir.SelectPrev(); }
        public List<object> Items { get { return this.lstDir.Items; } }
        public int Rows
        {
            get { return this.lstDir.Rows; }
            set { this.lstDir.Rows = value; }
        }

        [Category( "MelmeZo" ), Description( "e.g. *.mp3;*.mpeg" ), DefaultValue( "*.*" )]
        public string SearchPattern
        {
            get { return this.mtSearchPattern; }
            set { this.mtSearchPattern = value; }
        }
        [Category( "MelmeZo" ), DefaultValue(true)]
        public bool ListFiles
        {
            get { return this.mfListFiles; }
            set { this.mfListFiles = value; }
        }
        [Category( "MelmeZo" ), DefaultValue(true)]
        public bool ListDirectories
        {
            get { return this.mfListDirectories; }
            set { this.mfListDirectories = value; }
        }
        [Category( "MelmeZo" ), DefaultValue(false)]
        public bool ListDevices
        {
            get { return this.mfListDevices; }
            set { this.mfListDevices = value; }
        }
        [Category("MelmeZo"), DefaultValue(""), Description("Top of directory")]
        public bool ShowBackButtonOnRoot
        {
            get { return this.mfShowBackButtonOnRoot; }
            set { this.mfShowBackButtonOnRoot = value; }
        }
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Element SelectedItem
        {
            get { return (Element)this.lstDir.SelectedItem; }
            set { this.lstDir.SelectedItem = value; }
        }
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string CurrentDirectory
        {
            get { return this.mtLastDir; }
            // Setting the value loads it at once, so reading it back may give the base directory
            // rather than the assigned path.
            set { this.OpenDirectory( value ); }
        }
        /// <summary>
        /// Reloads the current directory from disk before repainting, so new or removed entries
        /// appear.
        /// </summary>
        public override void Refresh() { this.OpenDirectory( this.mtLastDir ); base.Refresh(); }


        /* Methods */
        private void OpenDirectory( string tDir ) {
            try {
                // Parent of the Music folder. If Music is "/home/x/Music", this is "/home/x". It
                // is both the landing page and the limit for navigation.
                string baseDirectory = System.IO.Path.GetDirectoryName( System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.MyMusic ) );

                // Null empties the list, clears the selection and still raises DirectoryChanged.
                if( tDir == null )
                {
                    this.Items.Clear();
                    this.mtLastDir = null;
                    this.SelectedIndex = -1;
                    if( null != this.DirectoryChanged )
                        this.DirectoryChanged( this, null );
                    return;
                }


                // A path outside the base directory but on the same root is replaced by the base
                // directory, unless it starts with "/media/". With base "/home/x", "/etc" becomes
                // "/home/x" and "/media/usb/a" is kept; on a Unix root "/" nearly every path
                // shares the root.
                if( !tDir.StartsWith(baseDirectory) &&
                    ( System.IO.Path.GetPathRoot( baseDirectory ) == System.IO.Path.GetPathRoot( tDir ) ) &&
                    !tDir.StartsWith( "/media/" ) ) //if it's not in the base dir and the base dir and the new dir are both /home but it's not the recordings then reset
                {
                    tDir = baseDirectory;
                }



                // Clear list
                this.Items.Clear();

                // Add Directories
                SortedList<string, object> objs = new SortedList<string, object>();

                // The base directory itself shows four fixed shortcuts instead of its real
                // contents; the SortedList orders them by key, not in the order added.
                if( tDir == baseDirectory ) {
                    objs.Add( "Music", new Element(
                        new System.IO.DirectoryInfo( System.Environment.GetFolderPath(
                            System.Environment.SpecialFolder.MyMusic ) ), "Music" ) );
                    objs.Add( "Videos", new Element(
                        new System.IO.DirectoryInfo( System.Environment.GetFolderPath(
                            System.Environment.SpecialFolder.MyVideos ) ), "Videos" ) );
                    objs.Add( "Pictures", new Element(
                        new System.IO.DirectoryInfo( System.Environment.GetFolderPath(
                            System.Environment.SpecialFolder.MyPictures ) ), "Pictures" ) );
                    objs.Add( "Documents", new Element(
                        new System.IO.DirectoryInfo( System.Environment.GetFolderPath(
                            System.Environment.SpecialFolder.MyDocuments ) ), "Documents" ) );
                } else {

                    // A missing directory gives no back entry, subdirectories or files, but drives
                    // can still be listed and it still becomes the current directory.
                    if( System.IO.Directory.Exists( tDir ) ) {
                        // Add .. Back button
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo( tDir );
                        if( this.mfListDirectories ) {
                            // Normally the back entry leads to di's parent. At BaseDirectory or a
                            // root, it wraps the base directory and so leads to the base's parent,
                            // which the rule above maps back to the base.
                            if(di.Parent != null && tDir != this.BaseDirectory )
                                this.Items.Add( new ElementBack( di ) );
                            else
                                this.Items.Add( new ElementBack( new System.IO.DirectoryInfo( baseDirectory ) ) );

                            // Get list of sub-directories
                            foreach( System.IO.DirectoryInfo subdir in di.GetDirectories() )
                                objs.Add( subdir.Name, new Element( subdir, "" ) );
                            // Subdirectories are added right away, after the back entry, so they
                            // stay ahead of files and drives; objs is cleared for reuse.
                            this.Items.AddRange( objs.Values );
                            objs.Clear();
                        }
                        if( this.mfListFiles ) {
                            /* Get list of files */
                            objs.Clear();
                            try {
                                // "*.mp3;*.mpeg" becomes ".*[.]mp3|.*[.]mpeg". IsMatch finds it
                                // anywhere in the name, ignoring case. A failure while listing
                                // files is swallowed and the list keeps only the directory
                                // entries.
                                string filterPattern = mtSearchPattern.Replace( ".", "[.]" ).Replace( "*", ".*" ).Replace( ";", "|" );

                                foreach( System.IO.FileInfo file in di.GetFiles() ) {
                                    if(Regex.IsMatch( file.Name, filterPattern, RegexOptions.IgnoreCase) )
                                        objs.Add( file.Name, new Element( file ) );
                                }
                            }
                            catch { }
                        }
                    }
                }

                // Drives are skipped when they equal the opened path's root. They share objs with
                // the files, so both end up sorted together by name.
                if( this.mfListDevices ) {
                    /* Add Device directories */
                    string[] mounts = Environment.getRemoveableDrives();
                    foreach( string mount in mounts )
                        if( System.IO.Path.GetPathRoot( tDir ) != mount )
                            objs.Add( mount, new Element( new System.IO.DirectoryInfo( mount ), mount ) );
                }
                // A duplicate key in any SortedList.Add above throws. The outer catch then ends
                // the load without setting mtLastDir or raising DirectoryChanged.
                this.Items.AddRange( objs.Values );


                // Reset List
                this.mtLastDir = tDir;
                this.lstDir.Refresh();
                // Tries to select the row matching the base directory's text; row 0 is used only
                // when the base path is empty.
                if( baseDirectory.Length > 0 )
                {
                    this.Select( baseDirectory );
                    
                }
                else
                { this.SelectedIndex = 0; }

                if( null != this.DirectoryChanged )
                    this.DirectoryChanged( this, null );
            } catch { }
        }
		
        /// <summary>
        /// Callers must check SelectedItem for null first, as lstDir_Click does.
        /// </summary>
        private bool SelectionIsDirectory() { return this.SelectedItem.IsDirectory; }
        /// <summary>
        /// A click on a directory, or on the back entry, navigates. A click on a file raises the
        /// control's own Click. A click with no row selected does nothing.
        /// </summary>
        private void lstDir_Click( object sender, EventArgs e ) {
            if( SelectedItem == null )
                return;
            if( SelectionIsDirectory() )
                OpenDirectory( SelectedItem.GetFullName );
            else
                this.OnClick( e ); }

        /* ISupportInitialize implementation */
        public void BeginInit() { }
        void System.ComponentModel.ISupportInitialize.BeginInit() { this.BeginInit(); }

        /// <summary>
        /// Skipped in the designer so no file system access happens at design time.
        /// </summary>
        public void EndInit() {
            if( !this.DesignMode ) {
                if( mtLastDir.Length == 0 )
                    mtLastDir = System.Environment.CurrentDirectory;

                OpenDirectory(mtLastDir );
            }
        }
        void System.ComponentModel.ISupportInitialize.EndInit() { this.EndInit(); }
        /**
		 * Element Class
		 **/
        public class Element {
            /// <summary>
            /// Marks entries that open on click; only the FileInfo constructor leaves it false.
            /// </summary>
            private bool mfIsDirectory = false;
			private string mtName = "";
			protected string mtFullName = "";
			
			/// <summary>
			/// Drive entries use the drive string as both label and full path.
			/// </summary>
			public Element( string Drive ) { this.mtName = Drive; this.mtFullName = this.mtName; this.mfIsDirectory = true; }
			public Element( System.IO.FileInfo fi ) { this.mtName = fi.Name; this.mtFullName = fi.FullName;  }
			/// <summary>
			/// An empty Name means "use the directory's own name" as the label.
			/// </summary>
			public Element( System.IO.DirectoryInfo di, [System.Runtime.InteropServices.Optional] string Name ) {
				if( Name.Length == 0 )
					mtName = di.Name; 
				else
					mtName = Name;
				mfIsDirectory = true;
				if( di == null )
					mtFullName = null;
				else
					mtFullName = di.FullName;
			}
			/// <summary>
			/// Click handling uses this to choose between navigating and raising Click.
			/// </summary>
			public bool IsDirectory { get { return mfIsDirectory; } }
			public virtual string GetFullName { get { return mtFullName; } }
			/// <summary>
			/// The list shows this label, so an element's text is its name or "..", not its full
			/// path.
			/// </summary>
			public override string ToString() { return mtName; }
		}
        /// <summary>
        /// Shown as "..". The list treats it as a back item, and Backspace looks for it in row 0.
        /// </summary>
        public class ElementBack : Element, ListBox.IListBoxBackItem {
			public ElementBack( System.IO.DirectoryInfo di ) : base( di, ".." ) { }
			/// <summary>
			/// Returns the parent of the wrapped directory, so wrapping "/home/x/a" leads to
			/// "/home/x".
			/// </summary>
			public override string GetFullName { get { return System.IO.Path.GetDirectoryName( mtFullName ); } }
		}
    }
}
