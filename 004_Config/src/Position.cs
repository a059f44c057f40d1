/*
 * Offers the main form's left, top, width and height as menu entries. Each entry carries the
 * current value in Data[0], filled when the page loads. Choosing an entry opens a picker of
 * allowed values with the current value passed in, applies the choice to the form, and saves the
 * runtime settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelmeZo.Controls;
using MelmeZo.Forms;
using static MelmeZo.Message;
using MelmeZo;
using System.Drawing;

namespace Config
{
	public class Position : Component
	{
		private System.ComponentModel.IContainer components;
        internal MelmeZo.Controls.Menu lstTools;
		private MelmeZo.Menu.MenuItem mLeft = new MelmeZo.Menu.MenuItem("Left");
		private MelmeZo.Menu.MenuItem mTop = new MelmeZo.Menu.MenuItem("Top");
		private MelmeZo.Menu.MenuItem mWidth = new MelmeZo.Menu.MenuItem("Width");
		private MelmeZo.Menu.MenuItem mHeight = new MelmeZo.Menu.MenuItem("Height");


		public Position()
		{
			InitializeComponent();

            this.lstTools.Click += new System.EventHandler(this.lstTools_Click);
		}

		/// <summary>
		/// Data is added to, not replaced, so each entry's first value is the one read at the first
		/// load.
		/// </summary>
		public override void OnLoaded(EventArgs e)
		{
			// Readout the Configuration Values
			this.mLeft.Data.Add(Runtime.Form.Left.ToString());
			this.mTop.Data.Add(Runtime.Form.Top.ToString());
			this.mWidth.Data.Add(Runtime.Form.Width.ToString());
			this.mHeight.Data.Add(Runtime.Form.Height.ToString());

			// Create Items
			lstTools.Items.Clear();
			lstTools.Items.Add(new MelmeZo.Menu.MenuItem(MelmeZo.Menu.MENUITEM_TYP.BACK));
            this.lstTools.Items.Add(mLeft);
            this.lstTools.Items.Add(mTop);
            this.lstTools.Items.Add(mWidth);
            this.lstTools.Items.Add(mHeight);

			this.lstTools.Refresh();
		}

		private void lstTools_Click(object sender, EventArgs e)
		{
            MelmeZo.Menu.MenuItem _selectedItem = lstTools.SelectedItem;
			// The back entry leaves the page without changing anything.
			if (_selectedItem.IsBack) 
				Close();
			else
			{
				List<String> _itemList = new List<string>();
				int _value;
				switch (_selectedItem.Text)
				{
					case "Left":
						// Left and Top offer 0 to 800 in steps of 1, which makes 801 choices.
						for (_value = 0; _value <= 800; _value++)
							_itemList.Add(_value.ToString());
						// The picker returns the chosen text, which must parse as an integer for
						// Convert.ToInt32.
						Runtime.Form.Left = Convert.ToInt32(MelmeZo.Forms.ContextMenu.Show(_itemList.ToArray(), mLeft.Data[0].ToString()));
						// The stored value is read back from the form after the assignment, so the
						// entry shows what the form actually holds.
						this.mLeft.Data[0] = Convert.ToString(Runtime.Form.Left);
						break;
					case "Top":
						for (_value = 0; _value <= 800; _value++)
							_itemList.Add(_value.ToString());
						Runtime.Form.Top = Convert.ToInt32(MelmeZo.Forms.ContextMenu.Show(_itemList.ToArray(), mTop.Data[0].ToString()));
						this.mTop.Data[0] = Convert.ToString(Runtime.Form.Top);
						break;
					case "Width":
						// Width offers 200 to 1600 in steps of 2, which makes 701 choices; Height
						// uses steps of 1.
						for (_value = 200; _value <= 1600; _value += 2)
							_itemList.Add(_value.ToString());
						Runtime.Form.Width = Convert.ToInt32(MelmeZo.Forms.ContextMenu.Show(_itemList.ToArray(), mWidth.Data[0].ToString()));
						this.mWidth.Data[0] = Convert.ToString(Runtime.Form.Width);
						break;
					case "Height":
						for (_value = 200; _value <= 1600; _value++)
							_itemList.Add(_value.ToString());
						Runtime.Form.Height = Convert.ToInt32(MelmeZo.Forms.ContextMenu.Show(_itemList.ToArray(), mHeight.Data[0].ToString()));
						this.mHeight.Data[0] = Convert.ToString(Runtime.Form.Height);
						break;
				}				
				this.lstTools.Refresh();
				// Runtime.SaveRuntime is called after every change; choosing back skips it.
				Runtime.SaveRuntime();
			}
		}		

		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.lstTools = new MelmeZo.Controls.Menu();
            this.lstTools = (MelmeZo.Controls.Menu)Runtime.UpdateControl(this.lstTools);
            this.SuspendLayout();            
            // 
            // lstTools
            // 
            this.lstTools.Location = new System.Drawing.Point(0, 42);
            this.lstTools.Name = "lstTools";
            this.lstTools.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstTools.Size = new System.Drawing.Size(584, 339);
            this.lstTools.TabIndex = 1;
            this.lstTools.Text = "Configuration - Global";
            // 
            // Config
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lstTools);
            this.Name = "Global";
            this.Size = new System.Drawing.Size(584, 378);
            this.ResumeLayout(false);
		}
	}
}
