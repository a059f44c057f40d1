/*
 * Installs a component package from a zip archive the user picks in the file list, reporting each
 * step in a status list with a progress bar. A click on the list hides it and queues Start, which
 * runs once per message-loop turn and uses pgStatus.Value to know which step it is on. The first
 * step reads the package's install XML, removes any existing install of it and queues its files.
 * Each later step extracts one file. The final step either registers the new modules in the menu
 * or closes the main form for a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MelmeZo.Controls;
using MelmeZo.Forms;
using MelmeZo.Interfaces;
using static MelmeZo.Message;
using MelmeZo;
using System.Drawing;

namespace Config
{
    public partial class AddComponent : Dialog, NoMainRegion, SpecialRegion
	{
        internal MelmeZo.Controls.Label CompName;
        internal DirListBox lstFiles;
        internal MelmeZo.Controls.ProgressBar pgStatus;
        internal MelmeZo.Controls.ListBox lbStatus;
        /// <summary>
        /// Set once the run has ended through success, cancel or a bad package; it stops Start from
        /// queuing itself again and lets a later list click close the dialog.
        /// </summary>
        private bool mfFinished = false;
        /// <summary>
        /// Copied from the RemoveComponent dialog when an update replaces an existing install, so
        /// callers can read it after this dialog closes.
        /// </summary>
        public bool ForceRestart = false;

		/// <summary>
		/// These are static and shared by every instance; each install run starts mtFileNames anew.
		/// </summary>
		private static ZIP zipFile = null;
		private static Runtime.InstallFile xmlFile = null;
		/// <summary>
		/// Files still to extract, held last-in-first-out, so files come out in reverse of their
		/// order in the install XML; Peek names the next file before Pop takes it.
		/// </summary>
		private static Stack<String> mtFiles = new Stack<string>();
		/// <summary>
		/// Full paths of the files actually extracted in this run, lower-cased except on Unix, used
		/// to find which loaded components came from this package.
		/// </summary>
		private static List<String> mtFileNames = new List<string>();
        /// <summary>
        /// Target path of the install XML, whose directory is the base that each relative file
        /// entry is combined with.
        /// </summary>
        private static String tPackagePath = "";
        /// <summary>
        /// True when the install XML already existed before extraction; an update then leaves the
        /// menu as it is.
        /// </summary>
        private bool mfIsUpdate = false;

		public AddComponent()
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);

            // Manual positioning keeps the bounds the caller sets rather than letting the form
            // centre itself.
            this.StartPosition = FormStartPosition.Manual;
            this.lstFiles.Click += new EventHandler(lstFiles_Click);
            this.lbStatus.Click += new EventHandler(lbStatus_Click);
		}

		/// <summary>
		/// A base resize or full refresh message closes the dialog and is reported as handled.
		/// </summary>
		public override bool OnMessage(MSG msg)
		{
            if (msg.Msg == MESSAGES.RESIZEBASE || msg.Msg == MESSAGES.REFRESHALL)
			{
				this.Close();
				return true;
			}
			return base.OnMessage(msg);
		}

		static AddComponent transDefaultFormAddComponent = null;
        /// <summary>
        /// Lazily creates one shared dialog on first access and returns that same instance
        /// afterwards.
        /// </summary>
        public static AddComponent TransDefaultFormAddComponent
		{
			get
			{
				if (transDefaultFormAddComponent == null)
					transDefaultFormAddComponent = new AddComponent();
				return transDefaultFormAddComponent;
			}
		}				
		
		/// <summary>
		/// Each status line also steps the progress bar, so pgStatus.Value always equals the number
		/// of lines and Value - 1 indexes the newest line.
		/// </summary>
		private void AddStatus(String text)
		{
			this.lbStatus.Items.Add(text);
			this.lbStatus.SelectedIndex = (this.lbStatus.Items.Count - 1);
			this.pgStatus.Value++;
			this.lbStatus.Refresh();
			this.Invalidate();
		}

		/// <summary>
		/// Appends to the newest line, for example " [ok]" after "Extract File: a.dll", instead of
		/// adding a new one.
		/// </summary>
		private void AddCurrentStatus(String text)
		{
			this.lbStatus.Items[(this.pgStatus.Value - 1)] += text;
			this.lbStatus.SelectedIndex = (this.pgStatus.Value - 1);			
			this.lbStatus.Refresh();
			this.Invalidate();
		}

		protected override void OnClosed(EventArgs e)
		{
			Skin.Region.Reload();
			base.OnClosed(e);
		}

		/// <summary>
		/// One step per call. Example with three files: step 0 writes "Create Directory" and
		/// "Extract File" (Value 2). Calls two and three each extract one file and announce the
		/// next (Value 3, then 4). Call four extracts the last file and writes "Finished." (Value
		/// 5, equal to Maximum).
		/// </summary>
		private void Start()
		{			
			switch (this.pgStatus.Value)
			{
				case 0:					
					// Check Zip File
					String _filename = this.lstFiles.SelectedItem.GetFullName;
					// Only the list of names is reset here; the files to extract come from the
					// stack pushed below.
					mtFileNames.Clear();
					zipFile = new ZIP(_filename);
					xmlFile = GetInstallFile(zipFile);
					// Start extract			
					if (xmlFile != null)
					{
                        tPackagePath = xmlFile.XMLFile;
                        // An existing XML at the target path means the package is already
                        // installed, so the old install is removed first.
                        mfIsUpdate = File.Exists(xmlFile.XMLFile);
                        if (mfIsUpdate)
                        {
                            RemoveComponent _packageRemove = new RemoveComponent(true);
                            _packageRemove.Bounds = this.Bounds;
                            _packageRemove.StartPosition = FormStartPosition.CenterParent;
                            _packageRemove.XMLFile = xmlFile.XMLFile;
                            // Cancelling the removal ends the whole install without extracting
                            // anything.
                            if (_packageRemove.ShowDialog() == DialogResult.Cancel)
                            {
                                mfFinished = true;
                                this.Close();
                                return;
                            }
                            ForceRestart = _packageRemove.ForceRestart;
                        }
						foreach(String _file in xmlFile.Files)
							mtFiles.Push(_file);
						// One bar step per file plus the directory line and the final line, for
						// example 3 files give a Maximum of 5.
						this.pgStatus.Maximum = (xmlFile.Files.Count + 2);
						this.AddStatus(Language.GetString("Create Directory..."));
						System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(xmlFile.XMLFile));
						this.AddCurrentStatus(Language.GetString(" [ok]"));
						// With no files, the next call skips extraction and goes straight to the
						// finishing branch.
						if (mtFiles.Count > 0)
							this.AddStatus(Language.GetString("Extract File: ") + System.IO.Path.GetFileName(mtFiles.Peek()));
					}
					else
					{
						this.AddStatus(Language.GetString("Wrong zip or xml file!"));
						mfFinished = true;
					}
					break;
				default:					
					if (mtFiles.Count > 0)
					{
						// File entries are relative to the directory that holds the install XML.
						String _filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(tPackagePath), mtFiles.Pop());
						String _fileOnlyName = System.IO.Path.GetFileName(_filePath);
						// Only the bare file name is looked up in the zip. A target outside the
						// application folder is never written and is shown as [error].
						if (IsInsideFolder(_filePath, System.Windows.Forms.Application.StartupPath) && zipFile.Save(_fileOnlyName, _filePath))
						{
							this.AddCurrentStatus(Language.GetString(" [ok]"));
							// Lower-casing on platforms other than Unix matches the lower-cased
							// assembly paths it is compared with later.
							if(System.Environment.OSVersion.Platform == PlatformID.Unix)
								mtFileNames.Add(_filePath);
							else
								mtFileNames.Add(_filePath.ToLower());
						}
						else
						{
							this.AddCurrentStatus(Language.GetString(" [error]"));
						}
					}
					// Announces the next file before it is extracted, so the following call can
					// append its result to this line.
					if (mtFiles.Count > 0)
						this.AddStatus(Language.GetString("Extract File: ") + System.IO.Path.GetFileName(mtFiles.Peek()));										
					else
					{
						// Reached on the call after the last file has been popped.
						switch (xmlFile.Type)
						{
							case "module":
								Assemblies.Reload();
								// Sprach Datei neu laden
								Language.Reload();

                                // Don't Update the Menu-Item if it's an Update
                                if (!mfIsUpdate)
                                {
                                    // jetzt nach einem freien Platz im Menu suchen, wenn keiner vorhanden beim letzten iteration ans Menu anhängen.
                                    foreach (KeyValuePair<String, Type> t in MelmeZo.Components.MainComponents)
                                    {
                                        // only for the new ones
                                        if (mtFileNames.Contains(System.Environment.OSVersion.Platform == PlatformID.Unix ? MelmeZo.Components.AssemblyFile(t.Value) : MelmeZo.Components.AssemblyFile(t.Value).ToLower()))
                                        {
                                            // A component is placed in the first separator slot of
                                            // the menu; if the menu has no free slot, it is
                                            // appended at the end.
                                            Boolean tIsListed = false;

                                            // Short name after the last dot, for example
                                            // "A.B.Clock" becomes "Clock"; a name with no dot is
                                            // kept whole because LastIndexOf gives -1.
                                            String _componentName = t.Value.FullName.Substring(t.Value.FullName.LastIndexOf('.') + 1);
                                            foreach (MelmeZo.Menu.MenuItem item in MelmeZo.Menu.Items)
                                            {
                                                if ( item.IsSeperator)
                                                {
                                                    item.IsSeperator = false;
                                                    item.Component = t.Value.FullName;
                                                    item.Text = _componentName;
                                                    tIsListed = true;

                                                    break;
                                                }											
                                            }
                                            if (!tIsListed)
                                                MelmeZo.Menu.Items.Add(new MelmeZo.Menu.MenuItem(_componentName, t.Value.FullName, false));
                                        }
                                    }
                                }
                                // Close is queued rather than called, so the final status line is
                                // painted first.
                                mfFinished = true;
                                this.AddStatus(Language.GetString("Finished."));
                                lbStatus.Refresh();
                                this.BeginInvoke(new MethodInvoker(Close));
							    break;
							case "core":
                                // Marking the run finished stops Start from queuing another step
                                // while the main form closes.
                                mfFinished = true;
                                this.AddStatus(Language.GetString("Restart."));
                                System.Environment.ExitCode = 2;
								MelmeZo.Runtime.Form.Close();
								break;
						}
					}
					break;								
			}
			if (!mfFinished)
			{
				this.Refresh();
                // For *NIX
                if (System.Environment.OSVersion.Platform != PlatformID.Unix)
                    Application.DoEvents();

				// Queuing the next step instead of looping lets paint and input messages run
				// between files.
				this.BeginInvoke(new MethodInvoker(Start));
			}
		}

		/// <summary>
		/// The first click, while the file list is shown, starts the install; a click after the run
		/// has ended closes the dialog.
		/// </summary>
		private void lstFiles_Click(object sender, EventArgs e)
		{
			if (this.lstFiles.Visible)
			{
				this.pgStatus.Value = 0;
				this.lstFiles.Visible = false;
				this.pgStatus.Visible = true;
				this.lbStatus.Visible = true;				
				this.Invalidate();
				this.BeginInvoke(new MethodInvoker(Start));
			}
			else if (mfFinished)
			{
				this.Close();
			}
		}

		/// <summary>
		/// Takes the first top-level .xml entry that parses to a package with a name and a target
		/// inside the application folder; entries inside subfolders are ignored. Returns null when
		/// no entry qualifies.
		/// </summary>
		private Runtime.InstallFile GetInstallFile(ZIP zFile)
		{
			foreach (ZIP.Entry _entry in zFile)
			{
				if (_entry.Name.EndsWith(".xml") && System.IO.Path.GetFileName(_entry.Name) == _entry.Name)
				{
					// The entry is extracted to a temp file so the install file parser can read it
					// from disk.
					String _temp = System.IO.Path.GetTempFileName();
					zFile.Save(_entry, _temp);
					Runtime.InstallFile _installFile = new Runtime.InstallFile(_temp);
					switch (_installFile.Type)
					{
						case "module":
							// Module packages go into a folder named after the package under the
							// application folder; core packages go into an Update folder.
							_installFile.XMLFile = System.IO.Path.Combine(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, _installFile.Name), _entry.Name);
							break;
						case "core":
							_installFile.XMLFile = System.IO.Path.Combine(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Update"), _entry.Name);
							break;
					}

					// A rejected candidate's temp file is deleted and the search moves on to the
					// next entry. An empty target path is not checked against the folder here.
					if (_installFile.Name == "" || (!String.IsNullOrEmpty(_installFile.XMLFile) && !IsInsideFolder(_installFile.XMLFile, System.Windows.Forms.Application.StartupPath)))
						File.Delete(_temp);
					else
						return _installFile;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares fully resolved paths, so ".." segments cannot lead out of the base folder.
		/// </summary>
		private static bool IsInsideFolder(String path, String baseFolder)
		{
			// A trailing separator is forced onto the base so that a sibling folder such as "App2"
			// does not count as inside "App".
			String _base = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			String _full = System.IO.Path.GetFullPath(path);
			// Case counts only on Unix, matching how paths are lower-cased elsewhere in this
			// class.
			StringComparison _comparison = (System.Environment.OSVersion.Platform == PlatformID.Unix) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			return _full.StartsWith(_base, _comparison);
		}

        /// <summary>
        /// A click on the status list closes the dialog at any point.
        /// </summary>
        private void lbStatus_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
