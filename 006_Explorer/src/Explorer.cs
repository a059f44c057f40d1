/*
 * Runs a two-pane file manager in which two directory lists sit in the same place and only the
 * visible one is active; the Tab key, a message or a context menu entry swaps them. Key presses,
 * host messages and the context menu all lead to the same underscore-prefixed actions. These work
 * on the selected item of the visible list and, for copy and move, target the current directory of
 * the hidden list. Recursive helpers walk directory trees, return success as a bool and write each
 * step to the status label. Both list directories are read from Config on load and written back on
 * close.
 */
using System;
using System.Text;
using MelmeZo.Forms;
using MelmeZo.Controls;
using static MelmeZo.Message;
using MelmeZo.Config;

namespace Explorer
{
    public partial class Explorer : MelmeZo.Forms.Component
    {
        public Explorer()
            : base()
        {
            InitializeComponent();

            // The controls only exist after InitializeComponent, so the handlers are attached
            // here. Both lists share one handler per event, and the status label shows the
            // directory of whichever list raised DirectoryChanged.
            dlb1.DirectoryChanged += new EventHandler(dlb_DirectoryChanged);
            dlb2.DirectoryChanged += new EventHandler(dlb_DirectoryChanged);
            dlb1.KeyUp += dlb_KeyUp;
            dlb2.KeyUp += dlb_KeyUp;
        }

        private void dlb_DirectoryChanged(object sender, EventArgs e)
        {
            Status = ((DirListBox)sender).CurrentDirectory;
        }

        /// <summary>
        /// Actions run on KeyUp and use CurrentListBox rather than sender. Delete and F2 both
        /// delete, and F4 and F7 both create a folder; any key not listed does nothing.
        /// </summary>
        private void dlb_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                case System.Windows.Forms.Keys.Delete:
                case System.Windows.Forms.Keys.F2:
                    _Delete();
                    break;

                case System.Windows.Forms.Keys.F3:
                    _Rename();
                    break;

                case System.Windows.Forms.Keys.F4:
                case System.Windows.Forms.Keys.F7:
                    _CreateDirectory();
                    break;

                case System.Windows.Forms.Keys.F5:
                    _Copy();
                    break;

                case System.Windows.Forms.Keys.F6:
                    _Move();
                    break;

