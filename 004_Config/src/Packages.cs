/*
 * Manages installable packages with one menu whose contents and click handling depend on the
 * platform, which OnLoad, Reload and the click router all check the same way. On Unix it drives
 * the Ubuntu helper to list, install, remove and upgrade packages, and it asks for a restart on
 * leaving after any change. On Windows it lists install descriptions found as XML files and opens
 * add, remove and info dialogs. A restart is requested by setting exit code 2 and closing the main
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using MelmeZo.Controls;
using static MelmeZo.Menu;
using MelmeZo.Forms;
using MenuItem = MelmeZo.Menu.MenuItem;

namespace Config
{

	public class Packages : MelmeZo.Forms.Component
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
			this.lsvComponents.Location = new System.Drawing.Point(0, 44);
			this.lsvComponents.Name = "lsvComponents";
			this.lsvComponents.Size = new System.Drawing.Size(581, 355);
			this.lsvComponents.TabIndex = 0;
			this.lsvComponents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lsvComponents.Text = "Manage packages";
			// 
			// Packages
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lsvComponents);
			this.Name = "Packages";
			this.Size = new System.Drawing.Size(581, 396);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Set by any Unix install, uninstall or upgrade, and read when Back is clicked on Unix.
		/// </summary>
		private bool mfRestart = false;
		/// <summary>
		/// Created only on Unix, and only the Unix paths use it.
		/// </summary>
		private MelmeZo.Environment.Ubuntu mUbuntu = null;

		public Packages()
			: base()
		{
			InitializeComponent();

			lsvComponents.Click += new EventHandler(lsvComponents_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
				mUbuntu = new MelmeZo.Environment.Ubuntu();
			Reload();
		}

		private void Reload()
		{

			if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
				ReloadUbuntu();
			else
				ReloadWindows();


		}

		private void lsvComponents_Click(object sender, EventArgs e)
		{
			if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
				lsvComponents_LinuxClick(sender, e);
			else
				lsvComponents_WindowsClick(sender, e);
		}


		#region Special
		/// <summary>
		/// Rebuilds the list: Back, the two command rows, then one row per package with its status
		/// text as Data[0], which the click handler later overwrites.
		/// </summary>
		private void ReloadUbuntu()
		{

			lsvComponents.Items.Clear();
			lsvComponents.Items.Add(new MenuItem(MENUITEM_TYP.BACK));

			lsvComponents.Items.Add(new MenuItem("Update package list"));
			lsvComponents.Items.Add(new MenuItem("Update all packages"));

			// The helper's package list is refreshed before it is read.
			mUbuntu.UpdateMelmeZoPackageList();
			foreach (MelmeZo.Environment.Ubuntu.Package p in mUbuntu.Packages)
			{
				MenuItem li = new MenuItem(p);
				li.Data.Add(p.StatusText);
				lsvComponents.Items.Add(li);
			}

			lsvComponents.Refresh();
		}

		private void lsvComponents_LinuxClick(object sender, EventArgs e)
		{

			if (lsvComponents.SelectedItem.IsBack)
			{
				// The component closes first. When packages changed, the exit code is set and the
				// main form is closed as well.
				Close();

				if (mfRestart)
				{
					System.Environment.ExitCode = 2;
					MelmeZo.Runtime.Form.Close();
				}
			}
			else
			{
				if (lsvComponents.SelectedItem.Object is MelmeZo.Environment.Ubuntu.Package)
				{
					MelmeZo.Environment.Ubuntu.Package p = (MelmeZo.Environment.Ubuntu.Package)lsvComponents.SelectedItem.Object;

					string[] choices;
					// The choices depend on status. Installed packages can be removed, updated or
					// shown, removed ones can be installed, and ones not yet fetched can be
					// downloaded and installed. Any other status gives an empty list.
					switch (p.Status)
					{

						case MelmeZo.Environment.Ubuntu.Package.STATUS.INSTALLED:
							choices = new string[] { "Uninstall", "Update", "Info" };
							break;

						case MelmeZo.Environment.Ubuntu.Package.STATUS.REMOVED:
							choices = new string[] { "Install", "Info" };
							break;

						case MelmeZo.Environment.Ubuntu.Package.STATUS.NOTSET:
							choices = new string[] { "Download & Install", "Info" };
							break;

						default:
							choices = new string[0];
							break;
					}

					string selection = MelmeZo.Forms.ContextMenu.Show(choices, null);
					// If we have a reply, do something...            
					if (selection != null)
					{
						switch (selection)
						{
							case "Uninstall":
								mUbuntu.UnInstallPackage(p);

								// The row's status text is refreshed after an install or
								// uninstall; Update leaves it unchanged.
								lsvComponents.SelectedItem.Data[0] = p.StatusText;
								
								lsvComponents.Refresh();
								mfRestart = true;
								break;

							case "Update":
								mUbuntu.UpgradePackage(p);

								mfRestart = true;
								break;

							case "Install":
							case "Download & Install":
								mUbuntu.InstallPackage(p);

								lsvComponents.SelectedItem.Data[0] = p.StatusText;
								lsvComponents.Refresh();
								mfRestart = true;
								break;

							case "Info":
								InfoDialog id = new InfoDialog();
								id.Description = p.Description;
								id.Author = p.Maintainer;
								id.AuthorUrl = p.MaintainerEMail;
								id.PackageName = p.Name;
								System.Drawing.Rectangle UpdateRectangle = MelmeZo.Runtime.Form.Bounds;
								// Shrinks the main form's bounds by a twentieth of its size on
								// each side, keeping the same centre: 800x600 gives Inflate(-40,
								// -30), a 720x540 rectangle.
								UpdateRectangle.Inflate(UpdateRectangle.Width / -20, UpdateRectangle.Height / -20);
								id.Bounds = UpdateRectangle;
								id.ShowDialog();
								break;

						}

					}


				}
				else
				{
					switch (lsvComponents.SelectedItem.Text)
					{
						case "Update package list":
							// Repository data is updated first. The rebuild then refreshes the
							// helper's package list too.
							mUbuntu.UpdateRepositories();
							ReloadUbuntu();
							break;

						case "Update all packages":
							mUbuntu.UpgradePackage();
							mfRestart = true;
							break;

					}

				}



			}


		}
		#endregion

		#region Windows
		/// <summary>
		/// Marker row type whose ToString gives the language text for the add-package entry;
		/// clicking it opens AddComponent.
		/// </summary>
		class NewPackage
		{
			public override string ToString()
			{
				return MelmeZo.Language.GetString("{Add package}"); ;
			}
		}

		/// <summary>
		/// One install description. mtName is the shown text, XMLFilename its file, and
		/// PackageFilename the assembly it sits beside, or empty. XMLFile is set only by the first
		/// constructor.
		/// </summary>
		class Package
		{
			public string mtName;
			public string XMLFilename;
			public string PackageFilename;

			public MelmeZo.Runtime.InstallFile XMLFile;

			public Package(MelmeZo.Runtime.InstallFile XMLFile, string PackageFilename)
				: this(XMLFile.Name, XMLFile.XMLFile, PackageFilename)
			{
				this.XMLFile = XMLFile;
			}

			public Package(string Name, string XMLFilename, string PackageFilename)
			{
				mtName = Name;
				this.XMLFilename = XMLFilename;
				this.PackageFilename = PackageFilename;
			}

			public override string ToString()
			{
				return mtName;
			}
		}

		/// <summary>
		/// Builds a new item list and assigns it at the end. The first pass takes XML files in the
		/// folder of each assembly file, paired with that assembly. A file counts only when its
		/// InstallFile has a non-empty Name.
		/// </summary>
		private void ReloadWindows()
		{
			List<string> foundList = new List<string>();

			List<MenuItem> items = new List<MenuItem>();

			items.Add(new MenuItem(MENUITEM_TYP.BACK));
			items.Add(new MenuItem(new NewPackage()));

			foreach (string lib in MelmeZo.Assemblies.AssemblyFiles)
			{

				string LibDir = System.IO.Path.GetDirectoryName(lib);

				foreach (string file in System.IO.Directory.GetFiles(LibDir, "*"))
				{

					// The suffix match is case-sensitive. An XML file beside several assemblies is
					// listed once.
					if (file.EndsWith(".xml") && !foundList.Contains(file))
					{
						MelmeZo.Runtime.InstallFile Install = new MelmeZo.Runtime.InstallFile(file);
						if (Install.Name != "")
						{
							foundList.Add(file);

							items.Add(new MenuItem(new Package(Install, lib)));
						}
					}
				}
			}


			// Second pass covers the startup folder and all its subfolders. Files listed in the
			// first pass are skipped, so they keep their assembly pairing.
			foreach (string file in System.IO.Directory.GetFiles(Application.StartupPath, "*", System.IO.SearchOption.AllDirectories))
			{
				if (file.EndsWith(".xml"))
				{
					if (!foundList.Contains(file))
					{
						MelmeZo.Runtime.InstallFile Install = new MelmeZo.Runtime.InstallFile(file);
						if (Install.Name != "")
						{
							foundList.Add(file);
							items.Add(new MenuItem(new Package(Install, "")));
						}
					}
				}
			}

			lsvComponents.Items = items;
			lsvComponents.Refresh();
		}

		private void lsvComponents_WindowsClick(object sender, EventArgs e)
		{
			if (lsvComponents.SelectedItem.IsBack)
				this.Close();
			else
			{
				if (lsvComponents.SelectedItem.Object is NewPackage)
				{
					AddComponent ac = new AddComponent();
					System.Drawing.Rectangle UpdateRectangle = MelmeZo.Runtime.Form.Bounds;

					// The dialog gets the main form's bounds less 10 pixels on each side.
					UpdateRectangle.Inflate(-10, -10);
					ac.Bounds = UpdateRectangle;
					ac.ShowDialog();

					// A forced restart ends the main form with exit code 2; otherwise the language
					// strings and the list are reloaded.
					if (ac.ForceRestart)
					{
						System.Environment.ExitCode = 2;
						MelmeZo.Runtime.Form.Close();
					}
					else
					{
						MelmeZo.Language.Reload();
						this.Reload();
					}
				}
				else
				{
					Package p = (Package)lsvComponents.SelectedItem.Object;

					// Rows whose XML file no longer exists do nothing when clicked.
					if (System.IO.File.Exists(p.XMLFilename))
					{
						MelmeZo.Runtime.InstallFile ifl = p.XMLFile;

						string[] items;
						// Core packages offer only Info.
						if (ifl.Type == "core")
							items = new string[] { "Info" };
						else
							items = new string[] { "Add", "Remove", "Info" };

						string selection = MelmeZo.Forms.ContextMenu.Show(items, null);
						// A null selection matches no case, so dismissing the menu does nothing.
						switch (selection)
						{

							case "Add":
								AddComponent ac = new AddComponent();
								System.Drawing.Rectangle ur = MelmeZo.Runtime.Form.Bounds;

								ur.Inflate(-20, 0);
								ac.Bounds = ur;
								ac.ShowDialog();
								MelmeZo.Language.Reload();
								Reload();

								break;

							case "Remove":
								RemoveComponent r = new RemoveComponent();

								// The remove dialog is sized from this component's bounds, 20
								// pixels narrower on each side, not from the main form's.
								ur = this.Bounds;
								ur.Inflate(-20, 0);

								r.Bounds = ur;
								r.XMLFile = p.XMLFilename;
								r.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
								r.ShowDialog();
								MelmeZo.Language.Reload();
								Reload();

								break;

							case "Info":
								InfoDialog id = new InfoDialog();

								// Shown only when Load accepts the install file.
								if (id.Load(ifl))
								{
									ur = MelmeZo.Runtime.Form.Bounds;
									ur.Inflate(ur.Width / -20, ur.Height / -20);
									id.Bounds = ur;
									id.ShowDialog();
								}

								break;

						}
					}

				}
			}
		}
		#endregion
	}
}
