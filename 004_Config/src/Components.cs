/*
 * Lists every editable component and the current skin, and lets the user open one to edit its
 * config elements in the same menu. OnLoad builds the top list. Clicking a component calls
 * EditConfig, which swaps in that component's elements behind a Back item tagged EDIT_LEAVE.
 * Clicking that tagged Back saves the component, tells the live instance or the skin that its
 * config changed, and rebuilds the top list with the component selected again. mCurrentComponent
 * carries the open component between these two clicks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using MelmeZo.Controls;
using static MelmeZo.Menu;
using MelmeZo.Config;
using MelmeZo.Forms;
using MenuItem = MelmeZo.Menu.MenuItem;

namespace Config
{

	public class Components : MelmeZo.Forms.Component
	{
		private System.ComponentModel.IContainer components = null;
		internal MelmeZo.Controls.Menu lsvComponents;

		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.lsvComponents = new MelmeZo.Controls.Menu();
			this.lsvComponents = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(this.lsvComponents);
			this.SuspendLayout();
			// 
			// lsvComponents
			// 
			this.lsvComponents.BackColor = System.Drawing.Color.Transparent;
			this.lsvComponents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lsvComponents.Location = new System.Drawing.Point(0, 0);
			this.lsvComponents.Name = "lsvComponents";
			this.lsvComponents.SelectedIndex = 0;
			this.lsvComponents.SelectedItem = null;
			this.lsvComponents.Size = new System.Drawing.Size(581, 396);
			this.lsvComponents.TabIndex = 4;
			// 
			// Components
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lsvComponents);
			this.Name = "Components";
			this.Size = new System.Drawing.Size(581, 396);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Boxed once per instance. The Tag check uses object ==, which compares references, so
		/// only the Back item made by EditConfig matches it, never some other boxed 1.
		/// </summary>
		private object EDIT_LEAVE = 1;
		private ImageList mImgComponents = new ImageList();
		private ListViewItem mCurrentComponent = null;

		public Components() : base()
		{
			InitializeComponent();

			lsvComponents.Click += new EventHandler(lsvComponents_Click);

		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			mImgComponents.ColorDepth = ColorDepth.Depth32Bit;
			mImgComponents.ImageSize = new Size(64, 64);

			List<string> FoundObjects = new List<string>();

			lsvComponents.Items.Clear();
			lsvComponents.Items.Add(new MenuItem(MENUITEM_TYP.BACK));

			// Loaded instances come first, so when a key is also in MainComponents the instance
			// entry wins and the type entry is skipped. Keys whose item is not editable are not
			// recorded and get another try in the second loop.
			foreach (KeyValuePair<string, MelmeZo.Forms.Component> item in MelmeZo.Components.Loaded)
			{
				if (!FoundObjects.Contains(item.Key))
				{
					ListViewItem clvi = new ListViewItem(item.Key, item.Value);
					if (clvi.Editable)
					{
						lsvComponents.Items.Add(new MenuItem(clvi));
						FoundObjects.Add(item.Key);
					}
				}
			}

			foreach (KeyValuePair<string, Type> item in MelmeZo.Components.MainComponents)
			{
				if (!FoundObjects.Contains(item.Key))
				{
					ListViewItem l = new ListViewItem(item.Key, item.Value);


					if (l.Editable)
					{
						lsvComponents.Items.Add(new MenuItem(l));
						FoundObjects.Add(item.Key);
					}
				}
			}

			// The current skin's colours, fonts and background are listed as a component's are.
			ListViewItem skin = new ListViewItem(MelmeZo.Skin.Current.GetType().FullName, MelmeZo.Skin.Current);
			if (skin.Editable)
				lsvComponents.Items.Add(new MenuItem(skin));

			lsvComponents.Refresh();
		}

		private void lsvComponents_Click(object sender, EventArgs e)
		{
			if (lsvComponents.SelectedItem.IsBack)
			{
				if (lsvComponents.SelectedItem.Tag == EDIT_LEAVE)
				{

					// Kept before the list is rebuilt, because OnLoad replaces the items and the
					// parent's text is needed to select it again.
					MenuItem OldParent = lsvComponents.SelectedItem.ParentItem;

					if (mCurrentComponent != null)
						mCurrentComponent.Save();

					// A live instance is notified by its key; otherwise the skin is notified, but
					// only when the open item's elements are the skin's own Config object.
					if (MelmeZo.Components.Loaded.ContainsKey(Convert.ToString(mCurrentComponent.Key)))
					{
						MelmeZo.Components.Loaded[(string)mCurrentComponent.Key].OnConfigChanged(new EventArgs());
					}
					else if (mCurrentComponent.ConfigElements == MelmeZo.Skin.Current.Config)
						MelmeZo.Skin.Current.OnConfigChanged(new EventArgs());

					this.OnLoad(null);
					lsvComponents.Select(OldParent.Text);

				}
				else
					this.Close();
			}
			else if (lsvComponents.SelectedItem.Object is ConfigElementBase)
			{
				ConfigElementBase cel = (ConfigElementBase)lsvComponents.SelectedItem.Object;
				// Edits the element in place; Refresh then redraws its row with the new value.
				cel.Edit();
				lsvComponents.Refresh();
			}
			else if (lsvComponents.SelectedItem.Object is ListViewItem)
				EditConfig((ListViewItem)lsvComponents.SelectedItem.Object);
		}

		private void EditConfig(ListViewItem clvi)
		{
			mCurrentComponent = clvi;

			// Config is reloaded only for a component that has a loaded instance.
			if (MelmeZo.Components.Loaded.ContainsKey(Convert.ToString(mCurrentComponent.Key)))
			{
				MelmeZo.Components.Loaded[(string)mCurrentComponent.Key].OnLoadConfig(new EventArgs());
			}

			MenuItem LeaveEdit = new MenuItem(MENUITEM_TYP.BACK);
			LeaveEdit.Tag = EDIT_LEAVE;
			LeaveEdit.ParentItem = lsvComponents.SelectedItem;

			lsvComponents.Items.Clear();
			lsvComponents.Items.Add(LeaveEdit);

			// Elements that are not editable are left out. Each row shows the element's name and
			// is given the element both in its constructor and as Data.
			foreach (ConfigElementBase cel in clvi.ConfigElements)
			{
				if (cel.Editable)
				{
					MenuItem mi = new MenuItem(cel);
					mi.Text = cel.Name;
					mi.Data.Add(cel);
					lsvComponents.Items.Add(mi);
				}
			}
			lsvComponents.Refresh();
		}
	}
}
