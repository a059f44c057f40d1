using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Threading;

using MelmeZo.Forms;
using MelmeZo.Config;

namespace MelmeZo {
	/// <summary>
	/// Class for runtime environment
	/// </summary>
	public class Runtime {

		/// <summary>
		/// Serializable object for loading/saving main configuration
		/// </summary>
		[Serializable,
		System.Xml.Serialization.XmlIncludeAttribute(typeof(Runtime.MelmeZoConfig)),
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)]
		public class MelmeZoConfig {
			/// <summary>
			/// Every property proxies live state. Serializing reads the current language, skin,
			/// window bounds and player params, and deserializing applies them at once. X, Y, Width
			/// and Height need the main form to exist.
			/// </summary>
			public string Language {
				get { return MelmeZo.Language.CurrentName; }
				set { MelmeZo.Language.CurrentName = value; }
			}
			public int X {
				get { return Form.Left; }
				set { Form.Left = value; }
			}
			public int Y {
				get { return Form.Top; }
				set { Form.Top = value; }
			}
			public int Width {
				get { return Form.Width; }
				set { Form.Width = value; }
			}
			public int Height {
				get { return Form.Height; }
				set { Form.Height = value; }
			}
			public string CurrentSkin {
				get { return Skin.CurrentName; }
				set { Skin.CurrentName = value; }
			}
			public string PlayerParams {
				get { return Runtime.PlayerParams; }
				set { Runtime.PlayerParams = value; }
			}
		}

		/// <summary>
		/// Class to contain install file information
		/// </summary>
		public class InstallFile {
			public string Name="";
			public string Type="";
			public string Author="";
			public string AuthorMail="";
			public string CreationDate="";
			public string Copyright="";
			public string Licence="";
			public string Version="";
			public string Description="";
			public string AuthorUrl="";
			public List<string> Files=new List<string>();
			public string XMLFile="";

			/// <summary>
			/// A missing or unreadable file throws from File.OpenText, which is outside the try.
			/// Malformed XML only leaves every field at its default except XMLFile.
			/// </summary>
			public InstallFile(String Filename) {
				XmlDocument XMLMsg=new XmlDocument();
				// With no resolver, no external DTDs or entities are fetched while parsing.
				XMLMsg.XmlResolver=null;
				this.XMLFile=Filename;
				string readcontent=null;
				using(StreamReader filestream=File.OpenText(Filename)){
					readcontent=filestream.ReadToEnd();
					filestream.Close();
				}
				try {
					XMLMsg.LoadXml(readcontent);
				} catch {
					return;
				}
				
				// Only top-level <install> elements whose type is "core" or "module" are read. Any
				// other type leaves Type empty. If there are several such elements, later ones
				// overwrite the text fields and Files keeps collecting names.
				foreach(XmlNode thisnode in XMLMsg.ChildNodes){
					if(thisnode.Name == "install" && thisnode.Attributes["type"]!=null){
						switch(thisnode.Attributes["type"].Value){
						case "core":
						case "module":
							Type=thisnode.Attributes["type"].Value;
							foreach(XmlNode thisnodesub in thisnode.ChildNodes){
								switch(thisnodesub.Name){
									case "name":
										Name=thisnodesub.InnerText;
										break;
									case "author":
										Author=thisnodesub.InnerText;
										break;
									case "authorMail":
										AuthorMail=thisnodesub.InnerText;
										break;
									case "authorUrl":
										AuthorUrl=thisnodesub.InnerText;
										break;
									case "creationDate":
										CreationDate=thisnodesub.InnerText;
										break;
									case "copyright":
										Copyright=thisnodesub.InnerText;
										break;
									case "licence":
										Licence=thisnodesub.InnerText;
										break;
									case "version":
										Version=thisnodesub.InnerText;
										break;
									case "description":
										Description=thisnodesub.InnerText;
										break;
									case "files":
										foreach(XmlNode thisnodesubfiles in thisnodesub.ChildNodes){
											if(thisnodesubfiles.Name == "filename"){
												Files.Add(thisnodesubfiles.InnerText);
											}
										}
										break;
								}
							}
							break;
						default:
							break;
						}
					}
				}
			}
		}

