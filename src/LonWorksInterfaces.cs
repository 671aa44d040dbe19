/*
 * Main window that lists the configured network interface definitions of several kinds, shows the
 * selected one's settings in a property grid, and runs diagnostic commands on it: wink, test,
 * comm, service pin, reset and restart. The constructor builds the menus and creates one context
 * menu per interface state from clones of the main menu items. OnLoad restores window settings,
 * fills the list from the static device lists loaded by ReadSave.GetDevices, then registers for
 * USB device notifications and for messages from the native diagnostic library. A selection change
 * swaps the context menu, enables commands from the device's feature flags and binds a properties
 * object to the grid, whose edits are written back through SaveData or SavePccPclta. WndProc turns
 * WM_COPYDATA and application messages into diagnostic pane text, progress and test-mode changes,
 * and rescans USB devices when one arrives or is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Garmetec.OpenLDV.ControlPanel.Properties;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
	/// <summary>
	/// Each ListViewItem in interfacesList carries its DevInterfaceInfo in Tag and uses the
	/// interface name as its Name key, which SelectInterfaceName and the saved selected-interface
	/// setting rely on.
	/// </summary>
	internal class LonWorksInterfaces : Form
	{
		// Windows messages handled by this form
		public const int WM_COPYDATA = 0x004A;
		public const int WM_DEVICECHANGE = 0x219;

		// Windows application messages
		public const int WM_APP = 0x8000;
		/// <summary>
		/// Application messages in the WM_APP range, handled in WndProc by writing service-pin
		/// results to the diagnostic pane.
		/// </summary>
		public const int WM_SERVICEPIN_NEURONID = WM_APP + 1;
		public const int WM_SERVICEPIN_PINGPASS = WM_APP + 2;
		public const int WM_SERVICEPIN_PINGFAIL = WM_APP + 3;

		// Parameters of WM_DEVICECHANGE
		public const int DBT_DEVNODES_CHANGED = 7;
		/// <summary>
		/// WndProc reacts only to these two WM_DEVICECHANGE events; any other event parameter ends
		/// the message without a rescan.
		/// </summary>
		public const int DBT_DEVICEARRIVAL = 0x8000;
		public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

		/// <summary>
		/// Only the second GUID below is registered with RegisterDeviceNotification and compared in
		/// WndProc, so notifications for any other interface class are ignored.
		/// </summary>
		public static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
		public static readonly Guid GUID_DEVINTERFACE_FTDUSB_DEVICE =
			new Guid("219D0508-57A8-4FF5-97A1-BD86587C6C7E");

		/// <summary>
		/// These values are bit flags that RefreshUSBDevices tests with &amp;, so a combined value
		/// of 3 would rescan both kinds of USB device.
		/// </summary>
		internal enum USBInterfaceType
		{
			UltaInterface = 1,
			U60Interface = 2
		}

		/// <summary>
		/// Values are indexes into toolBarImageList. toolBar_ButtonClick casts a button's
		/// ImageIndex back to this enum to pick the handler, so the order must match the image
		/// strip.
		/// </summary>
		internal enum AppImage
		{
			RniInterface,
			LonScannerInterface,
			Ip852Interface,
			UsbInterface,
			UsbDetached,
			PccPcltaInterface,
			Wink,
			Test,
			Remove,
			Reset,
			EditProfile,
			Service,
			Comm,
			CommQuit,
			TestStop,

			NiAddInterface
		}

		/// <summary>
		/// Sequential layout so Marshal.PtrToStructure can read it from the LParam of WM_COPYDATA.
		/// eLevel selects a MessageLevel, and sString carries the text or number for that level.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class COPYDATASTRUCT
		{
			public int eLevel;
			public int iLength;
			public string sString;
		}

		/// <summary>
		/// The named levels take the values 300 to 305 in order, so MsgProgress is 302 and
		/// MsgTestData is 305. MsgLevelMin and MsgLevelMax bound the range WndProc accepts.
		/// </summary>
		private enum MessageLevel
		{
			MsgLevelMin = 300,

			MsgDisplayStatus = 300,
			MsgReplaceStatus,
			MsgProgress,
			MsgTestComplete,
			MsgTestAbort,
			MsgTestData,

			MsgLevelMax = 305
		}

		public const string HELP_FILENAME = "LonWorksInterfaceUI.chm";

		// Menu item texts, also used to find the cloned context menu items
		private const string strSortByType = "&Type";
		private const string strSortByName = "&Name";
		private const string strRemove = "&Remove";
		private const string strTest = "&Test";
		private const string strStop = "St&op Test";
		private const string strComm = "&Comm";
		private const string strService = "&Service";
		/// <summary>
		/// The designer assigns these same constants as menu texts, and clones keep the text of
		/// their source, so FindMenuItemByText can locate the cloned items by exact match.
		/// </summary>
		private const string strWink = "&Wink";

		/// <summary>
		/// Shared configuration lists filled by ReadSave.GetDevices. The create handlers add RNI
		/// and IP-852 configs to them and RemoveItem takes those configs out, so the lists stay in
		/// step with the list view for those kinds.
		/// </summary>
		public static List<RniDataConfig> RniDevices = new List<RniDataConfig>();
		public static List<UltaDataConfig> UltaDevices = new List<UltaDataConfig>();
		public static List<Ip852DataConfig> Ip852Devices = new List<Ip852DataConfig>();
		public static List<PccPcltaDataConfig> PcltaDevices = new List<PccPcltaDataConfig>();
		public static List<U60DataConfig> U60Devices = new List<U60DataConfig>();

		/// <summary>
		/// Looks up localized status, warning and version texts by key, for example RM_Ready or
		/// PCCPCLTA_Version.
		/// </summary>
		public static ResourceManager RM = new ResourceManager("Garmetec.OpenLDV.ControlPanel.Properties.Resources",
			Assembly.GetExecutingAssembly());

		public static readonly string HelpFile = Application.StartupPath + "\\" + HELP_FILENAME;

		protected const uint efc_related_products = 0x080;

		/// <summary>
		/// Follows the Windows SE_OBJECT_TYPE numbering. FixPccPcltaRegistry passes SE_REGISTRY_KEY
		/// to LnsMts_UnlockObject.
		/// </summary>
		protected enum SE_OBJECT_TYPE
		{
			SE_UNKNOWN_OBJECT_TYPE = 0,
			SE_FILE_OBJECT = 1,
			SE_SERVICE = 2,
			SE_PRINTER = 3,
			SE_REGISTRY_KEY = 4,
			SE_LMSHARE = 5,
			SE_KERNEL_OBJECT = 6,
			SE_WINDOW_OBJECT = 7,
			SE_DS_OBJECT = 8,
			SE_DS_OBJECT_ALL = 9,
			SE_PROVIDER_DEFINED_OBJECT = 10,
			SE_WMIGUID_OBJECT = 11,
			SE_REGISTRY_WOW64_32KEY = 12
		}

		// PCC/PCLTA registry keys whose permissions may need repair
		private static readonly string[] PccPcltaKeyNames = new[]
		{
			"SYSTEM\\CurrentControlSet\\Control\\Class\\{68EE3401-D4CA-11D3-8DBB-0060082936F2}",
			"SYSTEM\\CurrentControlSet\\Services\\PnPLon\\Parameters"
		};

		#region Controls and Variables

		/// <summary>
		/// Field initializers run before the constructor body, so this records the culture before
		/// the constructor may switch the UI culture. Exit_Click and the Closing handler hand it
		/// back to SetUICulture.
		/// </summary>
		private readonly string curCulture = CultureInfo.CurrentCulture.Name;
		/// <summary>
		/// Filled by ReadSave.ReadPccPcltaGlobalData. Its NameIndex offsets the LON numbers given
		/// to PCC/PCLTA devices.
		/// </summary>
		public GenLonCfg GlobalCfg = new GenLonCfg();
		private readonly ArrayList HostDevicesList = new ArrayList();
		private IContainer components;

		private ContextMenu addContextMenu;
		private ContextMenu cmInUseAction;
		private ContextMenu cmIp852Action;
		private ContextMenu cmPccPcltaAction;
		private ContextMenu cmRniAction;
		private ContextMenu cmUSBAction;
		private ContextMenu cmUSBDetachedAction;
		private ContextMenu cmU60Action;
		private ContextMenu cmUnknownAction;
		/// <summary>
		/// Holds every per-type context menu so that EnableCheckSortMenu can keep the sort radio
		/// checks consistent in each copy.
		/// </summary>
		private readonly ContextMenu[] cloneMenus;
		/// <summary>
		/// Main-menu items and toolbar buttons switched off while comm mode is active. The
		/// test-mode arrays below serve the same purpose for test mode.
		/// </summary>
		private readonly MenuItem[] commModeMenuItems;
		private readonly ToolBarButton[] commModeToolBarButtons;

		// Menu items and tool bar buttons that are affected by the Comm and Test modes.
		private readonly MenuItem[] testModeMenuItems;
		private readonly ToolBarButton[] testModeToolBarButtons;
		/// <summary>
		/// Last non-empty selection. interfacesList_SelectedIndexChanged uses it to stop a running
		/// cancellable test when the selection becomes empty, and RemoveItem clears it.
		/// </summary>
		private DevInterfaceInfo prevItem;
		private HelpProvider helpProvider;
		private ImageList toolBarImageList;

		private MainMenu mainMenu;
		private MenuItem menuAbout;
		private MenuItem menuAdd;
		private MenuItem menuAddIp852;
		private MenuItem menuAddLonScanner;
		private MenuItem menuAddRni;
		private MenuItem menuAddWizard;
		private MenuItem menuComm;
		private MenuItem menuCommQuit;
		private MenuItem menuCustomize;
		private MenuItem menuDiagnostic;
		private MenuItem menuExit;
		private MenuItem menuFile;
		private MenuItem menuHelp;
		private MenuItem menuHelpTopics;
		private MenuItem menuItem2;
		private MenuItem menuItem3;
		private MenuItem menuItem4;
		private MenuItem menuItem5;
		private MenuItem menuItem10;
		private MenuItem menuRemove;
		private MenuItem menuReset;
		private MenuItem menuRestart;
		private MenuItem menuSeparator;
		private MenuItem menuService;
		private MenuItem menuSettings;
		private MenuItem menuShowDetached;
		private MenuItem menuShowDiagnosticWindow;
		private MenuItem menuSntpClient;
		private MenuItem menuSortByName;
		private MenuItem menuSortByType;
		private MenuItem menuSortList;
		private MenuItem menuTest;
		private MenuItem menuTestStop;
		private MenuItem menuView;
		private MenuItem menuWink;
		private MenuItem menuXDriverProfile;
		private ToolBar toolBar;
		private ToolBarButton addToolBarButton;
		private ToolBarButton commToolBarButton;
		private ToolBarButton quitToolBarButton;
		private ToolBarButton removeToolBarButton;
		private ToolBarButton resetToolBarButton;
		private ToolBarButton separator1;
		private ToolBarButton separator2;
		private ToolBarButton serviceToolBarButton;
		private ToolBarButton stopToolBarButton;
		private ToolBarButton testToolBarButton;
		private ToolBarButton winkToolBarButton;
		private ToolTip toolTip;
		private StatusStrip statusStrip;
		private ToolStripProgressBar toolStripProgressBar;
		private ToolStripStatusLabel openLdvVersionToolStripStatusLabel;
		private ToolStripStatusLabel otherToolStripStatusLabel;
		private ToolStripStatusLabel statusToolStripStatusLabel;
		private LonWorksInterfacesPane lonWorksInterfacesPane;
		private MonitorControlResultPane diagnosticPane;
		private SplitContainer splitContainer;
		/// <summary>
		/// Properties object currently bound for a PCC/PCLTA device, kept so its PropertyChanged
		/// handler can be detached before a replacement is created.
		/// </summary>
		private PccPcltaProperties pccPclta;
		/// <summary>
		/// IntPtr.Zero means no device notification is registered. UnregisterDeviceChanges relies
		/// on this to skip the call.
		/// </summary>
		private IntPtr mDeviceNotifyHandle = IntPtr.Zero;
		private MenuItem menuRefresh;

		private RniDevInterfaceInfo rniInfo;
		private Ip852DevInterfaceInfo ip852Info;

		/// <summary>
		/// Parallel to MDevTxCfg and indexed by the native PCC/PCLTA device index. Both are sized
		/// in GetExistingPccPcltaDevices; SavePccPclta marshals every entry and
		/// UpdateExistingPccPcltaDevice refreshes one.
		/// </summary>
		public static PccPcltaDeviceInfo[] WDMCfgDevices;
		public MDevTxCfg[] MDevTxCfg;
		/// <summary>
		/// Set by SwitchMenu from the PccPclta_OpenDevice result: false when that call returned a
		/// positive value.
		/// </summary>
		private bool validPCCDiag;

		#endregion

		#region Constructor

		/// <summary>
		/// Order matters here. The UI culture is set before InitializeComponent so the component
		/// resources load in that culture. The context menus are cloned only after
		/// InitializeComponent has created the source menu items.
		/// </summary>
		public LonWorksInterfaces()
		{
			LdvLog.Trace(LdvLogType.Info, "*** {0} V{1} starting (Process ID = {2}, User = \"{3}\") ***",
				Application.ProductName, Application.ProductVersion, Process.GetCurrentProcess().Id,
				WindowsIdentity.GetCurrent().Name);

			//find UI language and set it accordingly
			var culture = GetCultureName();
			// When no language mapping is found, the thread keeps its current UI culture.
			if (culture != "")
			{
				SetUICulture(culture);
			}

			//
			// Required for Windows Form Designer support
			InitializeComponent();

			if (UacSecurity.IsAdmin)
			{
				Text += " (Administrator)";
			}

			//
			// Set Image List for lonWorksInterfacesPane
			var iList = new ImageList();
			// Copies six toolbar images in AppImage order, so the list's image indexes 0 to 5
			// equal the matching AppImage values.
			iList.Images.Add(toolBarImageList.Images[(int) AppImage.RniInterface]);
			iList.Images.Add(toolBarImageList.Images[(int) AppImage.LonScannerInterface]);
			iList.Images.Add(toolBarImageList.Images[(int) AppImage.Ip852Interface]);
			iList.Images.Add(toolBarImageList.Images[(int) AppImage.UsbInterface]);
			iList.Images.Add(toolBarImageList.Images[(int) AppImage.UsbDetached]);
			iList.Images.Add(toolBarImageList.Images[(int) AppImage.PccPcltaInterface]);
			lonWorksInterfacesPane.interfacesList.SmallImageList = iList;

			//
			// Create each interface mode context menu
			cmRniAction = new ContextMenu();
			cmIp852Action = new ContextMenu();
			cmUSBAction = new ContextMenu();
			cmUSBDetachedAction = new ContextMenu();
			cmInUseAction = new ContextMenu();
			cmUnknownAction = new ContextMenu();
			cmPccPcltaAction = new ContextMenu();
			cmU60Action = new ContextMenu();

			/*
            Build an array of all context menus so that common setting functions can be performed for all menus.
            Make sure that all context menus are included in this array!
            */
			cloneMenus = new ContextMenu[]
			{
				cmRniAction, cmIp852Action, cmUSBAction, cmUSBDetachedAction, cmInUseAction, cmPccPcltaAction,
				cmU60Action, cmUnknownAction
			};

			/*
             * Build some arrays of Menu items and Tool bar buttons that need to be disabled in Comm and Test modes
             */
			commModeMenuItems = new MenuItem[]
			{
				menuAdd, menuRemove,
				menuReset, menuRestart,
				menuService,
				menuTest,
				menuWink
			};
			commModeToolBarButtons = new ToolBarButton[]
			{
				addToolBarButton, removeToolBarButton,
				resetToolBarButton, serviceToolBarButton,
				testToolBarButton,
				winkToolBarButton
			};

			testModeMenuItems = new MenuItem[]
			{
				menuAdd, menuComm,
				menuRemove,
				menuReset, menuRestart,
				menuService,
				menuWink
			};
			testModeToolBarButtons = new ToolBarButton[]
			{
				addToolBarButton, commToolBarButton,
				removeToolBarButton,
				resetToolBarButton, serviceToolBarButton,
				winkToolBarButton
			};

			// Enable the IP-852 menu item only if LNS is installed.
			menuAddIp852.Enabled = App.IsLnsInstalled;

			// Create each context menu based on its ContextMenuItems
			// Note that all submenus of a menu item must be cloned, otherwise 
			// their IDs get recycled and break other stuff!
			cmRniAction.MenuItems.Add(menuTest.CloneMenu());
			// CloneMenu copies each item's text, shortcut and Click handler. A click in a context
			// menu therefore runs the same handler as the main menu item, but the clone's Enabled
			// and Visible states are separate from the original.
			cmRniAction.MenuItems.Add(menuTestStop.CloneMenu());
			// Each clone of menuSeparator is a separate item, so the one source can divide several
			// groups within the same menu.
			cmRniAction.MenuItems.Add(menuSeparator.CloneMenu());
			cmRniAction.MenuItems.Add(menuXDriverProfile.CloneMenu());
			cmRniAction.MenuItems.Add(menuSeparator.CloneMenu());
			cmRniAction.MenuItems.Add(menuRemove.CloneMenu());
			cmRniAction.MenuItems.Add(menuSeparator.CloneMenu());
			cmRniAction.MenuItems.Add(menuSortList.CloneMenu());
			cmRniAction.MenuItems.Add(menuRefresh.CloneMenu());

			// Ip852
			cmIp852Action.MenuItems.Add(menuTest.CloneMenu());
			cmIp852Action.MenuItems.Add(menuTestStop.CloneMenu());
			cmIp852Action.MenuItems.Add(menuSeparator.CloneMenu());
			cmIp852Action.MenuItems.Add(menuRemove.CloneMenu());
			cmIp852Action.MenuItems.Add(menuSeparator.CloneMenu());
			cmIp852Action.MenuItems.Add(menuSortList.CloneMenu());
			cmIp852Action.MenuItems.Add(menuRefresh.CloneMenu());

			// USB
			cmUSBAction.MenuItems.Add(menuWink.CloneMenu());
			cmUSBAction.MenuItems.Add(menuTest.CloneMenu());
			cmUSBAction.MenuItems.Add(menuTestStop.CloneMenu());
			cmUSBAction.MenuItems.Add(menuComm.CloneMenu());
			cmUSBAction.MenuItems.Add(menuCommQuit.CloneMenu());
			cmUSBAction.MenuItems.Add(menuService.CloneMenu());
			cmUSBAction.MenuItems.Add(menuReset.CloneMenu());
			cmUSBAction.MenuItems.Add(menuSeparator.CloneMenu());
			cmUSBAction.MenuItems.Add(menuSortList.CloneMenu());
			cmUSBAction.MenuItems.Add(menuRefresh.CloneMenu());

			// USB Detached
			cmUSBDetachedAction.MenuItems.Add(menuRemove.CloneMenu());
			// A detached USB entry can only be removed or re-sorted.
			cmUSBDetachedAction.MenuItems.Add(menuSeparator.CloneMenu());
			cmUSBDetachedAction.MenuItems.Add(menuSortList.CloneMenu());

			// LOCKED
			cmInUseAction.MenuItems.Add(menuSortList.CloneMenu());
			// An attached USB or PCC/PCLTA device that is not available gets only sorting and
			// refresh.
			cmInUseAction.MenuItems.Add(menuRefresh.CloneMenu());

			//PCC/PCLta (Same menu item as RNI except xDriver)
			cmPccPcltaAction.MenuItems.Add(menuTest.CloneMenu());
			cmPccPcltaAction.MenuItems.Add(menuTestStop.CloneMenu());
			// Unlike the USB menus, this menu has Restart but no Wink or Quit entries.
			cmPccPcltaAction.MenuItems.Add(menuComm.CloneMenu());
			cmPccPcltaAction.MenuItems.Add(menuService.CloneMenu());
			cmPccPcltaAction.MenuItems.Add(menuReset.CloneMenu());
			cmPccPcltaAction.MenuItems.Add(menuRestart.CloneMenu());
			cmPccPcltaAction.MenuItems.Add(menuSeparator.CloneMenu());
			cmPccPcltaAction.MenuItems.Add(menuSortList.CloneMenu());

			// U60
			cmU60Action.MenuItems.Add(menuWink.CloneMenu());
			cmU60Action.MenuItems.Add(menuTest.CloneMenu());
			cmU60Action.MenuItems.Add(menuTestStop.CloneMenu());
			cmU60Action.MenuItems.Add(menuComm.CloneMenu());
			cmU60Action.MenuItems.Add(menuCommQuit.CloneMenu());
			cmU60Action.MenuItems.Add(menuService.CloneMenu());
			cmU60Action.MenuItems.Add(menuReset.CloneMenu());
			cmU60Action.MenuItems.Add(menuSeparator.CloneMenu());
			cmU60Action.MenuItems.Add(menuSortList.CloneMenu());
			cmU60Action.MenuItems.Add(menuRefresh.CloneMenu());

			//UNKNOWN
			cmUnknownAction.MenuItems.Add(menuAdd.CloneMenu());
			cmUnknownAction.MenuItems.Add(menuSeparator.CloneMenu());
			cmUnknownAction.MenuItems.Add(menuSortList.CloneMenu());
			cmUnknownAction.MenuItems.Add(menuRefresh.CloneMenu());

			//Add Context Sub Menu
			addContextMenu.MenuItems.Add(menuAddWizard.CloneMenu());
			addContextMenu.MenuItems.Add(menuSeparator.CloneMenu());
			addContextMenu.MenuItems.Add(menuAddRni.CloneMenu());
			addContextMenu.MenuItems.Add(menuAddLonScanner.CloneMenu());
			// Matches the Enabled state given to menuAddIp852 above. When App.IsLnsInstalled is
			// false, the toolbar's Add drop-down omits the IP-852 entry entirely.
			if (App.IsLnsInstalled)
			{
				addContextMenu.MenuItems.Add(menuAddIp852.CloneMenu());
			}

			// Set image of "Add" button
			addToolBarButton.ImageIndex = (int) AppImage.NiAddInterface;

			// Show / Hide SNTP menu item
			menuSntpClient.Visible = SntpClientConfigForm.Supported;

			// Pass main form's diagnostic window to DevInterfaceInfo class, so that its
			// static methods can output to the diagnostic window.
			DevInterfaceInfo.DiagnosticWindow = diagnosticPane;
		}

		#endregion

		#region Monitoring of USB device arrival and removal

		/// <summary>
		/// Configure Windows to send notifications of arrival and removal of devices of the
		/// monitored USB device interface class, so that the device list can be repopulated.
		/// If already registered, the notification is registered again.
		/// </summary>
		private void RegisterForDeviceChanges()
		{
			// Clears any earlier registration first, so calling this twice leaves exactly one live
			// notification handle.
			UnregisterDeviceChanges();
			User32.DEV_BROADCAST_DEVICEINTERFACE devBcast = default(User32.DEV_BROADCAST_DEVICEINTERFACE);
			devBcast.dbcc_size = User32.DEV_BROADCAST_DEVICEINTERFACE.Size;
			devBcast.dbcc_devicetype = 5; // DEVICEINTERFACE
			devBcast.dbcc_classguid = GUID_DEVINTERFACE_FTDUSB_DEVICE;
			devBcast.dbcc_name = '\0';
			// StructureToPtr requires that the memory be allocated via AllocHGlobal, not AllocCoTaskMem
			IntPtr devBcastAlloc = Marshal.AllocHGlobal(User32.DEV_BROADCAST_DEVICEINTERFACE.Size);
			try
			{
				// The filter is passed by pointer, so the struct is copied into unmanaged memory.
				// The buffer is freed in finally whether or not registration succeeds.
				Marshal.StructureToPtr(devBcast, devBcastAlloc, false);
				// A flags value of 0 sends notifications to this form's window handle as
				// WM_DEVICECHANGE, which WndProc handles.
				mDeviceNotifyHandle = User32.RegisterDeviceNotification(Handle, devBcastAlloc, 0);
			}
			finally
			{
				Marshal.FreeHGlobal(devBcastAlloc);
			}
		}

		private void UnregisterDeviceChanges()
		{
			if (mDeviceNotifyHandle != IntPtr.Zero)
			{
				User32.UnregisterDeviceNotification(mDeviceNotifyHandle);
				mDeviceNotifyHandle = IntPtr.Zero;
			}
		}

		#endregion

		#region General Functions

		private void ShowMe()
		{
			// Restores a minimized window before raising it. WndProc calls this when App.WM_SHOWME
			// arrives.
			if (WindowState == FormWindowState.Minimized)
				WindowState = FormWindowState.Normal;

			// get our current "TopMost" value (ours will always be false though)
			var tmp = TopMost;
			// make our form jump to the top of everything
			TopMost = true;
			// set it back to whatever it was
			TopMost = tmp;
		}

		#endregion

		#region Device Handling Functions

		private void PopulateNIListView()
		{
			// Populate all interface types from registry
			ReadSave.GetDevices(ref RniDevices, ref UltaDevices, ref Ip852Devices, ref PcltaDevices,
				ref U60Devices, false);
			// Reloads all five static lists, then adds list items kind by kind. Each kind builds
			// its own DevInterfaceInfo wrapper around the stored config.
			GetExistingRniDevices();
			GetExistingUsbDevices();
			GetExistingIp852Devices();
			GetExistingPccPcltaDevices();
			GetExistingU60Devices();

			// Select last interface
			var items = lonWorksInterfacesPane.interfacesList.Items;
			if (items.Count > 0)
			{
				// Reselects the interface saved at closing, looked up by item Name, and falls back
				// to the first item. An empty list selects nothing.
				SelectInterfaceName(Settings.Default.SelectedInterface, items[0]);
			}
		}

		private void GetExistingRniDevices()
		{
			foreach (var rniData in RniDevices)
			{
				// select is false so that no selection events fire for each added item while the
				// list is being filled.
				AddDevice(new RniDevInterfaceInfo(rniData), false);
			}
		}

		private void GetExistingUsbDevices()
		{
			foreach (var ulta in UltaDevices)
			{
				// A detached USB device is listed only while View > Show Detached Interfaces is
				// checked.
				if (menuShowDetached.Checked || ulta.IsAttached)
				{
					AddDevice(new UltaDevInterfaceInfo(Handle, ulta), false);
				}
			}
		}

		private void GetExistingIp852Devices()
		{
			// IP-852 configs stay in Ip852Devices but get no list item while App.IsLnsInstalled is
			// false.
			if (!App.IsLnsInstalled)
			{
				return;
			}

			foreach (var LWIP in Ip852Devices)
			{
				AddDevice(new Ip852DevInterfaceInfo(LWIP), false);
			}
		}

		private void GetExistingU60Devices()
		{
			foreach (var u60 in U60Devices)
			{
				if (menuShowDetached.Checked || u60.IsAttached)
				{
					AddDevice(new U60DevInterfaceInfo(Handle, u60), false);
				}
			}
		}

		// The permissions on the PCC/PCLTA registry keys may be corrupted, causing .NET registry
		// API calls for these keys to fail with a SecurityException.  Fix.
		public static void FixPccPcltaRegistry()
		{
			try
			{
				foreach (var keyName in PccPcltaKeyNames)
				{
					LdvLog.Trace(LdvLogType.Debug,
						"Checking for writable PCC/PCLTA registry key \"{0}\"...", keyName);

					try
					{
						// Opening for write is the probe. A null key means the key is absent
						// rather than broken, and only a SecurityException leads to the unlock
						// call.
						using (var testKey = Registry.LocalMachine.OpenSubKey(keyName, true))
						{
							if (testKey == null)
							{
								LdvLog.Trace(LdvLogType.Debug,
									"PCC/PCLTA registry key \"{0}\" does not exist (yet).", keyName);
							}
							else
							{
								LdvLog.Trace(LdvLogType.Debug, "PCC/PCLTA registry key \"{0}\" is already writable.",
									keyName);
							}
						}
					}
					catch (SecurityException)
					{
						LdvLog.Trace(LdvLogType.Info,
							"Detected bad PCC/PCLTA registry key \"{0}\".  Attempting repair...", keyName);

						// The name takes the MACHINE\ prefix used by the Windows security API for
						// HKEY_LOCAL_MACHINE paths. A nonzero return is a Windows error code, and
						// it is only logged.
						uint winError = LnsMts_UnlockObject(@"MACHINE\" + keyName, SE_OBJECT_TYPE.SE_REGISTRY_KEY);
						if (winError != 0)
						{
							LdvLog.Trace(LdvLogType.Error, "Failed to unlock PCC/PCLTA registry key \"{0}\" (Error: {1})",
								keyName, winError);
						}
						else
						{
							LdvLog.Trace(LdvLogType.Info, "Repaired bad PCC/PCLTA registry key \"{0}\".", keyName);
						}
					}
				}
			}
			catch (Exception x)
			{
				// Any other exception, such as a missing native library for the unlock call, stops
				// the check of the remaining keys. It is logged and not rethrown.
				LdvLog.Trace(LdvLogType.Error,
					"Unexpected exception occurred whilst attempting to check/fix PCC/PCLTA registry permissions: {0}",
					x.Message);
			}
		}

		/// <summary>
		/// Repairs registry permissions first, then initializes the native adapter. A nonzero
		/// return code or a missing native library both give false, and the caller then lists no
		/// PCC/PCLTA devices.
		/// </summary>
		private bool InitializePccPclta(ref PccPcltaDevices pccPcltaDevices)
		{
			FixPccPcltaRegistry();

			try
			{
				return PccPcltaAdapter.PccPclta_Initialize(Handle, ref pccPcltaDevices) == 0;
			}
			catch (DllNotFoundException)
			{
				return false;
			}
		}

		private bool SavePccPclta(int devSel)
		{
			var pccPcltaDevices = new PccPcltaDevices();

			//Set up and call PccPclta_Save and PccPclta_SetTxParams		
			var deviceCount = pccPcltaDevices.NumberOfDevice = WDMCfgDevices.Length;
			// The table holds one pointer-sized slot per device. With 3 devices in a 64-bit
			// process, that is 3 * 8 = 24 bytes for each of the two arrays.
			pccPcltaDevices.pDeviceInfos = Marshal.AllocHGlobal(deviceCount * Marshal.SizeOf(typeof(IntPtr)));
			pccPcltaDevices.pDeviceTxInfos = Marshal.AllocHGlobal(deviceCount * Marshal.SizeOf(typeof(IntPtr)));

			for (var i = 0; i < deviceCount; i++)
			{
				// Each device struct gets its own HGlobal block, stored in slot i. The release
				// loop below reads the same slots back to free those blocks.
				var devPtr = Marshal.AllocHGlobal(Marshal.SizeOf(WDMCfgDevices[i]));
				Marshal.StructureToPtr(WDMCfgDevices[i], devPtr, false);
				Marshal.WriteIntPtr(pccPcltaDevices.pDeviceInfos, i*IntPtr.Size, devPtr);

				// The transmit settings come from the managed MDevTxCfg entry at the same index,
				// so WDMCfgDevices and MDevTxCfg must have equal lengths.
				var txCfg = PccPcltaDevices.GetUnMgdTxCfgInfo(MDevTxCfg[i]);
				var devTxPtr = Marshal.AllocHGlobal(Marshal.SizeOf(txCfg));
				Marshal.StructureToPtr(txCfg, devTxPtr, false);
				Marshal.WriteIntPtr(pccPcltaDevices.pDeviceTxInfos, i*IntPtr.Size, devTxPtr);
			}

			// Save runs before SetTxParams. Both calls receive the whole device table, and devSel
			// picks the one device for the transmit parameters. The method returns true on every
			// path.
			PccPcltaAdapter.PccPclta_Save(Handle, ref pccPcltaDevices);
			PccPcltaAdapter.PccPclta_SetTxParams(Handle, devSel, ref pccPcltaDevices);

			//clear unmanaged resources (The garbage collector will not clear this up properly since struct is passed in by reference)
			for (var i = 0; i < deviceCount; i++)
			{
				//clear device infos
				var pDev = Marshal.ReadIntPtr(pccPcltaDevices.pDeviceInfos, i*IntPtr.Size);
				Marshal.FreeHGlobal(pDev);
				pDev = IntPtr.Zero;

				//clear txInfos					
				var pTx = Marshal.ReadIntPtr(pccPcltaDevices.pDeviceTxInfos, i*IntPtr.Size);

				//update property grid to reflect changes
				if (i == devSel)
				{
					var unmanagedTxCfg = new DevTxCfg();
					// PtrToStructure fills the existing class instance. Only devSel's entry is
					// copied back, and Assign updates the MDevTxCfg object already referenced by
					// the property grid instead of replacing it.
					Marshal.PtrToStructure(pTx, unmanagedTxCfg);
					MDevTxCfg[i].Assign(PccPcltaDevices.GetManagedTxCfgInfo(unmanagedTxCfg));
				}

				Marshal.FreeHGlobal(pTx);
				pTx = IntPtr.Zero;
			}

			//release list of devices back to system
			Marshal.FreeHGlobal(pccPcltaDevices.pDeviceInfos);
			pccPcltaDevices.pDeviceInfos = IntPtr.Zero;
			Marshal.FreeHGlobal(pccPcltaDevices.pDeviceTxInfos);
			pccPcltaDevices.pDeviceTxInfos = IntPtr.Zero;

			return true;
		}

		/// <summary>
		/// Reads the global data, initializes the native adapter, copies every device into
		/// WDMCfgDevices and MDevTxCfg, and lists only enabled devices. A disabled device keeps its
		/// array slot, so each DeviceIdx remains the native index.
		/// </summary>
		private void GetExistingPccPcltaDevices()
		{
			if (!ReadSave.ReadPccPcltaGlobalData(ref GlobalCfg))
			{
				return;
			}

			var pccPcltaDevices = new PccPcltaDevices();
			if (!InitializePccPclta(ref pccPcltaDevices))
			{
				return;
			}

			try
			{
				WDMCfgDevices = new PccPcltaDeviceInfo[pccPcltaDevices.NumberOfDevice];
				MDevTxCfg = new MDevTxCfg[pccPcltaDevices.NumberOfDevice];

				for (var i = 0; i < pccPcltaDevices.NumberOfDevice; i++)
				{
					ReadPccPclta(pccPcltaDevices, i);
					if (WDMCfgDevices[i].Enabled)
					{
						// The name counts from 1 plus NameIndex. Index 0 with NameIndex 0 gives
						// LON1, and index 2 with NameIndex 1 gives LON4.
						var name = string.Format("LON{0}", i + 1 + GlobalCfg.NameIndex);
						var pccPcltaInfo = new PccPcltaDevInterfaceInfo(Handle, i, name, WDMCfgDevices[i],
							MDevTxCfg[i]);
						// A result of zero or less counts as success and fills the tooltip
						// description with device type and version. SwitchMenu uses the same
						// convention.
						if (PccPcltaAdapter.PccPclta_OpenDevice(Handle, i) <= 0)
						{
							pccPcltaInfo.Description = string.Format("{0} {1} {2}",
								PccPcltaAdapter.PccPclta_GetDeviceType(Handle), RM.GetString("PCCPCLTA_Version"),
								PccPcltaAdapter.PccPclta_GetVersion(Handle));
						}
						AddDevice(pccPcltaInfo, false);
					}
				}
			}
			finally
			{
				// Releases the native device table even if building an entry throws, because the
				// managed arrays already hold their own copies.
				PccPcltaAdapter.PccPclta_FreeDevices(Handle, ref pccPcltaDevices);
			}
		}

		/// <summary>
		/// Replaces one device's cached config with the current native values. On a nonzero result
		/// the cached arrays are left as they were.
		/// </summary>
		private void UpdateExistingPccPcltaDevice(int dev)
		{
			var unmanagedDeviceCfg = new PDevLonCfg();
			var unmanagedTxCfg = new PDevTxCfg();

			var result = PccPcltaAdapter.PccPclta_GetDeviceConfig(Handle, dev, unmanagedDeviceCfg, unmanagedTxCfg);
			if (result != 0)
			{
				return;
			}

			WDMCfgDevices[dev] = new PccPcltaDeviceInfo(unmanagedDeviceCfg);
			var txCfg = new DevTxCfg(unmanagedTxCfg);
			MDevTxCfg[dev] = PccPcltaDevices.GetManagedTxCfgInfo(txCfg);
		}

		private void ReadPccPclta(PccPcltaDevices pccPcltaDevices, int dev)
		{
			// Copies slot dev of the native table into the managed arrays, converting the transmit
			// info to its managed form.
			WDMCfgDevices[dev] = pccPcltaDevices.GetDeviceInfo(dev);
			MDevTxCfg[dev] = PccPcltaDevices.GetManagedTxCfgInfo(pccPcltaDevices.GetDeviceTxInfo(dev));
		}

		private void DetachedUSBDevice(bool show)
		{
			using (new WaitCursor())
			{
				lonWorksInterfacesPane.interfacesList.BeginUpdate();
				try
				{
					// 
					// Gather new list from registry 
					//
					List<RniDataConfig> newRniDevices = null;
					List<Ip852DataConfig> newIp852Devices = null;
					List<PccPcltaDataConfig> newPcltaDevices = null;
					// Only UltaDevices and U60Devices are refreshed into the static fields. The
					// RNI, IP-852 and PCC/PCLTA results go into locals and are discarded, so those
					// list items stay as they are.
					ReadSave.GetDevices(ref newRniDevices, ref UltaDevices,
						ref newIp852Devices, ref newPcltaDevices, ref U60Devices, true);

					// Attached devices are already listed, so adding only the detached ones avoids
					// a second item for the same device.
					if (show)
					{
						//
						// Add all detach USB device to the LonWorksinterface
						//
						for (int i = 0; i < UltaDevices.Count; i++)
						{
							var data = UltaDevices[i];

							if (!data.IsAttached)
							{
								AddDevice(new UltaDevInterfaceInfo(Handle, data), false);
							}
						}

						for (int i = 0; i < U60Devices.Count; i++)
						{
							var data = U60Devices[i];

							if (!data.IsAttached)
							{
								AddDevice(new U60DevInterfaceInfo(Handle, data), false);
							}
						}
					}
					else
					{
						//
						// Remove all detach interface from the LonWorksinterface
						//
						var itemsL = lonWorksInterfacesPane.interfacesList.Items;
						// Walks from the end so that removing an item does not shift the items
						// still to visit.
						for (int n = itemsL.Count - 1; n >= 0; n--)
						{
							ListViewItem lv = itemsL[n];
							var ultaInfo = lv.Tag as UltaDevInterfaceInfo;

							if (ultaInfo != null)
							{
								if (!ultaInfo.DataConfig.IsAttached)
								{
									// Detaching stops OnPropertyChanged from searching for a
									// config whose item is gone; its First lookup would throw when
									// no item matches.
									ultaInfo.DataConfig.PropertyChanged -= OnPropertyChanged;
									itemsL.Remove(lv);
								}
							}
							else
							{
								// U60
								var u60info = lv.Tag as U60DevInterfaceInfo;
								if (u60info != null && !u60info.DataConfig.IsAttached)
								{
									u60info.DataConfig.PropertyChanged -= OnPropertyChanged;
									itemsL.Remove(lv);
								}
							}
						}
					}
				}
				finally
				{
					lonWorksInterfacesPane.interfacesList.EndUpdate();
				}
			}
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region LonWorksinterfaces.cs& LonWorksInterface.Designer.cs

		/// <summary>
		/// Designer-style setup. Each top-level menu's Select event goes to Menu_Select, so opening
		/// any menu first saves pending edits. menuTestStop, menuCommQuit and the Stop and Quit
		/// buttons start hidden, and EnableTestMode and EnableCommMode swap them in.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof (LonWorksInterfaces));
			this.mainMenu = new MainMenu(this.components);
			this.menuFile = new MenuItem();
			this.menuAdd = new MenuItem();
			this.menuAddWizard = new MenuItem();
			this.menuItem5 = new MenuItem();
			this.menuAddRni = new MenuItem();
			this.menuAddLonScanner = new MenuItem();
			this.menuAddIp852 = new MenuItem();
			this.menuRemove = new MenuItem();
			this.menuSeparator = new MenuItem();
			this.menuExit = new MenuItem();
			this.menuView = new MenuItem();
			this.menuShowDetached = new MenuItem();
			this.menuShowDiagnosticWindow = new MenuItem();
			this.menuItem4 = new MenuItem();
			this.menuSortList = new MenuItem();
			this.menuSortByName = new MenuItem();
			this.menuSortByType = new MenuItem();
			this.menuRefresh = new MenuItem();
			this.menuDiagnostic = new MenuItem();
			this.menuWink = new MenuItem();
			this.menuTest = new MenuItem();
			this.menuTestStop = new MenuItem();
			this.menuComm = new MenuItem();
			this.menuCommQuit = new MenuItem();
			this.menuService = new MenuItem();
			this.menuReset = new MenuItem();
			this.menuRestart = new MenuItem();
			this.menuSettings = new MenuItem();
			this.menuSntpClient = new MenuItem();
			this.menuItem3 = new MenuItem();
			this.menuXDriverProfile = new MenuItem();
			this.menuItem2 = new MenuItem();
			this.menuCustomize = new MenuItem();
			this.menuHelp = new MenuItem();
			this.menuHelpTopics = new MenuItem();
			this.menuItem10 = new MenuItem();
			this.menuAbout = new MenuItem();
			this.toolTip = new ToolTip(this.components);
			this.toolBar = new ToolBar();
			this.addToolBarButton = new ToolBarButton();
			this.addContextMenu = new ContextMenu();
			this.separator1 = new ToolBarButton();
			this.winkToolBarButton = new ToolBarButton();
			this.testToolBarButton = new ToolBarButton();
			this.stopToolBarButton = new ToolBarButton();
			this.commToolBarButton = new ToolBarButton();
			this.quitToolBarButton = new ToolBarButton();
			this.serviceToolBarButton = new ToolBarButton();
			this.resetToolBarButton = new ToolBarButton();
			this.separator2 = new ToolBarButton();
			this.removeToolBarButton = new ToolBarButton();
			this.toolBarImageList = new ImageList(this.components);
			this.helpProvider = new HelpProvider();
			this.splitContainer = new SplitContainer();
			this.lonWorksInterfacesPane = new LonWorksInterfacesPane();
			this.diagnosticPane = new MonitorControlResultPane();
			this.statusStrip = new StatusStrip();
			this.statusToolStripStatusLabel = new ToolStripStatusLabel();
			this.toolStripProgressBar = new ToolStripProgressBar();
			this.otherToolStripStatusLabel = new ToolStripStatusLabel();
			this.openLdvVersionToolStripStatusLabel = new ToolStripStatusLabel();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new[]
			{
				this.menuFile,
				this.menuView,
				this.menuDiagnostic,
				this.menuSettings,
				this.menuHelp
			});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new[]
			{
				this.menuAdd,
				this.menuRemove,
				this.menuSeparator,
				this.menuExit
			});
			this.menuFile.Text = "Inter&face";
			this.menuFile.Select += this.Menu_Select;
			// 
			// menuAdd
			// 
			this.menuAdd.Index = 0;
			this.menuAdd.MenuItems.AddRange(new[]
			{
				this.menuAddWizard,
				this.menuItem5,
				this.menuAddRni,
				this.menuAddLonScanner,
				this.menuAddIp852
			});
			this.menuAdd.Text = "&Add";
			// 
			// menuAddWizard
			// 
			this.menuAddWizard.Index = 0;
			this.menuAddWizard.Text = "&New Interface Wizard...";
			this.menuAddWizard.Click += this.AddWizard_Click;
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			// 
			// menuAddRni
			// 
			this.menuAddRni.Index = 2;
			this.menuAddRni.Shortcut = Shortcut.CtrlR;
			this.menuAddRni.Text = "&RNI Interface...";
			this.menuAddRni.Click += this.AddRni_Click;
			// 
			// menuAddLonScanner
			// 
			this.menuAddLonScanner.Index = 3;
			this.menuAddLonScanner.Shortcut = Shortcut.CtrlL;
			this.menuAddLonScanner.Text = "&LonScanner Interface...";
			this.menuAddLonScanner.Click += this.AddLonScanner_Click;
			// 
			// menuAddIp852
			// 
			this.menuAddIp852.Index = 4;
			this.menuAddIp852.Shortcut = Shortcut.CtrlI;
			this.menuAddIp852.Text = "&IP-852 Interface...";
			this.menuAddIp852.Click += this.AddIp852_Click;
			// 
			// menuRemove
			// 
			this.menuRemove.Index = 1;
			this.menuRemove.Text = LonWorksInterfaces.strRemove;
			this.menuRemove.Click += this.Remove_Click;
			// 
			// menuSeparator
			// 
			this.menuSeparator.Index = 2;
			this.menuSeparator.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 3;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += this.Exit_Click;
			// 
			// menuView
			// 
			this.menuView.Index = 1;
			this.menuView.MenuItems.AddRange(new MenuItem[]
			{
				this.menuShowDetached,
				this.menuShowDiagnosticWindow,
				this.menuItem4,
				this.menuSortList,
				this.menuRefresh
			});
			this.menuView.Text = "&View";
			this.menuView.Select += this.Menu_Select;
			// 
			// menuShowDetached
			// 
			this.menuShowDetached.Index = 0;
			this.menuShowDetached.Text = "&Show Detached Interfaces";
			this.menuShowDetached.Click += this.ShowDetached_Click;
			// 
			// menuShowDiagnosticWindow
			// 
			this.menuShowDiagnosticWindow.Index = 1;
			this.menuShowDiagnosticWindow.Text = "Show &Diagnostic Pane";
			this.menuShowDiagnosticWindow.Click += this.ShowDiagnosticWindow_Click;
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// menuSortList
			// 
			this.menuSortList.Index = 3;
			this.menuSortList.MenuItems.AddRange(new[]
			{
				this.menuSortByName,
				this.menuSortByType
			});
			this.menuSortList.Text = "&Arrange Interfaces by";
			// 
			// menuSortByName
			// 
			this.menuSortByName.Index = 0;
			this.menuSortByName.RadioCheck = true;
			this.menuSortByName.Text = LonWorksInterfaces.strSortByName;
			this.menuSortByName.Click += this.SortByName_Click;
			// 
			// menuSortByType
			// 
			this.menuSortByType.Checked = true;
			this.menuSortByType.Index = 1;
			this.menuSortByType.RadioCheck = true;
			this.menuSortByType.Text = LonWorksInterfaces.strSortByType;
			this.menuSortByType.Click += this.SortByType_Click;
			// 
			// menuRefresh
			// 
			this.menuRefresh.Index = 4;
			this.menuRefresh.Shortcut = Shortcut.F5;
			this.menuRefresh.Text = "&Refresh";
			this.menuRefresh.Click += this.Refresh_Click;
			// 
			// menuDiagnostic
			// 
			this.menuDiagnostic.Index = 2;
			this.menuDiagnostic.MenuItems.AddRange(new[]
			{
				this.menuWink,
				this.menuTest,
				this.menuTestStop,
				this.menuComm,
				this.menuCommQuit,
				this.menuService,
				this.menuReset,
				this.menuRestart
			});
			this.menuDiagnostic.Text = "&Diagnostics";
			this.menuDiagnostic.Select += this.Menu_Select;
			// 
			// menuWink
			// 
			this.menuWink.Index = 0;
			this.menuWink.Shortcut = Shortcut.CtrlW;
			this.menuWink.Text = LonWorksInterfaces.strWink;
			this.menuWink.Click += this.Wink_Click;
			// 
			// menuTest
			// 
			this.menuTest.Index = 1;
			this.menuTest.Shortcut = Shortcut.CtrlT;
			this.menuTest.Text = LonWorksInterfaces.strTest;
			this.menuTest.Click += this.Test_Click;
			// 
			// menuTestStop
			// 
			this.menuTestStop.Index = 2;
			this.menuTestStop.Shortcut = Shortcut.CtrlShiftT;
			this.menuTestStop.Text = LonWorksInterfaces.strStop;
			this.menuTestStop.Visible = false;
			this.menuTestStop.Click += this.TestStop_Click;
			// 
			// menuComm
			// 
			this.menuComm.Index = 3;
			this.menuComm.Shortcut = Shortcut.CtrlC;
			this.menuComm.Text = LonWorksInterfaces.strComm;
			this.menuComm.Click += this.Comm_Click;
			// 
			// menuCommQuit
			// 
			this.menuCommQuit.Index = 4;
			this.menuCommQuit.Text = "&Quit";
			this.menuCommQuit.Visible = false;
			this.menuCommQuit.Click += this.CommQuit_Click;
			// 
			// menuService
			// 
			this.menuService.Index = 5;
			this.menuService.Shortcut = Shortcut.CtrlS;
			this.menuService.Text = LonWorksInterfaces.strService;
			this.menuService.Click += this.ServicePin_Click;
			// 
			// menuReset
			// 
			this.menuReset.Index = 6;
			this.menuReset.Text = "&Reset";
			this.menuReset.Click += this.Reset_Click;
			// 
			// menuRestart
			// 
			this.menuRestart.Index = 7;
			this.menuRestart.Text = "R&estart";
			this.menuRestart.Click += this.Restart_Click;
			// 
			// menuSettings
			// 
			this.menuSettings.Index = 3;
			this.menuSettings.MenuItems.AddRange(new[]
			{
				this.menuSntpClient,
				this.menuItem3,
				this.menuXDriverProfile,
				this.menuItem2,
				this.menuCustomize
			});
			this.menuSettings.Text = "&Settings";
			this.menuSettings.Select += this.Menu_Select;
			// 
			// menuSntpClient
			// 
			this.menuSntpClient.Index = 0;
			this.menuSntpClient.Text = "SNT&P Client...";
			this.menuSntpClient.Click += this.SntpClient_Click;
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// menuXDriverProfile
			// 
			this.menuXDriverProfile.Index = 2;
			this.menuXDriverProfile.Shortcut = Shortcut.CtrlP;
			this.menuXDriverProfile.Text = "&Edit Profile...";
			this.menuXDriverProfile.Click += this.XDriverProfile_Click;
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.Text = "-";
			// 
			// menuCustomize
			// 
			this.menuCustomize.Index = 4;
			this.menuCustomize.Shortcut = Shortcut.CtrlO;
			this.menuCustomize.Text = "&Options...";
			this.menuCustomize.Click += this.Customize_Click;
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 4;
			this.menuHelp.MenuItems.AddRange(new[]
			{
				this.menuHelpTopics,
				this.menuItem10,
				this.menuAbout
			});
			this.menuHelp.Text = "&Help";
			this.menuHelp.Select += this.Menu_Select;
			// 
			// menuHelpTopics
			// 
			this.menuHelpTopics.Index = 0;
			this.menuHelpTopics.Shortcut = Shortcut.F1;
			this.menuHelpTopics.Text = "Help &Topics";
			this.menuHelpTopics.Click += this.HelpTopics_Click;
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 1;
			this.menuItem10.Text = "-";
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 2;
			this.menuAbout.Text = "&About LonWorks Interfaces...";
			this.menuAbout.Click += this.About_Click;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = ToolBarAppearance.Flat;
			this.toolBar.BackColor = Color.PowderBlue;
			this.toolBar.BorderStyle = BorderStyle.FixedSingle;
			this.toolBar.Buttons.AddRange(new[]
			{
				this.addToolBarButton,
				this.separator1,
				this.winkToolBarButton,
				this.testToolBarButton,
				this.stopToolBarButton,
				this.commToolBarButton,
				this.quitToolBarButton,
				this.serviceToolBarButton,
				this.resetToolBarButton,
				this.separator2,
				this.removeToolBarButton
			});
			this.toolBar.ButtonSize = new Size(60, 40);
			this.toolBar.DropDownArrows = true;
			this.toolBar.Font = new Font("Microsoft Sans Serif", 6.75F);
			this.toolBar.ImageList = this.toolBarImageList;
			this.toolBar.ImeMode = ImeMode.NoControl;
			this.toolBar.Location = new Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new Size(624, 50);
			this.toolBar.TabIndex = 0;
			this.toolBar.TabStop = true;
			this.toolBar.ButtonClick += this.toolBar_ButtonClick;
			// 
			// addToolBarButton
			// 
			this.addToolBarButton.DropDownMenu = this.addContextMenu;
			this.addToolBarButton.ImageIndex = (int) AppImage.NiAddInterface;
			this.addToolBarButton.Name = "addToolBarButton";
			this.addToolBarButton.Style = ToolBarButtonStyle.DropDownButton;
			this.addToolBarButton.Text = "Add ";
			this.addToolBarButton.ToolTipText = "Create a network interface definition.";
			// 
			// separator1
			// 
			this.separator1.Name = "separator1";
			this.separator1.Style = ToolBarButtonStyle.Separator;
			// 
			// winkToolBarButton
			// 
			this.winkToolBarButton.ImageIndex = (int) AppImage.Wink;
			this.winkToolBarButton.Name = "winkToolBarButton";
			this.winkToolBarButton.Text = "Wink";
			this.winkToolBarButton.ToolTipText = "Send a Wink command to identify the selected USB interface.";
			// 
			// testToolBarButton
			// 
			this.testToolBarButton.ImageIndex = (int) AppImage.Test;
			this.testToolBarButton.Name = "testToolBarButton";
			this.testToolBarButton.Text = "Test";
			this.testToolBarButton.ToolTipText = "Test the selected network interface.";
			// 
			// stopToolBarButton
			// 
			this.stopToolBarButton.ImageIndex = (int) AppImage.TestStop;
			this.stopToolBarButton.Name = "stopToolBarButton";
			this.stopToolBarButton.Text = "Stop Test";
			this.stopToolBarButton.ToolTipText = "Stop the network interface test.";
			this.stopToolBarButton.Visible = false;
			// 
			// commToolBarButton
			// 
			this.commToolBarButton.ImageIndex = (int) AppImage.Comm;
			this.commToolBarButton.Name = "commToolBarButton";
			this.commToolBarButton.Text = "Comm";
			this.commToolBarButton.ToolTipText =
				"Configure the selected network interface so that it can receive a service pin message from another node on the network.";
			// 
			// quitToolBarButton
			// 
			this.quitToolBarButton.ImageIndex = (int) AppImage.CommQuit;
			this.quitToolBarButton.Name = "quitToolBarButton";
			this.quitToolBarButton.Text = "Quit";
			this.quitToolBarButton.ToolTipText =
				"Quit waiting for a service pin message from another node on the network.";
			this.quitToolBarButton.Visible = false;
			// 
			// serviceToolBarButton
			// 
			this.serviceToolBarButton.ImageIndex = (int) AppImage.Service;
			this.serviceToolBarButton.Name = "serviceToolBarButton";
			this.serviceToolBarButton.Text = "Service";
			this.serviceToolBarButton.ToolTipText = "Send a service pin message to the network.";
			// 
			// resetToolBarButton
			// 
			this.resetToolBarButton.ImageIndex = (int) AppImage.Reset;
			this.resetToolBarButton.Name = "resetToolBarButton";
			this.resetToolBarButton.Text = "Reset";
			this.resetToolBarButton.ToolTipText = "Reset the selected network interface.";
			// 
			// separator2
			// 
			this.separator2.Name = "separator2";
			this.separator2.Style = ToolBarButtonStyle.Separator;
			// 
			// removeToolBarButton
			// 
			this.removeToolBarButton.ImageIndex = (int) AppImage.Remove;
			this.removeToolBarButton.Name = "removeToolBarButton";
			this.removeToolBarButton.Text = "Remove";
			this.removeToolBarButton.ToolTipText = "Remove the selected network interface definition. ";
			// 
			// toolBarImageList
			// 
			this.toolBarImageList.ImageStream =
				((ImageListStreamer) (resources.GetObject("toolBarImageList.ImageStream")));
			this.toolBarImageList.TransparentColor = Color.Transparent;
			this.toolBarImageList.Images.SetKeyName(0, "");
			this.toolBarImageList.Images.SetKeyName(1, "");
			this.toolBarImageList.Images.SetKeyName(2, "");
			this.toolBarImageList.Images.SetKeyName(3, "");
			this.toolBarImageList.Images.SetKeyName(4, "");
			this.toolBarImageList.Images.SetKeyName(5, "");
			this.toolBarImageList.Images.SetKeyName(6, "");
			this.toolBarImageList.Images.SetKeyName(7, "");
			this.toolBarImageList.Images.SetKeyName(8, "");
			this.toolBarImageList.Images.SetKeyName(9, "");
			this.toolBarImageList.Images.SetKeyName(10, "");
			this.toolBarImageList.Images.SetKeyName(11, "");
			this.toolBarImageList.Images.SetKeyName(12, "");
			this.toolBarImageList.Images.SetKeyName(13, "");
			this.toolBarImageList.Images.SetKeyName(14, "");
			this.toolBarImageList.Images.SetKeyName(15, "");
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = DockStyle.Fill;
			this.splitContainer.FixedPanel = FixedPanel.Panel2;
			this.splitContainer.Location = new Point(0, 50);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.lonWorksInterfacesPane);
			this.splitContainer.Panel1MinSize = 100;
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.diagnosticPane);
			this.splitContainer.Panel2MinSize = 50;
			this.splitContainer.Size = new Size(624, 365);
			this.splitContainer.SplitterDistance = 290;
			this.splitContainer.TabIndex = 1;
			this.splitContainer.TabStop = false;
			// 
			// lonWorksInterfacesPane
			// 
			this.lonWorksInterfacesPane.BackColor = Color.LightBlue;
			this.lonWorksInterfacesPane.BackgroundImage =
				((Image) (resources.GetObject("lonWorksInterfacesPane.BackgroundImage")));
			this.lonWorksInterfacesPane.Dock = DockStyle.Fill;
			this.lonWorksInterfacesPane.Location = new Point(0, 0);
			this.lonWorksInterfacesPane.MinimumSize = new Size(0, 200);
			this.lonWorksInterfacesPane.Name = "lonWorksInterfacesPane";
			this.lonWorksInterfacesPane.Size = new Size(624, 290);
			this.lonWorksInterfacesPane.TabIndex = 0;
			// 
			// diagnosticPane
			// 
			this.diagnosticPane.Dock = DockStyle.Fill;
			this.diagnosticPane.Location = new Point(0, 0);
			this.diagnosticPane.Name = "diagnosticPane";
			this.diagnosticPane.Size = new Size(624, 71);
			this.diagnosticPane.TabIndex = 0;
			// 
			// statusStrip
			// 
			this.statusStrip.BackColor = SystemColors.Control;
			this.statusStrip.Font = new Font("Segoe UI", 8F);
			this.statusStrip.Items.AddRange(new ToolStripItem[]
			{
				this.statusToolStripStatusLabel,
				this.toolStripProgressBar,
				this.otherToolStripStatusLabel,
				this.openLdvVersionToolStripStatusLabel
			});
			this.statusStrip.Location = new Point(0, 415);
			this.statusStrip.MinimumSize = new Size(0, 27);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.ShowItemToolTips = true;
			this.statusStrip.Size = new Size(624, 27);
			this.statusStrip.TabIndex = 2;
			this.statusStrip.Text = "statusStrip1";
			// 
			// statusToolStripStatusLabel
			// 
			this.statusToolStripStatusLabel.Name = "statusToolStripStatusLabel";
			this.statusToolStripStatusLabel.Size = new Size(505, 22);
			this.statusToolStripStatusLabel.Spring = true;
			this.statusToolStripStatusLabel.Text = "Status";
			this.statusToolStripStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// toolStripProgressBar
			// 
			this.toolStripProgressBar.Name = "toolStripProgressBar";
			this.toolStripProgressBar.Size = new Size(250, 21);
			this.toolStripProgressBar.Value = 25;
			this.toolStripProgressBar.Visible = false;
			//
			// otherToolStripStatusLabel
			//
			this.otherToolStripStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.Right;
			this.otherToolStripStatusLabel.Image =
				((Image) (resources.GetObject("otherToolStripStatusLabel.Image")));
			this.otherToolStripStatusLabel.Name = "otherToolStripStatusLabel";
			this.otherToolStripStatusLabel.Padding = new Padding(3, 0, 5, 0);
			this.otherToolStripStatusLabel.Size = new Size(28, 22);
			this.otherToolStripStatusLabel.ToolTipText = "Tooltip";
			this.otherToolStripStatusLabel.Visible = false;
			// 
			// openLdvVersionToolStripStatusLabel
			// 
			this.openLdvVersionToolStripStatusLabel.Name = "openLdvVersionToolStripStatusLabel";
			this.openLdvVersionToolStripStatusLabel.Padding = new Padding(3, 0, 3, 0);
			this.openLdvVersionToolStripStatusLabel.Size = new Size(104, 22);
			this.openLdvVersionToolStripStatusLabel.Text = "OpenLDV Version";
			// 
			// LonWorksInterfaces
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.BackColor = Color.FromArgb(162, 194, 238);
			this.ClientSize = new Size(624, 442);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.statusStrip);
			this.Font = new Font("Arial", 8.25F);
			this.HelpButton = true;
			this.helpProvider.SetHelpKeyword(this, "Using_the_LonWorks_Interfaces_Application.htm");
			this.helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
			this.helpProvider.SetHelpString(this, "");
			this.Icon = ((Icon) (resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.MinimumSize = new Size(640, 480);
			this.Name = "LonWorksInterfaces";
			this.helpProvider.SetShowHelp(this, true);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "LonWorks Interfaces";
			this.HelpButtonClicked += this.LonWorksInterfaces_HelpButtonClicked;
			this.Closing += this.LonWorksInterfaces_Closing;
			this.HelpRequested += this.LonWorksInterfaces_HelpRequested;
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region LonWorksInterfaces.cs

		#region Menu and toolbar handling functions

		#region Get the current selected interface to update UI

		/// <summary>
		/// Update UI with menus/toolbar buttons enabled/disabled based on selected interface's features.  
		/// This uses the device of the currently selected list item.
		/// </summary>
		///
		private void UpdateUi()
		{
			// With no selection GetCurSelectedObject gives null, which the overload treats as a
			// device with no features, disabling every feature-driven command.
			UpdateUi(GetCurSelectedObject() as DevInterfaceInfo);
		}

		/// <summary>
		/// Update UI with menus/toolbar buttons enabled/disabled based on selected interface's features.
		/// </summary>
		/// <param name="selectedDevice">the selected device</param>
		private void UpdateUi(DevInterfaceInfo selectedDevice)
		{
			// With no device, featureFlags is 0 and every check below is false. A device with only
			// the Wink and Test flags enables just those two, and Comm, Service, Reset, Restart
			// and Remove are disabled.
			var featureFlags = selectedDevice != null ? selectedDevice.Features : 0;

			// Update buttons/menu features based on selected device
			this.menuWink.Enabled = this.winkToolBarButton.Enabled = (featureFlags & LdvFeatureFlags.Wink) != 0;
			this.menuTest.Enabled = this.testToolBarButton.Enabled = (featureFlags & LdvFeatureFlags.Test) != 0;
			this.menuComm.Enabled = this.commToolBarButton.Enabled = (featureFlags & LdvFeatureFlags.Comm) != 0;
			this.menuService.Enabled = this.serviceToolBarButton.Enabled =
				(featureFlags & LdvFeatureFlags.ServicePin) != 0;
			this.menuReset.Enabled = this.resetToolBarButton.Enabled = (featureFlags & LdvFeatureFlags.Reset) != 0;
			// Restart has no toolbar button, so only the menu item follows this flag.
			this.menuRestart.Enabled = (featureFlags & LdvFeatureFlags.Restart) != 0;
			this.menuRemove.Enabled = this.removeToolBarButton.Enabled = (featureFlags & LdvFeatureFlags.Remove) != 0;

			// Also sync the cloned menu items of interfacesList.ContextMenu, found by their menu text.
			var winkMenuItem = FindMenuItemByText(this.lonWorksInterfacesPane.interfacesList.ContextMenu, LonWorksInterfaces.strWink);
			// The context menu attached by SwitchMenu holds clones that do not follow the main
			// items, so each clone is found by text and set separately. A null result means that
			// menu has no such entry.
			if (winkMenuItem != null)
			{
				winkMenuItem.Enabled = (featureFlags & LdvFeatureFlags.Wink) != 0;
			}

			var testMenuItem = FindMenuItemByText(this.lonWorksInterfacesPane.interfacesList.ContextMenu, LonWorksInterfaces.strTest);
			if (testMenuItem != null)
			{
				testMenuItem.Enabled = (featureFlags & LdvFeatureFlags.Test) != 0;
			}

			var commMenuItem = FindMenuItemByText(this.lonWorksInterfacesPane.interfacesList.ContextMenu, LonWorksInterfaces.strComm);
			if (commMenuItem != null)
			{
				commMenuItem.Enabled = (featureFlags & LdvFeatureFlags.Comm) != 0;
			}

			var serviceMenuItem = FindMenuItemByText(this.lonWorksInterfacesPane.interfacesList.ContextMenu, LonWorksInterfaces.strService);
			if (serviceMenuItem != null)
			{
				serviceMenuItem.Enabled = (featureFlags & LdvFeatureFlags.ServicePin) != 0;
			}

			var removeMenuItem = FindMenuItemByText(this.lonWorksInterfacesPane.interfacesList.ContextMenu, LonWorksInterfaces.strRemove);
			if (removeMenuItem != null)
			{
				removeMenuItem.Enabled = (featureFlags & LdvFeatureFlags.Remove) != 0;
			}

			//Hide all error menu because mode is switched
			this.menuCommQuit.Visible = this.quitToolBarButton.Visible = false;
			this.menuSeparator.Visible = true;
			// Edit Profile applies only to RNI definitions, whose RniData names an xDriver
			// profile.
			this.menuXDriverProfile.Enabled = selectedDevice is RniDevInterfaceInfo;
		}

		#endregion

		#region Set menu switch

		//********************************************************
		//Set menu switch
		//*******************************************************/
		private void SwitchMenu(DevInterfaceInfo selectedDevice)
		{
			if (selectedDevice is RniDevInterfaceInfo)
			{
				this.lonWorksInterfacesPane.interfacesList.ContextMenu = this.cmRniAction;
			}
			else if (selectedDevice is Ip852DevInterfaceInfo)
			{
				this.lonWorksInterfacesPane.interfacesList.ContextMenu = this.cmIp852Action;
			}
			else if (selectedDevice is UltaDevInterfaceInfo || selectedDevice is U60DevInterfaceInfo)
			{
				// USB kinds choose among three menus: the detached menu, the in-use menu for an
				// attached but unavailable device, or the full action menu.
				if (!selectedDevice.DataConfig.IsAttached)
				{
					this.lonWorksInterfacesPane.interfacesList.ContextMenu = this.cmUSBDetachedAction;
				}
				else if (!selectedDevice.DataConfig.IsAvailable)
				{
					this.lonWorksInterfacesPane.interfacesList.ContextMenu = this.cmInUseAction;
				}
				else
				{
					this.lonWorksInterfacesPane.interfacesList.ContextMenu = this.cmUSBAction;
				}
			}
			else if (selectedDevice is PccPcltaDevInterfaceInfo)
			{
				this.lonWorksInterfacesPane.interfacesList.ContextMenu = selectedDevice.DataConfig.IsAvailable
					? this.cmPccPcltaAction
					: this.cmInUseAction;

				var devIdx = ((PccPcltaDevInterfaceInfo) selectedDevice).DeviceIdx;
				// Opens the device for diagnostics; interfacesList_SelectedIndexChanged closes it
				// on the next selection change. A positive return marks the device as unusable for
				// diagnostics and leaves its description unchanged.
				var error = PccPcltaAdapter.PccPclta_OpenDevice(Handle, devIdx);
				if (error > 0)
				{
					this.validPCCDiag = false;
				}
				else
				{
					selectedDevice.Description = PccPcltaAdapter.PccPclta_GetDeviceType(Handle) + " "
					                             + RM.GetString("PCCPCLTA_Version") + " "
					                             + PccPcltaAdapter.PccPclta_GetVersion(Handle);
					this.validPCCDiag = true;
				}
			}
			else //Other device
			{
				this.lonWorksInterfacesPane.interfacesList.ContextMenu = cmUnknownAction;
			}

			// Runs after the context menu is assigned, because UpdateUi syncs the clones of
			// whichever menu is now attached.
			this.UpdateUi(selectedDevice);

			// Lets queued window messages, such as repaints of the menus and toolbar, run before
			// the caller continues.
			Application.DoEvents();
		}

		#endregion

		#region Save current data

		/// <summary>
		/// A null item means the current selection. interfacesList_ItemSelectionChanged passes the
		/// item being deselected, so that item's edits are saved rather than those of the new
		/// selection.
		/// </summary>
		private void SaveData(ListViewItem item)
		{
			DevInterfaceInfo cur;
			if (item == null)
			{
				cur = (DevInterfaceInfo) GetCurSelectedObject();
			}
			else
			{
				cur = (DevInterfaceInfo) item.Tag;
			}

			if (cur == null)
			{
				return;
			}

			if (cur.IsDirty)
			{
				// A PCC/PCLTA device is saved through SavePccPclta, which writes the whole device
				// table, and its dirty flag is cleared here. Other kinds use their own Save.
				if (cur is PccPcltaDevInterfaceInfo)
				{
					SavePccPclta(((PccPcltaDevInterfaceInfo) cur).DeviceIdx);
					cur.IsDirty = false;
				}
				else
				{
					cur.Save();
				}
			}
		}

		#endregion

		#endregion

		#region Event Handler

		/// <summary>
		/// Finds the item whose Tag owns the config that raised the event. It checks the selected
		/// item first and otherwise scans all items with First, which throws when no item matches;
		/// for that reason every removal path detaches this handler first.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// DataConfig property changed -> update name and description
			var devDataConfig = sender as DevInterfaceDataConfig;
			// If the device dataconfig is from the currently selected interface then use it 
			// instead of traversing the whole tag list.
			var existingItem = lonWorksInterfacesPane.interfacesList.SelectedItems.Count > 0
								&& (lonWorksInterfacesPane.interfacesList.SelectedItems[0].Tag as DevInterfaceInfo).DataConfig == devDataConfig
					? lonWorksInterfacesPane.interfacesList.SelectedItems[0]
					: lonWorksInterfacesPane.interfacesList.Items.Cast<ListViewItem>().First(item => (item.Tag as DevInterfaceInfo).DataConfig == devDataConfig);
				
			if (e.PropertyName == "Name")
			{
				// Updates both Name, the key used by SelectInterfaceName, and the shown Text. Sort
				// then moves the item to its new position.
				existingItem.Name = existingItem.Text = devDataConfig.Name;
				lonWorksInterfacesPane.interfacesList.Sort();
				lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
			}
			else if (e.PropertyName == "Description")
			{
				existingItem.ToolTipText = devDataConfig.Description;
			}
			else if (e.PropertyName == "AuthKey" || e.PropertyName == "SecretPhrase")
			{
				// Refresh authentication fields
				lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
			}
		}

		// Property grid data changed for USB interface
		public void OnUltaDataChange(object sender, PropertyChangedEventArgs e)
		{
			// Every edit is saved at once through SaveData(null), which writes only when the
			// selected device is dirty. The grid and the attached/in-use status text are then
			// refreshed.
			var pros = sender as UltaProperties;
			if (pros == null)
			{
				return;
			}

			var DevInfo = pros.UltaDevInfo;
			if (DevInfo == null)
			{
				return;
			}

			SaveData(null);

			lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
			UpdateStatusBar(DevInfo); // update status bar (Attached/Detached/InUse/Ready)
		}

		public void OnPccPcltaDataChange(object sender, PropertyChangedEventArgs e)
		{
			var pprop = sender as PccPcltaProperties;
			if (pprop == null)
			{
				return;
			}

			var cur = pprop.PccPcltaDevInfo;
			if (cur == null)
			{
				return;
			}

			// Only these three properties are saved immediately. Other edits stay dirty until
			// SaveData runs on deselection, when a menu opens or before a toolbar command.
			if (e.PropertyName == "NiApplication" || e.PropertyName == "AutomaticFlushCancel"
			    || e.PropertyName == "Transceiver")
			{
				SavePccPclta(cur.DeviceIdx);
				cur.IsDirty = false;
			}

			lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
			// The properties object is bound only while its item is selected, so the first
			// selected item is taken to be the edited device, and its text is resynced if the name
			// changed.
			var item = lonWorksInterfacesPane.interfacesList.SelectedItems[0];
			var info = (PccPcltaDevInterfaceInfo) item.Tag;
			if (item.Text != info.PccPcltaData.Name)
			{
				item.Name = item.Text = info.PccPcltaData.Name;
			}

			// Changing NI Application mode (eg. User setting -> LNS) requires updating the context menu.
			if (e.PropertyName == "NiApplication")
			{
				UpdateUi(info);
				// The warning shows only for a device in VNI/MIP mode while App.IsLnsInstalled is
				// false. A null value hides the warning icon.
				DisplayStatusBarWarning(cur.IsVniMip && !App.IsLnsInstalled
					? RM.GetString("PCCPCLTA_VniMipWarning")
					: null);
			}
		}

		// Property grid data changed for U60 interface
		public void OnU60DataChange(object sender, PropertyChangedEventArgs e)
		{
			// Same flow as OnUltaDataChange, for U60 properties.
			var pros = sender as U60Properties;
			if (pros == null)
			{
				return;
			}

			var DevInfo = pros.U60DevInfo;
			if (DevInfo == null)
			{
				return;
			}

			SaveData(null);

			lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
			UpdateStatusBar(DevInfo); // update status bar (Attached/Detached/InUse/Ready)
		}

		#endregion

		#region Status bar/ListView item

		/// <summary>
		/// Sets the status bar string with the given string.  
		/// </summary>
		/// <param name="s"></param>
		private void UpdateStatusBar(string s)
		{
			this.statusToolStripStatusLabel.Text = s;
		}

		/// <summary>
		/// Sets the status bar string according to the given device info.  
		/// </summary>
		/// <param name="devInfo"></param>
		private void UpdateStatusBar(DevInterfaceInfo devInfo)
		{
			if (devInfo == null)
			{
				// Reset status bar
				ResetStatusBar();
				return;
			}

			// Detached takes precedence over in use, which takes precedence over ready. For
			// example, an attached device that is unavailable shows RM_InUse.
			UpdateStatusBar(RM.GetString(!devInfo.DataConfig.IsAttached
				? "RM_Detached"
				: !devInfo.DataConfig.IsAvailable
					? "RM_InUse"
					: "RM_Ready"));
		}

		/// <summary>
		/// Resets the status bar string.  
		/// </summary>
		private void ResetStatusBar()
		{
			UpdateStatusBar("");
		}

		/// <summary>
		/// Returns the ListViewItem that is currently selected by the user.
		/// </summary>
		private ListViewItem GetCurSelectedLVItem()
		{
			var slvc = this.lonWorksInterfacesPane.interfacesList.SelectedItems;
			return slvc.Count == 0 ? null : slvc[0];
		}

		/// <summary>
		/// Returns the object (actually a DevInterfaceInfo object) stored in the Tag member of the ListViewItem 
		/// that is currently selected by the user.  Returns null if no ListViewItem is currently selected.
		/// </summary>
		private object GetCurSelectedObject()
		{
			var curSelectedLVItem = this.GetCurSelectedLVItem();
			return curSelectedLVItem == null ? null : curSelectedLVItem.Tag;
		}

		#endregion

		#region Interface Creation

		private bool CheckXDriverProfiles()
		{
			// Fails when no xDriver profiles exist, writing the reason to the diagnostic pane and
			// showing it, so RNI and LonScanner creation stop before their dialog opens.
			if (RniDataConfig.XDriverProfiles.Length <= 0)
			{
				DevInterfaceInfo.DiagnosticWindow.AddText(
					"** Error - No xDriver Profiles available.\n");
				DevInterfaceInfo.DiagnosticWindow.AddText(
					"           Please ensure that the OpenLDV software is installed correctly.\n");
				ShowDiagnosticWindow(true);

				return false;
			}

			return true;
		}

		//********************************************************
		// Create RNI Definition Functions
		//*******************************************************/
		public void CreateRniInterface()
		{
			if (!CheckXDriverProfiles())
			{
				return;
			}

			using (var form = new AddXDriverForm(DevInterfaceType.RniInterface))
			{
				//Set default properties for new item.
				if (form.ShowDialog() == DialogResult.OK)
				{
					//Add definition to RNI Interface database.
					var rniInterface = form.RniInfo;
					// The config goes into RniDevices before AddDevice, which saves the new dirty
					// definition and selects its item. RemoveItem later finds the config in the
					// same list.
					RniDevices.Add(rniInterface.RniData);

					//Add new interface to directory.
					AddDevice(rniInterface, true);
				}
			}
		}

		//********************************************************
		// Create LonScanner Interface Function
		//*******************************************************/
		private void CreateLonScannerInterface()
		{
			if (!CheckXDriverProfiles())
			{
				return;
			}

			// Get serial port and profile settings from the user
			using (var form = new AddXDriverForm(DevInterfaceType.LonScannerInterface))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					// Add definition to Lon Scanner Interface database.
					var rniInterface = form.RniInfo;
					// LonScanner definitions are RNI configs as well and go into RniDevices. They
					// differ only in the DevInterfaceType given to the dialog.
					RniDevices.Add(rniInterface.RniData);

					// Add new interface to directory.
					AddDevice(rniInterface, true);
				}
			}
		}

		// IP852 Interface Creation
		private void CreateIp852Interface()
		{
			using (var form = new AddIp852Form())
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					var Ip852Interface = form.Ip852Info;
					// The IP-852 config joins Ip852Devices, where RemoveItem looks for it when the
					// definition is deleted.
					Ip852Devices.Add(Ip852Interface.LWIPData);
					AddDevice(Ip852Interface, true);
				}
			}
		}

		#endregion

		#region Diagnostic Window

		// Show or hide the diagnostic window by collapsing the lower panel of the split container,
		// and keep the selected interface visible.
		private void ShowDiagnosticWindow(bool showit)
		{
			// Collapsing Panel2 only hides the pane, so its text remains for the next time it is
			// shown unless ShowDiagnosticsForSelection clears it.
			splitContainer.Panel2Collapsed = !showit;
			menuShowDiagnosticWindow.Checked = showit;

			var selectedLvItem = this.GetCurSelectedLVItem();
			if (selectedLvItem != null)
			{
				selectedLvItem.EnsureVisible();
			}
		}

		#endregion

		#region Menu and toolbar helper functions

		/// <summary>
		/// Builds the item using the device's own image index and the name as both Text and Name. A
		/// dirty definition, either new or needing a re-save, is saved first. If Save returns
		/// false, the device is neither listed nor subscribed.
		/// </summary>
		private void AddDevice(DevInterfaceInfo devInfo, bool select)
		{
			var item = new ListViewItem(devInfo.DataConfig.Name, (int) devInfo.ImageIndex);
			item.Name = devInfo.DataConfig.Name;
			item.Tag = devInfo;

			if (devInfo.IsDirty)
			{
				// A device is just created or needs to be re-saved -> save it now!
				if (!devInfo.Save())
				{
					return;
				}
			}

			var newItem = lonWorksInterfacesPane.interfacesList.Items.Add(item);
			newItem.ToolTipText = devInfo.Description;
			// Selecting raises the selection events that bind the property grid and the context
			// menu for the new item.
			if (select)
			{
				SelectInterfaceItem(newItem);
			}

			// Subscribe to DataConfig property changes
			devInfo.DataConfig.PropertyChanged += OnPropertyChanged;
		}

		private string getNextName(DevInterfaceType t)
		{
			// The suffix is the current item count, so with 3 items a new RNI gets RniInterface3.
			// Any other kind gets the plain fallback name.
			var count = lonWorksInterfacesPane.interfacesList.Items.Count;
			switch (t)
			{
				case DevInterfaceType.RniInterface:
					return "RniInterface" + count;

				case DevInterfaceType.LonScannerInterface:
					return "LonScannerInterface" + count;

				case DevInterfaceType.Ip852Interface:
					return "LonworksIPInterface" + count;
			}

			return "LonWorksInterface";
		}

		#endregion

		#region Toolbar and menu handlers

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Every button except Remove saves pending edits first, so a definition about to be
			// deleted is not written back just before removal.
			if (e.Button.ImageIndex != (int) AppImage.Remove)
			{
				SaveData(null);
			}

			// Dispatch uses the button's ImageIndex as an AppImage value. Separators match no case
			// and do nothing.
			switch ((AppImage) e.Button.ImageIndex)
			{
				case AppImage.NiAddInterface:
					AddWizard_Click(sender, null);
					break;

				case AppImage.Comm:
					Comm_Click(sender, null);
					break;

				case AppImage.CommQuit:
					CommQuit_Click(sender, null);
					break;

				case AppImage.EditProfile:
					XDriverProfile_Click(sender, null);
					break;

				case AppImage.Remove:
					Remove_Click(sender, null);
					break;

				case AppImage.Reset:
					Reset_Click(sender, null);
					break;

				case AppImage.Service:
					ServicePin_Click(sender, null);
					break;

				case AppImage.Test:
					Test_Click(sender, null);
					break;

				case AppImage.TestStop:
					TestStop_Click(sender, null);
					break;

				case AppImage.Wink:
					Wink_Click(sender, null);
					break;
			}
		}

		#endregion

		#region Remove item/Enable comm and test mode

		/// <summary>
		/// The stored definition is removed first, and if that fails nothing else changes. Then, in
		/// order, the config leaves its static list, the handler is detached, prevItem is cleared
		/// and the item leaves the list.
		/// </summary>
		private void RemoveItem(ListViewItem selectedItem)
		{
			var selectedInfo = selectedItem.Tag as DevInterfaceInfo;
			if (selectedInfo == null)
			{
				return;
			}

			//Physically remove the item first
			if (!selectedInfo.Remove())
			{
				return;
			}

			// Deleting RNI/IP-852 from the registry requires the interface DataConfig to be removed from the global list.
			if (selectedInfo is RniDevInterfaceInfo)
			{
				LonWorksInterfaces.RniDevices.Remove((selectedInfo as RniDevInterfaceInfo).RniData);
			}
			else if (selectedInfo is Ip852DevInterfaceInfo)
			{
				LonWorksInterfaces.Ip852Devices.Remove((selectedInfo as Ip852DevInterfaceInfo).LWIPData);
			}

			// Unsubscribe from DataConfig property changes
			selectedInfo.DataConfig.PropertyChanged -= OnPropertyChanged;

			//Information got cleaned up so make sure delayed saves don't happen
			prevItem = null;

			//Then remove it out of the listview
			var index = selectedItem.Index;
			var itemsL = lonWorksInterfacesPane.interfacesList.Items;
			itemsL.Remove(selectedItem);

			//Select next or previous if applicable
			if (index == itemsL.Count)
			{
				index = itemsL.Count - 1;
			}
			if (index >= 0)
			{
				itemsL[index].Selected = true;
			}
		}

		/// <summary>
		/// Swaps Comm for Quit and disables the other commands and the whole interface pane while
		/// comm mode is active. Leaving comm mode sets every listed command enabled, so UpdateUi
		/// then narrows them again to the device's feature flags.
		/// </summary>
		private void EnableCommMode(bool enable)
		{
			this.menuComm.Visible = this.commToolBarButton.Visible = !enable;
			this.menuCommQuit.Visible = this.quitToolBarButton.Visible = enable;

			foreach (var TBB in commModeToolBarButtons)
			{
				TBB.Enabled = !enable;
			}

			foreach (var MI in commModeMenuItems)
			{
				MI.Enabled = !enable;
			}

			this.lonWorksInterfacesPane.Enabled = !enable;

			if (!enable)
			{
				this.UpdateUi();
			}
		}

		/// <summary>
		/// Same pattern as EnableCommMode, swapping Test for Stop Test. Comm is disabled during a
		/// test, and Test is disabled during comm.
		/// </summary>
		private void EnableTestMode(bool enable)
		{
			this.menuTest.Visible = this.testToolBarButton.Visible = !enable;
			this.menuTestStop.Visible = this.stopToolBarButton.Visible = enable;

			foreach (var TBB in testModeToolBarButtons)
			{
				TBB.Enabled = !enable;
			}

			foreach (var MI in testModeMenuItems)
			{
				MI.Enabled = !enable;
			}

			this.lonWorksInterfacesPane.Enabled = !enable;

			if (!enable)
			{
				this.UpdateUi();
			}
		}

		#endregion

		#endregion

		#region Form handlers

		private void LonWorksInterfaces_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			App.ShowHelp(helpProvider, this);
			e.Cancel = true; //prevent this message from bubbling up
		}

		private void LonWorksInterfaces_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			App.ShowHelp(helpProvider, this);
			// Marking the event handled stops the default help handling from running as well.
			hlpevent.Handled = true;
		}

		#endregion

		#region Menu "OnClicked" Handlers

		private void About_Click(object sender, EventArgs e)
		{
			try
			{
				// Launch 'About' dialog with "OpenLDV" description and version
				IntPtr hAboutBmp = Resources.LonWorksInterfacesAbout.GetHbitmap();
				// GetHbitmap creates a new GDI bitmap each call, which DeleteObject releases after
				// the dialog call returns.
				GarmetecAboutDialogEx3(Application.ExecutablePath,
					hAboutBmp,
					"", "",
					efc_related_products,
					14U,
					Handle);
				DeleteObject(hAboutBmp);
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		private void AddInterface_Click(object sender, EventArgs e)
		{
			var toolTipText = "";
			var menuItem = (MenuItem) sender;
			// Uses the item's position in the Add submenu. After the wizard and separator, the
			// items are at Index 2, 3 and 4, so subtracting 2 gives 0 for RNI, 1 for LonScanner
			// and 2 for IP-852. The wrappers below pass the main menu item, so clicks on toolbar
			// clones map the same way.
			switch (menuItem.Index - 2)
			{
				case 0: //Add RNI
					toolTipText = "Create an RNI interface definition on a device.";
					CreateRniInterface();
					break;

				case 1: //Add LonScanner
					toolTipText =
						"Create an RNI interface definition to be used for LonScanner Protocol Analyzer.";
					CreateLonScannerInterface();
					break;

				case 2: //Add Ip852
					toolTipText = "Create an IP-852 interface definition on your PC";
					CreateIp852Interface();
					break;
			}

			// The Add button's tooltip then describes the last kind chosen. An index outside 0 to
			// 2 sets it to an empty string.
			this.addToolBarButton.ToolTipText = toolTipText;
		}

		private void AddIp852_Click(object sender, EventArgs e)
		{
			AddInterface_Click(this.menuAddIp852, e);
		}

		private void AddLonScanner_Click(object sender, EventArgs e)
		{
			AddInterface_Click(this.menuAddLonScanner, e);
		}

		private void AddRni_Click(object sender, EventArgs e)
		{
			AddInterface_Click(this.menuAddRni, e);
		}

		private void AddWizard_Click(object sender, EventArgs e)
		{
			var form = new AddInterfaceForm();
			// The wizard only picks a kind. Creation then follows the same path as the direct Add
			// commands.
			if (form.ShowDialog() == DialogResult.OK)
			{
				switch (form.selectedNI)
				{
					case AddInterfaceFormResult.RniSelected:
						CreateRniInterface();
						break;

					case AddInterfaceFormResult.LonScannerSelected:
						CreateLonScannerInterface();
						break;

					case AddInterfaceFormResult.Ip852Selected:
						CreateIp852Interface();
						break;
				}
			}
		}

		private void Comm_Click(object sender, EventArgs e)
		{
			// Returns null when nothing is selected. Otherwise it shows the diagnostic pane,
			// clearing it first if it was hidden.
			var curInfo = ShowDiagnosticsForSelection();
			if (curInfo == null)
			{
				return;
			}

			// Check user confirm cancel
			if (curInfo.Comm())
			{
				EnableCommMode(true);
			}
		}

		private void CommQuit_Click(object sender, EventArgs e)
		{
			var curInfo = ShowDiagnosticsForSelection();
			if (curInfo == null)
			{
				return;
			}

			curInfo.QuitConfig();
			// Leaving comm mode also reapplies the selected device's feature flags through
			// UpdateUi.
			EnableCommMode(false);
		}

		private void ConfigServerAddress_Click(object sender, EventArgs e)
		{
			new CfgSrvConfigForm().ShowDialog();
		}

		private void Customize_Click(object sender, EventArgs e)
		{
			var appSettings = Settings.Default;
			// The dialog starts from the stored flag, and only OK writes it back. The settings
			// file is saved when the form closes.
			var gsForm = new GeneralSettingsForm(appSettings.SkipWarningOnRemove);
			if (gsForm.ShowDialog() == DialogResult.OK)
			{
				appSettings.SkipWarningOnRemove = gsForm.bSkipWarnOnDelete;
			}
		}

		private void Exit_Click(object sender, EventArgs e)
		{
			// Application.Exit raises the form's Closing event, so the Closing handler repeats
			// this cleanup and then saves the settings.
			if (ValidateBeforeQuit())
			{
				SetUICulture(curCulture);
				Application.Exit();
			}
		}

		private void HelpTopics_Click(object sender, EventArgs e)
		{
			App.ShowHelp(helpProvider, this);
		}

		private void Menu_Select(object sender, EventArgs e)
		{
			// Opening any top-level menu saves pending edits of the selected interface first.
			SaveData(null);
		}

		private void Remove_Click(object sender, EventArgs e)
		{
			if (lonWorksInterfacesPane.interfacesList.SelectedItems.Count == 0)
			{
				return;
			}

			var selectedItem = lonWorksInterfacesPane.interfacesList.SelectedItems[0];
			var info = selectedItem.Tag as DevInterfaceInfo;
			// This check also covers the Delete key path, which arrives here without going through
			// the menu's enabled state.
			if (info == null || (info.Features & LdvFeatureFlags.Remove) == 0)
			{
				return;
			}

			var appSettings = Settings.Default;
			if (!appSettings.SkipWarningOnRemove)
			{
				// Show a warning that there is no undo.

				// Build the message and set default flags
				string messageText;

				var messageFlags = MessageBoxFlags.None;

				// If it's a USB interface, also display the serial number as part of the message
				var ultaDevice = info as UltaDevInterfaceInfo;
				if (ultaDevice != null)
				{
					messageText = string.Format(
						"Are you sure you want to delete the \"{0}\" USB interface with serial number \"{1}\"?",
						selectedItem.Text, ultaDevice.UltaData.SerialNumber);
					messageFlags = MessageBoxFlags.Button2UacShield; // Removing a USB interface requires admin privileges
				}
				else
				{
					messageText = string.Format("Are you sure you want to delete the \"{0}\" interface?",
						selectedItem.Text);
				}

				bool checkValue;
				// The don't-ask-again choice is stored only after Yes, so ticking it and then
				// choosing No keeps the warning.
				var result = SkippableMessageBox.Show(messageText, "Confirm Removal", MessageBoxButtons.YesNo,
					messageFlags, MessageBoxIcon.Question, out checkValue);

				if (result != DialogResult.Yes)
				{
					return;
				}

				if (checkValue)
				{
					appSettings.SkipWarningOnRemove = true;
				}
			}

			RemoveItem(selectedItem);
		}

		private void Reset_Click(object sender, EventArgs e)
		{
			var curInfo = ShowDiagnosticsForSelection();
			if (curInfo == null)
			{
				return;
			}

			// Read before Reset runs, so the keys held at the time of the click decide. Both Shift
			// and Control must be down.
			var advancedReset = (ModifierKeys & (Keys.Shift | Keys.Control)) == (Keys.Shift | Keys.Control);

			curInfo.Reset();

			// Ctrl+Shift+Reset --> refresh the property grid after the reset.
			if (advancedReset)
			{
				this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
			}
		}

		private void Restart_Click(object sender, EventArgs e)
		{
			var curInfo = ShowDiagnosticsForSelection();
			if (curInfo == null)
			{
				return;
			}

			var result = MessageBox.Show(RM.GetString("RM_YESRESTART"), Application.ProductName,
				MessageBoxButtons.YesNo);
			if (result == DialogResult.Yes)
			{
				curInfo.Restart();
			}
		}

		private void ServicePin_Click(object sender, EventArgs e)
		{
			var current = ShowDiagnosticsForSelection();
			if (current == null)
			{
				return;
			}

			current.Service();
		}

		private void ShowDetached_Click(object sender, EventArgs e)
		{
			// Toggles the check, then adds or removes detached USB items to match. The state is
			// saved when the form closes.
			menuShowDetached.Checked = !menuShowDetached.Checked;
			DetachedUSBDevice(menuShowDetached.Checked);
		}

		private void ShowDiagnosticWindow_Click(object sender, EventArgs e)
		{
			ShowDiagnosticWindow(!menuShowDiagnosticWindow.Checked);
		}

		private void SntpClient_Click(object sender, EventArgs e)
		{
			new SntpClientConfigForm().ShowDialog();
		}

		private void SortByName_Click(object sender, EventArgs e)
		{
			this.lonWorksInterfacesPane.SortInterfacesByName();
			// false checks Name and unchecks Type in the main menu and in every context menu.
			EnableCheckSortMenu(false); //false: not sort by Type
		}

		private void SortByType_Click(object sender, EventArgs e)
		{
			this.lonWorksInterfacesPane.SortInterfacesByType();
			EnableCheckSortMenu(true); //true: sort by Type
		}

		private void Test_Click(object sender, EventArgs e)
		{
			var curInfo = ShowDiagnosticsForSelection();
			if (curInfo == null)
			{
				return;
			}

			// For a device with the Cancel flag, test mode is entered and the wait cursor stays
			// on; WndProc restores it on MsgTestComplete. Without that flag the cursor resets as
			// soon as Test returns.
			var features = curInfo.Features;
			var cancel = (features & LdvFeatureFlags.Cancel) != 0;
			if (cancel) //still test in progress
			{
				EnableTestMode(true);
			}

			//Show waiting cursor
			Cursor.Current = Cursors.WaitCursor;
			if ((features & LdvFeatureFlags.ProgressBar) != 0) //support progress bar
			{
				//Start the progress bar here
				this.toolStripProgressBar.Value = 0;
				this.toolStripProgressBar.Minimum = 0;
				// The progress range is 0 to GetMaxNumberTest. MsgProgress messages set the value,
				// and test completion or abort hides the bar.
				this.toolStripProgressBar.Maximum = curInfo.GetMaxNumberTest();
				this.toolStripProgressBar.Visible = true;
			}
			if (!curInfo.Test())
			{
				// A false result from Test leaves test mode at once, so the Stop command is not
				// left showing.
				if (cancel)
				{
					EnableTestMode(false);
				}
			}

			if (!cancel) //if not in cancel, waiting cursor will need to changed
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void TestStop_Click(object sender, EventArgs e)
		{
			var curInfo = ShowDiagnosticsForSelection();
			if (curInfo == null)
			{
				return;
			}

			curInfo.KillTest();
		}

		private void Wink_Click(object sender, EventArgs e)
		{
			// Unlike the other diagnostic commands, Wink does not open the diagnostic pane.
			var curInfo = (DevInterfaceInfo) GetCurSelectedObject();
			if (curInfo == null)
			{
				return;
			}

			curInfo.Wink();
		}

		private void XDriverProfile_Click(object sender, EventArgs e)
		{
			var item = lonWorksInterfacesPane.interfacesList.SelectedItems[0];
			var info = item.Tag as DevInterfaceInfo;

			try
			{
				if (info is RniDevInterfaceInfo)
				{
					var rniInfo = info as RniDevInterfaceInfo;
					// The profile is validated again after the editor call returns, and the
					// status-bar warning is updated to match.
					Win32EditProfile(rniInfo.RniData.Profile);
					if (!RniDataConfig.IsValidXDriverProfile(rniInfo.RniData.Profile))
					{
						DisplayStatusBarWarning(string.Format("Warning: The xDriver Profile \"{0}\" does not exist!",
							rniInfo.RniData.Profile));
					}
					else
					{
						DisplayStatusBarWarning(null);
					}
				}
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		private DevInterfaceInfo ShowDiagnosticsForSelection()
		{
			if (lonWorksInterfacesPane.interfacesList.SelectedItems.Count == 0)
			{
				return null;
			}
			// Text is cleared only when the pane was hidden, so output from consecutive commands
			// builds up while the pane stays open.
			if (splitContainer.Panel2Collapsed)
			{
				diagnosticPane.Clear();
			}
			ShowDiagnosticWindow(true);
			return GetCurSelectedObject() as DevInterfaceInfo;
		}

		#endregion

		#region Box event handlers

		#region TreeView event handlers

		#region ListView Handlers

		public void interfacesList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Each selection change starts from a clean state: status and warning reset, any
			// PCC/PCLTA device closed, and comm mode left.
			ResetStatusBar();
			DisplayStatusBarWarning(null);

			// Close the PCC/PCLTA port if there is one.
			PccPcltaAdapter.PccPclta_CloseDevice(Handle);

			// Make sure to exit comm mode if it in it.
			EnableCommMode(false);

			// Hide the "unavailable" label; it is shown again below if the device data cannot be read.
			this.lonWorksInterfacesPane.propertiesFormControl1.labelUnavailable.Visible = false;
			// The list also raises this event with an empty selection between two item changes,
			// not only when the list becomes empty. In that case a running cancellable test of the
			// previous item is stopped and the grid is cleared.
			if (lonWorksInterfacesPane.interfacesList.SelectedItems.Count <= 0)
			{
				SwitchMenu(null);

				// if user is still doing a test, kill it
				if (prevItem != null && prevItem.TestInProgress && (prevItem.Features & LdvFeatureFlags.Cancel) != 0)
				{
					prevItem.KillTest();
					EnableTestMode(false);
				}

				//No more item on list, zero the page
				this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.SelectedObject = null;
				return;
			}
			// prevItem is updated on every non-empty selection.
			var curInfo = prevItem = GetCurSelectedObject() as DevInterfaceInfo;

			if (curInfo is RniDevInterfaceInfo)
			{
				rniInfo = curInfo as RniDevInterfaceInfo;
			}

			//Get the tag of the item and switch menus accordingly
			SwitchMenu(curInfo);
			// OK to go make our property grid object (there is always a currentItem at this point)

			if (curInfo is RniDevInterfaceInfo)
			{
				rniInfo = curInfo as RniDevInterfaceInfo;
				// RNI_INTERFACE_L5 definitions get RniProperties. Every other RNI interface type
				// gets RniBaseProperties.
				var pros = (rniInfo.RniData.InterfaceType == RniInterfaceType.RNI_INTERFACE_L5) ? new RniProperties(rniInfo) : new RniBaseProperties(rniInfo);
				if (!RniDataConfig.IsValidXDriverProfile(rniInfo.RniData.Profile))
				{
					DisplayStatusBarWarning(string.Format("Warning: The xDriver Profile \"{0}\" does not exist!",
						rniInfo.RniData.Profile));
				}
				else
				{
					DisplayStatusBarWarning(null);
				}
				this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.SelectedObject = pros;
			}
			else if (curInfo is Ip852DevInterfaceInfo)
			{
				ip852Info = curInfo as Ip852DevInterfaceInfo;
				var pros = new Ip852Properties(ip852Info);
				// The warning appears when the stored address fails
				// Ip852DataConfig.IsValidIPAddress.
				if (!Ip852DataConfig.IsValidIPAddress(ip852Info.LWIPData.Address))
				{
					DisplayStatusBarWarning(LonWorksInterfaces.RM.GetString("IP852_AddrWarning"));
				}
				else
				{
					DisplayStatusBarWarning(null);
				}
				this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.SelectedObject = pros;
			}
			else if (curInfo is UltaDevInterfaceInfo)
			{
				using (new WaitCursor())
				{
					var devInfo = curInfo as UltaDevInterfaceInfo;

					//See if it is the actual USB device
					UpdateStatusBar(devInfo); // update status bar (Attached/Detached/InUse/Ready)
					UltaProperties pros = null;
					// ReadData fetches the device's current data. On failure the grid gets null
					// and the unavailable label is shown.
					if (devInfo.UltaData.ReadData())
					{
						pros = new UltaProperties(devInfo);
						pros.PropertyChanged += OnUltaDataChange;
					}
					else
					{
						this.lonWorksInterfacesPane.propertiesFormControl1.labelUnavailable.Visible = true;
					}

					// OK to go make our property grid object (there is always a currentItem at this point)
					this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.SelectedObject = pros;
				}
			}
			else if (curInfo is PccPcltaDevInterfaceInfo)
			{
				var pcInfo = curInfo as PccPcltaDevInterfaceInfo;
				UpdateStatusBar(pcInfo); // update status bar (Attached/Detached/InUse/Ready)
				// The old properties object's handler is detached before replacement, so edits
				// made through a stale object no longer reach OnPccPcltaDataChange.
				if (pccPclta != null)
				{
					pccPclta.PropertyChanged -= OnPccPcltaDataChange;
					pccPclta = null;
				}
				if (pcInfo.PccPcltaData.ReadData())
				{
					// Fresh native config is read into the cached arrays and handed to the data
					// object before the properties wrapper is built from it.
					UpdateExistingPccPcltaDevice(pcInfo.DeviceIdx);
					pcInfo.PccPcltaData.DeviceCfg = WDMCfgDevices[pcInfo.DeviceIdx];
					pcInfo.PccPcltaData.MDeviceTxCfg = MDevTxCfg[pcInfo.DeviceIdx];
					pccPclta = new PccPcltaProperties(pcInfo);
					pccPclta.PropertyChanged += OnPccPcltaDataChange;

					DisplayStatusBarWarning(pcInfo.IsVniMip && !App.IsLnsInstalled
						? RM.GetString("PCCPCLTA_VniMipWarning")
						: null);
				}
				else
				{
					this.lonWorksInterfacesPane.propertiesFormControl1.labelUnavailable.Visible = true;
					DisplayStatusBarWarning(null);
				}

				// pccPclta stays null when ReadData failed, which clears the grid.
				this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.SelectedObject = pccPclta;
			}
			else if (curInfo is U60DevInterfaceInfo)
			{
				using (new WaitCursor())
				{
					var devInfo = curInfo as U60DevInterfaceInfo;

					//See if it is the actual USB device
					UpdateStatusBar(devInfo); // update status bar (Attached/Detached/InUse/Ready)
					U60Properties pros = null;
					if (devInfo.U60Data.ReadData())
					{
						pros = new U60Properties(devInfo);
						pros.PropertyChanged += OnU60DataChange;
					}
					else
					{
						this.lonWorksInterfacesPane.propertiesFormControl1.labelUnavailable.Visible = true;
					}

					//OK to go make our property grid object (there is always a currentItem at this point)
					this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.SelectedObject = pros;
				}
			}
		}

		public void interfacesList_Leave(object sender, EventArgs e)
		{
			if (this.lonWorksInterfacesPane.interfacesList.SelectedItems.Count > 0)
			{
				var item = this.lonWorksInterfacesPane.interfacesList.SelectedItems[0];
				var type = item.Tag.GetType();
			}
		}

		public void interfacesList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected == false)
			{
				// Passes e.Item so that the item being deselected is saved, not the current
				// selection.
				SaveData(e.Item);
			}
		}

		public void interfacesList_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Delete)
			{
				Remove_Click(sender, e);
				// SuppressKeyPress stops the Delete key from reaching the list after the removal.
				e.SuppressKeyPress = true;
			}
		}

		#endregion

		#endregion

		#endregion

		#region Special event handler functions

		/// <summary>
		/// called when window closing event occurred - stop all currently running tests,
		/// close open xcvr, save data.
		/// </summary>
		private bool ValidateBeforeQuit()
		{
			// Returns true on every path. It stops a running test, saves the selected interface
			// and closes any open PCC/PCLTA device before unregistering the message sink.
			var curInfo = (DevInterfaceInfo) GetCurSelectedObject();
			if (curInfo != null)
			{
				if (curInfo.TestInProgress)
				{
					curInfo.KillTest();
				}
				SaveData(null);

				PccPcltaAdapter.PccPclta_CloseDevice(Handle);
			}

			if (Handle != IntPtr.Zero)
			{
				// Pairs with the RegisterMessageSink call at the end of OnLoad.
				UnregisterMessageSink(Handle);
			}

			return true;
		}

		private void LonWorksInterfaces_Closing(object sender, CancelEventArgs e)
		{
			// Runs the quit cleanup again for a close from the window frame, then restores the UI
			// culture and stops device notifications before saving settings.
			ValidateBeforeQuit();
			SetUICulture(curCulture);

			//Stop monitoring 
			UnregisterDeviceChanges();

			// Save application settings to the .config file in the same directory as the EXE.
			// GUI location and size
			var appSettings = Settings.Default;
			appSettings.AppState = WindowState;
			if (WindowState == FormWindowState.Normal)
			{
				appSettings.AppLocation = Location;
				appSettings.AppSize = Size;
			}
			else
			{
				// When the window is minimized or maximized, RestoreBounds gives the normal-state
				// bounds, so the next start restores a normal window.
				appSettings.AppLocation = RestoreBounds.Location;
				appSettings.AppSize = RestoreBounds.Size;
			}
			appSettings.ListLocation = this.lonWorksInterfacesPane.interfacesList.Location;
			appSettings.ListSize = this.lonWorksInterfacesPane.interfacesList.Size;
			appSettings.DiagnosticSize = this.splitContainer.SplitterDistance;
			appSettings.ShowDetached = menuShowDetached.Checked;
			appSettings.SortByName = this.menuSortByName.Checked;

			// Currently selected interface
			appSettings.SelectedInterface = string.Empty;
			if (lonWorksInterfacesPane.interfacesList.SelectedItems.Count > 0)
			{
				// Save in settings
				var curInfo = lonWorksInterfacesPane.interfacesList.SelectedItems[0].Tag as DevInterfaceInfo;

				if (curInfo != null)
				{
					// Stored by name, and PopulateNIListView reselects it on the next start.
					appSettings.SelectedInterface = curInfo.DataConfig.Name;
				}
			}

			// Width of property grid row
			try
			{
				// Reads the property grid's private label width by reflection. Any failure is
				// ignored, so closing continues.
				object gridView =
					ReflectionHelper.GetField(this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid, "gridView");
				int labelWidth = ReflectionHelper.GetField<int>(gridView, "labelWidth");
				appSettings.GridViewNameWidth = labelWidth;
			}
			catch (Exception) {}

			appSettings.Save();
		}

		protected override void OnLoad(EventArgs e)
		{
			// Order matters. Window geometry is restored before the list is filled, and
			// notification and message-sink registration come last, once the list exists for their
			// handlers to update.
			base.OnLoad(e);

			// Enlarges the property grid's description area to 6 text lines through private
			// members. If that fails it returns false quietly.
			ResizeDescriptionArea(this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid, 6);

			// Restore size and position
			var appSettings = Settings.Default;
			// On the first run the designer's defaults stay in place and the flag is cleared. The
			// flag is persisted when settings are saved on closing.
			if (!appSettings.FirstInvocation)
			{
				Size = appSettings.AppSize;
				// Under Mono the designer's CenterScreen is applied after OnLoad and would move the
				// window away from the restored position.
				StartPosition = FormStartPosition.Manual;
				Location = appSettings.AppLocation;
				WindowState = appSettings.AppState;
				this.lonWorksInterfacesPane.interfacesList.Size = appSettings.ListSize;
			}
			else
			{
				appSettings.FirstInvocation = false;
			}
			this.splitContainer.SplitterDistance = appSettings.DiagnosticSize;
			// Under Mono a distance set while the pane is collapsed is lost, so it is hidden after.
			ShowDiagnosticWindow(false); //hide Diagnostic window when open up

			try
			{
				// Restore width of property grid row
				object gridView =
					ReflectionHelper.GetField(this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid, "gridView");
				// Restores the saved width and moves the grid's splitter to it. A reflection
				// failure leaves the default width.
				ReflectionHelper.SetField(gridView, "labelWidth", appSettings.GridViewNameWidth);
				ReflectionHelper.CallMethod(gridView, "MoveSplitterTo", appSettings.GridViewNameWidth);
			}
			catch (Exception) {}

			menuShowDetached.Checked = appSettings.ShowDetached;
			var sortByName = appSettings.SortByName;
			// The menu check state and the list order both follow the saved SortByName flag.
			EnableCheckSortMenu(!sortByName);
			if (sortByName)
			{
				this.lonWorksInterfacesPane.SortInterfacesByName();
			}
			else
			{
				this.lonWorksInterfacesPane.SortInterfacesByType();
			}

			// Adjust min height of devices control if needed
			if (this.splitContainer.Panel1MinSize < this.lonWorksInterfacesPane.MinimumSize.Height)
			{
				this.splitContainer.Panel1MinSize = this.lonWorksInterfacesPane.MinimumSize.Height;
			}

			//fill in main window's version text
			var productVer = "";
			var versions = Application.ProductVersion.Split('.');
			try
			{
				var vMajor = Convert.ToInt32(versions[0]);
				var vMinor = Convert.ToInt32(versions[1]);
				var vBuild = Convert.ToInt32(versions[2]);
				productVer = vMajor.ToString("0", CultureInfo.InvariantCulture) + "." +
				             vMinor.ToString("00", CultureInfo.InvariantCulture) + "." +
				             vBuild.ToString("000", CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				App.ShowError("Failed to display product version number.\nError: " + ex.Message);
			}

			// Display OpenLDV and LNS version numbers next to status label
			this.openLdvVersionToolStripStatusLabel.Text = string.Format("Version {0}", productVer);
			if (App.IsLnsInstalled)
			{
				this.openLdvVersionToolStripStatusLabel.Text += string.Format(" (LNS {0})", App.LnsVersion);
			}

			// Reset status bar
			ResetStatusBar();

			// Reset menu bar / button bar
			SwitchMenu(null);

			// Fill the list of devices that have been installed
			PopulateNIListView();

			// Add device change monitoring
			RegisterForDeviceChanges();

			// Add message sink
			RegisterMessageSink(Handle);
		}

		/// <summary>
		/// Finds the child control whose type is named DocComment and sets its Lines. It also sets
		/// the base type's private userSized flag so the new height is kept. Any reflection failure
		/// returns false.
		/// </summary>
		private bool ResizeDescriptionArea(PropertyGrid grid, int nNumLines)
		{
			try
			{
				var pi = grid.GetType().GetProperty("Controls");
				var list = (Control.ControlCollection) pi.GetValue(grid, null);

				foreach (Control control in list)
				{
					var typ = control.GetType();
					if (typ.Name == "DocComment")
					{
						pi = typ.GetProperty("Lines");
						var currLines = (int) pi.GetValue(control, null);
						pi.SetValue(control, nNumLines, null);

						var fi = typ.BaseType.GetField("userSized",
							BindingFlags.Instance | BindingFlags.NonPublic);
						fi.SetValue(control, true);
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		#endregion

		#region WinProc

		protected override void WndProc(ref Message m)
		{
			// Show the main window if the "raise" event is signaled.
			// Check this before the switch statement below, since WM_SHOWME is not
			// a constant and cannot be handled as a case.
			if (m.Msg == App.WM_SHOWME)
			{
				ShowMe();
				return;
			}

			switch (m.Msg)
			{
					#region Diagnostic Window Message

				case WM_COPYDATA:
					var copyData =
						(COPYDATASTRUCT) Marshal.PtrToStructure(m.LParam, typeof (COPYDATASTRUCT));
					// Levels outside 300 to 305 are ignored. Either way a WM_COPYDATA message is
					// not passed on to base.WndProc.
					if (copyData.eLevel >= (int) MessageLevel.MsgLevelMin && copyData.eLevel <= (int) MessageLevel.MsgLevelMax)
					{
						var curInfo = (DevInterfaceInfo) GetCurSelectedObject();
						switch ((MessageLevel) copyData.eLevel)
						{
							case MessageLevel.MsgTestComplete:
								Cursor.Current = Cursors.Default;
								if (curInfo != null)
								{
									curInfo.TestComplete(); // Update device status in List View
									if ((curInfo.Features & LdvFeatureFlags.Cancel) != 0)
									{
										EnableTestMode(false);
									}
								}
								this.toolStripProgressBar.Visible = false;
								break;

							case MessageLevel.MsgTestAbort:
								if (curInfo != null && (curInfo.Features & LdvFeatureFlags.Cancel) != 0)
								{
									EnableTestMode(false);
									// TestInProgress is cleared so that a later empty selection
									// does not try to stop this test again.
									curInfo.TestInProgress = false;
									// Diagnostic window should display the user abort message.
								}
								this.toolStripProgressBar.Visible = false;
								break;

							case MessageLevel.MsgReplaceStatus:
								DevInterfaceInfo.DiagnosticWindow.ReplaceText(copyData.sString);
								ShowDiagnosticWindow(true); //Show the text box
								break;

							case MessageLevel.MsgProgress:
								// The progress value arrives as decimal text in sString.
								this.toolStripProgressBar.Value = Convert.ToInt32(copyData.sString);
								break;

							case MessageLevel.MsgDisplayStatus:
								DevInterfaceInfo.DiagnosticWindow.AddText(copyData.sString);
								ShowDiagnosticWindow(true); //Show the text box
								break;

							case MessageLevel.MsgTestData:
								//handle get Transceiver 'TransceiverID:' data from a Test
								var TransceiverID = 0;
								// For example, "TransceiverID: 30" splits into "TransceiverID:"
								// and "30", giving 30. A second word that fails to parse leaves
								// the switch without updating the device or refreshing the grid.
								var words = copyData.sString.Split(' ');
								if (words[0] == "TransceiverID:")
								{
									try
									{
										TransceiverID = Convert.ToInt32(words[1]);
									}
									catch
									{
										break;
									}
									curInfo.SetTransceiverID(TransceiverID);
								}

								this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
								break;
						}
					}
					break;

					#endregion

				case WM_SERVICEPIN_NEURONID:
					// WParam and LParam point to 6 Neuron ID bytes and 8 Program ID bytes. Each
					// byte is printed as two hex digits and a space, so a byte of 10 appears as
					// "0A ".
					var nidInfo = new byte[6];
					var pidInfo = new byte[8];
					Marshal.Copy(m.WParam, nidInfo, 0, 6);
					Marshal.Copy(m.LParam, pidInfo, 0, 8);
					var buf = new StringBuilder();
					buf.Append("Received service pin, pinging node:\r\n");
					buf.Append("   Neuron ID: ");
					for (var i = 0; i < 6; ++i)
					{
						buf.AppendFormat("{0:X2} ", nidInfo[i]);
					}
					buf.Append("\r\n");
					buf.Append("  Program ID: ");
					for (var i = 0; i < 8; ++i)
					{
						buf.AppendFormat("{0:X2} ", pidInfo[i]);
					}
					buf.Append("\r\n");
					DevInterfaceInfo.DiagnosticWindow.AddText(buf.ToString());
					ShowDiagnosticWindow(true); // Show the text box.
					break;

				case WM_SERVICEPIN_PINGPASS:
					DevInterfaceInfo.DiagnosticWindow.AddText("** Ping Passed **\r\n");
					ShowDiagnosticWindow(true); // Show the text box.
					break;

				case WM_SERVICEPIN_PINGFAIL:
					DevInterfaceInfo.DiagnosticWindow.AddText("** Ping Failed **\r\n");
					ShowDiagnosticWindow(true); // Show the text box.
					break;

				case WM_DEVICECHANGE:
					using (new WaitCursor())
					{
						var DBTevent = (int) m.WParam;
						switch (DBTevent)
						{
							case DBT_DEVICEARRIVAL:
							case DBT_DEVICEREMOVECOMPLETE:
								// The common header is read first to check the broadcast type, and
								// only then is the larger device-interface struct read from the
								// same pointer.
								var hdr =
									(User32.DEV_BROADCAST_HDR)
										Marshal.PtrToStructure(m.LParam, typeof (User32.DEV_BROADCAST_HDR));
								if (hdr.dbch_devicetype != 5) // Not Device Interface?
								{
									return;
								}

								var inf =
									(User32.DEV_BROADCAST_DEVICEINTERFACE)
										Marshal.PtrToStructure(m.LParam, typeof (User32.DEV_BROADCAST_DEVICEINTERFACE));
								if (!inf.dbcc_classguid.Equals(GUID_DEVINTERFACE_FTDUSB_DEVICE))
								{
									return; // Not the monitored USB device class?
								}

								// Device arrived or removed - do a rescan of USB interfaces.
								// If a buffer configuration editor is open, re-scan once the user closes it.
								var curEditor = BufCfgEditor.CurrentEditor;
								if (curEditor != null)
								{
									// Remove any existing event handler in case it was already hooked up.
									curEditor.EditorClosed -= BufCfgEditor_EditorClosed;
									curEditor.EditorClosed += BufCfgEditor_EditorClosed;
								}
								else
								{
									// Only the Ulta devices are rebuilt on a device change. U60
									// items are rescanned through Refresh_Click.
									RefreshUSBDevices((int) USBInterfaceType.UltaInterface);
								}
								break;
						}
					}
					break;

				default:
					base.WndProc(ref m);
					break;
			}
		}

		private void BufCfgEditor_EditorClosed(object sender, EventArgs e)
		{
			var editor = sender as BufCfgEditor;
			if (editor != null)
			{
				// The handler detaches itself, so each deferred rescan runs once.
				editor.EditorClosed -= BufCfgEditor_EditorClosed;
			}
			RefreshUSBDevices((int) USBInterfaceType.UltaInterface);
		}

		private void RefreshUSBDevices(int USBInterface)
		{
			// USBInterface holds USBInterfaceType flags, and 0 does nothing. Matching items are
			// removed, their lists re-read and re-added, and the selection is then restored by
			// name.
			if (USBInterface == 0)
			{
				return;
			}

			// Remember current selection
			string curSelectedDevice = null;
			if (lonWorksInterfacesPane.interfacesList.SelectedItems.Count > 0)
			{
				curSelectedDevice = lonWorksInterfacesPane.interfacesList.SelectedItems[0].Name;
			}

			//
			// Remove all device in the left box first
			//
			var listViewitems = this.lonWorksInterfacesPane.interfacesList.Items;
			this.lonWorksInterfacesPane.interfacesList.BeginUpdate();
			try
			{
				// Remove all USB devices from the device tree view
				for (var i = listViewitems.Count - 1; i >= 0; i--)
				{
					var lvItem = listViewitems[i];
					var Removed = false;
					// Removed skips the U60 test for an item already taken out as an Ulta device.
					if (((USBInterface & (int) USBInterfaceType.UltaInterface) != 0))
					{
						//Ulta
						var ultaInfo = lvItem.Tag as UltaDevInterfaceInfo;
						if (ultaInfo != null)
						{
							//unsubscribe for property changed
							ultaInfo.DataConfig.PropertyChanged -= OnPropertyChanged;
							listViewitems.Remove(lvItem);
							Removed = true;
						}
					}
					if (!Removed)
					{
						if (((USBInterface & (int) USBInterfaceType.U60Interface) != 0))
						{
							// Remove all U60 interfaces and re-add them.
							var u60Info = lvItem.Tag as U60DevInterfaceInfo;
							if (u60Info != null)
							{
								//unsubscribe for property changed
								u60Info.DataConfig.PropertyChanged -= OnPropertyChanged;
								listViewitems.Remove(lvItem);
							}
						}
					}
				}

				//
				// Read data into the USB device lists
				//
				List<RniDataConfig> rni = null;
				List<Ip852DataConfig> ip852 = null;
				List<PccPcltaDataConfig> pclta = null;
				// A kind not selected by the flags is passed as null, as are the non-USB kinds.
				// The static lists of those kinds are not passed at all and so stay untouched.
				var ulta = ((USBInterface & (int) USBInterfaceType.UltaInterface) != 0) ? UltaDevices : null;
				var u60 = ((USBInterface & (int) USBInterfaceType.U60Interface) != 0) ? U60Devices : null;

				ReadSave.GetDevices(ref rni, ref ulta, ref ip852, ref pclta, ref u60, true);

				//
				// Put the USB back
				//
				if (((USBInterface & (int) USBInterfaceType.UltaInterface) != 0))
				{
					GetExistingUsbDevices();
				}
				if (((USBInterface & (int) USBInterfaceType.U60Interface) != 0))
				{
					GetExistingU60Devices();
				}
			}
			finally
			{
				this.lonWorksInterfacesPane.interfacesList.EndUpdate();
			}

			// Restore previous selection
			SelectInterfaceName(curSelectedDevice, null);

			this.lonWorksInterfacesPane.propertiesFormControl1.propertyGrid.Refresh();
		}

		#endregion

		#region Culture and Language Handling

		/// <summary>
		/// Maps the Language value under Software\LonWorks: DEU gives de-DE and FRA gives fr-FR.
		/// ENA, any other value or a key that cannot be opened gives an empty string.
		/// </summary>
		public string GetCultureName()
		{
			var key = new RegistryKeyUtil();
			key.SubKey = "Software\\LonWorks";

			var culture = "";
			if (key.Open())
			{
				switch (key.GetStringValue("Language"))
				{
					case "ENA":
						break;
					case "DEU":
						culture = "de-DE";
						break;
					case "FRA":
						culture = "fr-FR";
						break;
				}
			}

			return culture;
		}

		private void SetUICulture(string culture)
		{
			// With useUserOverride false, the culture uses its default settings and ignores the
			// user's regional customizations.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture, false);
		}

		#endregion

		#region Check/Uncheck Sort Menu

		private void EnableCheckSortMenu(bool sortByType)
		{
			menuSortByType.Checked = sortByType;
			menuSortByName.Checked = !sortByType;
			// Each clone menu holds its own copies of the sort items, so each copy is located by
			// text.
			foreach (var cm in this.cloneMenus)
			{
				MenuItem item = FindMenuItemByText(cm, LonWorksInterfaces.strSortByType);
				if (item != null)
				{
					item.Checked = sortByType;
				}

				item = FindMenuItemByText(cm, LonWorksInterfaces.strSortByName);
				if (item != null)
				{
					item.Checked = !sortByType;
				}
			}
		}

		/// <summary>
		/// Depth-first search. It checks the menu itself when it is a MenuItem, then its children
		/// in order, and returns the first exact text match, or null.
		/// </summary>
		private static MenuItem FindMenuItemByText(Menu menu, string findString)
		{
			if (menu == null)
			{
				return null;
			}

			var menuItem = menu as MenuItem;

			if (menuItem != null && menuItem.Text == findString)
			{
				return menuItem;
			}

			foreach (MenuItem item in menu.MenuItems)
			{
				var result = FindMenuItemByText(item, findString);
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		#endregion

		#region Control Initialization

		private void DisplayStatusBarWarning(string warning)
		{
			// A null or empty warning hides the icon. Otherwise the icon is shown with the text as
			// its tooltip.
			this.otherToolStripStatusLabel.ToolTipText = warning;
			this.otherToolStripStatusLabel.Visible = !string.IsNullOrEmpty(warning);
		}

		private void SelectInterfaceName(string interfaceName, ListViewItem fallbackItem)
		{
			ListView.ListViewItemCollection items = this.lonWorksInterfacesPane.interfacesList.Items;
			// IndexOfKey matches item Name. A null or unknown name gives -1 and the fallback,
			// which may itself be null and then clears the selection.
			var index = items.IndexOfKey(interfaceName);
			var itemToSelect = (index != -1) ? items[index] : fallbackItem;

			SelectInterfaceItem(itemToSelect);
		}

		private void SelectInterfaceItem(ListViewItem selectedItem)
		{
			lonWorksInterfacesPane.Select();

			var items = lonWorksInterfacesPane.interfacesList.Items;

			//nothing to select, remove all current selection
			if (selectedItem == null)
			{
				lonWorksInterfacesPane.interfacesList.SelectedIndices.Clear();
				return;
			}

			// Select item
			selectedItem.Selected = selectedItem.Focused = true;
			selectedItem.EnsureVisible();
		}

		private void Refresh_Click(object sender, EventArgs e)
		{
			// Refresh (F5) rescans only U60 devices. Ulta devices are rescanned on device-change
			// notifications.
			RefreshUSBDevices((int) USBInterfaceType.U60Interface);
		}

		#endregion

		#region P/Invoke Stuff

		// Imports the functions in the LNS- and LonWorksInterfacesDiag.DLLs
		[DllImport("LdvxProfileProperties.dll",
			CallingConvention = CallingConvention.StdCall, EntryPoint = "Win32EditProfile")]
		protected static extern void Win32EditProfile(string profileName);

		/// <summary>
		/// OnLoad registers the sink with this form's Handle, and ValidateBeforeQuit unregisters
		/// it.
		/// </summary>
		[DllImport("LonworksInterfacesDiag.dll",
			CallingConvention = CallingConvention.StdCall, EntryPoint = "RegisterMessageSink")]
		protected static extern void RegisterMessageSink(IntPtr hSink);

		[DllImport("LonworksInterfacesDiag.dll",
			CallingConvention = CallingConvention.StdCall, EntryPoint = "UnregisterMessageSink")]
		protected static extern void UnregisterMessageSink(IntPtr hSink);

		[DllImport("efc90dyn.dll", CallingConvention = CallingConvention.StdCall,
			EntryPoint = "GarmetecAboutDialogEx3")]
		protected static extern void GarmetecAboutDialogEx3(string AppFullPath, IntPtr BitmapHandle,
			string lpAdditionalInfo, string lpProductGroupKey, uint additionalProducts, uint ProductNameFontSize,
			IntPtr hSink);

		/// <summary>
		/// Releases the bitmap created by GetHbitmap in About_Click.
		/// </summary>
		[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall,
			EntryPoint = "DeleteObject")]
		protected static extern bool DeleteObject(IntPtr hGdiObj);

		/// <summary>
		/// The A suffix selects the ANSI entry point, which matches the default ANSI marshalling of
		/// the string argument.
		/// </summary>
		[DllImport("LnsMts.dll", CallingConvention = CallingConvention.StdCall,
			EntryPoint = "LnsMts_UnlockObjectA")]
		protected static extern uint LnsMts_UnlockObject(string objectName, SE_OBJECT_TYPE objectType);

		#endregion
	}
}
