/*
 * Browses the *.Err files in the personal log directory and shows fields read from each file's XML
 * content. Reload fills lstLogFiles with a back item tagged LEAVE plus one entry per file. Picking
 * a file opens a View, Copy, Delete or Delete all menu, and View replaces the list through ShowLog
 * with one row per field, each value kept in that row's Data. A back item without the LEAVE tag
 * returns to the file list, while the tagged one closes the component.
 */
using System;
using System.IO;

using MelmeZo;
using MelmeZo.Forms;
using static MelmeZo.Message;
using MelmeZo.Controls;
using static MelmeZo.Menu;

namespace Config
{
	public partial class LogViewer : Component
	{
		internal MelmeZo.Controls.Menu lstLogFiles;


		#region Classes

		/// <summary>
		/// Wraps one log file; the XML is parsed only on the first access to a field property, so
		/// building the file list reads no file contents.
		/// </summary>
		private class LogFile
		{
			public string Filename = "";
			public string Name = "";

			public System.Xml.XmlDocument XMLFile = null;

			public LogFile(FileInfo fi)
			{
				this.Filename = fi.FullName;
				this.Name = fi.Name;
			}

			public override string ToString()
			{
				return Name;
			}

			/// <summary>
			/// Loads the document if needed and returns its first child node, from which every
			/// field lookup starts.
			/// </summary>
			private System.Xml.XmlNode Root
			{
				get
				{
					Load();
					return XMLFile.ChildNodes[0];
				}
			}

			/// <summary>
			/// Checks only the direct children of node and returns the first one whose name matches
			/// exactly, or null.
			/// </summary>
			private System.Xml.XmlNode GetElementByName(System.Xml.XmlNode node, String name)
			{

				foreach (System.Xml.XmlNode xn in node.ChildNodes)
				{
					if (xn.Name == name) return xn;
				}
				return null;
			}

			private string GetValue(System.Xml.XmlNode node)
			{
				if (node == null) return "";
				return node.Value;
			}
			/// <summary>
			/// Returns the matched child's InnerText, so nested markup is flattened to its text; a
			/// missing child gives an empty string rather than null.
			/// </summary>
			private string GetValueByName(System.Xml.XmlNode node, String name)
			{
				node = GetElementByName(node, name);
				if (node == null) return "";
				return node.InnerText;
			}

			public String Message
			{
				get
				{
					System.Xml.XmlNode node = GetElementByName(Root, "Exception");
					if (node == null) return "";
					return GetValueByName(node, "Message");
				}
			}
			public String StackTrace
			{
				get
				{
					System.Xml.XmlNode node = GetElementByName(Root, "Exception");
					if (node == null) return "";
					return GetValueByName(node, "StackTrace");
				}
			}
			public String Source
			{
				get
				{
					System.Xml.XmlNode node = GetElementByName(Root, "Exception");
					if (node == null) return "";
					return GetValueByName(node, "Source");
				}
			}
			public String Date
			{
				get
				{
					return GetValueByName(Root, "Date");
				}
			}
			public String Application
			{
				get
				{

					return GetValueByName(Root, "Application");
				}
			}
			public String OSFullName
			{
				get
				{

					return GetValueByName(Root, "OSFullName");
				}
			}
			public String WindowsUser
			{
				get
				{
					return GetValueByName(Root, "WindowsUser");
				}
			}
			/// <summary>
			/// Read from inside the Application element, whereas the Application property returns
			/// that same element's whole inner text.
			/// </summary>
			public String DirectoryPath
			{
				get
				{
					System.Xml.XmlNode node = GetElementByName(Root, "Application");
					if (node == null) return "";
					return GetValueByName(node, "DirectoryPath");
				}
			}

			public void Load()
			{
				if (XMLFile == null)
				{
					XMLFile = new System.Xml.XmlDocument();
					XMLFile.XmlResolver = null;
					XMLFile.LoadXml(File.ReadAllText(Filename));
				}
			}
		}

		private class BackItem : ListBox.ListBoxBackItem
		{
		}

		#endregion

		/// <summary>
		/// Boxed once, so the == test in lstLogFiles_Click matches only items whose Tag holds this
		/// same object.
		/// </summary>
		private object LEAVE = 1;

		public LogViewer()
			: base()
		{
			InitializeComponent();

			Reload();
		}

