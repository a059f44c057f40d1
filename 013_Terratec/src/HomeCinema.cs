/*
 * Runs an external TV program as a child process and steers it with keystrokes. Before launch it
 * writes the host form's bounds into the program's INI file and builds a context menu from its
 * channel list. Host messages and the audio object's next/prev track events are matched by name
 * against config keys, and the configured key string is sent with SendKeys. When the process exits
 * or is disposed, the component closes itself on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using MelmeZo.Config;
using MelmeZo.Forms;
using static MelmeZo.Message;

namespace Terratec
{
    public class HomeCinema : MelmeZo.Forms.Component
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // mAudio is created with the instance and is released here only on an explicit
            // dispose, so its track events stop firing after that.
            if (disposing) mAudio.Dispose();
            base.Dispose(disposing);
        }

		private void InitializeComponent()
        {
			MelmeZo.Config.StringConfigElement programConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement paramsConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement clickConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement leftConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement rightConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement backConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement forwardConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement key1Config = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement key2Config = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement key3Config = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement key4Config = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement key5Config = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement key6Config = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringDictionaryConfigElement contextConfig = new MelmeZo.Config.StringDictionaryConfigElement();
			MelmeZo.Config.StringConfigElement nextTrackConfig = new MelmeZo.Config.StringConfigElement();
			MelmeZo.Config.StringConfigElement prevTrackConfig = new MelmeZo.Config.StringConfigElement();
			this.SuspendLayout();
			programConfig.Editable = true;
			programConfig.Editor = MelmeZo.Config.Editor.TYP.FILE;
			programConfig.Key = "Program";
			programConfig.Name = "Program";
			programConfig.SearchPattern = "*";
			programConfig.Value = @"c:\Programme\TerraTec\TerraTec Home Cinema\CinergyDvr.exe";
			paramsConfig.Editable = true;
			paramsConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			paramsConfig.Key = "Params";
			paramsConfig.Name = "Params";
			paramsConfig.SearchPattern = "";
			paramsConfig.Value = "";
			clickConfig.Editable = true;
			clickConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			clickConfig.Key = "USER_CLICK";
			clickConfig.Name = "Click";
			clickConfig.SearchPattern = "";
			clickConfig.Value = "{Enter}";
			leftConfig.Editable = true;
			leftConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			leftConfig.Key = "USER_LEFT";
			leftConfig.Name = "Left";
			leftConfig.SearchPattern = "";
			leftConfig.Value = "{Up}";
			rightConfig.Editable = true;
			rightConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			rightConfig.Key = "USER_RIGHT";
			rightConfig.Name = "Right";
			rightConfig.SearchPattern = "";
			rightConfig.Value = "{Down}";
			backConfig.Editable = true;
			backConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			backConfig.Key = "USER_BACK";
			backConfig.Name = "Back";
			backConfig.SearchPattern = "";
			backConfig.Value = "{Left}";
			forwardConfig.Editable = true;
			forwardConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			forwardConfig.Key = "USER_FORWARD";
			forwardConfig.Name = "Forward";
			forwardConfig.SearchPattern = "";
			forwardConfig.Value = "{Right}";
			key1Config.Editable = true;
			key1Config.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			key1Config.Key = "USER_KEY_1";
			key1Config.Name = "Button 1";
			key1Config.SearchPattern = "";
			key1Config.Value = "1";
			key2Config.Editable = true;
			key2Config.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			key2Config.Key = "USER_KEY_2";
			key2Config.Name = "Button 2";
			key2Config.SearchPattern = "";
			key2Config.Value = "2";
			key3Config.Editable = true;
			key3Config.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			key3Config.Key = "USER_KEY_3";
			key3Config.Name = "Button 3";
			key3Config.SearchPattern = "";
			key3Config.Value = "3";
			key4Config.Editable = true;
			key4Config.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			key4Config.Key = "USER_KEY_4";
			key4Config.Name = "Button 4";
			key4Config.SearchPattern = "";
			key4Config.Value = "4";
			key5Config.Editable = true;
			key5Config.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			key5Config.Key = "USER_KEY_5";
			key5Config.Name = "Button 5";
			key5Config.SearchPattern = "";
			key5Config.Value = "5";
			key6Config.Editable = true;
			key6Config.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			key6Config.Key = "USER_KEY_6";
			key6Config.Name = "Button 6";
			key6Config.Value = "6";
			key6Config.SearchPattern = "";
			contextConfig.CanInsert = true;
			contextConfig.Editable = true;
			contextConfig.Key = "CONTEXT";
			contextConfig.Name = "Context menu";
			contextConfig.NameEditor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			contextConfig.NameSearchPattern = "*.*";
			contextConfig.ValueEditor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			contextConfig.ValueSearchPattern = "*.*";
			nextTrackConfig.Editable = true;
			nextTrackConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			nextTrackConfig.Key = "NEXT_TRACK";
			nextTrackConfig.Name = "Next track";
			nextTrackConfig.SearchPattern = "";
			nextTrackConfig.Value = "{Up}";
			prevTrackConfig.Editable = true;
			prevTrackConfig.Editor = MelmeZo.Config.Editor.TYP.KEYBOARD;
			prevTrackConfig.Key = "PREV_TRACK";
			prevTrackConfig.Name = "Prev track";
			prevTrackConfig.SearchPattern = "";
			prevTrackConfig.Value = "{Down}";
			this.Config.AddRange(new MelmeZo.Config.ConfigElementBase[] {
				programConfig,
				paramsConfig,
				clickConfig,
				leftConfig,
				rightConfig,
				backConfig,
				forwardConfig,
				key1Config,
				key2Config,
				key3Config,
				key4Config,
				key5Config,
				key6Config,
				contextConfig,
				nextTrackConfig,
				prevTrackConfig});
			this.Name = "DVBViewer";
			this.Size = new System.Drawing.Size(640, 480);
			this.ResumeLayout(false);
        }

		/// <summary>
		/// Track events from mAudio reuse the same key lookup as host messages, via the NEXT_TRACK
		/// and PREV_TRACK config keys.
		/// </summary>
		public void OnNextTrack(object sender, EventArgs e) { CheckMsg("NEXT_TRACK"); }
		public void OnPrevTrack(object sender, EventArgs e) { CheckMsg("PREV_TRACK"); }
    
        public HomeCinema()
        {
            SetStyle(System.Windows.Forms.ControlStyles.Selectable, true);
            InitializeComponent();

			mAudio.OnNextTrack += new EventHandler(OnNextTrack);
			mAudio.OnPrevTrack += new EventHandler(OnPrevTrack);
			
			// Fills any combo-box config element with the sorted names of the Keys enum and sets
			// it to "None", a value CheckMsg treats as unassigned.
			List<string> keyNames = new List<string>();
			foreach (string key in Enum.GetNames(typeof(Keys))) keyNames.Add(key);
			keyNames.Sort();
			foreach (ConfigElementBase conf in Config)
			{
				if (conf is ComboBoxConfigElement)
				{
					((ComboBoxConfigElement)conf).List = keyNames.ToArray();
					conf.Value = "None";
				}
			}
		}

		public class Channel
		{
			private string Name;
			private int Number;

			public Channel(string Name, int Number)
			{
				this.Name = Name;
				this.Number = Number;
			}

			/// <summary>
			/// The name is what a list or menu shows for a channel.
			/// </summary>
			public override string ToString()
			{
				return Name;
			}
		}

		private System.ComponentModel.IContainer components = null;
		private Process mProcess = null;
		private MelmeZo.Media.Audio mAudio = new MelmeZo.Media.Audio();

		private void InitContextMenu()
		{
			List<StringDictionaryConfigElement.ValueItem> items = new List<StringDictionaryConfigElement.ValueItem>();
			string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"TerraTec\CinergyDVR\Channels\TV.xml");
			if (File.Exists(fileName))
			{
				try
				{
					string xml = File.ReadAllText(fileName);
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(xml);
					// Each channel is bound to the digit keys 1 to 9, in file order. The first
					// Channel gets "1" and the ninth gets "9"; then OsdNr becomes 10 and the break
					// leaves the Channel loop.
					int OsdNr = 1;
					foreach (XmlNode node in doc.ChildNodes) if (node.Name == "Channellist")
						{
							foreach (XmlNode cnode in node.ChildNodes) if (cnode.Name == "Channels")
								{
									foreach (XmlNode ccnode in cnode.ChildNodes) if (ccnode.Name == "Channel")
										{
											// A Channel node without a Name attribute throws here.
											// The empty catch keeps the channels already added and
											// goes on to the aspect entry.
											items.Add(new StringDictionaryConfigElement.ValueItem(ccnode.Attributes["Name"].Value, OsdNr.ToString()));
											if ((++OsdNr) > 9) break;
										}
								}
						}
				}
				catch { }
			}
			// This entry is added even when the channel file is missing or unreadable, so the
			// CONTEXT list is never empty.
			items.Add(new StringDictionaryConfigElement.ValueItem("Accept ratio", "{F10}"));
			((StringDictionaryConfigElement)this.Config["CONTEXT"]).Value = items.ToArray();
		}

		private void SetupTCHIni()
		{
			string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"TerraTec\CinergyDVR\CinergyDVR.ini");
			if (File.Exists(fileName))
			{
				string[] lines = File.ReadAllLines(fileName);
				for (int i = 0; i < lines.Length; i++)
				{
					// Only lines that already exist are rewritten, so a key that is not in the
					// file is not added.
					if (lines[i].StartsWith("Window.left")) lines[i] = "Window.left=" + MelmeZo.Runtime.Form.Left;
					if (lines[i].StartsWith("Window.top")) lines[i] = "Window.top=" + MelmeZo.Runtime.Form.Top;
					if (lines[i].StartsWith("Window.right")) lines[i] = "Window.right=" + MelmeZo.Runtime.Form.Right;
					if (lines[i].StartsWith("Window.bottom")) lines[i] = "Window.bottom=" + MelmeZo.Runtime.Form.Bottom;
				}
				File.WriteAllLines(fileName, lines);
			}
		}

        public override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);
            if (Config["Program"].Value == null || Config["Program"].Value.ToString() == "")
            {
                MelmeZo.Forms.MessageBox.Show("Please configure first Program.");
                this.Close();
                return;
            }
			// The INI file is rewritten before StartProcess so that the program starts with the
			// host form's bounds.
			SetupTCHIni();
			InitContextMenu();
            StartProcess();
        }

		public override bool OnMessage(MSG msg)
		{
			// Until StartProcess succeeds, and after the process ends, messages go straight to the
			// base class.
			if (mProcess != null)
			{
				switch (msg.Msg)
				{
					case MESSAGES.USER_CONTEXT:
					case MESSAGES.USER_RIGHT_CLICK:
						StringDictionaryConfigElement CONTEXT = (StringDictionaryConfigElement)Config["CONTEXT"];
						List<string> items = new List<string>();
						foreach (StringDictionaryConfigElement.ValueItem item in CONTEXT.Value) items.Add(item.Key);
						items.Add("Close");
						items.Add("Kill");
						// Config entries come first, then Close and Kill, so items[0] exists even
						// when CONTEXT is empty.
						string res = MelmeZo.Forms.ContextMenu.Show(items.ToArray(), items[0]);
						switch(res)
						{
							case "Close":
								// Alt+F4 goes to the focused window. The field is cleared later,
								// when the Exited handler runs.
								System.Windows.Forms.SendKeys.Send("%{F4}");
								break;
							case "Kill":
								// Exited may have cleared the field while the menu was open.
								Process p = mProcess;
								if (p != null) p.Kill();
								mProcess = null;
								break;
							default:
								foreach (StringDictionaryConfigElement.ValueItem item in CONTEXT.Value)
								{
									if (item.Key == res)
									{
										System.Windows.Forms.SendKeys.Send(item.Value);
										break;
									}
								}
								break;
						}
						break;
					default:
						// The enum name of the message is the lookup key. For example, USER_CLICK
						// sends "{Enter}" with the default config.
						CheckMsg(msg.Msg.ToString());
						break;
				}
			}
			return base.OnMessage(msg);
		}

		private void CheckMsg(string msg)
		{
			foreach (ConfigElementBase cfg in Config)
			{
				if (msg == cfg.Key)
				{
					// Only the first element with a matching key is used. A null, empty or "None"
					// value sends nothing.
					if (cfg.Value != null && cfg.Value.ToString().Length > 0 && cfg.Value.ToString() != "None") System.Windows.Forms.SendKeys.Send(cfg.Value.ToString());
					break;
				}
			}
		}

        private void StartProcess()
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(Config["Program"].Value.ToString());
                psi.Arguments = Config["Params"].Value.ToString();
				// Placeholders in Params are replaced with the host form's geometry. For example,
				// "-w {WIDTH}" with a width of 640 becomes "-w 640".
				psi.Arguments = psi.Arguments.Replace("{WIDTH}", MelmeZo.Runtime.Form.Width.ToString());
				psi.Arguments = psi.Arguments.Replace("{HEIGHT}", MelmeZo.Runtime.Form.Height.ToString());
				psi.Arguments = psi.Arguments.Replace("{LEFT}", MelmeZo.Runtime.Form.Left.ToString());
				psi.Arguments = psi.Arguments.Replace("{TOP}", MelmeZo.Runtime.Form.Top.ToString());
                mProcess = Process.Start(psi);
                mProcess.EnableRaisingEvents = true;
                mProcess.Exited += new EventHandler(mProcess_Exited);
                // Exited and Disposed both lead to the same handler, so either one ends the
                // component.
                mProcess.Disposed += new EventHandler(mProcess_Exited);
            }
            catch (Exception e)
            {
                // A failed start shows the error together with the configured path, and the
                // component then closes.
                MelmeZo.Forms.MessageBox.Show(e.Message + "\n" + Config["Program"].Value.ToString());
                this.Close();
            }
        }

        void mProcess_Exited(object sender, EventArgs e)
        {
            mProcess = null;
            // Exited is raised on a worker thread, so Close is marshalled to the host form's UI
            // thread.
            MelmeZo.Runtime.Form.BeginInvoke(new MethodInvoker(Close));
        }
    }
}
