/*
 * Lets the user assign a component name to each skin region other than MAIN and saves the result.
 * OnLoaded lists the regions with their current component name in each item's Data and prepares
 * the choice list. Clicks edit only these item copies, and nothing reaches the skin until the back
 * item is picked, which writes all names back, reloads regions, saves the skin and closes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;

using MelmeZo;
using MelmeZo.Controls;
using static MelmeZo.Message;
using static MelmeZo.Menu;
using MelmeZo.Forms;

#endregion

namespace Config
{
	public partial class Regions : Component
	{


		internal MelmeZo.Controls.Menu lstRegions;


		List<String> mCBList = new List<String>();

		public Regions()
			: base()
		{
			InitializeComponent();

			lstRegions.Click += new EventHandler(lstRegions_Click);
		}

		public override void OnLoaded(EventArgs e)
		{

			// Cancel and Empty come first, so a component key with either name would be handled as
			// that command.
			mCBList.Clear();
			mCBList.Add("Cancel");
			mCBList.Add("Empty");
			mCBList.AddRange(MelmeZo.Components.RegionComponents.Keys); 

			lstRegions.Items.Clear();
			lstRegions.Items.Add(new MenuItem(MENUITEM_TYP.BACK));
			foreach (KeyValuePair<String, Skin.Region> kp in Skin.Current.Regions)
			{
				Skin.Region r = kp.Value;
				if (kp.Key != "MAIN" && r != null)
				{
					MenuItem item = new MenuItem(r.Key);
					if (r.ComponentName == null)
					{
						item.Data.Add("");
					}
					else
					{
						item.Data.Add(r.ComponentName);
					}
					lstRegions.Items.Add(item);
				}
			}

			lstRegions.Refresh();
		}

		void lstRegions_Click(object sender, EventArgs e)
		{
			if (lstRegions.SelectedItem.IsBack)
			{
				foreach (KeyValuePair<String, Skin.Region> kp in Skin.Current.Regions)
				{
					Skin.Region r = kp.Value;
					if (r != null)
					{
						foreach (MenuItem mi in lstRegions.Items)
						{
							if (!mi.IsBack && mi.Text == r.Key)
							{
								// An item emptied through the Empty choice has no Data, which sets
								// the region's component name to an empty string.
								if (mi.Data.Count > 0) r.ComponentName = (String)mi.Data[0];
								else r.ComponentName = "";
							}

						}
					}
				}
				// The names are written back before Reload and Save run, so both see the updated
				// assignments.
				Skin.Region.Reload();
				Skin.Current.Save();
				Close();
			}
			else
			{
				int i=lstRegions.SelectedIndex;
				String r = MelmeZo.Forms.ContextMenu.Show(mCBList.ToArray());
				switch (r)
				{
					// A dismissed list returns null and changes nothing either.
					case null:
					case "Cancel":
						break;
					case "Empty":
						lstRegions.SelectedItem.Data.Clear();
						break;
					default:
						lstRegions.SelectedItem.Data.Clear();
						lstRegions.SelectedItem.Data.Add(r);
						break;
				}
				lstRegions.Refresh();
			}
		}

	}

}
