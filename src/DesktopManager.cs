using System;
using System.Collections;
using System.Windows.Forms;

namespace LorneLin
{
	/// <summary>
	/// Dealer of Desktops
	/// </summary>
	public class DesktopManager : IEnumerable
	{
		#region Variables

		// All Desktops being managed
		private DesktopCollection desktops;

		// IxtaTiaDesks attempts to capture all windows currently running when it loads
		// This boolean prevents this from happening multiple times
		private static bool prepared = false;

		// Desktop being displayed
		private Desktop activeDesktop;

		// Parent node in the Configuration Form's TreeView for Desktops
		private TreeNode rootNode;

		// MiniPreview Dialog
		private MiniPreviewForm minipreviewF;

		// Settings Manager
		internal SettingsManager settings_manager = null;

		// HotKey Manager
		internal static HotKeyManager hotkey_manager = null;

		// Total number windows across current session desks
		internal static int totalwindows = 0;

		// Total number windows across current session desks and also shared windows
		// This would be the total windows shown in the taskbar minus the number of shared windows
		// If this number is greater than the number of windows showing on the taskbar then some
		// of the shared windows are floating
		internal static int totalsharedwindows = 0;

		#endregion

		/// <summary>
		/// Gets the active desktop.
		/// </summary>
		/// <value>The active desktop.</value>
		public Desktop ActiveDesktop
		{
			get
			{
				return this.activeDesktop;
			}
		}

		/// <summary>
		/// Gets the treenode.
		/// </summary>
		/// <value>The treenode.</value>
		public TreeNode TreeNode
		{
			get
			{
				return this.rootNode;
			}
		}

		/// <summary>
		/// Gets or sets the MiniPreviewForm.
		/// </summary>
		/// <value>The MiniPreviewForm.</value>
		public MiniPreviewForm MiniPreviewForm
		{
			get
			{
				return this.minipreviewF;
			}
			set
			{
				this.minipreviewF = value;
			}
		}

