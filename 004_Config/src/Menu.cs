/*
 * Edits the menu tree held in MelmeZo.Menu.Items, one level at a time, inside a single list
 * control. InitMenu fills lstMenu with a back item, the children of the level shown and a trailing
 * add item. It also rewrites each child's Data so that Data[0] holds a marker: "Seperator", the
 * component name or "Submenu". lstMenu_Click reads that marker to pick one of two context menus,
 * then edits the tree and redraws the level. Leaving the root level calls Close, which turns the
 * markers back into IsSeperator flags across the whole tree before the menu is saved.
 */
using System;
using System.Collections.Generic;
using MelmeZo.Controls;
using MelmeZo.Forms;

namespace Config
{
    public class Menu : MelmeZo.Forms.Component
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shows the current menu level; its SelectedItem is the target of each edit made in
        /// lstMenu_Click.
        /// </summary>
        internal MelmeZo.Controls.Menu lstMenu;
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
            this.lstMenu = new MelmeZo.Controls.Menu();
            this.lstMenu = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(this.lstMenu);
            this.SuspendLayout();
            // 
            // lstMenu
            // 
            this.lstMenu.BackColor = System.Drawing.Color.Transparent;
            this.lstMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstMenu.Location = new System.Drawing.Point(0, 0);
            this.lstMenu.Name = "lstMenu";
            this.lstMenu.SelectedIndex = 0;
            this.lstMenu.SelectedItem = null;
            this.lstMenu.Size = new System.Drawing.Size(584, 378);
            this.lstMenu.TabIndex = 1;
            // 
            // Menu
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lstMenu);
            this.Name = "Menu";
            this.Size = new System.Drawing.Size(584, 378);
            this.ResumeLayout(false);

        }
        #region Context menu entries
        /// <summary>
        /// List entry that stands for appending a new item to one level; InitMenu wraps it in a
        /// MenuItem so lstMenu_Click can detect it through the Object property.
        /// </summary>
        private class AddEntry : MelmeZo.Controls.ListBox.ListBoxItem
        {
            /// <summary>
            /// Owner of the level this entry belongs to; null means the root list
            /// MelmeZo.Menu.Items.
            /// </summary>
            public MelmeZo.Menu.MenuItem Current;
            public AddEntry(MelmeZo.Menu.MenuItem Current) : base("{Add new entry}") { this.Current = Current; }
            /// <summary>
            /// Appends a new "{Empty}" item at the end of the root list or of Current's children
            /// and returns it, so the caller can redraw that level and select it.
            /// </summary>
            public MelmeZo.Menu.MenuItem Add()
            {
                MelmeZo.Menu.MenuItem item = new MelmeZo.Menu.MenuItem(true);
                item.Text = "{Empty}";
                if (Current == null) MelmeZo.Menu.Items.Add(item);
                else
                {
                    Current.Items.Add(item);
                    // ParentItem is set so that back navigation, Insert and Delete on the new item
                    // find its list; root items keep a null parent.
                    item.ParentItem = Current;
                }
                return item;
            }
        }
        /// <summary>
        /// Context menu choices for separator and component entries: the fixed edit commands
        /// followed by one key per main component. A choice that matches no fixed case in
        /// lstMenu_Click is used as such a key.
        /// </summary>
        private System.Collections.Generic.List<string> mCBList = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Context menu choices for submenu entries; it offers "Enter menu" instead of "Submenu"
        /// and lists no components.
        /// </summary>
        private System.Collections.Generic.List<string> mCBMenu = new System.Collections.Generic.List<string>();
        #endregion

        #region Implementation

        // Constructor
        public Menu()
        {
            InitializeComponent();
            // Clicks and the OK message both end up in lstMenu_Click.
            lstMenu.Click += new EventHandler(lstMenu_Click);
        }

        public override void OnLoaded(System.EventArgs e)
        {
            // Shows the root level; a null parent stands for MelmeZo.Menu.Items throughout.
            InitMenu(null);

            // Both lists are cleared first, so a repeated OnLoaded does not add the choices twice.
            mCBList.Clear();
            mCBList.Add("Cancel");
            mCBList.Add("Empty");
            mCBList.Add("Delete");
            mCBList.Add("Insert");
            mCBList.Add("Submenu");
            mCBList.Add("Edit text");

            // Add components to context menu
            foreach (string s in MelmeZo.Components.MainComponents.Keys)
            {
                this.mCBList.Add(s);
            }

            mCBMenu.Clear();
            mCBMenu.Add("Cancel");
            mCBMenu.Add("Empty");
            mCBMenu.Add("Delete");
            mCBMenu.Add("Insert");
            mCBMenu.Add("Enter menu");
            mCBMenu.Add("Edit text");

            // Index 0 is the back item that InitMenu puts first.
            lstMenu.SelectedIndex = 0;
        }

        public override void Close()
        {
            // Walks every top-level item and, through ClearData, all of their descendants.
            foreach (MelmeZo.Menu.MenuItem m in MelmeZo.Menu.Items) ClearData(m);
            base.Close();
        }

        private void ClearData(MelmeZo.Menu.MenuItem menu)
        {
            // Restores the IsSeperator flag from the marker InitMenu put in Data[0], then drops
            // the edit-only Data.
            if (menu.Data.Count > 0 && menu.Data[0].ToString() == "Seperator")
            {
                menu.IsSeperator = true;
            }
            menu.Data.Clear();
            foreach (MelmeZo.Menu.MenuItem m in menu.Items) ClearData(m);
        }

        private void InitMenu(MelmeZo.Menu.MenuItem Parent)
        {
            System.Collections.Generic.List<MelmeZo.Menu.MenuItem> lMenu;
            if (Parent == null) lMenu = MelmeZo.Menu.Items; else lMenu = Parent.Items;

            lstMenu.Items.Clear();

            // Back button
            MelmeZo.Menu.MenuItem b = new MelmeZo.Menu.MenuItem(MelmeZo.Menu.MENUITEM_TYP.MI_BACK);
            // The back item remembers which level it leaves: a null parent closes the editor,
            // otherwise lstMenu_Click moves up to Parent's own parent.
            b.ParentItem = Parent;
            lstMenu.Items.Add(b);
            foreach (MelmeZo.Menu.MenuItem item in lMenu)
            {
                // && binds before ||, so an item counts as a separator either by its flag on first
                // display or by the marker left by an earlier InitMenu, which cleared the flag.
                bool isSeperator = item.IsSeperator || item.Data.Count > 0 && item.Data[0].ToString() == "Seperator";
                item.Data.Clear();
                if (isSeperator)
                {
                    // While editing, the marker in Data[0] replaces the flag; ClearData reverses
                    // this on Close.
                    item.IsSeperator = false;
                    item.Data.Add("Seperator");
                    item.Text = "{Empty}";
                }
                else
                {
                    // Entries with a non-empty component use its name as marker; every other
                    // non-separator is treated as a submenu.
                    if (item.Component != null && item.Component.Length > 0)
                        item.Data.Add(item.Component);
                    else
                        item.Data.Add("Submenu");
                }
                lstMenu.Items.Add(item);
            }
            // Add "Add new entry"-text at end of list
            lstMenu.Items.Add(new MelmeZo.Menu.MenuItem(new AddEntry(Parent)));
            // Selection returns to the back item after each rebuild; callers that want another
            // item select it afterwards.
            lstMenu.SelectedIndex = 0;
            lstMenu.Refresh();
        }

        public override bool OnMessage(MelmeZo.Message.MSG msg)
        {
            switch (msg.Msg)
            {
                case MelmeZo.Message.MESSAGES.MSG_OK:
                    // OK on any item but the back item is handled as a click here; the message is
                    // passed on to base.OnMessage in every case.
                    if (lstMenu.SelectedItem.IsBack == false)
                        lstMenu_Click(this, null);
                    break;
            }
            return base.OnMessage(msg);
        }

        // Menu entry was selected
        private void lstMenu_Click(object sender, System.EventArgs e)
        {
            if (lstMenu.SelectedItem.IsBack)
            {
                if (lstMenu.SelectedItem.ParentItem == null)
                {
                    // Close runs before SaveMenu, so the tree is saved with IsSeperator flags
                    // restored and Data emptied.
                    Close();
                    MelmeZo.Runtime.SaveMenu();
                    // The skin's start component reads the saved menu again, as when it loads.
                    MelmeZo.Components.Load(MelmeZo.Skin.Current.GetStartComponent().FullName, true).OnLoaded(new EventArgs());
                }
                else
                {
                    // m is the submenu being shown. Its parent's level is drawn with m selected;
                    // for example, leaving level B of A->B shows A's children with B highlighted.
                    MelmeZo.Menu.MenuItem m = lstMenu.SelectedItem.ParentItem;
                    InitMenu(m.ParentItem);
                    lstMenu.Select(m);
                }
                return;
            }

            // add entry
            if (lstMenu.SelectedItem.Object is AddEntry)
            {
                MelmeZo.Menu.MenuItem ms = ((AddEntry)lstMenu.SelectedItem.Object).Add();
                InitMenu(ms.ParentItem);
                lstMenu.Select(ms);
                return;
            }

            // Generate context menu
            string cbChoice = "";
            // Items with neither the separator marker nor a component are submenus and get
            // mCBMenu. Separators and component entries get mCBList, which can turn them into a
            // submenu or assign a component.
            if ((lstMenu.SelectedItem.Data.Count == 0 || lstMenu.SelectedItem.Data[0].ToString() != "Seperator") && lstMenu.SelectedItem.Component == null)
            {
                cbChoice = MelmeZo.Forms.ContextMenu.Show(mCBMenu.ToArray(), null);
            }
            else
            {
                cbChoice = MelmeZo.Forms.ContextMenu.Show(mCBList.ToArray(), null);
            }

            // A null choice skips all edits.
            if (cbChoice != null)
            {
                switch (cbChoice)
                {
                    // Delete item
                    case "Delete":
                        if (MelmeZo.Forms.MessageBox.Show("Do you really want to delete this entry?", System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes) break;
                        // Root items have no ParentItem, so they are removed from
                        // MelmeZo.Menu.Items instead.
                        if (lstMenu.SelectedItem.ParentItem == null)
                            MelmeZo.Menu.Items.Remove(lstMenu.SelectedItem);
                        else
                            lstMenu.SelectedItem.ParentItem.Items.Remove(lstMenu.SelectedItem);
                        // The removed item still holds its ParentItem, which names the level to
                        // redraw.
                        InitMenu(lstMenu.SelectedItem.ParentItem);
                        break;
                    // Insert item
                    case "Insert":
                        MelmeZo.Menu.MenuItem newItem = new MelmeZo.Menu.MenuItem(true);
                        newItem.ParentItem = lstMenu.SelectedItem.ParentItem;
                        // The new item goes in front of the selected one in the same list;
                        // selecting the third of five children makes the new item the third.
                        if (newItem.ParentItem == null)
                            MelmeZo.Menu.Items.Insert(MelmeZo.Menu.Items.IndexOf(lstMenu.SelectedItem), newItem);
                        else
                            lstMenu.SelectedItem.ParentItem.Items.Insert(lstMenu.SelectedItem.ParentItem.Items.IndexOf(lstMenu.SelectedItem), newItem);
                        InitMenu(newItem.ParentItem);
                        lstMenu.Select(newItem);
                        break;
                    // Empty item
                    case "Empty":
                        // Children are dropped and the item takes the editor's separator marker
                        // form, so its next click offers mCBList.
                        lstMenu.SelectedItem.Items.Clear();
                        lstMenu.SelectedItem.IsSeperator = false;
                        lstMenu.SelectedItem.Data.Clear();
                        lstMenu.SelectedItem.Data.Add("Seperator");
                        lstMenu.SelectedItem.Text = "{Empty}";
                        lstMenu.SelectedItem.Component = null;
                        lstMenu.Refresh();
                        break;
                    // Enter menu
                    case "Enter menu":
                        // Shows the selected submenu's children; their back item leads back to
                        // this level.
                        InitMenu(lstMenu.SelectedItem);
                        break;
                    // Submenu
                    case "Submenu":
                        MelmeZo.Menu.MenuItem sub = lstMenu.SelectedItem;
                        sub.Text = "#";
                        sub.Data.Clear();
                        // Sets the marker shown for submenus and drops the component. Existing
                        // children are kept.
                        sub.Data.Add("Submenu");
                        sub.IsSeperator = false;
                        sub.Component = null;
                        InitMenu(sub.ParentItem);
                        lstMenu.Select(sub);
                        break;
                    case "Edit text":
                        if (!lstMenu.SelectedItem.IsSeperator)
                        {
                            // Asks for the text through the keyboard dialog, starting from the
                            // current text.
                            lstMenu.SelectedItem.Text = MelmeZo.Forms.KeyboardDialog.Show(lstMenu.SelectedItem.Text);
                        }
                        break;
                    case "Cancel":
                        break;
                    default:
                        // Any other choice is a component key from mCBList. Children are dropped,
                        // the key becomes both Component and marker, and the text is read from
                        // Components.All under that key.
                        lstMenu.SelectedItem.Items.Clear();
                        lstMenu.SelectedItem.Data.Clear();
                        lstMenu.SelectedItem.Component = cbChoice;
                        lstMenu.SelectedItem.Data.Add(cbChoice);
                        lstMenu.SelectedItem.Text = MelmeZo.Components.All[lstMenu.SelectedItem.Component].Name;
                        break;
                }
            }
        }
        #endregion
    }
}
