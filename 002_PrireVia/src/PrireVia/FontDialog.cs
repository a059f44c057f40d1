/*
 * A modal dialog that edits a Font through four list rows: a back row that confirms, then family,
 * size and style, each showing its current value as a sub-item. ShowDialog fills and sizes a new
 * dialog, shows it, and on OK builds a new Font from the three value rows. Clicking a value row
 * calls its Edit, which opens a ContextMenu picker and writes the choice back through the row's
 * property. A key press closes the dialog with Cancel.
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
  public partial class FontDialog : MelmeZo.Forms.FontDialog
  {
    public FontDialog()
    {
      InitializeComponent();
      lstContext.Click += new EventHandler(lstContext_Click);
    }

    public override Font ShowDialog(Font font)
    {
      // Works on a new dialog instance rather than this one; its rows are fixed as back at 0,
      // family at 1, size at 2 and style at 3, which the OK branch relies on when casting.
      FontDialog dlg = new FontDialog();
      dlg.lstContext.Items.Add(new MelmeZo.Controls.ListBox.ListBoxBackItem());
      dlg.lstContext.Items.Add(new FontFamilyItem(font));
      
      dlg.lstContext.Items.Add(new FontSizeItem(font));
      dlg.lstContext.Items.Add(new FontStyleItem(font));
      dlg.lstContext.Font = MelmeZo.Skin.Current.Font[MelmeZo.Skin.FontStyle.NormalBold];
      Size sz = System.Windows.Forms.TextRenderer.MeasureText(font.FontFamily.Name, dlg.lstContext.Font);
      // Leaves room for four rows of text in the skin font, each plus 6 pixels: a text height of
      // 20 gives 104, capped at the main form height minus 10.
      int height= ((sz.Height + 6) * 4);
      if(height > Runtime.Form.Height)
        height = Runtime.Form.Height-10;
      dlg.Size = new Size(Runtime.Form.Width-10, height);
      dlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

      if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
       // Builds the result from the three edited rows; Cancel, or closing any other way, returns
       // the font passed in.
       return new Font(
                        ((FontFamilyItem)dlg.lstContext.Items[1]).FontFamily,
                        ((FontSizeItem)dlg.lstContext.Items[2]).Size,
                        ((FontStyleItem)dlg.lstContext.Items[3]).Style);
      }
      else
        return font;
    }

    void lstContext_Click(object sender, EventArgs e)
    {
      // The back row confirms with OK; any other row opens its own picker through Edit, and the
      // list is redrawn afterwards.
      if (lstContext.SelectedItem is MelmeZo.Controls.ListBox.ListBoxBackItem)
      {
        this.DialogResult = System.Windows.Forms.DialogResult.OK;

        Close();
      }
      else
        if (lstContext.SelectedItem is FontFamilyItem)
          ((FontFamilyItem)lstContext.SelectedItem).Edit();
        else
        if (lstContext.SelectedItem is FontSizeItem)
          ((FontSizeItem)lstContext.SelectedItem).Edit();
        else
        if (lstContext.SelectedItem is FontStyleItem)
          ((FontStyleItem)lstContext.SelectedItem).Edit();
      // The edited value shows at once.
      lstContext.Refresh();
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
      // Any key press cancels the dialog; the message still goes on to the base handler.
      if (msg.Msg == MelmeZo.Message.MESSAGES.KEY_PRESS)
        {
          this.DialogResult = System.Windows.Forms.DialogResult.Cancel;

          Close();
        }

      return base.OnMessage(msg);
    }

    class FontFamilyItem : MelmeZo.Controls.ListBox.ListBoxItem
    {
      /// <summary>
      /// Family name shown in sub-item 0 and used for the result font.
      /// </summary>
      private string mtFontFamily = "Arial";

      public FontFamilyItem(Font font)
        : base("FontFamily")
      {
        base.SubItems.Add(new MelmeZo.Controls.ListBox.ListBoxItem(font.FontFamily.Name));
        this.mtFontFamily = font.FontFamily.Name;
      }


      /// <summary>
      /// Hides the base member; setting it also updates sub-item 0 so the row shows the new value.
      /// </summary>
      public new string FontFamily
      {
        set
        {
          mtFontFamily = value;
          SubItems[0].Text = mtFontFamily;
        }
        get { return mtFontFamily; }
      }

      /// <summary>
      /// Lists every installed family as a 12pt sample. For the current family the same item object
      /// is reused, so ContextMenu.Show can preselect it. Families whose 12pt Font cannot be
      /// created throw and are left out.
      /// </summary>
      public void Edit()
      {
        List<MelmeZo.Controls.ListBox.FontListItem> lff = new List<MelmeZo.Controls.ListBox.FontListItem>();
        MelmeZo.Controls.ListBox.FontListItem item = new MelmeZo.Controls.ListBox.FontListItem(new Font(FontFamily, 12F));
        
        
        foreach(FontFamily f in System.Drawing.FontFamily.Families)
        {
          if(item.Font.FontFamily.Name==f.Name)
            lff.Add(item);
          else
          {
          
            try
            {
              lff.Add(new MelmeZo.Controls.ListBox.FontListItem(new Font(f, 12F)));
            }
            catch{}
          }
        }

        // The picked entry is cast back to a font list item, and only its family name is kept.
        item = (MelmeZo.Controls.ListBox.FontListItem)MelmeZo.Forms.ContextMenu.Show(lff.ToArray(), item);
        FontFamily = item.Font.FontFamily.Name;
      }

    }

    class FontSizeItem : MelmeZo.Controls.ListBox.ListBoxItem
    {
      private float msSize = 20F;

      public FontSizeItem(Font font)
        : base("Size")
      {
        msSize = font.Size;
        base.SubItems.Add(new MelmeZo.Controls.ListBox.ListBoxItem("" + font.Size));
      }


      public new float Size
      {
        set
        {
          msSize = value;
          SubItems[0].Text = "" + msSize;
        }
        get { return msSize; }
      }


      public void Edit()
      {
        // Offers a fixed list of sizes with the current one preselected, and converts the chosen
        // entry to a float.
        Size = Convert.ToSingle(MelmeZo.Forms.ContextMenu.Show(new string[] {"8","10","11","12","16","18","20","22","25","28","30","35","40","50","60"},""+msSize));
      }
    }

    class FontStyleItem : MelmeZo.Controls.ListBox.ListBoxItem
    {
      private FontStyle mFontStyle = FontStyle.Regular;

      public FontStyleItem(Font font)
        : base("Style")
      {
        base.SubItems.Add(new MelmeZo.Controls.ListBox.ListBoxItem("" + font.Style));
        mFontStyle = font.Style;
      }


      public new FontStyle Style
      {
        set
        {
          mFontStyle = value;
          SubItems[0].Text = "" + mFontStyle;
        }
        get { return mFontStyle; }
      }


      public void Edit()
      {
        Type enumType = typeof(FontStyle);
        // Offers the five single FontStyle values by name and parses the chosen name back into the
        // enum.
        Style = (FontStyle)Enum.Parse(enumType, MelmeZo.Forms.ContextMenu.Show(new string[] { FontStyle.Bold.ToString(), FontStyle.Italic.ToString(), FontStyle.Regular.ToString(), FontStyle.Strikeout.ToString(), FontStyle.Underline.ToString() },mFontStyle.ToString()));
      }
    }
  }
}