		private static bool mfDebug=false;
		private static string mtPlayerParams = "-nolirc -nograbpointer";

		#region Variables & ThreadException & UnhandledException & Initialize
		private static frmMain mMainForm=null;
		private static Cursor mUsedCursor=null;

		public static void OnThreadException(object sender, ThreadExceptionEventArgs t) {
			ExceptionHandler.ThrowException(sender,t.Exception);
		}
		
		public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			if(e.ExceptionObject is NullReferenceException)
				ExceptionHandler.ThrowException(sender,(NullReferenceException)e.ExceptionObject);
			else if(e.ExceptionObject is Exception)
				ExceptionHandler.ThrowException(sender,(Exception)e.ExceptionObject);
			else
				ExceptionHandler.ThrowException(sender,new Exception(e.ExceptionObject.ToString()));
		}

		internal static void PastInitalize() {
			Menu.InitMenu();
			Skin.Region.FirstInitialize();
		}
		#endregion

		/// <summary>
		/// Main method
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)]
		public static void Main() {
			// Automatic lets the app config decide whether unhandled UI-thread exceptions go to
			// the ThreadException handler. The mode can only be changed before the first window is
			// created.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.Automatic);
			Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Relative paths used later resolve against the executable's folder, whatever folder
			// the program was launched from.
			Directory.SetCurrentDirectory(Application.StartupPath);
			Environment.Log("Starting");
			try {
				bool NoExceptions=false;
				bool useCursor=false;

				// Default bounds are 800x600 at 0,0. Saved values or command-line values override
				// them below.
				System.Drawing.Rectangle WindowsRectangle=new Rectangle(0,0,800,600);

				List<string> InstantParameters=new List<string>();
				Assemblies.Init();

				#region Check for last window-size
				// The saved window bounds are read straight from the XML, before the form exists,
				// because MelmeZoConfig can only apply them to a live form. They are turned into
				// short parameters, e.g. <Width>1024</Width> becomes "w=1024".
				if(File.Exists(_GetPersonalFile("melmezo.xml"))) {
					try {
						XmlDocument ConfigFile=new XmlDocument();
						ConfigFile.XmlResolver=null;
						ConfigFile.LoadXml(File.ReadAllText(_GetPersonalFile("melmezo.xml")));
						// Index 1 assumes the XML declaration that XmlSerializer writes comes
						// first and the root element second. Any error here is swallowed and the
						// defaults stay.
						foreach(XmlNode ThisNode in ConfigFile.ChildNodes[1]) {
							switch(ThisNode.Name) {	//<x>	<y>	<Width>	<Height>
								case "X":
									InstantParameters.Add("x=" + ThisNode.InnerText);
									break;
								case "Y":
									InstantParameters.Add("y=" + ThisNode.InnerText);
									break;
								case "Width":
									InstantParameters.Add("w=" + ThisNode.InnerText);
									break;
								case "Height":
									InstantParameters.Add("h=" + ThisNode.InnerText);
									break;
							}
						}
					} catch { /* Ignore Errors while loading window-size */ }
				}
				#endregion

				// The saved bounds enter the same parameter store that the w/h/x/y checks below
				// read.
				Environment.CommandLine.Read(InstantParameters.ToArray());
				mfDebug=Environment.Commands.IsSet("debug");
				NoExceptions=Environment.Commands.IsSet("noerrorhandling");
				useCursor = Environment.Commands.IsSet("cursor");

				if (Environment.Commands.IsSet("help")) System.Windows.Forms.MessageBox.Show("Current MelmeZo version ist optimized for BMW. Touchscreen and other interfaces coming soon.\n\nTo use MelmeZo, use mouse or keyboard:\nSelect: Left mouse/Enter button\nContext menu: Right mouse/Menu button\nScroll in list: Mousewheel/Cursor-Up-Down","MelmeZo",MessageBoxButtons.OK,MessageBoxIcon.Information);
				
				#region Set window-size&position
				// The long names are checked after the short ones, so "width=800" wins over
				// "w=1024". A non-numeric value throws here and the outer catch ends start-up.
				if(Environment.CommandLine.ContainsKey("w"))							WindowsRectangle.Width	=	Convert.ToInt32(Environment.CommandLine["w"]);
				if(Environment.CommandLine.ContainsKey("width"))					WindowsRectangle.Width	=	Convert.ToInt32(Environment.CommandLine["width"]);
				if(Environment.CommandLine.ContainsKey("h"))							WindowsRectangle.Height	=	Convert.ToInt32(Environment.CommandLine["h"]);
				if(Environment.CommandLine.ContainsKey("height"))					WindowsRectangle.Height	=	Convert.ToInt32(Environment.CommandLine["height"]);
				if(Environment.CommandLine.ContainsKey("x"))							WindowsRectangle.Location=	new Point(Convert.ToInt32(Environment.CommandLine["x"]),WindowsRectangle.Location.Y);
				if(Environment.CommandLine.ContainsKey("y"))							WindowsRectangle.Location=	new Point(WindowsRectangle.Location.X,Convert.ToInt32(Environment.CommandLine["y"]));
				#endregion
				
				// This must stay before frmMain is constructed, because the exception mode cannot
				// change once a window exists.
				if(NoExceptions)Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
				
				Application.EnableVisualStyles();
				mMainForm=new frmMain();
				// On Unix the window starts minimized. Elsewhere it starts fully transparent
				// (Opacity 0).
				if(System.Environment.OSVersion.Platform == PlatformID.Unix)mMainForm.WindowState=FormWindowState.Minimized;
				mMainForm.Bounds=WindowsRectangle;
				if(!(System.Environment.OSVersion.Platform == PlatformID.Unix))mMainForm.Opacity=0;
				// UsedCursor writes to mMainForm.Cursor, so it must only be set after the form is
				// constructed.
				if(useCursor) {
					UsedCursor=Cursors.Default;
				} else {
					// The cursor is built from the "empty" resource bytes to hide the pointer for
					// touch use. The pointer is also parked at the window's top-right corner.
					UsedCursor=new Cursor(new System.IO.MemoryStream(MelmeZo.Properties.Resources.empty));
					Cursor.Position=new Point(mMainForm.Right,mMainForm.Top);
				}
				mMainForm.Initialize();
				// Run() without a form keeps the message loop going after the main window closes.
				// Only Application.Exit or ExitThread ends it.
				Application.Run();
				Environment.Log("Closed");

			} catch(Exception ex) {
				// This catch covers start-up and the whole message loop. The error is reported
				// first, then logged.
				ExceptionHandler.ThrowException(null,ex);
				Environment.Log("\nERROR: "+ex.Message+"\n"+ex.StackTrace);
			}
		}

		public static Form Form {
			get {
				return mMainForm;
			}
		}

		/// <summary>
		/// Loads bitmap to image
		/// </summary>
		/// <param name="Filename">File to load</param>
		/// <returns>The bitmap</returns>
		public static Bitmap LoadBitmap(string Filename) {
			// A missing file gives null rather than an exception. The bytes are read first, so the
			// file is not held open by the Bitmap; the Bitmap keeps the memory stream it reads from.
			if(File.Exists(Filename)) {
				byte[] _bitmap=File.ReadAllBytes(Filename);
				return new Bitmap(new System.IO.MemoryStream(_bitmap));
			} else {
				return null;
			}
		}

		/// <summary>
		/// Returns/sets Debug-Mode (-debug)
		/// </summary>
		[Description("Returns/sets Debug-Mode (-debug)")]
		public static bool DebugMode {
			get { return mfDebug; }
			set { mfDebug=value; }
		}
		
		/// <summary>
		/// Returns/sets current cursor
		/// </summary>
		[Description("Returns/sets current cursor")]
		public static Cursor UsedCursor {
			get { return mUsedCursor; }
			// The main form must exist, since the cursor is applied to it immediately.
			set {
				mUsedCursor=value;
				mMainForm.Cursor=mUsedCursor;
			}
		}

		/// <summary>
		/// Switch the cursor mode (visible or not)
		/// </summary>
		public static void SwitchCursor() {
			// This is a reference comparison, so any cursor other than Cursors.Default counts as
			// hidden and switches back to the default.
			if(Cursors.Default==UsedCursor) {
				UsedCursor=new Cursor(new System.IO.MemoryStream(MelmeZo.Properties.Resources.empty));
			} else {
				UsedCursor=Cursors.Default;
			}
		}

		#region SendStatus
		public static void SetState(object sender, string key, bool value) {
			SetState(sender, key, value, null);
		}
		public static void SetState(object sender, string key, bool value, System.Drawing.Bitmap icon) {
			Message.MSG_STATE StateMessage = new MelmeZo.Message.MSG_STATE(sender, key, value, icon);
			StateMessage.State = Message.MSG.STATE.set;
			StateMessage.Sender = sender;
			Message.PostMessage(StateMessage);
		}
		public static void DeleteState(object sender, string key) {
			Message.MSG_STATE StateMessage = new MelmeZo.Message.MSG_STATE(sender, key, false);
			StateMessage.State = Message.MSG.STATE.unregister;
			StateMessage.Sender = sender;
			Message.PostMessage(StateMessage);
		}
		#endregion

		#region LoadSkin
		/// <summary>
		/// Using GUI to load controls
		/// </summary>
		/// <example>
		/// <code>
		/// //using GUI.LoadControl
		/// // e.g. using personalized progressbar with skinning functions:
		/// MelmeZo.ProgressBar prgBar=MelmeZo.Runtime.UpdateControl(new MelmeZo.ProgressBar());
		/// Me.Controls.Add(prgBar);
		/// 
		/// // e.g. using GUI to apply skinning effects to TextBox:
		/// TextBox txtName = MelmeZo.Runtime.UpdateControl(new TextBox());
		/// Me.Controls.Add(txtName);
		/// </code>
		/// </example>
		public static Control UpdateControl(Control obj) {
			// With no skin loaded the control is returned unchanged. When the skin maps the type,
			// a fresh instance of the mapped type is returned and the passed-in control is
			// dropped. Settings made on it are not carried over, and the mapped type needs a
			// parameterless constructor.
			if(Skin.Current == null) return obj;
			Type NewControlType=Skin.Current.GetControlType(obj);
			if(NewControlType!=null)
				return (Control)System.Activator.CreateInstance(NewControlType);
			else
				return obj;
		}

		#endregion

		#region Load/Save
		/// <summary>
		/// Loads settings from default path
		/// </summary>
		public static void Load() {
			// The MelmeZoConfig setters apply the loaded values as they are read. Menu.Items only
			// supplies the type to deserialize as. If the file is missing or not recognised, the
			// current items stay.
			object ConfigObject=new MelmeZoConfig();
			__DeSerializeObject(ref ConfigObject, _GetPersonalFile("melmezo.xml"));
			object MenuObject=Menu.Items;
			__DeSerializeObject(ref MenuObject, _GetPersonalFile("menu.xml"));
			Menu.Items=(List<Menu.MenuItem>)MenuObject;
		}
		
		/// <summary>
		/// Saves settings to default path
		/// </summary>
		public static void Save() {
			// Runtime and menu settings are written while the form and menu are still intact.
			// Components are closed next, and the skin is saved last.
			SaveRuntime();	//Save Melmezo.xml
			SaveMenu();		//Save Menu.xml

			foreach(KeyValuePair<string,MelmeZo.Forms.Component> _thiscomponent in Components.Loaded){
				if(!_thiscomponent.Value.IsDisposed){
					_thiscomponent.Value.Close();
					// If the first Close leaves a component undisposed, it is closed once more and
					// then disposed.
					if(!_thiscomponent.Value.IsDisposed) _thiscomponent.Value.Close();
					if(!_thiscomponent.Value.IsDisposed) _thiscomponent.Value.Dispose();
				}
			}

			// This expects Skin.Current to be set.
			Skin.Current.Save();	//Save currently loaded Skin
			Skin.Current.Close();
		}
		
		public static void SaveRuntime() {
			System.Windows.Forms.FormBorderStyle borderstyle=MelmeZo.Runtime.Form.FormBorderStyle;
			// The bounds are written while the border style is FixedDialog. The original style is
			// restored afterwards. Serialization errors are caught inside, so the restore always
			// runs.
			MelmeZo.Runtime.Form.FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedDialog;
			object ConfigObject=new MelmeZoConfig();
			__SerializeObject(ref ConfigObject, _GetPersonalFile("melmezo.xml"));
			MelmeZo.Runtime.Form.FormBorderStyle=borderstyle;
		}

		public static void SaveMenu() {
			object MenuObject=Menu.Items;
			__SerializeObject(ref MenuObject, _GetPersonalFile("menu.xml"));
			Menu.Items=(List<Menu.MenuItem>)MenuObject;
		}

		/// <summary>
		/// Recursive Directory-Create routine
		/// </summary>
		/// <param name="Path">Pathname to create</param>
		public static bool CreateDirectory(string Path) {
			// Missing parents are created first, from the nearest existing ancestor down. Any
			// failure returns false instead of throwing.
			if(Directory.Exists(Path)) return true;
			if(CreateDirectory(System.IO.Path.GetDirectoryName(Path))) {
				try {
					Directory.CreateDirectory(Path);
					return true;
				} catch { return false; }
			} else
				return false;
		}
		
		// Old XML Serialization Routines
		private static bool __SerializeObject(ref object value, string FileName) {
			try {
				// The target folder is created if needed. Every error becomes a false return. The
				// existing file is overwritten.
				if(!CreateDirectory(System.IO.Path.GetDirectoryName(FileName))) return false;
				XmlSerializer _seri=new XmlSerializer(value.GetType());
				using(StreamWriter _filestream = new StreamWriter(FileName))
				{
					_seri.Serialize(_filestream, value);
					_filestream.Close();
				}
				return true;
			} catch { return false; }
		}
		/// <summary>
		/// The type of the passed object picks the serializer. A missing file returns false. A file
		/// whose root does not match returns true but leaves value unchanged.
		/// </summary>
		private static bool __DeSerializeObject(ref object value, string FileName) {
			try {
				if (!File.Exists(FileName)) return false;
				XmlSerializer _seri=new XmlSerializer(value.GetType());
				string sData=File.ReadAllText(FileName);
				using (TextReader _freader=new StringReader(sData))
				{
					using (XmlTextReader _xmlreader=new XmlTextReader(_freader))
					{
						// No external DTDs or entities are resolved while reading.
						_xmlreader.XmlResolver=null;
						if(_seri.CanDeserialize(_xmlreader)) { 
							value=_seri.Deserialize(_xmlreader);
						}
						_xmlreader.Close();
					}
				}
				return true;
			} catch {return false;}
		}
		/// <summary>
		/// For internal use by Config-Routines
		/// </summary>
		/// <param name="value">The Config-object to store</param>
		/// <param name="SubFolder">The subfolder where to process</param>
		/// <param name="FileName">The file to store</param>
		[EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)]
		public static bool __SerializeConfig(ref ConfigElementCollection value, string SubFolder, string FileName){
			object contclone=value;
			if(!__SerializeObject(ref contclone, GetPersonalFile(SubFolder,FileName))) return false;
			value=(ConfigElementCollection)contclone;
			return true;
		}
		/// <summary>
		/// For internal use by Config-Routines
		/// </summary>
		/// <param name="value">The Config-object to store</param>
		/// <param name="SubFolder">The subfolder where to process</param>
		/// <param name="FileName">The file to store</param>
		[EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)]
		public static bool __DeSerializeConfig(ref ConfigElementCollection value, string SubFolder, string FileName){
			// The file is merged in, not swapped in. Only keys already in value are updated. For
			// example, if value holds A and B and the file holds B and C, only B changes, and C is
			// ignored.
			ConfigElementCollection readcontent=new ConfigElementCollection();
			object myobj=readcontent;

			if(!__DeSerializeObject(ref myobj, GetPersonalFile(SubFolder,FileName))) return false;

			readcontent=(ConfigElementCollection)myobj;

			for(int i=0;i<value.Count;i++){
				if(readcontent.Contains(value[i].Key))value[i].UpdateElement(readcontent[value[i].Key]);
			}
			return true;
		}
		/// <summary>
		/// Serializes the given object into a xml file.
		/// </summary>
		/// <param name="value">Object to serialize. Any public settings will be processed as node names
		/// with value in serialized file.</param>
		/// <param name="SubFolder">Filename variable contents only the filename. This parameter
		/// is used to define any subdirectory under user myapp folder to store this file in</param>
		/// <param name="FileName">Destination file</param>
		/// <returns>Success state.</returns>
		/// <example>
		/// 	private static int myvar=1;
		/// 	public static void Demo() {
		/// 		SerializeObject(ref myvar,"MelmeZo","demo.xml")
		/// 	}
		/// </example>
		public static bool SerializeObject(ref object value, string SubFolder, string FileName) {
			return __SerializeObject(ref value, GetPersonalFile(SubFolder,FileName));
		}

		/// <summary>
		/// Counterpart to the SerializeObject function
		/// </summary>
		/// <param name="value">Object to load</param>
		/// <param name="SubFolder">Must be the same as it was while serializing</param>
		/// <param name="FileName">Must be the same as it was while serializing</param>
		/// <returns>Success state</returns>
		public static bool DeSerializeObject(ref object value, string SubFolder, string FileName) {
			return __DeSerializeObject(ref value, GetPersonalFile(SubFolder,FileName));
		}

		/// <summary>
		/// For internal use by global skining code
		/// </summary>
		/// <param name="skin">Skin-Object</param>
		internal static bool _SerializeSkin(MelmeZo.Skin skin) {
			MelmeZo.Config.ConfigElementCollection value=skin.Config;
			// For example, skin assembly "Dark.dll" with type MelmeZo.Skins.DarkSkin is stored as
			// melmezo\dark\melmezo.skins.darkskin.xml under ApplicationData. Both names are
			// lower-cased.
			return __SerializeConfig(ref value,Path.GetFileNameWithoutExtension(skin.AssemblyFile).ToLower(),skin.GetType().FullName.ToLower() + ".xml");
		}

		/// <summary>
		/// For internal use by global skining code
		/// </summary>
		/// <param name="skin">Skin-Object</param>
		internal static bool _DeSerializeSkin(MelmeZo.Skin skin) {
			MelmeZo.Config.ConfigElementCollection _lconfig=skin.Config;
			if(!__DeSerializeConfig(ref _lconfig, Path.GetFileNameWithoutExtension(skin.AssemblyFile).ToLower(),skin.GetType().FullName.ToLower() + ".xml")) return false;

			skin.Config=_lconfig;
			return true;
		}

		/// <summary>
		/// For internal use by global component code
		/// </summary>
		/// <param name="comp">Component-Object</param>
		internal static bool _SerializeComponent(MelmeZo.Forms.Component comp) {
			MelmeZo.Config.ConfigElementCollection _lconfig=comp.Config;
			if(!__SerializeConfig(ref _lconfig, Path.GetFileNameWithoutExtension(comp.AssemblyFile).ToLower(),comp.GetType().FullName.ToLower() + ".xml")) return false;

			comp.Config=_lconfig;
			return true;
		}

		/// <summary>
		/// For internal use by global component code
		/// </summary>
		/// <param name="comp">Component-Object</param>
		internal static bool _DeSerializeComponent(MelmeZo.Forms.Component comp) {
			MelmeZo.Config.ConfigElementCollection _lconfig=comp.Config;
			if(!__DeSerializeConfig(ref _lconfig, Path.GetFileNameWithoutExtension(comp.AssemblyFile).ToLower(),comp.GetType().FullName.ToLower() + ".xml")) return false;

			comp.Config=_lconfig;
			return true;
		}

		/// <summary>
		/// Returns the user's MelmeZo-Directory (\Documents And Settings\%Username%\Application Data\MelmeZo)
		/// </summary>
		internal static string _GetPersonalPath() {
			string _appdatapath=System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			// The folder name is lower case. On case-sensitive file systems this exact spelling is
			// what gets used.
			return Path.Combine(_appdatapath, "melmezo");
		}

		/// <summary>
		/// Returns the user's MelmeZo-SubDirectory (\Documents And Settings\%Username%\Application Data\MelmeZo\%SubFolder%)
		/// </summary>
		/// <param name="SubFolder">The subfolder</param>
		public static string GetPersonalPath(string SubFolder) {
			return Path.Combine(_GetPersonalPath(), SubFolder);
		}

		/// <summary>
		/// Returns the user's MelmeZo-configuration-Subdirectory (\Documents And Settings\%Username%\Application Data\MelmeZo\%SubFolder%\%Filename%)
		/// </summary>
		/// <param name="SubFolder">The subfolder</param>
		/// <param name="FileName">The filename</param>
		public static string GetPersonalFile(string SubFolder,string FileName) {
			return Path.Combine(GetPersonalPath(SubFolder),FileName);
		}

		/// <summary>
		/// Returns the user's MelmeZo-configuration-file (\Documents And Settings\%Username%\Application Data\MelmeZo\%Filename%)
		/// </summary>
		/// <param name="FileName">The filename</param>
		internal static string _GetPersonalFile(string FileName) {
			return Path.Combine(_GetPersonalPath(), FileName);
		}

		/// <summary>
		/// Arguments to pass for mplayer
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static string PlayerParams {
			get {return mtPlayerParams;}
			set {mtPlayerParams=value;}
		}

		/// <summary>
		/// Serializes the given object into a xml file.
		/// </summary>
		/// <param name="value">Object to serialize. Any public settings will be processed as node names
		/// with value in serialized file.</param>
		/// <param name="FileName">Destination file</param>
		/// <returns>Success state.</returns>
		[Obsolete("Use SerializeObject(ref object value, String SubFolder, string FileName) instead.")]
		[EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)]
		public static bool SerializeObject(ref object value, string FileName) {
			FileName = _GetPersonalFile(FileName);
			return __SerializeObject(ref value, FileName);
		}
	
		/// <summary>
		/// Counterpart to the SerializeObject function
		/// </summary>
		/// <param name="value">Object to load</param>
		/// <param name="FileName">Must be the same as it was while serializing</param>
		/// <returns>Success state</returns>
		[Obsolete("Use DeSerializeObject(ref object value, String SubFolder, string File) instead.")]
		[EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)]
		public static bool DeSerializeObject(ref object value, string FileName) {
			// Unlike the obsolete SerializeObject, FileName is used as given and not placed under
			// the personal folder.
			return __DeSerializeObject(ref value, FileName);
		}
		#endregion
	}
}
