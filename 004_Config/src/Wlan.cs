/*
 * Lists the configurations returned by WLanEx.GetWLanConfig below a back item and a fixed add
 * item, and passes a picked configuration to WLanEx.Connect2ESSID. refreshWlanList rebuilds the
 * whole list each time. The click message handler shows a small context menu and refreshes the
 * list afterwards, whatever was chosen.
 */
#region Using Directives

using System;
using System.Collections.Generic;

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
	public partial class Wlan : Component
	{

		#region Auto gen form code


		#region Part of OnLoad

		internal MelmeZo.Controls.Menu lstWlan;



		#endregion
		#endregion





		private WLanEx mWlan = new WLanEx();
	
		public Wlan()
			: base()
		{
			InitializeComponent();

			lstWlan.Click += new EventHandler(lstWlan_Click);
		}

		/// <summary>
		/// One instance is reused across refreshes, so lstWlan_Click can recognise it by reference.
		/// </summary>
		MenuItem mAddWlanItem = new MenuItem("Add Access Point...");
		public override void OnLoaded(EventArgs e)
		{
			refreshWlanList();
		}

		private void refreshWlanList()
		{
			lstWlan.Items.Clear(); 
			lstWlan.Items.Add(new MenuItem(MENUITEM_TYP.BACK));
			lstWlan.Items.Add(mAddWlanItem);
			foreach (WlanConfig config in WLanEx.GetWLanConfig)
			{
				MenuItem menuItem = new MenuItem(config);
				lstWlan.Items.Add(menuItem);
			}
			lstWlan.Refresh();
		}

		/// <summary>
		/// Only rebuilds the list from WLanEx.GetWLanConfig.
		/// </summary>
		private void AddAccessPoint()
		{
			refreshWlanList();
		}
		public override bool OnMessage(MelmeZo.Message.MSG msg)
		{
			switch (msg.Msg)
			{
				case MESSAGES.CLICK:
					WlanConfig config = ((WlanConfig)lstWlan.SelectedItem.Object);

					List<String> subContextMenu = new List<String>();
					subContextMenu.Add("Add Access Point");
					subContextMenu.Add("Connect"); 
					string clickContextMenuItem = MelmeZo.Forms.ContextMenu.Show(subContextMenu.ToArray());
					switch (clickContextMenuItem)
					{
						case "Add Access Point":
							AddAccessPoint();
							break;
						case "Connect":
							break;
						case "Disconnect":
							break;
						case "Delete":
							break;
						default:
							break;
					}
					// Runs after any choice, including a dismissed menu, so the list is rebuilt
					// from WLanEx.GetWLanConfig again.
					refreshWlanList();
					break;
				case MESSAGES.SCROLL:
					break;
			}
			return base.OnMessage(msg);
		}

		private void lstWlan_Click(object sender, EventArgs e)
		{
			if (lstWlan.SelectedItem.IsBack)
			{
				Close(); 
			}
			else if (lstWlan.SelectedItem == mAddWlanItem)
			{
				AddAccessPoint();
			}
			else
			{
				WlanConfig config = ((WlanConfig)lstWlan.SelectedItem.Object);

				WLanEx.Connect2ESSID(config);
			}
		}

	}

}
