/*
 * Presents a hierarchical menu through an inner list box, showing either the top-level Items or
 * the children of Current, with a BACK entry first whenever a submenu is open. Show moves into an
 * item with children or loads a leaf's component, and Back returns to the parent. Both end in
 * Refresh, which rebuilds the entries through ReInitMenu and chooses one or two columns. Rows,
 * selection and SelectNext are passed straight to the list. OnResize places the list between top
 * and bottom borders and computes four corner boxes, which OnPaint draws as bevelled panels in the
 * skin's background color.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Controls
{
  using MelmeZo;
  using static MelmeZo.Menu;
  using System.ComponentModel;

  [DefaultEvent("Click"), DefaultProperty("Items")]
  public class Menu : MelmeZo.Controls.Menu
  {
    /// <summary>
    /// Inner list that holds the visible entries; selection, rows and navigation calls of this
    /// control are passed on to it.
    /// </summary>
    private ListBox lstMain;

    /// <summary>
    /// Item whose children are shown; null means the top-level Items are shown and no back entry is
    /// added.
    /// </summary>
    private MenuItem Current = null;
    /// <summary>
    /// Four corner boxes, indexes 0 to 3 for top-left, top-right, bottom-left and bottom-right, set
    /// in OnResize and drawn in OnPaint.
    /// </summary>
    private Rectangle[] mRC = new Rectangle[4];
    private System.ComponentModel.IContainer components = null;

    public Menu()
    {
      this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ControlStyles.ResizeRedraw, true);
      // InitializeComponent creates lstMain, so the handler and list settings below must come
      // after it.
      InitializeComponent();

      lstMain.Click += new EventHandler(lstMain_Click);
      lstMain.FontStyle = MelmeZo.Skin.FontStyle.MenuItemBox;
      lstMain.Columns = 2;
    }

    public override System.Collections.Generic.List<MenuItem> Items
    {
      get{return base.Items;}
      set
      {
        // Assigning a new list rebuilds the visible entries at once through Refresh.
        base.Items = value;
        this.Refresh();
      }
    }

    
    /// <summary>
    /// Rebuilds the entries from Current: in a submenu a BACK item comes first, its ParentItem
    /// pointing where Back leads and its Tag holding the submenu being left, followed by Current's
    /// children.
    /// </summary>
    private void  ReInitMenu()
    {
      lstMain.Items.Clear();

      if (Current != null)
      {
        //including back item
        MenuItem backItem = new MenuItem(MENUITEM_TYP.BACK);
        backItem.ParentItem = Current.ParentItem;
        backItem.Tag = Current;
        lstMain.Items.Add(backItem);
        
        lstMain.Items.AddRange(Current.Items.ToArray());
      }
      else
        lstMain.Items.AddRange(Items.ToArray());

      lstMain.Refresh();
    }
    
    [DefaultValue(6)]
    public override int Rows
    {
      set{lstMain.Rows =value;}
      get { return lstMain.Rows; }
    }
    
    public override int SelectedIndex
    {
      set{lstMain.SelectedIndex=value;}
      get { return lstMain.SelectedIndex; }
    }

    public override bool SelectNext()
    {
      return lstMain.SelectNext();
    }

    /// <summary>
    /// By the WinForms ShouldSerialize convention, returning false keeps SelectedIndex out of
    /// designer-generated code.
    /// </summary>
    public bool ShouldSerializeSelectedIndex()
    {
      return false;
    }

    /// <summary>
    /// True when any listed item has a non-empty Data collection; such a list is kept to one
    /// column.
    /// </summary>
    bool HasSubItems
    {
      get
      {
        foreach (MenuItem mi in lstMain.Items)
          if (mi.Data.Count > 0)
            return true;
        return false;
      }
    }

    public override void  Refresh()
    {
      ReInitMenu();
      // Two columns are used only if all entries fit in them and none has sub data: with Rows 6,
      // 12 plain items give 2 columns and 13 give 1.
      if (lstMain.Items.Count <= (lstMain.Rows * 2) && !HasSubItems)
        lstMain.Columns = 2;
      else
        lstMain.Columns = 1;
      lstMain.Refresh();
    }

    public override MenuItem SelectedItem
    {
      get
      {
        return (MenuItem)lstMain.SelectedItem;
      }
    }

    public override void Select(MenuItem obj)
    {
      lstMain.Select(obj);
    }

    public override void  Select(string text)
    {
      lstMain.Select(text);
    }



    protected override void OnResize(EventArgs e)
    {
      //Here we calculate the size of the actually used area
      int border_top = Convert.ToInt32(this.Height * 0.05);
      int border_left = Convert.ToInt32(this.Width * 0.078);
      
      //Set Menu position
      lstMain.Bounds = new Rectangle(0, border_top+2, this.Width, this.Height - (2 * border_top));
      
      //Set ItemBox positions
      mRC[0] = new Rectangle(0, 0, border_left, border_top);

      mRC[1] = new Rectangle(this.Width - border_left, 0, border_left, border_top);

      mRC[2] = new Rectangle(0, this.Height - border_top, border_left, border_top);
      
      mRC[3] = new Rectangle(this.Width - border_left, this.Height - border_top, border_left, border_top);
      base.OnResize(e);
    }

    /// <summary>
    /// Climbs one level: Current becomes its parent, the list is rebuilt and the submenu just left
    /// is selected; at top level it returns false and nothing changes.
    /// </summary>
    public override bool Back()
    {
      if (Current != null)
      {
        MenuItem item =Current;
        Current = Current.ParentItem;
        Refresh();
        Select(item);
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// An item with children becomes the shown submenu; a leaf with a Component loads it through
    /// Components.Load, and a leaf without one does nothing.
    /// </summary>
    public override void Show(MenuItem item)
    {
      if (item.Items.Count > 0)
      {
        Current = item;
        this.Refresh();
      }
      else
      {
        if (item.Component != null)
        {
          Components.Load(item.Component, false);
        }
      }
    }
    
    /// <summary>
    /// Forwards the inner list's click as this control's Click, its default event.
    /// </summary>
    void lstMain_Click(object sender, EventArgs e)
    {
      this.OnClick(e);
    }


    protected override void OnPaint(PaintEventArgs e)
    {
      // Nothing is drawn until a skin is loaded, since the fill color comes from it.
      if (Skin.Current == null)
        return;
      
      base.OnPaint(e);
      using (Pen light = new Pen(Color.AntiqueWhite, 2))
      using (Pen dark = new Pen(Color.FromArgb(255, 150, 150, 150), 2))
      using (SolidBrush back = new SolidBrush(Skin.Current.Color[Skin.ColorTyp.BACK]))
        for (int i = 0; i < 4; i++)
        {
          Rectangle rc = mRC[i];
          // Shrinks each box by 2 on every side, then moves it back to the outer edge: box 0 of
          // 25x10 at (0,0) becomes (0,2,21,6).
          rc.Inflate(-2, -2);
          switch (i)
          {
            case 0: rc.X = 0; break;
            case 1: rc.X += 2; break;
            case 2: rc.X = 0; rc.Y += 2; break;
            case 3: rc.X += 2; rc.Y += 2; break;
          }

          // Both branches fill the box, then draw a light top edge and dark left, right and bottom
          // edges; the Unix branch places the right and bottom lines one pixel further in.
          if (System.Environment.OSVersion.Platform == PlatformID.Unix)
          {
            e.Graphics.FillRectangle(back, rc);
            e.Graphics.DrawLine(light, rc.Left-2,rc.Top-1, rc.Right+1,rc.Top-1);
            e.Graphics.DrawLine(dark, rc.Right,rc.Top, rc.Right,rc.Bottom+1);
            e.Graphics.DrawLine(dark,rc.Left-1,rc.Top, rc.Left-1,rc.Bottom+1);
            e.Graphics.DrawLine(dark,rc.Left,rc.Bottom, rc.Right+1,rc.Bottom);
          }
          else
          {
            e.Graphics.FillRectangle(back, rc);
            e.Graphics.DrawLine(light, rc.Left - 2, rc.Top - 1, rc.Right + 2, rc.Top - 1);
            e.Graphics.DrawLine(dark, rc.Right+1, rc.Top, rc.Right+1, rc.Bottom+2);
            e.Graphics.DrawLine(dark, rc.Left - 1, rc.Top, rc.Left - 1, rc.Bottom + 2);
            e.Graphics.DrawLine(dark, rc.Left, rc.Bottom + 1, rc.Right + 2, rc.Bottom + 1);
          }
        }
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.lstMain = new Controls.ListBox();
      this.SuspendLayout();
      // 
      // lstMain
      // 
      this.lstMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lstMain.Location = new System.Drawing.Point(0, 22);
      this.lstMain.Name = "lstMain";
		lstMain.Rows = 6;
      this.lstMain.SelectedIndex = -1;
      this.lstMain.SelectedItem = null;
      this.lstMain.TabIndex = 0;
      // 
      // Menu
      // 
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.lstMain);
      this.ResumeLayout(false);
    }
  }
}
