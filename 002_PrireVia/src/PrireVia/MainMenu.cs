/*
 * Hosts a full-size menu control and fills it from the global MelmeZo.Menu items once the
 * component is loaded. A click either steps back a level or opens the selected entry.
 */
using System;
using System.ComponentModel;

using MelmeZo;
using MelmeZo.Controls;

namespace PrireVia
{
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    public partial class MainMenu : MelmeZo.Forms.Component, MelmeZo.Interfaces.NoMainRegion
    {
        public MainMenu()
        {
            InitializeComponent();

            this.lstMenu.Click += new EventHandler(lstMenu_Click);
        }

        void lstMenu_Click(object sender, EventArgs e)
        {
            if (lstMenu.SelectedItem.IsBack)
                lstMenu.Back();
            else
                lstMenu.Show(this.lstMenu.SelectedItem);
        }

        public override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);
            // Items are assigned only here, after loading, not in the constructor.
            lstMenu.Items = MelmeZo.Menu.Items;
        }
    }
}
