/*
 * Edits an array of name/value pairs in one list. The first rows are commands (Back, Save,
 * optional Add), followed by one PairItem per pair. Show fills the list, runs the dialog modally
 * and, on OK, builds a new array from the PairItem rows in list order; on any other result it
 * returns the array it was given. lstPairs_Click dispatches on the clicked row's type. Names and
 * values change through Editor.Show, using the editor types and search patterns stored on the
 * dialog, and ContextMenu offers the actions for an existing pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MelmeZo.Config;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user edit name/value pairs; Show returns them, or the given ones on cancel.
    /// </summary>
    public class StringDictionaryDialog : Dialog
    {
        private Controls.ListBox lstPairs;

        /// <summary>
        /// NONE leaves that action out of a pair's menu, but Edit still passes it to Editor.Show
        /// for a new pair.
        /// </summary>
        private Editor.TYP mNameEditor = Editor.TYP.NONE;
        private Editor.TYP mValueEditor = Editor.TYP.NONE;
        /// <summary>
        /// Controls both the Add row and the Delete action.
        /// </summary>
        private bool mfCanInsert = false;
        /// <summary>
        /// Show overwrites both patterns with whatever it receives, null included.
        /// </summary>
        private string mtNameSearchPattern = "*.*";
        private string mtValueSearchPattern = "*.*";

        public StringDictionaryDialog()
        {
            lstPairs = (Controls.ListBox)Runtime.UpdateControl(new Controls.ListBox());

            SuspendLayout();
            lstPairs.Name = "lstPairs";
            lstPairs.Rows = 5;
            lstPairs.Dock = DockStyle.Fill;
            lstPairs.TabIndex = 0;
            Controls.Add(lstPairs);
            Name = "StringDictionaryDialog";
            ResumeLayout(false);

            lstPairs.Click += lstPairs_Click;
        }

        /// <summary>
        /// The list holds a Back row (cancel), a Save row, an Add row when canInsert is set, and
        /// one row per pair. The pairs are copies, so a cancel leaves value untouched.
        /// </summary>
        public static StringDictionaryConfigElement.ValueItem[] Show(StringDictionaryConfigElement.ValueItem[] value, Editor.TYP nameEditor, Editor.TYP valueEditor, bool canInsert, string nameSearchPattern, string valueSearchPattern)
        {
            using (StringDictionaryDialog dlg = (StringDictionaryDialog)Create(FormType.StringDictionaryDialog, typeof(StringDictionaryDialog)))
            {
                // Settings are copied before the rows are built, since lstPairs_Click and Edit
                // read them later.
                dlg.mNameEditor = nameEditor;
                dlg.mValueEditor = valueEditor;
                dlg.mfCanInsert = canInsert;
                dlg.mtNameSearchPattern = nameSearchPattern;
                dlg.mtValueSearchPattern = valueSearchPattern;

                dlg.lstPairs.Items.Add(new Controls.ListBox.ListBoxBackItem());
                dlg.lstPairs.Items.Add(new SaveItem());
                if (canInsert)
                    dlg.lstPairs.Items.Add(new AddItem());
                // A null array gives no pair rows; OK then returns an empty array, not null.
                if (value != null)
                    foreach (StringDictionaryConfigElement.ValueItem vi in value)
                        dlg.lstPairs.Items.Add(new PairItem(vi.Key, vi.Value));
                dlg.lstPairs.Refresh();

                Rectangle r = Runtime.Form.Bounds;
                r.Inflate(-20, -20);
                dlg.Bounds = r;
                // Back, or any other close without OK, returns the caller's array reference
                // unchanged.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return value;

                List<StringDictionaryConfigElement.ValueItem> rvalue = new List<StringDictionaryConfigElement.ValueItem>();
                // Command rows are skipped by the type check. Pairs added with Add come after the
                // loaded ones.
                foreach (object o in dlg.lstPairs.Items)
                    if (o is PairItem)
                        rvalue.Add(new StringDictionaryConfigElement.ValueItem(((PairItem)o).Key, ((PairItem)o).Value));
                return rvalue.ToArray();
            }
        }

        private void lstPairs_Click(object sender, EventArgs e)
        {
            // With no selection, no branch matches and the click does nothing.
            object item = lstPairs.SelectedItem;
            if (item is Controls.ListBox.ListBoxBackItem)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (item is SaveItem)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (item is AddItem)
            {
                // The new pair starts as "name"/"value" at the end of the list and is selected
                // before editing. Whatever the editors return is kept.
                PairItem pair = new PairItem("name", "value");
                lstPairs.Items.Add(pair);
                lstPairs.Refresh();
                lstPairs.Select(pair);
                Edit(pair);
            }
            else if (item is PairItem)
            {
                // Only the allowed actions are offered; with none allowed, the menu gets an empty
                // array.
                List<string> actions = new List<string>();
                if (mNameEditor != Editor.TYP.NONE)
                    actions.Add("Name");
                if (mValueEditor != Editor.TYP.NONE)
                    actions.Add("Value");
                if (mfCanInsert)
                    actions.Add("Delete");
                // A cancelled menu returns null, which matches no case, so the pair is left as it
                // was.
                switch (MelmeZo.Forms.ContextMenu.Show(actions.ToArray()))
                {
                    case "Name":
                        ((PairItem)item).Key = Editor.Show(((PairItem)item).Key, mNameEditor, mtNameSearchPattern);
                        break;
                    case "Value":
                        ((PairItem)item).Value = Editor.Show(((PairItem)item).Value, mValueEditor, mtValueSearchPattern);
                        break;
                    case "Delete":
                        // Removes the row, so the pair is left out of the array built on Save.
                        lstPairs.Items.Remove(item);
                        break;
                }
                lstPairs.Refresh();
            }
        }

        /// <summary>
        /// A new pair gets its name and then its value from the editors.
        /// </summary>
        private void Edit(PairItem pair)
        {
            // The name and then the value are edited one after the other; there is no way to drop
            // the pair here except Delete later.
            pair.Key = Editor.Show(pair.Key, mNameEditor, mtNameSearchPattern);
            pair.Value = Editor.Show(pair.Value, mValueEditor, mtValueSearchPattern);
            lstPairs.Refresh();
        }

        class SaveItem : Controls.ListBox.ListBoxItem
        {
            public SaveItem() : base("Save") { }
        }

        class AddItem : Controls.ListBox.ListBoxItem
        {
            public AddItem() : base("Add") { }
        }

        /// <summary>
        /// Shows the name with the value as its sub item.
        /// </summary>
        class PairItem : Controls.ListBox.ListBoxItem
        {
            public PairItem(string key, string value)
                : base(key)
            {
                // The value lives in the first sub item; a null value is stored as "" here, though
                // the Value setter stores what it is given.
                SubItems.Add(new Controls.ListBox.ListBoxItem(value == null ? "" : value));
            }

            public string Key
            {
                // The name is the row's own text, so the row shows the name with the value beside
                // it.
                get { return Text; }
                set { Text = value; }
            }

            public string Value
            {
                get { return SubItems[0].Text; }
                set { SubItems[0].Text = value; }
            }
        }
    }
}
