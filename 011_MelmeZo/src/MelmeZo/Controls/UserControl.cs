/*
 * Base control for the project's controls; it chooses a custom designer serializer and, only in
 * design mode, outlines itself and writes its type and name before normal painting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
namespace MelmeZo.Controls
{
    [Serializable]
    [DefaultEvent("Click")]
    [DesignerSerializer(typeof(UserControlSerializer), typeof(CodeDomSerializer))]
    public class UserControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
        }

        public UserControl()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.DesignMode)
            {
                // Subtracting 1 keeps the right and bottom edges of the one-pixel pen inside the
                // client area.
                e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
                e.Graphics.DrawString(this.GetType().FullName + " : " + this.Name,
                    new Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Pixel),
                    Brushes.Black,
                    new Rectangle(0, 0, Width, Height)
                );
            }
            // Called after the design-time drawing, so Paint handlers and derived overrides draw
            // on top of it.
            base.OnPaint(e);
        }        
    }
}
