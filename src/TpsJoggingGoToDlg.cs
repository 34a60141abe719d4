/*
 * Lists the robtarget symbols found by a RAPID symbol search for the active mechanical unit and
 * moves that unit to the chosen one while the Go To button is held down. The constructor builds
 * the controls, sets up the search, restores and then saves the filter settings, and fills the
 * list. Filter scope and filter string are saved per mechanical unit name in the system settings.
 * Activating a list item reads the robtarget's current value into _selPosition, which the button's
 * MouseDown handler passes to StartGoToPosition. MouseUp stops the motion and restores the motion
 * mode saved on MouseDown. Jogging property events refresh the tool and work object labels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Rapid = DRAVEVIO.Robotics.Dcl.Rapid;
using TpsControls = DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Dialog for moving a mechanical unit to a selected robtarget position.
    /// </summary>
    internal class TpsJoggingGoToDlg : GTPUMasterDialog_Input1, ITacDialog, ITacActivation
    {
        /// <summary>
        /// Key prefix, trailing space included; it is joined with the active unit's label text so
        /// that each mechanical unit keeps its own saved filter.
        /// </summary>
        private const string _SETTINGID = "GoToPosition ";
        private const string _FILTERSTRING = "FilterString";
        private const string _FILTERSCOPE = "FilterScope";

        // Member variables
        private TpsResourceManager _tpsRM;
        private Font _fontInfoPnl;
        private Dcl.Jogging _dclJogging;
        private Label _lbMechUnit;
        private Label _lbActiveMechUnit;
        private Label _lbCurrTool;
		private Label _lbActiveTool;
        private Label _lbCurrWobj;
        private Label _lbActiveWobj;
        private Label _lbSelPos;
		private TpsControls.ListView _listView;
		private Rapid.SearchPropertiesLimited _searchProp;
		private Label _lbActFilter;
		private TpsLabel _lbRegExp;
		private Label _lbExe2;
		private Label _lbExe3;		
		private TpsControls.Button _goToBtn;
		private TpsControls.MenuItem _miFilter;
		private TpsCtrlFilterPanel _filterPnl;
		private string _taskUrl;
		private TpsFPSystemSettings _fpSystemSetting;
		private Dcl.Controller _dclController;
		private Rapid.Rapid _rServer;
		private Rapid.RapidDataBrowser _rBrowser;		
		private string _controllerURL;		
		/// <summary>
		/// These two flags pick which searches _updateListView runs: the "RAPID" scope, the task
		/// scope, or both. _setSearchProps sets them from the filter panel's scope.
		/// </summary>
		private bool _builtinSearch = true;
		private bool _installedSearch = true;
		/// <summary>
		/// Current value string of the activated robtarget, sent to StartGoToPosition; it stays
		/// empty until an item is activated.
		/// </summary>
		string _selPosition = string.Empty;
		/// <summary>
		/// Motion mode saved in MouseDown before the switch to GoToPosition and put back in
		/// MouseUp.
		/// </summary>
		private MotionModeType _storedMotionMode;
		private TpsJoggingProperties _joggingProperties;

		#region Constructor, Dispose

		/// <summary>
		/// Constructs an instance of type TpsJoggingGoToDlg.
		/// </summary>
		public TpsJoggingGoToDlg(Dcl.Jogging dclJogging, Dcl.Controller dclController, TpsJoggingProperties joggingProperties)
		{
			try
			{
				_dclJogging = dclJogging;				
				_dclController = dclController;
				_joggingProperties = joggingProperties;

				// The using block disposes the MechUnit once its task name is read; a task named
				// T1 gives _taskUrl "RAPID/T1".
				using (Dcl.Motion.MechUnit mu = new Dcl.Motion.MechUnit(_dclJogging.ActiveMechUnit))
				{
					_taskUrl = "RAPID/" + mu.Task;
				}
				_fontInfoPnl = TpsFont.Font12b;
				_tpsRM = new TpsResourceManager();
				this.Icon = _tpsRM.GetImage("tpu-Jogging32.png");
				this.Text = _tpsRM.GetString("VIEWJOG_GOTOPOSCAPTION");
				_rServer = new Rapid.Rapid();
				_rBrowser = new Rapid.RapidDataBrowser();
				_controllerURL = DclBase.ControllerUrl + "/";
				_fpSystemSetting = new TpsFPSystemSettings(string.Empty);
				// The inherited description, item type, item and action labels are cleared and
				// hidden.
				this.LabelDescription.Text = string.Empty;
				this.LabelDescription.Hide();
				this.LabelItemType.Text = string.Empty;
				this.LabelItemType.Hide();
				this.LabelItem.Text = string.Empty;
				this.LabelItem.Hide();
				this.LabelAction.Text = string.Empty;
				this.LabelAction.Hide();
				// This must run before the steps below, because they read _filterPnl,
				// _lbActiveMechUnit, _lbRegExp and _listView.
				InitializeComponent();
				// The search is by name over variables, persistents and constants of any
				// visibility. The Builtin and Installed flags stay true here; scope is narrowed
				// instead by which block URL _updateListView searches.
				_searchProp.Method = Rapid.SymbolSearchMethod.Name;
				_searchProp.Line = 0;
				_searchProp.Column = 0;
				_searchProp.StackFrame = 0;
				_searchProp.Recursive = true;
				_searchProp.OnlyUsed = false;
				_searchProp.AliasEqualToBase = false;
				_searchProp.EqualInReferenceContext = true;
				_searchProp.ReadOnly = true;
				_searchProp.ReadWrite = true;
				_searchProp.LoopVariable = true;
				_searchProp.Builtin = true;
				_searchProp.Installed = true;
				_searchProp.LocalVisibility = true;
				_searchProp.GlobalVisibility = true;
				_searchProp.Output = Rapid.SymbolSearchOutput.NonArrayInfo;
				_searchProp.Types = Rapid.SymbolType.Variable | Rapid.SymbolType.Persistent | Rapid.SymbolType.Constant;
				// Order matters: restore saved filter, then write it back and set the scope flags,
				// then fill the list.
				_initFilterSettings();
				_setSearchProps();
				_updateListView();
				// This handler is detached in Dispose.
				_joggingProperties.TpsJoggingPropertiesUpdated += this.OnJoggingPropertiesUpdated;
			}
			catch( Exception e )
			{
				ExceptionHelp.GenerateException(this, "TpsJoggingGoToDlg", e);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Release the managed and unmanaged resources used by the TpsJoggingGoToDlg.
			try
			{
				if (!IsDisposed)
				{
					if (disposing)
					{
						// Detaching stops the properties object from calling the handler, which
						// writes to labels disposed below.
						_joggingProperties.TpsJoggingPropertiesUpdated -= this.OnJoggingPropertiesUpdated;

						if (_filterPnl != null)
							_filterPnl.Dispose();
						_filterPnl = null;
						
						if (_lbMechUnit != null)
							_lbMechUnit.Dispose();
						_lbMechUnit = null;

						if (_lbActiveMechUnit != null)
							_lbActiveMechUnit.Dispose();
						_lbActiveMechUnit = null;

						if (_lbCurrTool != null)
							_lbCurrTool.Dispose();
						_lbCurrTool = null;

						if (_lbActiveTool != null)
							_lbActiveTool.Dispose();
						_lbActiveTool = null;						
						
						if (_lbCurrWobj != null)
							_lbCurrWobj.Dispose();
						_lbCurrWobj = null;

						if (_lbActiveWobj != null)
							_lbActiveWobj.Dispose();
						_lbActiveWobj = null;

						if (_lbSelPos != null)
							_lbSelPos.Dispose();
						_lbSelPos = null;

						if (_listView != null)
							_listView.Dispose();
						_listView = null;

						if (_lbActFilter != null)
							_lbActFilter.Dispose();
						_lbActFilter = null;

						if (_lbRegExp != null)
							_lbRegExp.Dispose();
						_lbRegExp = null;

						if (_lbExe2 != null)
							_lbExe2.Dispose();
						_lbExe2 = null;

						if (_lbExe3 != null)
							_lbExe3.Dispose();
						_lbExe3 = null;						
						
						if (_goToBtn != null)
							_goToBtn.Dispose();
						_goToBtn = null;													

						if (_rServer != null)
							_rServer.Dispose();
						_rServer = null;
						
						if (_rBrowser != null)
							_rBrowser.Dispose();
						_rBrowser = null;
					}
					base.Dispose( disposing );
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}

		#endregion

		#region Private methods

		private void _createRobTargetFromSelection()
		{
			try
			{
				// Tag holds the RobSymbolDynamic stored by _updateListView. Its URL is prefixed
				// with the controller URL plus "/".
				_selPosition = _rBrowser.ReadCurrentValue(_controllerURL + ((Rapid.RobSymbolDynamic)_listView.SelectedItem.Tag).Url);
			}
			catch (GeneralException ge)
			{
				// GeneralException is rethrown; any other exception goes to GenerateException.
				ExceptionHelp.ReThrowException(this, "_createRobTargetFromSelection", ge);
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "_createRobTargetFromSelection", e);
			}
		}

		private void _initFilterSettings()
		{
			try
			{
				// Saved filters are restored only when more than 100 robtargets exist. Otherwise
				// the panel keeps the defaults from InitializeComponent, and _setSearchProps then
				// overwrites the saved values with those defaults.
				if (_getNOfPositions() > 100)
				{
					string filterString = _fpSystemSetting.GetProperty(_SETTINGID + _lbActiveMechUnit.Text, _FILTERSTRING);
					if (filterString != null)
						_filterPnl.FilterString = filterString;
					string filterScope = _fpSystemSetting.GetProperty(_SETTINGID + _lbActiveMechUnit.Text, _FILTERSCOPE);
					if (filterScope != null)
					{
						// The scope is saved as the enum name. A missing or unrecognised name
						// falls back to ScopeFilter.No.
						if (filterScope == ScopeFilter.SystemModule.ToString())
							_filterPnl.ActiveScopeFilter = ScopeFilter.SystemModule;
						else if (filterScope == ScopeFilter.InstalledModule.ToString())
							_filterPnl.ActiveScopeFilter = ScopeFilter.InstalledModule;
						else
							_filterPnl.ActiveScopeFilter = ScopeFilter.No;
					}
					else
						_filterPnl.ActiveScopeFilter = ScopeFilter.No;
				}
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "_initFilterSettings", ge);
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "_initFilterSettings", e);
			}
		}

		private int _getNOfPositions()
		{
			int nPositions = 0;
			Rapid.SearchPropertiesLimited sp = _searchProp;
			try
			{
				// Only counts are needed, so no symbol info is requested.
				sp.Output = Rapid.SymbolSearchOutput.NoInfo;
				// Counts from the "RAPID" scope and the task scope are added, e.g. 60 + 50 = 110,
				// which passes the 100 threshold.
				nPositions = _rServer.SearchSymbolsNOfItems(sp, "RAPID/robtarget", "RAPID" );
				nPositions += _rServer.SearchSymbolsNOfItems(sp, "RAPID/robtarget", _taskUrl );
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "_getNOfPositions", ge);
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "_getNOfPositions", e);
			}
			return nPositions;
		}

		private void _setSearchProps()
		{
			try
			{
				// SystemModule searches only the "RAPID" scope, InstalledModule only the task
				// scope, and anything else both. The chosen scope is saved in each case.
				switch (_filterPnl.ActiveScopeFilter)
				{
					case ScopeFilter.SystemModule:
						_builtinSearch = true;
						_installedSearch = false;
						_fpSystemSetting.SetProperty(_SETTINGID + _lbActiveMechUnit.Text, _FILTERSCOPE, ScopeFilter.SystemModule.ToString());
						break;
					case ScopeFilter.InstalledModule:
						_builtinSearch = false;
						_installedSearch = true;
						_fpSystemSetting.SetProperty(_SETTINGID + _lbActiveMechUnit.Text, _FILTERSCOPE, ScopeFilter.InstalledModule.ToString());
						break;
					default:
						_builtinSearch = true;
						_installedSearch = true;
						_fpSystemSetting.SetProperty(_SETTINGID + _lbActiveMechUnit.Text, _FILTERSCOPE, ScopeFilter.No.ToString());
						break;
				}
				// The filter string is shown on screen and saved, and both settings are stored
				// together.
				_lbRegExp.Text = _filterPnl.FilterString;
				_fpSystemSetting.SetProperty(_SETTINGID + _lbActiveMechUnit.Text, _FILTERSTRING, _filterPnl.FilterString);
				_fpSystemSetting.StoreSettings();
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "_setSearchProps", ge);
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "_setSearchProps", e);
			}
		}

		private void _updateListView()
		{
			try
			{
				// Layout is suspended while the list is cleared and rebuilt.
				_listView.SuspendLayout();
				_listView.Items.Clear();
				if (_builtinSearch)
				{
					// The filter panel's regular expression limits the matches by name.
					Rapid.RobSymbolDynamic[] robArr = _rServer.SearchSymbolsAndGetProperties(_searchProp, "RAPID/robtarget", _filterPnl.CreateRegExp(), "RAPID" );
					foreach (Rapid.RobSymbolDynamic robSym in robArr)
					{
						TpsControls.ListViewItem item = new TpsControls.ListViewItem(robSym.Name);
						item.Tag = robSym;
						_listView.Items.Add(item);
					}
				}
				if (_installedSearch)
				{
					Rapid.RobSymbolDynamic[] robArr = _rServer.SearchSymbolsAndGetProperties(_searchProp, "RAPID/robtarget", _filterPnl.CreateRegExp(), _taskUrl );
					foreach (Rapid.RobSymbolDynamic robSym in robArr)
					{
						TpsControls.ListViewItem item = new TpsControls.ListViewItem(robSym.Name);
						item.Tag = robSym;
						_listView.Items.Add(item);
					}
				}
				// Results from both scopes are merged and then sorted in one pass, in the
				// ascending order set in InitializeComponent.
				_listView.Sort();
				// Go To is enabled only while an item is selected.
				_goToBtn.Enabled = _listView.SelectedIndex > -1;
				_listView.ResumeLayout();
				_listView.Invalidate();
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "_updateListView", ge);
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "_updateListView", e);
			}
		}

		#endregion
		
		#region Construction Code		
		/// <summary>
		/// Creates the controls and lays out three info rows (unit, tool, work object), each placed
		/// from the previous row's bounds. The list takes two thirds of the main panel minus 60,
		/// with labels and the Go To button beside it. The filter panel starts hidden with scope
		/// No.
		/// </summary>
		private void InitializeComponent()
		{
			try
			{
				_lbMechUnit = new Label();
				_lbActiveMechUnit = new Label();				
				_lbCurrTool = new Label();
				_lbActiveTool = new Label();				
				_lbCurrWobj = new Label();
				_lbActiveWobj = new Label();
				_lbSelPos = new Label();
				_listView = new TpsControls.ListView();
				_miFilter = new TpsControls.MenuItem();
				_filterPnl = new TpsCtrlFilterPanel();
				_lbActFilter = new Label();
				_lbRegExp = new TpsLabel();
				_lbExe2 = new Label();
				_lbExe3 = new Label();
				_goToBtn = new TpsControls.Button();

				this._lbMechUnit.Size = new Size( 167, 24 );
				this._lbMechUnit.Location = new Point( 5, 7 );
				this._lbMechUnit.Font = _fontInfoPnl;
				this._lbMechUnit.Text = _tpsRM.GetString("VIEWJOG_TXT_GOTOLBLMECHUNIT");

				this._lbActiveMechUnit.Size = new Size( this.Width - this._lbActiveMechUnit.Left, 24 );
				this._lbActiveMechUnit.Location = new Point( _lbMechUnit.Right + 6, _lbMechUnit.Top );
				this._lbActiveMechUnit.Font = _fontInfoPnl;
				this._lbActiveMechUnit.Text = _dclJogging.ActiveMechUnit.Name;
				
				this._lbActiveTool.Size = new Size( 167, 24 );
				this._lbActiveTool.Location = new Point( _lbMechUnit.Left, _lbMechUnit.Bottom + 2 );
				this._lbActiveTool.Font = _fontInfoPnl;
                this._lbActiveTool.Text = _tpsRM.GetString("VIEWJOG_TXT_GOTOLBLACTTOOL");
				
				this._lbCurrTool.Size = new Size( this.Width - this._lbCurrTool.Left, 24 );
				this._lbCurrTool.Location = new Point( _lbActiveTool.Right + 6, _lbActiveTool.Top );
				this._lbCurrTool.Font = _fontInfoPnl;
				this._lbCurrTool.Text = _dclJogging.ActiveTool;				
				
				this._lbActiveWobj.Size = new Size( 167, 24 );
				this._lbActiveWobj.Location = new Point( _lbActiveTool.Left, _lbActiveTool.Bottom + 2 );
				this._lbActiveWobj.Font = _fontInfoPnl;
                this._lbActiveWobj.Text = _tpsRM.GetString("VIEWJOG_TXT_GOTOLBLACTWOBJ");

				this._lbCurrWobj.Size = new Size( this.Width - this._lbCurrWobj.Left, 24 );
				this._lbCurrWobj.Location = new Point( _lbActiveWobj.Right + 6, _lbActiveWobj.Top );
				this._lbCurrWobj.Font = _fontInfoPnl;
				this._lbCurrWobj.Text = _dclJogging.ActiveWorkObject;				
				
				this.InfoPanel.Controls.Add( this._lbMechUnit );
				this.InfoPanel.Controls.Add( this._lbActiveMechUnit );
				this.InfoPanel.Controls.Add( this._lbActiveTool );
				this.InfoPanel.Controls.Add( this._lbCurrTool );
				this.InfoPanel.Controls.Add( this._lbActiveWobj );
				this.InfoPanel.Controls.Add( this._lbCurrWobj );
				this.InfoPanel.Controls.Add( this._lbSelPos );

				this._miFilter.Toggle = true;
				this._miFilter.Image = _tpsRM.GetImage( "Filter32.png" );
				this._miFilter.ImageSelected = _tpsRM.GetImage( "Filter32.png" );
				this._miFilter.Click += new EventHandler(this._miFilter_Click);
				
				this.Menu = new TpsControls.MainMenu();
				this.Menu.MenuItems.Add( this._miFilter );
				this.CancelItemEnabled = true;
				this.CancelItem.Text = _tpsRM.GetString( "COMMON_TXT_CLOSE" );

				// _filterPnl
				this._filterPnl.Location = new Point( this._filterPnl.Left, this.Height - this._filterPnl.Height - 45 );
				this._filterPnl.SendToBack();
				this._filterPnl.Hide();
				this._filterPnl.ActiveScopeFilter = ScopeFilter.No;
				this._filterPnl.FilterButtonClick += new EventHandler(this._filterPnl_FilterButtonClick);

				// _listView							
				this._listView.Size = new Size( ( 2*( this.MainPanel.Width/3 ) ) - 60, this.MainPanel.Height );
				this._listView.Location = new Point( 0, 0 );
				this._listView.View = System.Windows.Forms.View.SmallIcon;
				this._listView.Font = TpsFont.Font14;
				this._listView.ForeColor = Color.Green;
				this._listView.ShowNumberOfItems = true;
				this._listView.Columns.Add( string.Empty, this._listView.Width, HorizontalAlignment.Left );
				this._listView.ShowSelection = true;
				this._listView.Sorting = TpsControls.SortOrder.Ascending;
				this._listView.ItemActivate += new EventHandler( this._listView_ItemClick );
				
				// _lbActFilter
				this._lbActFilter.Size = new Size( 130, 15 );
				this._lbActFilter.Location = new Point( _listView.Right + 5, 2 );
				this._lbActFilter.Font = TpsFont.Font10b;
				this._lbActFilter.ForeColor = Color.Blue;
				this._lbActFilter.Text = _tpsRM.GetString("VIEWJOG_TXT_GOTOLBLACTFILTER");				

				this._lbRegExp.Size = new Size( 130, 15 );
				this._lbRegExp.Location = new Point( _lbActFilter.Right + 5, 2 );
				this._lbRegExp.Font = TpsFont.Font10b;
				this._lbRegExp.ForeColor = Color.Blue;
				this._lbRegExp.Text = string.Empty;

				// _lbExe2
				this._lbExe2.Size = new Size( MainPanel.Width - _listView.Width - 10, 48 );
				this._lbExe2.Location = new Point( _listView.Right + 5, 30 );
				this._lbExe2.Font = TpsFont.Font11b;
				this._lbExe2.Text = _tpsRM.GetString("VIEWJOG_TXT_GOTOHOLDENEBL");				
				
				// _lbExe3
				this._lbExe3.Size = new Size( MainPanel.Width - _listView.Width - 10, 60 );
				this._lbExe3.Location = new Point( _lbExe2.Left, _lbExe2.Bottom + 5);
				this._lbExe3.Font = TpsFont.Font11b;				
				this._lbExe3.Text = string.Format(_tpsRM.GetString("VIEWJOG_TXT_GOTOHOLDGOTOBTN"), string.Empty);

				//_goToBtn
				this._goToBtn.Size = new Size(MainPanel.Width - _listView.Width - 10, 48);
				this._goToBtn.Location = new Point(_listView.Right + 5, MainPanel.Height - _goToBtn.Height - 5);
				this._goToBtn.Font = TpsFont.Font12b;
				this._goToBtn.Text = _tpsRM.GetString("VIEWJOG_TXT_GOTOBTN");
				this._goToBtn.Enabled = this._listView.SelectedIndex > -1;
				this._goToBtn.MouseDown += new MouseEventHandler(this._goToBtn_MouseDown);
				this._goToBtn.MouseUp += new MouseEventHandler(this._goToBtn_MouseUp);

				this.MainPanel.Controls.Add(this._listView);
				this.MainPanel.Controls.Add(this._lbActFilter);
				this.MainPanel.Controls.Add(this._lbRegExp);
				this.MainPanel.Controls.Add(this._lbExe2);
				this.MainPanel.Controls.Add(this._lbExe3);
				this.MainPanel.Controls.Add(this._goToBtn);

				this.Controls.Add( this._filterPnl );
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", e);
			}
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Because the menu item is a toggle, its pressed state shows or hides the filter panel.
		/// </summary>
		private void _miFilter_Click(object sender, EventArgs e)
		{
			try
			{
				if (_miFilter.Pressed)
				{
					_filterPnl.Show();
					_filterPnl.BringToFront();
				}
				else
				{
					_filterPnl.SendToBack();
					_filterPnl.Hide();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_miFilter_Click", ex);
			}
		}

		/// <summary>
		/// Applying the filter saves it and rebuilds the list.
		/// </summary>
		private void _filterPnl_FilterButtonClick(object sender, EventArgs e)
		{
			try
			{
				_setSearchProps();
				_updateListView();
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_filterPnl_FilterButtonClick", ex);
			}
		}

		private void _listView_ItemClick(object sender, EventArgs e)
		{
			try
			{
				_goToBtn.Enabled = _listView.SelectedIndex > -1;
				// The instruction text is the same resource string formatted with the item name;
				// InitializeComponent formats it with an empty string.
				_lbExe3.Text = string.Format(_tpsRM.GetString("VIEWJOG_TXT_GOTOHOLDGOTOBTN"), _listView.SelectedItem.Text);
				// The value is read now, so MouseDown can start motion without a read of its own.
				_createRobTargetFromSelection();
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_listView_ItemClick", ex);
			}
		}

		/// <summary>
		/// Motion runs while the button is held. Mastership covers only the mode switch and the
		/// start call, and is released in finally only if it was obtained. If RequestMaster throws,
		/// isMaster stays false and nothing is released.
		/// </summary>
		private void _goToBtn_MouseDown(object sender, MouseEventArgs e)
		{
			bool isMaster = false;
			try
			{
				try
				{				
					_dclController.RequestMaster(MastershipResource.Jogging);
					isMaster = true;
					// The current mode is saved before switching, so MouseUp can restore it.
					this._storedMotionMode = this._dclJogging.ActiveMotionMode;
					this._dclJogging.ActiveMotionMode = MotionModeType.GoToPosition;							
					_dclJogging.StartGoToPosition(_selPosition);
				}
				catch (Exception le)
				{
					ExceptionHelp.HandleException(this, "_goToBtn_MouseDown", le);
				}
			}
			finally
			{
				if (isMaster)
				{
					_dclController.ReleaseMaster(MastershipResource.Jogging);
				}
			}
		}

		private void _goToBtn_MouseUp(object sender, MouseEventArgs e)
		{
			bool isMaster = false;
			try
			{
				try
				{
					// Motion is stopped before mastership is requested again to restore the saved
					// mode.
					_dclJogging.StopGoToPosition();
					_dclController.RequestMaster(MastershipResource.Jogging);
					isMaster = true;
					_dclJogging.ActiveMotionMode = this._storedMotionMode;
				}
				catch (Exception le)
				{
					ExceptionHelp.HandleException(this, "_goToBtn_MouseUp", le);
				}
			}
			finally
			{
				if (isMaster)
				{
					_dclController.ReleaseMaster(MastershipResource.Jogging);
				}
			}
		}

		private void OnJoggingPropertiesUpdated(object sender, TpsJoggingPropertiesUpdatedEventArgs args)
		{
			try
			{
				// A Tool update refreshes only the tool label and a WorkObject update only the
				// work object label. ActiveMechUnit and All refresh both, but the mechanical unit
				// label is not changed.
				if (args.Reason == JoggingPropertiesUpDateReason.Tool)
				{
					_lbCurrTool.Text = _dclJogging.ActiveTool;
					this.InfoPanel.Invalidate();
				}
				else if (args.Reason == JoggingPropertiesUpDateReason.WorkObject)
				{
					_lbCurrWobj.Text = _dclJogging.ActiveWorkObject;
					this.InfoPanel.Invalidate();
				}
				else if (args.Reason == JoggingPropertiesUpDateReason.ActiveMechUnit || args.Reason == JoggingPropertiesUpDateReason.All)
				{
					_lbCurrTool.Text = _dclJogging.ActiveTool;
					_lbCurrWobj.Text = _dclJogging.ActiveWorkObject;
					this.InfoPanel.Invalidate();
				}
			}
			catch (Exception e)
			{
				ExceptionHelp.HandleException(this, "OnJoggingPropertiesUpdated", e);
			}
		}
		#endregion

		#region ITacDialog
		/// <summary>
		/// OpenDialog does nothing, and CloseDialog always returns a null result object.
		/// </summary>
		public void OpenDialog()
		{
		}
		public void CloseDialog(out object dialogResultObject)
		{
			dialogResultObject = null;
		}
		#endregion

		#region ITacActivation
		public void Deactivate()
		{
		}
		/// <summary>
		/// Activation re-runs the search so the list shows the current RAPID data.
		/// </summary>
		public void Activate()
		{
			_updateListView();
		}
		#endregion
	}
}