		private void Reload()
		{
			lstLogFiles.Items.Clear();
			MenuItem item = new MenuItem(MelmeZo.Menu.MENUITEM_TYP.BACK);
			item.Tag = LEAVE;
			lstLogFiles.Items.Add(item);

			string logdir = Runtime.GetPersonalPath("log");

			if (System.IO.Directory.Exists(logdir))
			{

				foreach (System.IO.FileInfo fi in new System.IO.DirectoryInfo(logdir).GetFiles("*.Err"))
				{
					lstLogFiles.Items.Add(new MenuItem(new LogFile(fi)));
				}
			}

			lstLogFiles.Refresh();
		}

		private void ShowLog(LogFile fi)
		{
			lstLogFiles.Items.Clear();
			lstLogFiles.Items.Add(new MenuItem(MelmeZo.Menu.MENUITEM_TYP.BACK));

			AddValueElement("Date", fi.Date);
			AddValueElement("Application", fi.Application);
			AddValueElement("OSFullName", fi.OSFullName);
			AddValueElement("WindowsUser", fi.WindowsUser);
			AddValueElement("DirectoryPath", fi.DirectoryPath);
			AddValueElement("Message", fi.Message);
			AddValueElement("StackTrace", fi.StackTrace);
			AddValueElement("Source", fi.Source);

			lstLogFiles.Refresh();
		}

		private void AddValueElement(string name, string value)
		{
			MenuItem item = new MenuItem(name);
			item.Data.Add(value);
			lstLogFiles.Items.Add(item);
		}

		public override bool OnMessage(MelmeZo.Message.MSG msg)
		{
			switch (msg.Msg)
			{
				case MESSAGES.CLICK:
					// A click on a file entry also runs the click handler directly, before the
					// message goes on to the base class.
					if (lstLogFiles.SelectedItem.Object is LogFile) lstLogFiles_Click(this, null);
					break;
				case MESSAGES.SCROLL:
					break;
			}
			return base.OnMessage(msg);
		}

		private void lstLogFiles_Click(object sender, EventArgs e)
		{
			if (lstLogFiles.SelectedItem.IsBack)
			{
				// The back item added by ShowLog has no LEAVE tag, so from the field view this
				// returns to the file list instead of closing.
				if (lstLogFiles.SelectedItem.Tag == LEAVE)
				{
					Close();
				}
				else
				{
					Reload();
				}
			}
			else if (lstLogFiles.SelectedItem.Object is LogFile)
			{
				LogFile fi = (LogFile)lstLogFiles.SelectedItem.Object;

				String dir;
				string r = MelmeZo.Forms.ContextMenu.Show(new string[] { "View", "Copy", "Delete", "Delete all" });
				switch (r)
				{
					case "View":
						ShowLog(fi);
						break;
					case "Copy":
						dir = OpenDirDialog.Show(System.Windows.Forms.Application.StartupPath);
						if (dir != null && dir.Length>0)
						{
							try
							{
								// File.Copy without an overwrite flag fails if a file of that name
								// already exists in the target directory, which lands in the
								// catch.
								File.Copy(fi.Filename, Path.Combine(dir, fi.Name));
							} catch
							{
								MessageBox.Show("Error: Could not copy file.");
							}
						}
						break;
					case "Delete":
						try
						{
							File.Delete(fi.Filename);
						} catch 
						{
							MessageBox.Show("Error: Could not delete file.");					
						}
						Reload();
						break;
					case "Delete all":
						if (MessageBox.Show("Do you really want to delete all files?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
						{
							// Iterates the current file list, so every listed log file is tried,
							// and a file that cannot be deleted is skipped silently. Reload then
							// runs even when the answer is No.
							foreach (MenuItem mi in lstLogFiles.Items) if (mi.Object is LogFile) 
								{
									try
									{
										File.Delete(((LogFile)mi.Object).Filename);
									} catch
									{
									}
								}
						}
						Reload();
						break;
					default:
						break;
				}
					

			}
			else
			{
				// Field rows from ShowLog hold their value at Data[0]; this shows it in full in a
				// message box.
				if (lstLogFiles.SelectedItem.Data.Count > 0)
				{
					if (lstLogFiles.SelectedItem.Data[0] != null) MessageBox.Show(lstLogFiles.SelectedItem.Data[0].ToString());
				}
			}
		}

	}
}