                case System.Windows.Forms.Keys.Tab:
                    _ChangeTab();
                    break;
            }
        }

        /// <summary>
        /// Overrided OnLoded and load other.
        /// </summary>
        public override void OnLoaded(System.EventArgs e)
        {
            base.OnLoaded(e);

            // An empty stored value falls back to the process working directory, so a blank Dir1
            // or Dir2 opens there. Both lists are set even though only one is visible.
            dlb1.CurrentDirectory = Config["Dir1"].Value.ToString().Length>0 ? 
                Config["Dir1"].Value.ToString() : 
                System.IO.Directory.GetCurrentDirectory();
            dlb2.CurrentDirectory = Config["Dir2"].Value.ToString().Length > 0 ? 
                Config["Dir2"].Value.ToString() : 
                System.IO.Directory.GetCurrentDirectory();

            // This is the private Refresh below: it refreshes only the visible list and shows its
            // directory in the status label.
            Refresh();
        }

        /// <summary>
        /// Override Close, save config an call base Close.
        /// </summary>
        public override void Close()
        {
            // Both directories are written into Config before base.Close runs, giving OnLoaded the
            // values to read on a later load.
            Config["Dir1"].Value = dlb1.CurrentDirectory;
            Config["Dir2"].Value = dlb2.CurrentDirectory;

            base.Close();
        }

        /// <summary>
        /// Return the current listbox.
        /// </summary>
        private DirListBox CurrentListBox
        {
            get
            {
                // The visibility of dlb2 is the only record of which tab is active. The designer
                // starts dlb2 hidden, so dlb1 is current until the first switch.
                if (dlb2.Visible) return dlb2;
                else return dlb1;
            }
        }

        /// <summary>
        /// Return in the second listbox for copy or move.
        /// </summary>
        private DirListBox HiddenListBox
        {
            get
            {
                // Always the opposite list to CurrentListBox, so copy and move send items from the
                // visible pane into the directory shown in the other one.
                if (dlb2.Visible) return dlb1;
                else return dlb2;
            }
        }

        /// <summary>
        /// Switch between the two tabs.
        /// </summary>
        public void _ChangeTab()
        {
            // Exactly one list is visible after either branch, which keeps CurrentListBox and
            // HiddenListBox on different lists. The tab image shows which side is active, and
            // focus moves so that key presses reach the new list.
            if (dlb1.Visible)
            {
                dlb2.Visible = true;
                dlb1.Visible = false;
                pnlTab.Background = Properties.Resources.nav_right_blue;
                dlb2.Focus();
            }
            else
            {
                dlb1.Visible = true;
                dlb2.Visible = false;
                pnlTab.Background = Properties.Resources.nav_left_green;
                dlb1.Focus();
            }

            Status = CurrentListBox.CurrentDirectory;
        }

        #region Status
        /// <summary>
        /// Set the text of lblStatus and do Application.DoEvents to update the screen.
        /// </summary>
        private string Status
        {
            get
            {
                return lblStatus.Text;
            }
            set
            {
                lblStatus.Text = value;
                // DoEvents lets the label repaint during long recursive copy, move or delete
                // loops. It also processes other queued messages, so other handlers can run before
                // such a loop returns.
                System.Windows.Forms.Application.DoEvents();
            }
        }
        #endregion

        private void Refresh()
        {
            CurrentListBox.Refresh();
            Status = CurrentListBox.CurrentDirectory;
        }

        #region Delete
        /// <summary>
        /// Delete File.
        /// </summary>
        private bool DeleteFile(string file)
        {
            try
            {
                Status = MelmeZo.Language.GetString("Delete file ") + file;
                // Any exception from the delete, such as a missing or locked file, becomes a false
                // result instead of propagating.
                System.IO.File.Delete(file);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Delete directory with othe files and directories.
        /// </summary>
        private bool DeleteDirectory(string dir)
        {
            try
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(dir);
                // Depth first: subdirectories and then files are removed, so that the
                // non-recursive Directory.Delete can remove this now empty directory. The first
                // failure returns false and leaves the tree partly deleted.
                foreach (System.IO.DirectoryInfo d in di.GetDirectories())
                {
                    if (!DeleteDirectory(d.FullName)) return false;
                }

                foreach (System.IO.FileInfo f in di.GetFiles())
                {
                    if (!DeleteFile(f.FullName)) return false;
                }

                Status = MelmeZo.Language.GetString("Delete directory ") + dir;
                System.IO.Directory.Delete(dir);
                return true;
            }
            catch
            {
            }

            // Reached only when something in the try threw, including the enumeration of di.
            return false;
        }

        /// <summary>
        /// Get the select element and delete the file or directory with display
        /// an message box.
        /// </summary>
        public void _Delete()
        {
            string file;
            // A directory gets its own prompt because the whole subtree is removed. A No answer
            // skips the deletion, but the list is still refreshed.
            if (CurrentListBox.SelectedItem.IsDirectory)
            {
                file= CurrentListBox.SelectedItem.GetFullName;

                if (MessageBox.Show("Delete directory with all subitems?\n" + file, 
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    if(!DeleteDirectory(file))
                        MessageBox.Show("Error delete");
            }
            else
            {
                file= CurrentListBox.SelectedItem.GetFullName;

                if (MessageBox.Show("Delete file?\n" + file, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    if (!DeleteFile(file)) MessageBox.Show("Error delete file");
            }

            CurrentListBox.Refresh();
        }
        #endregion

        #region CreateDirectory

        /// <summary>
        /// Create directory.
        /// </summary>
        private bool CreateDirectory(string dir)
        {
            try
            {
                Status = MelmeZo.Language.GetString("Create directory ") + dir;
                // Directory.CreateDirectory also creates missing parent directories and succeeds
                // without change when the directory already exists.
                System.IO.Directory.CreateDirectory(dir);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Call KeyboarDialog for get a directory name and create it in current directory.
        /// Refresh Listbox and select the new directory.
        /// </summary>
        public void _CreateDirectory()
        {
            string s = KeyboardDialog.Show("");
            // Empty input from the dialog cancels. Otherwise the name is joined to the visible
            // list's directory, so typing new in /media/usb creates /media/usb/new. The list is
            // refreshed and the name selected even when creation failed.
            if (s.Length > 0)
            {
                if (!CreateDirectory(System.IO.Path.Combine(CurrentListBox.CurrentDirectory, s))) MessageBox.Show("Error create directory.");
                CurrentListBox.Refresh();
                CurrentListBox.Select(s);
            }
        }
        #endregion

        #region Copy

        private bool CopyFile(string file, string dir)
        {
            try
            {
                // The target is the destination directory plus the source file name: copying
                // /a/x.txt to /b gives /b/x.txt. File.Copy without an overwrite flag throws when
                // that target exists, which yields false.
                dir = System.IO.Path.Combine(dir, System.IO.Path.GetFileName(file));
                Status = MelmeZo.Language.GetString("Copy file ") + dir;
                System.IO.File.Copy(file, dir);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool CopyDirectory(string dir, string dst)
        {
            // The last part of the source path is appended, so copying /a/b into /c builds /c/b,
            // and each child recursion receives /c/b as its destination. An existing target
            // directory is reused.
            dst = System.IO.Path.Combine(dst, System.IO.Path.GetFileName(dir));

            if (!System.IO.Directory.Exists(dst))
                if (!CreateDirectory(dst)) return false;

            // Unlike DeleteDirectory, a failed child does not stop the walk; the remaining items
            // are still copied and only the final result reports the failure.
            bool failed = false;

            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(dir);
            foreach (System.IO.DirectoryInfo d in di.GetDirectories())
            {
                if (!CopyDirectory(d.FullName, dst)) failed = true;
            }

            foreach (System.IO.FileInfo f in di.GetFiles())
            {
                if (!CopyFile(f.FullName, dst)) failed = true;
            }


            return !failed;
        }

        /// <summary>
        /// Do an copy of the selected file or directory to current directory
        /// of the hidden listbox.
        /// </summary>
        public void _Copy()
        {
            // The source is the selected item of the visible list and the target is the current
            // directory of the hidden list.
            string file = CurrentListBox.SelectedItem.GetFullName;
            string dst = HiddenListBox.CurrentDirectory;

            if (MessageBox.Show("Copy: " + file + "\nto: " + dst + "?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                if (CurrentListBox.SelectedItem.IsDirectory)
                {
                    if (!CopyDirectory(file, dst)) MessageBox.Show("Copy Error");
                }
                else
                {
                    if (!CopyFile(file, dst)) MessageBox.Show("Copy Error");
                }
            }

            // Only the hidden list gains entries, so only it is refreshed. The direct call to
            // dlb_DirectoryChanged replaces the last per-file status message with the visible
            // directory.
            HiddenListBox.Refresh();
            dlb_DirectoryChanged(CurrentListBox, null);
        }
        #endregion

        #region Move

        private bool MoveFile(string file, string dir)
        {
            try
            {
                // Target naming works as in CopyFile; File.Move throws when a file of that name
                // already exists at the target, which yields false.
                dir = System.IO.Path.Combine(dir, System.IO.Path.GetFileName(file));
                Status = MelmeZo.Language.GetString("Move file ") + dir;
                System.IO.File.Move(file, dir);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool MoveDirectory(string dir, string dst)
        {
            // Works like CopyDirectory: it builds the target under dst from the last part of the
            // source path, reuses an existing one and keeps going after a failed child.
            dst = System.IO.Path.Combine(dst, System.IO.Path.GetFileName(dir));

            if (!System.IO.Directory.Exists(dst))
                if (!CreateDirectory(dst)) return false;

            bool failed = false;

            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(dir);
            foreach (System.IO.DirectoryInfo d in di.GetDirectories())
            {
                if (!MoveDirectory(d.FullName, dst)) failed = true;
            }

            foreach (System.IO.FileInfo f in di.GetFiles())
            {
                if (!MoveFile(f.FullName, dst)) failed = true;
            }

            // Once all the children have been moved, this removes the source tree. Where one
            // failed, the source keeps what is left and the method returns false.
            if (!failed && !DeleteDirectory(dir)) failed = true;

            return !failed;
        }

        public void _Move()
        {
            string file = CurrentListBox.SelectedItem.GetFullName;
            string dst = HiddenListBox.CurrentDirectory;

            if (MessageBox.Show("Move: " + file + "\nto: " + dst + "?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                if (CurrentListBox.SelectedItem.IsDirectory)
                {
                    if (!MoveDirectory(file, dst)) MessageBox.Show("Move Error");
                }
                else
                {
                    if (!MoveFile(file, dst)) MessageBox.Show("Move Error");
                }
            }

            // Both lists are refreshed because the item leaves the visible directory and appears
            // in the hidden one.
            HiddenListBox.Refresh();
            Refresh();
        }
        #endregion

        #region Rename

        /// <summary>
        /// Rename file or directory.
        /// </summary>
        public void _Rename()
        {
            // The full name is split into folder and leaf so that the dialog is prefilled with the
            // leaf only. For /data/a.txt the dialog shows a.txt, and entering b.txt moves it to
            // /data/b.txt.
            string file = CurrentListBox.SelectedItem.GetFullName;
            string dir = System.IO.Path.GetDirectoryName(file);
            file = System.IO.Path.GetFileName(file);

            string s = KeyboardDialog.Show(file);
            // An unchanged name skips the move, the refresh and the selection.
            if (file != s)
            {
                file = System.IO.Path.Combine(dir, file);
                string d = System.IO.Path.Combine(dir, s);

                try
                {
                    if (CurrentListBox.SelectedItem.IsDirectory)
                    {
                        Status = MelmeZo.Language.GetString("Rename directory ") + file;
                        System.IO.Directory.Move(file, d);
                    }
                    else
                    {
                        Status = MelmeZo.Language.GetString("Rename file ") + file;
                        System.IO.File.Move(file, d);
                    }
                }
                catch
                {
                    MessageBox.Show("Rename Error");
                }

                // The refresh and the selection of the entered name run whether or not the move
                // threw.
                CurrentListBox.Refresh();
                CurrentListBox.Select(s);
            }
        }
        #endregion

        /// <summary>
        /// Draw the ContextMenu, get the selected item and do the action.
        /// </summary>
        private void _ShowContextMenu()
        {
            // ContextMenu.Show returns the chosen label, so each case string must match the label
            // passed in exactly; a result that matches no case does nothing.
            switch (MelmeZo.Forms.ContextMenu.Show("Change tab", "Delete", "Rename", "Create directory", "Copy", "Move", "Exit"))
            {
                case "Change tab":
                    _ChangeTab();
                    break;

                case "Delete":
                    _Delete();
                    break;

                case "Rename":
                    _Rename();
                    break;

                case "Create directory":
                    _CreateDirectory();
                    break;

                case "Copy":
                    _Copy();
                    break;

                case "Move":
                    _Move();
                    break;

                case "Exit":
                    // This goes through the overridden Close, so both directories are saved to
                    // Config.
                    Close();
                    break;
            }

        }

        /// <summary>
        /// Callback for messag
        /// </summary>
        public override bool OnMessage(MSG msg)
        {
            // Host messages reach the same actions as the keys; both the right-click message and
            // the context menu message open the menu.
            switch (msg.Msg)
            {
                case MESSAGES.ACTION_CHANGE_TAB: _ChangeTab(); break;
                case MESSAGES.ACTION_DELETE: _Delete(); break;
                case MESSAGES.ACTION_RENAME: _Rename(); break;
                case MESSAGES.ACTION_NEW_FOLDER: _CreateDirectory(); break;
                case MESSAGES.ACTION_COPY: _Copy(); break;
                case MESSAGES.ACTION_MOVE: _Move(); break;
                case MESSAGES.USER_RIGHT_CLICK:
                case MESSAGES.ACTION_CONTEXT_MENU: _ShowContextMenu(); break;
            }

            // Every message, handled or not, is also passed to the base, and its result is
            // returned.
            return base.OnMessage(msg);
        }



    }
}
