/*
 * A dialog that removes the package described by the install file in XMLFile and shows each step
 * as a row in lbStatus. Clicking its Delete entry starts Start, which runs one step per call and
 * queues itself again with BeginInvoke until mfFinished is set. pgStatus.Value selects the step
 * and also counts the status rows. Step 0 reads the install file and collects the package's files
 * and folders into static stacks. Step 1 unloads the package folder, and each later step deletes
 * one file, then one folder, before assemblies are reloaded and the dialog closes with OK. Except
 * in an update, menu entries whose component lives in a removed assembly become empty separators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MelmeZo.Controls;
using MelmeZo.Forms;

namespace Config
{
    public class RemoveComponent : Dialog, MelmeZo.Interfaces.NoMainRegion, MelmeZo.Interfaces.SpecialRegion
    {
        private System.ComponentModel.IContainer components;
        internal MelmeZo.Controls.Label CompName;
        internal System.Windows.Forms.ColumnHeader clhName;
        internal System.Windows.Forms.ColumnHeader clhValue;
        internal MelmeZo.Controls.ProgressBar pgStatus;
        internal MelmeZo.Controls.ListBox lbStatus;
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.CompName = new MelmeZo.Controls.Label();
            this.CompName = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.CompName);
            this.clhName = new System.Windows.Forms.ColumnHeader();
            this.clhValue = new System.Windows.Forms.ColumnHeader();
            this.pgStatus = new MelmeZo.Controls.ProgressBar();
            this.pgStatus = (MelmeZo.Controls.ProgressBar)MelmeZo.Runtime.UpdateControl(this.pgStatus);
            this.lbStatus = new MelmeZo.Controls.ListBox();
            this.lbStatus = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(this.lbStatus);
            this.SuspendLayout();
            // 
            // CompName
            // 
            this.CompName.Dock = System.Windows.Forms.DockStyle.Top;
            this.CompName.Location = new System.Drawing.Point(3, 3);
            this.CompName.Name = "CompName";
            this.CompName.Size = new System.Drawing.Size(569, 28);
            this.CompName.TabIndex = 3;
            this.CompName.TabStop = false;
            this.CompName.Text = "Remove package...";
            this.CompName.Ticker = 0;
            // 
            // clhName
            // 
            this.clhName.Text = "Name";
            this.clhName.Width = 220;
            // 
            // clhValue
            // 
            this.clhValue.Text = "Value";
            this.clhValue.Width = 350;
            // 
            // pgStatus
            // 
            this.pgStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.pgStatus.Font = new System.Drawing.Font("Arial", 30F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pgStatus.Location = new System.Drawing.Point(3, 31);
            this.pgStatus.Name = "pgStatus";
            this.pgStatus.Size = new System.Drawing.Size(569, 33);
            this.pgStatus.TabIndex = 6;
            this.pgStatus.TabStop = false;
            this.pgStatus.Visible = false;
            // 
            // lbStatus
            // 
            this.lbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStatus.Location = new System.Drawing.Point(3, 64);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Rows = 7;
            this.lbStatus.SelectedItem = null;
            this.lbStatus.Size = new System.Drawing.Size(569, 305);
            this.lbStatus.TabIndex = 7;
            // 
            // RemoveComponent
            // 
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ClientSize = new System.Drawing.Size(575, 372);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.pgStatus);
            this.Controls.Add(this.CompName);
            this.Name = "RemoveComponent";
            this.ResumeLayout(false);

        }

        #region Variables
        /// <summary>
        /// Path of the install file read at step 0; it must be set before the deletion starts.
        /// </summary>
        public string XMLFile = "";
        /// <summary>
        /// Static state is shared by all instances and renewed at step 0; it carries the collected
        /// work from one step to the next.
        /// </summary>
        private static MelmeZo.Runtime.InstallFile xml;
        /// <summary>
        /// Files to delete, popped in the reverse order of the install file's list.
        /// </summary>
        private static Stack<FileInfo> mtFiles;
        /// <summary>
        /// Folders in pre-order, so each folder is popped after all of its subfolders, and only
        /// after all files are gone.
        /// </summary>
        private static Stack<DirectoryInfo> mtDirectories;
        /// <summary>
        /// Package folder below the startup path; it stays null when step 0 rejects the install
        /// file, which makes step 1 report an error.
        /// </summary>
        private static string tPackagePath;
        /// <summary>
        /// Set on completion, on an unload error or on a rejected install file; it stops the step
        /// loop and makes the next click close the dialog with OK.
        /// </summary>
        private bool mfFinished = false;
        /// <summary>
        /// Set when the skin's assembly file is among the files to delete.
        /// </summary>
        public bool ForceRestart = false;
        /// <summary>
        /// Only changes the label of the start entry and skips removing menu entries at step 0.
        /// </summary>
        private bool mfIsUpdate = false;
        #endregion

        #region Implementation
        // Dialog that deletes a package
        public RemoveComponent() : this(false) { }

        // Dialog that deletes a package
        public RemoveComponent(bool IsUpdate)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            mfIsUpdate = IsUpdate;

            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);

            this.StartPosition = FormStartPosition.Manual;

            this.lbStatus.Items.Clear();
            // Row 0 is the back entry and row 1 starts the deletion; both are cleared once it
            // begins.
            this.lbStatus.Items.Add(new MelmeZo.Controls.ListBox.ListBoxBackItem());
            if (this.mfIsUpdate == true)
                this.lbStatus.Items.Add(new MelmeZo.Controls.ListBox.ListBoxItem("Delete before update"));
            else
                this.lbStatus.Items.Add(new MelmeZo.Controls.ListBox.ListBoxItem("Delete"));
            this.lbStatus.Refresh();

            this.lbStatus.Click += new EventHandler(lbStatus_Click);
        }

        // Recursiv method for collecting directories
        private void GetDirectories(DirectoryInfo dir, ref Stack<DirectoryInfo> dirs)
        {
            // Pushing a folder before recursing into it gives pre-order, for example root, A, A/x,
            // B; pops then come as B, A/x, A, root.
            dirs.Push(dir);
            foreach (DirectoryInfo d in dir.GetDirectories())
                GetDirectories(d, ref dirs);
        }

        // Checks whether a path lies inside the given base directory
        private static bool IsInsideDirectory(string path, string baseDir)
        {
            string full = Path.GetFullPath(path);
            // A separator is appended so that a sibling with a shared prefix does not count:
            // /app/pkg2 is not inside /app/pkg. The base folder itself is not inside either.
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Paths compare case-sensitively on Unix and ignore case elsewhere, in line with the
            // lower-casing used for Files at step 0.
            StringComparison cmp = Environment.OSVersion.Platform == PlatformID.Unix ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return full.StartsWith(root, cmp);
        }

        // Add a new status
        private void AddStatus(string text)
        {
            this.lbStatus.Items.Add(text);
            // Each added row raises pgStatus.Value by one, so after the list is cleared at start
            // the newest row sits at index Value - 1.
            this.lbStatus.SelectedIndex = this.lbStatus.Items.Count - 1;
            pgStatus.Value++;
            this.lbStatus.Refresh();
            this.Invalidate();
        }

        // Add to current status
        private void AddCurrentStatus(string text)
        {
            // Appends a result such as " [ok]" to the newest row instead of adding a row, so
            // progress does not move.
            this.lbStatus.Items[pgStatus.Value - 1] += text;
            this.lbStatus.SelectedIndex = pgStatus.Value - 1;
            this.lbStatus.Refresh();
            this.Invalidate();
        }

        // Removes a package entry
        private void DeleteMenuEntry(System.Type Component, System.Collections.Generic.List<MelmeZo.Menu.MenuItem> m)
        {
            // Visits children before testing the item itself; matching entries stay in place as
            // empty separators.
            for (int i = m.Count - 1; i >= 0; i--)
            {
                if (m[i].Items.Count > 0) DeleteMenuEntry(Component, m[i].Items);

                // Entries are matched by the type's FullName, the form stored in
                // MenuItem.Component.
                if (m[i].Component == Component.FullName)
                {
                    m[i].Component = null;
                    m[i].IsSeperator = true;
                    m[i].Text = "";
                }
            }
        }

        // Do next task
        private void Start()
        {
            // Value is 0 before any row, 1 after the unload row, and higher while files and
            // folders are deleted.
            switch (pgStatus.Value)
            {
                // First task -> Collect data
                case 0:
                    // The stacks are renewed each run so nothing carries over from an earlier
                    // dialog.
                    mtFiles = new Stack<FileInfo>();
                    mtDirectories = new System.Collections.Generic.Stack<DirectoryInfo>();
                    tPackagePath = null;

                    List<string> Files = new List<string>();

                    xml = new MelmeZo.Runtime.InstallFile(this.XMLFile);
                    string AssemblyFile = MelmeZo.Skin.Current.AssemblyFile;

                    // Read package xml
                    if (xml != null && xml.Name != "" && IsInsideDirectory(Path.Combine(Application.StartupPath, xml.Name), Application.StartupPath))
                    {
                        tPackagePath = Path.Combine(Application.StartupPath, xml.Name);


                        Stack<System.IO.DirectoryInfo> dirs = mtDirectories;
                        GetDirectories(new System.IO.DirectoryInfo(tPackagePath), ref dirs);
                        foreach (string s in xml.Files)
                        {
                            string f = Path.Combine(tPackagePath, s);
                            // Listed files that resolve outside the package folder are skipped and
                            // neither deleted nor counted.
                            if (!IsInsideDirectory(f, tPackagePath))
                                continue;
                            FileInfo file = new FileInfo(f);

                            // Set restart if assembly was deleted
                            if (f == AssemblyFile)
                                this.ForceRestart = true;

                            // Add file
                            mtFiles.Push(file);

                            // On UNIX do not convert to lower file names
                            if (Environment.OSVersion.Platform == PlatformID.Unix)
                                Files.Add(f);
                            else
                                Files.Add(f.ToLower());
                        }

                        // set total progress
                        pgStatus.Maximum = mtFiles.Count + 2 /* Files / Remove from list */ + mtDirectories.Count;
                        // The maximum counts every row. For 3 files and 2 folders it is 3 + 2 + 2
                        // = 7: this unload row, five delete rows and the Finished row.
                        AddStatus(MelmeZo.Language.GetString("Unload package..."));
                    }
                    else
                    {
                        MelmeZo.Forms.MessageBox.Show("Wrong xml file!");
                        // A rejected file ends the loop before any row is added, so the next click
                        // closes the dialog.
                        mfFinished = true;
                    }

                    // Remove menu entries
                    if (mfIsUpdate == false)
                    {
                        // Also runs after a rejected file; Files is then empty, so nothing
                        // matches.
                        foreach (System.Collections.Generic.KeyValuePair<string, System.Type> kv in MelmeZo.Components.MainComponents)
                        {
                            string assemblyFile = MelmeZo.Components.AssemblyFile(kv.Value);
                            if (Environment.OSVersion.Platform != PlatformID.Unix)
                                assemblyFile = assemblyFile.ToLower();
                            // Assembly paths are lower-cased off Unix just like Files, so this
                            // lookup ignores case there.
                            if (Files.Contains(assemblyFile))
                            {
                                DeleteMenuEntry(kv.Value, MelmeZo.Menu.Items);
                            }
                        }
                    }
                    break;

                // Remove all files
                case 1:
                    // Remove from list
                    if (tPackagePath == null || tPackagePath.Length == 0 || MelmeZo.Assemblies.UnloadDirectory(tPackagePath) == false)
                    {
                        AddCurrentStatus(MelmeZo.Language.GetString(" [error]"));
                        mfFinished = true;
                        return;
                    }
                    else
                    {
                        AddCurrentStatus(MelmeZo.Language.GetString(" [ok]"));
                        // With no file to delete, the first row is the package folder's.
                        if (mtFiles.Count > 0)
                            AddStatus(MelmeZo.Language.GetString("Delete File: ") + mtFiles.Peek().Name);
                        else
                            AddStatus(MelmeZo.Language.GetString("Delete Directory: ") + mtDirectories.Peek().Name);
                    }
                    break;

                // Do actions
                default:
                    // Delete files
                    if (mtFiles.Count > 0)
                    {
                        try
                        {
                            System.IO.FileInfo file = mtFiles.Pop();
                            System.IO.File.Delete(file.FullName);
                            AddCurrentStatus(MelmeZo.Language.GetString(" [ok]"));
                        }
                        catch (System.Exception ex)
                        {
                            AddCurrentStatus(MelmeZo.Language.GetString(" [error]"));
                        }
                    }
                    else if (mtDirectories.Count > 0)
                    {
                        try
                        {
                            // Directory.Delete without the recursive flag removes only an empty
                            // folder; files are deleted first and subfolders pop before their
                            // parents.
                            System.IO.Directory.Delete(mtDirectories.Pop().FullName);
                            AddCurrentStatus(MelmeZo.Language.GetString(" [ok]"));
                        }
                        catch (System.Exception ex)
                        {
                            AddCurrentStatus(MelmeZo.Language.GetString(" [error]"));
                        }
                    }

                    // The row for the next item is added here, and that item is deleted in the
                    // following cycle.
                    if (mtFiles.Count > 0)
                    {
                        AddStatus(MelmeZo.Language.GetString("Delete File: ") + mtFiles.Peek().Name);
                    }
                    else if (mtDirectories.Count > 0)
                    {
                        AddStatus(MelmeZo.Language.GetString("Delete Directory: ") + mtDirectories.Peek().Name);
                    }
                    else
                    {
                        // Reload assembly list and check for broken references
                        MelmeZo.Assemblies.Reload();

                        // Finish
                        AddStatus(MelmeZo.Language.GetString("Finished."));
                        mfFinished = true;
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                        // Close is queued with BeginInvoke so it runs after this call returns;
                        // mfFinished stops Start from being queued again.
                        this.BeginInvoke(new System.Windows.Forms.MethodInvoker(Close));
                    }
                    break;
            }

            // Do next cycle
            if (mfFinished == false)
            {
                // Refresh paints the new row before the next step is queued.
                this.Refresh();

                // Method "DoEvents" is bad under UNIX-platforms!
                if (Environment.OSVersion.Platform != PlatformID.Unix) Application.DoEvents();
                // Queued rather than called directly, so each step returns to the message loop and
                // the call stack does not grow with the number of files.
                this.BeginInvoke(new MethodInvoker(Start));
            }
        }

        private void lbStatus_Click(object sender, System.EventArgs e)
        {
            // finish deleting, close window
            if (mfFinished)
            {
                // Once the run has finished, any click closes the dialog with OK, including after
                // an error.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
            // back pressed, close window
            else if (this.lbStatus.SelectedItem is MelmeZo.Controls.ListBox.ListBoxBackItem)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }
            // Start deleting, unless it has started already
            else if (!pgStatus.Visible)
            {
                // Value is reset and the list cleared so that row indices line up with Value in
                // AddStatus and AddCurrentStatus.
                pgStatus.Value = 0;
                pgStatus.Visible = true;
                this.lbStatus.Items.Clear();
                lbStatus.Rows = 8;
                this.lbStatus.Refresh();
                this.BeginInvoke(new MethodInvoker(Start));
            }
        }
        #endregion
    }
}