		/// <summary>
		/// Gets number of Desktops.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return this.desktops.Count;
			}
		}

		/// <summary>
		/// Gets the total windows.
		/// </summary>
		/// <value>The total windows.</value>
		public int TotalWindows
		{
			get
			{
				// Counts only windows held by managed desktops; it does not read the static
				// totalwindows or totalsharedwindows counters.
				int count = 0;
				foreach(Desktop desktop in this.desktops)
				{
					count += desktop.Windows.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Checks whether the desktop exists
		/// </summary>
		/// <param name="deskName"></param>
		/// <returns>True if the desktop exists else false</returns>
		public bool ContainsDesktop( string deskName )
		{
			return this.desktops.ContainsDesktop( deskName );
		}

		/// <summary>
		/// Searches all Desktops for a window
		/// </summary>
		/// <param name="hWnd">The Window's Handle</param>
		/// <returns>True if found else false</returns>
		public bool ContainsWindow( int hWnd )
		{
			foreach( Desktop d in this.desktops )
			{
				// Stops at the first desktop holding the handle; a window listed on several
				// desktops is still reported once.
				if( d.ContainsWindow(hWnd) ) { return true; }
			}
			return false;
		}

		/// <summary>
		/// Creates a Desktop
		/// </summary>
		/// <param name="deskName">Desktop name</param>
		/// <returns>True if a new desktop else false if exists</returns>
		public bool CreateDesktop( string deskName )
		{
			// Make sure the Desktop name you want to create doesn't already exist
			if( !this.desktops.ContainsDesktop(deskName) )
			{
				// Create a Desktop
				Desktop desktop = new Desktop( deskName, this );
				
				// Add the Desktop to the collection
				this.desktops.AddDesktop( desktop );

				// Add the Node to the tree
				this.rootNode.Nodes.Add( desktop.TreeNode );

				// Update the mini preview form with newly created desktops
				if( this.minipreviewF.Visible )
				{
					// The other create, remove and activate methods read minipreviewF.Visible
					// without a null check, so MiniPreviewForm must be set before they are called.
					this.minipreviewF.LoadDesktops();
				}

				// Save the settings since there has been changes
				this.settings_manager.SaveSettings( "config.xml" );

				// Return true to indicate a new desktop was created
				return true;
			}
			// Return a false to indicate a new desktop was not created
			return false;
		}

		/// <summary>
		/// Creates a Desktop
		/// </summary>
		/// <param name="deskName">Desktop name</param>
		/// <param name="writeconfigfile"></param>
		/// <returns>True if a new desktop else false if exists</returns>
		public bool CreateDesktop( string deskName, bool writeconfigfile )
		{
			// Make sure the Desktop name you want to create doesn't already exist
			if( !this.desktops.ContainsDesktop(deskName) )
			{
				// Create a Desktop
				Desktop desktop = new Desktop( deskName, this );

				// Set the First Desktop as Active
				if( this.desktops.Count == 0 )
				{
					// Only the first desktop created through this overload becomes active; later
					// ones are added without switching.
					this.activeDesktop = desktop;
				}
				
				// Add the Desktop to the collection
				this.desktops.AddDesktop( desktop );

				// Add the Node to the tree
				this.rootNode.Nodes.Add( desktop.TreeNode );

				// Update the mini preview form with newly created desktops
				if( this.minipreviewF != null && this.minipreviewF.Visible )
				{
					// This overload checks minipreviewF for null because it can run before the
					// preview form is assigned, for example while desktops are loaded from
					// settings.
					this.minipreviewF.LoadDesktops();
				}

				// Save the settings?
				if( writeconfigfile )
				{
					// since there has been changes
					this.settings_manager.SaveSettings( "config.xml" );
				}

				// Return true to indicate a new desktop was created
				return true;
			}
			// Return a false to indicate a new desktop was not created
			return false;
		}

		/// <summary>
		/// Renames a Desktop
		/// </summary>
		/// <param name="oldName">The old name</param>
		/// <param name="newName">The new name</param>
		public void RenameDesktop( string oldName, string newName )
		{
			// A rename to a name already in use is ignored without notice, keeping desktop names
			// unique; renaming to the same name is also a no-op.
			if( this.ContainsDesktop(oldName) && !this.ContainsDesktop(newName) )
			{
				// Only the Desktop's Name changes here; the collection is still looked up by name
				// afterwards, so it must key on the current Name for later lookups to work.
				this.desktops[oldName].Name = newName;

				// Save the settings since there has been changes
				this.settings_manager.SaveSettings( "config.xml" );
			}
		}

		/// <summary>
		/// Removes a Desktop
		/// </summary>
		/// <param name="deskName">The Desktop's name</param>
		public void RemoveDesktop( string deskName )
		{
			if( this.ContainsDesktop(deskName) )
			{
				// Remove the desktop from the collection
				// and close it
				this.desktops.RemoveDesktop( deskName, true );

				// Update the mini preview form
				if( this.minipreviewF.Visible )
				{
					this.minipreviewF.LoadDesktops();
				}

				// Save the settings since there has been changes
				this.settings_manager.SaveSettings( "config.xml" );
			}
		}

		/// <summary>
		/// Removes a Desktop
		/// </summary>
		/// <param name="deskName">The Desktop's name</param>
		/// <param name="close"></param>
		public void RemoveDesktop( string deskName, bool close )
		{
			// The close flag is handed to the collection unchanged; the single-argument overload
			// always passes true.
			if( this.ContainsDesktop(deskName) )
			{
				// Remove the desktop from the collection
				// and optionally close it
				this.desktops.RemoveDesktop( deskName, close );

				// Update the mini preview form
				if( this.minipreviewF.Visible )
				{
					this.minipreviewF.LoadDesktops();
				}

				// Save the settings since there has been changes
				this.settings_manager.SaveSettings( "config.xml" );
			}
		}

		/// <summary>
		/// Sets a Desktop as active
		/// </summary>
		/// <param name="deskName"></param>
		public void SetActiveDesktop( string deskName )
		{
			// Return if it is already the active one or it doesn't exist in the collection
			if( this.activeDesktop.Name == deskName || !this.ContainsDesktop(deskName) ) { return; }

			// Take a screenshot of the current active desktop
			this.activeDesktop.CaptureScreenShot();
			
			// Set the current active desktop as non active
			this.activeDesktop.SetInactive();
			
			// Change to the new active desktop
			this.activeDesktop = this.desktops[ deskName ];
			
			// Load the new active desktop
			this.activeDesktop.SetActive();

			// Update the MiniPreview Form
			if( this.minipreviewF.Visible )
			{
				this.minipreviewF.LoadDesktops();
			}
		}

		/// <summary>
		/// Sets a Desktop as active
		/// </summary>
		/// <param name="deskName"></param>
		/// <param name="takeScreenShot"></param>
		public void SetActiveDesktop( string deskName, bool takeScreenShot )
		{
			// Return if it is already the active one or it doesn't exist in the collection
			if( this.activeDesktop.Name == deskName || !this.ContainsDesktop(deskName) )
			{
				// The active desktop is compared by name first, so activeDesktop must not be null
				// when this is called.
				return;
			}

			// Take a screenshot of the current active desktop ?
			if( takeScreenShot )
			{
				// Skipping the screenshot leaves the outgoing desktop's preview as it was at its
				// last capture.
				this.activeDesktop.CaptureScreenShot();
			}
			
			// Set the current active desktop as non active
			this.activeDesktop.SetInactive();

			// Change to the new active desktop
			this.activeDesktop = this.desktops[ deskName ];
			
			// Load the new active desktop
			this.activeDesktop.SetActive();

			// Update the MiniPreview Form
			if( this.minipreviewF.Visible )
			{
				this.minipreviewF.LoadDesktops();
			}
		}

		/// <summary>
		/// Makes all windows visible on all Desktops
		/// Useful if IxtaTiaDesks crashes and windows are left hidden
		/// </summary>
		public void ShowAllWindows()
		{
			foreach( Desktop desktop in desktops )
			{
				foreach( Window w in desktop.Windows )
				{
					// Every managed window is shown whatever desktop it belongs to, including
					// inactive ones.
					w.Visible = true;
				}
			}
		}

		/// <summary>
		/// Indexer
		/// </summary>
		/// <param name="deskName">Desktop's name</param>
		/// <returns>Desktop if found else null</returns>
		public Desktop this[ string deskName ]
		{
			get
			{
				// Checking first turns a missing name into null instead of relying on the
				// collection's indexer.
				if( this.desktops.ContainsDesktop(deskName) ) { return this.desktops[ deskName ]; }
				else { return null; }
			}
		}

		/// <summary>
		/// Indexer
		/// </summary>
		/// <param name="deskNumber">Desktop's Index Number</param>
		/// <returns>Desktop if found else null</returns>
		public Desktop this[ int deskNumber ]
		{
			get
			{
				// Only an empty collection yields null; an out-of-range index on a non-empty
				// collection is passed straight to DesktopCollection.
				if( desktops.Count > 0 ) { return this.desktops[ deskNumber ]; }
				else { return null; }
			}
		}

		/// <summary>
		/// IxtaTiaDesk's attempt to discover and capture all the running windows
		/// </summary>
		public void PrepareDesktops()
		{
			// Create a dummy desktop used to capture all windows currently open.
			Desktop capture = new Desktop( "Desk 0", this );

			// Scan and find a list of all open windows
			// Captured into capture.windows
			capture.UpdateWindows();

			// Restoring happens on every call, even when prepared is already true and the capture
			// is thrown away.
			if( SettingsManager.AllowRestoreWindows )
			{
				// Restore the captured windows
				foreach( Window w in capture.Windows )
				{
					w.Restore();
				}
			}
			// Add this capture object to the desktop
			// Usually this is reserved for the 1st Desktop.
			if( prepared == false && settings_manager.hasdeclaredDesktops == false )
			{
				// The capture desktop is only kept when no desktops were declared in settings and
				// this is the first preparation in the process; otherwise the scanned windows are
				// restored (if allowed) but the "Desk 0" object is dropped.
				this.desktops.AddDesktop( capture );

				// Add the Node to the tree
				rootNode.Nodes.Add( capture.TreeNode );

				// Set desktop0 as active
				this.activeDesktop = capture;

				// With no desktop declared in settings, this is the only place activeDesktop gets a
				// value; SetActiveDesktop dereferences it without a null check.
				this.activeDesktop.SetActive();

				// The screenshot is taken after SetActive so the preview shows the windows as they
				// are once the desktop is loaded.
				capture.CaptureScreenShot();

				// Run once only, turn prepared to true
				prepared = true;
			}
		}

		/// <summary>
		/// DesktopManager Constructor
		/// </summary>
		public DesktopManager( SettingsManager settings_manager )
		{
			// The passed-in SettingsManager is discarded: the field is set to a new instance bound
			// to this manager, so settings loaded by the caller are not seen here.
			this.settings_manager = new SettingsManager(this);

			desktops = new DesktopCollection();

			this.rootNode = new TreeNode( "Current Session Desktops" );

			// Must run after desktops and rootNode are created, because PrepareDesktops adds to
			// both and reads settings_manager.hasdeclaredDesktops.
			PrepareDesktops();
		}

		#region IEnumerable Members

		/// <summary>
		/// Returns an IEnumerator object
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator GetEnumerator()
		{
			return desktops.GetEnumerator();
		}

		#endregion
	}
}
