/*
 * A non-focusable user control holding a maximum, a value, a text and an alignment, whose setters
 * each store the value and call Invalidate to repaint, and which forwards right clicks as a posted
 * message.
 */
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace MelmeZo.Controls
{
  public partial class ProgressBar : UserControl
  {
    /// <summary>
    /// Upper end of the range; the setter accepts any int.
    /// </summary>
    private int miMaximum = 100;
    private int miValue = 33;
    private ContentAlignment mTextAlign = ContentAlignment.MiddleLeft;


    public ProgressBar()
    {
      // Runs first, setting the default 220 by 20 size.
      InitializeComponent();

      // disable the tabstop
      SetStyle(ControlStyles.Selectable, false);
      // Clearing the Selectable style alone leaves tab navigation, so TabStop is cleared too.
      TabStop = false;

      // fixes refreshing issues
      SetStyle(ControlStyles.UserPaint | 
               ControlStyles.AllPaintingInWmPaint |
               ControlStyles.OptimizedDoubleBuffer, true);
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      // Other buttons go only to the base handler.
      if (e.Button == MouseButtons.Right)
      {
        // postpone message, to give child controls preference during context menu handling
        Message.PostMessage(this, Message.MESSAGES.USER_RIGHT_CLICK);
      }

      base.OnMouseClick(e);
    }

    [Category("MelmeZo"), DefaultValue(100)]
    public int Maximum
    {
      get { return miMaximum; }
      set { miMaximum = value; Invalidate(); }
    }
    [Category("MelmeZo"), DefaultValue(33)]
    public int Value
    {
      get { return miValue; }
      // Negative input becomes 0, so setting -5 stores 0.
      set { if (value < 0) value = 0; miValue = value; Invalidate(); }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [Category("MelmeZo")]
    public override string Text
    {
      // Each read passes the stored text through Language.GetString, while the setter stores it as
      // given.
      get { return Language.GetString(base.Text); }
      set { base.Text = value; Invalidate(); }
    }
    [Category("MelmeZo"), DefaultValue(ContentAlignment.MiddleLeft)]
    public ContentAlignment TextAlign
    {
      get { return mTextAlign; }
      set { mTextAlign = value; Invalidate(); }
    }
  }
}
