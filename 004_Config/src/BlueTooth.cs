/*
 * Shows a configuration list with a back entry and one placeholder item; picking back closes the
 * component and picking the placeholder shows a message box. The list is rebuilt from scratch each
 * time the component finishes loading, and clicks reach lstBlueTooth_Click through the handler
 * wired in the constructor.
 */
#region Using Directives

using System;

using System.Drawing;

using MelmeZo;
using MelmeZo.Forms;
using static MelmeZo.Message;
using MelmeZo.Controls;
using static MelmeZo.Menu;
using MelmeZo.Network;

#endregion

namespace Config
{
	public partial class BlueTooth : Component
	{
		#region Auto gen form code

		#region Part of OnLoad

		internal MelmeZo.Controls.Menu lstBlueTooth;

		#endregion
		#endregion

		WLanEx mWlan = new WLanEx();

		MenuItem mAddWlanItem = new MenuItem("Add Access Point...");

		public BlueTooth()
			: base()
		{
			InitializeComponent();

			lstBlueTooth.Click += new EventHandler(lstBlueTooth_Click);
		}

		/// <summary>
		/// Menu item whose ToString always returns a fixed text; InitList adds one instance of it
		/// after the back entry.
		/// </summary>
		class BlueToothMenuItem : MenuItem
		{
			public override string ToString()
			{
				return "Own menuitem";
			}
		}

		public override void OnLoaded(EventArgs e)
		{
			this.InitList();
		}

		void InitList()
		{
			lstBlueTooth.Items.Clear();
			lstBlueTooth.Items.Add(new MenuItem(MENUITEM_TYP.BACK));
			lstBlueTooth.Items.Add(new BlueToothMenuItem());
			lstBlueTooth.Refresh();
		}
		public override bool OnMessage(MelmeZo.Message.MSG msg)
		{
			switch (msg.Msg)
			{
				case MESSAGES.CLICK:
					break;
				case MESSAGES.SCROLL:
					break;
			}
			return base.OnMessage(msg);
		}

		private void lstBlueTooth_Click(object sender, EventArgs e)
		{
			if (lstBlueTooth.SelectedItem.IsBack) {
				Close();
			}
			else
			{
				MessageBox.Show("Menuitem clicked");
			}
		}
	}
}
