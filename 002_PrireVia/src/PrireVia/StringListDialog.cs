/*
 * A modal editor for a list of strings, laid out as a Save row, an Add row and one row per string.
 * ShowDialog stores the editor type and search pattern, fills and sizes the list and shows it; on
 * OK it returns the texts of the string rows. Clicks on rows save, append, or open an
 * Edit/Insert/Delete menu, where Edit hands the text to Editor.Show. A key press closes with
 * Cancel.
 */
using System;
using System.Collections.Generic;
using MelmeZo;
using MelmeZo.Controls;
using static MelmeZo.Message;
using System.Drawing;

using MelmeZo.Config;
using MelmeZo.Forms;

namespace PrireVia
{
  public partial class StringListDialog : MelmeZo.Forms.StringListDialog
  {
    /// <summary>
    /// Editor type and search pattern passed to Editor.Show when a row is edited; both are set on
    /// each ShowDialog call.
    /// </summary>
    private Editor.TYP mEditor = Editor.TYP.FILE;
    private string mtSearchPattern = "*.*";

    public StringListDialog()
    {
      InitializeComponent();
      
      lstContext.Click += new EventHandler(lstContext_Click);
    }

    public override string[] ShowDialog(string[] value, Editor.TYP Editor,string SearchPattern)
    {
      mEditor = Editor;
      mtSearchPattern = SearchPattern;
      
      // Save and Add sit at indexes 0 and 1; the strings follow in their given order.
      lstContext.Items.Add(new ListBoxSaveItem());
      lstContext.Items.Add(new ListBoxAddItem());
      
      if (value != null)
      {
        foreach (string s in value)
          lstContext.Items.Add(new MelmeZo.Controls.ListBox.ListBoxItem(s));
      }

      lstContext.Font = MelmeZo.Skin.Current.Font[MelmeZo.Skin.FontStyle.Status];
      Size sz = System.Windows.Forms.TextRenderer.MeasureText(lstContext.Font.FontFamily.Name, lstContext.Font);
      // Width is the main form width less 20, and height fits four rows: a text height of 18 gives
      // 96.
      this.Size = new Size(Runtime.Form.Width-20, (sz.Height + 6) * 4);
      StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

      // On OK the texts are collected; otherwise the array passed in, null included, is returned
      // as is.
      if (this.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        List<string> tl = new List<string>();
        
        // Keeps only plain string rows, leaving out the Save and Add rows, in list order.
        foreach (object o in lstContext.Items)
          if (o is MelmeZo.Controls.ListBox.ListBoxItem)
            if (!(o is ListBoxAddItem))
              if (o is MelmeZo.Controls.ListBox.ListBoxItem)
                if (!(o is ListBoxSaveItem))
                  tl.Add(((MelmeZo.Controls.ListBox.ListBoxItem)o).Text);
        
        return tl.ToArray();
        
      }
      else
        return value;
    }

    void lstContext_Click(object sender, EventArgs e)
    {
      // Save closes with OK; Add appends a row with text "name" and selects it; any other row
      // offers Edit, Insert or Delete, and dismissing that menu does nothing.
      if (lstContext.SelectedItem is ListBoxSaveItem)
      {
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
      }
      else
      if (lstContext.SelectedItem is ListBoxAddItem)
      {
        lstContext.Items.Add(new MelmeZo.Controls.ListBox.ListBoxItem("name"));
        lstContext.Refresh();
        lstContext.SelectedIndex = lstContext.Items.Count - 1;
      }
      else
      {
        object obj = MelmeZo.Forms.ContextMenu.Show(new string[] { "Edit", "Insert", "Delete" }, null);

        if (obj == null) { }
        else
        if ((string)obj == "Edit")
        {
          MelmeZo.Controls.ListBox.ListBoxItem li = (MelmeZo.Controls.ListBox.ListBoxItem)lstContext.SelectedItem;
          string txt = MelmeZo.Config.Editor.Show(li.Text, mEditor,mtSearchPattern);
          
          // An empty result from the editor leaves the text as it was.
          if (txt.Length > 0) li.Text = txt;
          lstContext.Invalidate();
        }
        else
        if ((string)obj == "Insert")
        {
          // The new row takes the selected row's place and pushes it down: with index 3 selected,
          // "name" goes to 3, the old row moves to 4, and index 3 stays selected.
          int i = lstContext.SelectedIndex;
          lstContext.Items.Insert(i, new MelmeZo.Controls.ListBox.ListBoxItem("name"));
          lstContext.Refresh();
          lstContext.SelectedIndex = i;
        }
        else
        if ((string)obj == "Delete")
        {
          lstContext.Items.Remove(lstContext.SelectedItem);
          lstContext.Refresh();
        }
      }
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      base.OnPaint(e);
      // Draws a 4-pixel frame in the skin's foreground color around the dialog.
      using (System.Drawing.Pen pen = new System.Drawing.Pen(Skin.Current.ForeColor, 4))
        e.Graphics.DrawRectangle(pen, 2, 2, this.Width - 4, this.Height - 4);
    }
    
    public override bool OnMessage(MelmeZo.Message.MSG msg)
    {
      // Any key press cancels, and the message is then passed to the base handler.
      if (msg.Msg == MelmeZo.Message.MESSAGES.KEY_PRESS)
        {
          this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
          Close();
        }
        return base.OnMessage(msg);
    }
    
    class ListBoxAddItem : MelmeZo.Controls.ListBox.ListBoxItem
    {
      public ListBoxAddItem()
        : base("Add")
      { }
    }

    class ListBoxSaveItem : MelmeZo.Controls.ListBox.ListBoxItem
    {
      public ListBoxSaveItem()
        : base("Save")
      { }
    }
  }
}
