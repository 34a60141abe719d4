/*
 * Shows the tool, work-object or payload RAPID data of the jogging context in a list and lets the
 * user make one of them the active value on the controller. Init stores the jogging and controller
 * objects, reads the two UAS grants and the view level, builds the controls, fills the list
 * through UpdateList, builds the Data menu through updateMenu and subscribes updateMenu to
 * XML_FILE_CHANGED. The chosen row is shared through _currentObject, _currentValue and LabelItem,
 * which UpdateList and ListView_Click keep up to date. ActionItem_Click writes the choice through
 * SetValue while holding Configuration mastership. The Data menu commands open sub-dialogs whose
 * Closed handlers dispose them and reload the list. Copy chains a name pad, a validating Closing
 * handler and a write dialog, and keeps the objects in between in fields.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using DRAVEVIO.Robotics.Dcl;
	using DRAVEVIO.Robotics.Dcl.Rapid;
	using DRAVEVIO.Robotics.Dcl.Motion;
	using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
	using DRAVEVIO.Robotics.Controllers.MotionDomain;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using DRAVEVIO.Robotics.Tps.Settings;
    using DRAVEVIO.Robotics.Tps.Resources;
    using DRAVEVIO.Robotics.Tps.Calibration;

	/// <summary>
	/// The public constructor sets nothing. Init fills every field the other methods read, builds
	/// the controls and loads the list, so no other member can work before Init has run.
	/// </summary>
	internal class TpsJoggingDialog : GTPUMasterDialog_Input1
	{
		/// <summary>
		/// Chooses which kind of jogging data the dialog lists, reads and activates. It drives the
		/// switches in UpdateList, ActionItem_Click, SetValue, CancelItem_Click, On_miDefineClick
		/// and the two data type helpers. PayLoadDialog also keeps the separator and Define out of
		/// the Data menu.
		/// </summary>
		public enum TpsJoggingDialogType 
		{
			ToolDialog = 0,
			WorkObjectDialog = 1,
			PayLoadDialog = 2,
		}

		private TpsResourceManager _tpsRM = new TpsResourceManager();
		/// <summary>
		/// Source of the listed data and of the active tool, work object or payload. Dispose clears
		/// this reference.
		/// </summary>
		private	Dcl.Jogging	            _dclJogging	= null;
        /// <summary>
        /// Used for the UAS grant checks in Init and for requesting and releasing Configuration
        /// mastership in SetValue.
        /// </summary>
        private Controller          _dclController = null;
		/// <summary>
		/// Each row carries its RapidDataInfo in Tag. Its columns are the name, the module URL and
		/// the scope label from getDataScope.
		/// </summary>
		private ListView		    _listView = null;
		private ColumnHeader		_col1 = null;
		private ColumnHeader		_col2 = null;
		private ColumnHeader		_col3 = null;
        
        /// <summary>
        /// The Data menu subitems are created once. updateMenu removes all of them and adds back
        /// only those the grants and the view level allow.
        /// </summary>
        private MenuItem _miChangeDeclaration = null;
        private MenuItem _miChangeValue = null;
        private MenuItem _miDelete = null;
        /// <summary>
        /// Separator that is added only together with Define, so it never appears in the payload
        /// dialog.
        /// </summary>
        private MenuItem _miSpace = null;
        private MenuItem _miDefine = null;
        private MenuItem _miCopy = null;

        /// <summary>
        /// Name of the row the dialog treats as chosen. UpdateList matches rows against it, and
        /// ListView_Click and UpdateList overwrite it.
        /// </summary>
        private string _currentValue = string.Empty;
		private string _title;
		/// <summary>
		/// Set once in Init and read by every type switch afterwards.
		/// </summary>
		private TpsJoggingDialogType _currentJoggingDlgType;

		private MenuItem m_cmdBarAddItem = null;
		private MenuItem _cmdBarDataItem = null;
		/// <summary>
		/// Info of the chosen row. ActionItem_Click passes its Name to SetValue.
		/// </summary>
		private RapidDataInfo _currentObject = null;

		/// <summary>
		/// Created in Init and read again by each updateMenu run, so it must exist before the first
		/// menu build.
		/// </summary>
		private DRAVEVIO.Robotics.Tps.Settings.TpsFPSystemSettings fpSystemSetting = null;
		
		/// <summary>
		/// A null grant is taken as lacking the right: updateMenu then hides the command or
		/// attaches the access-denied handler instead of the real one.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Controller.Grant _grantEDIT = null;

		private DRAVEVIO.Robotics.Dcl.Controller.Grant _grantCURR = null;

        /// <summary>
        /// Localized scope labels. Init loads them before UpdateList because getDataScope copies
        /// them into the list rows.
        /// </summary>
        private string _frStrGlobal = string.Empty;
        private string _frStrLocal  = string.Empty;
        private string _frStrTask   = string.Empty;
        private string _frStrStack  = string.Empty;

        /// <summary>
        /// Data being copied. It is held between On_miCopyClick and the pad and write handlers, and
        /// released on cancel, on controller error, on the next copy or in Dispose.
        /// </summary>
        private RapidData sourceData;
        /// <summary>
        /// Unnamed copy target. aPad_Closed gives it its name and _createCopyInstance completes it
        /// from sourceData.
        /// </summary>
        private RapidData newRapidData;

        /// <summary>
        /// Name entry pad of the copy command. aPad_Closing and aPad_Closed read its DialogResult
        /// and SelectedText.
        /// </summary>
        private AlphaPad aPad;

        /// <summary>
        /// Write dialog of the copy. It is disposed in _createCopyInstance when it could not be
        /// shown, or in _onRdWRiteClosed after it closes.
        /// </summary>
        private TpsCtrlRapidDataWrite ctrlRdWrite;

        string _uasViewLevel = string.Empty;
        /// <summary>
        /// True when the view level equals uasview. Restricted commands then stay visible and
        /// answer with the access-denied message instead of being blanked.
        /// </summary>
        bool showMsg;
        /// <summary>
        /// Set by updateMenu when the Data menu is disabled, so that no popup handler is attached
        /// to it in that run.
        /// </summary>
        bool _cmdBarDataItemFlag;

		public TpsJoggingDialog()
		{
		}

		//==============================================================
		protected void Init(Dcl.Jogging dclJogging, Controller dclController, TpsJoggingDialogType dialogType, string columnTitle,string description, string caption)
		{
		    // The order of steps matters. _title must be set before InitializeComponent because
		    // the first column header reads it. The type, jogging object and scope labels must be
		    // set before UpdateList fills rows. fpSystemSetting must exist before updateMenu reads
		    // it. ABBinit runs after the list exists and gives it the name that the double-click
		    // handler tests. Any exception goes to ExceptionHelp.GenerateException.
		    try
		    {
                _title = columnTitle;
                LabelDescription.Text = description;
                this.Text = caption;

                _currentJoggingDlgType = dialogType;

                _dclJogging = dclJogging;
                _dclController = dclController;
                // CheckUASRights returns a Grant object. Only whether each grant is null is used
                // later, to choose the menu handlers.
                _grantEDIT = _dclController.CheckUASRights("UAS_RAPID_EDIT");
                _grantCURR = _dclController.CheckUASRights("UAS_RAPID_CURRVALUE");
                //Setting global,local task stack
                _frStrGlobal = this._tpsRM.GetString("VIEWRDA_TXT_GLOBAL");
                _frStrLocal = this._tpsRM.GetString("VIEWRDA_TXT_LOCAL");
                _frStrTask = this._tpsRM.GetString("VIEWRDA_TXT_DECINTASK");
                _frStrStack = this._tpsRM.GetString("VIEWRDA_TXT_STACK");

                fpSystemSetting = new TpsFPSystemSettings(string.Empty);
                // Read here once for the initial state. updateMenu reads it again on every run, so
                // a changed setting takes effect on the next rebuild.
                _uasViewLevel = fpSystemSetting.GetProperty("UASViewLevel", "level");

                this.InitializeComponent();

                // true makes the list start from the value that is active on the controller rather
                // than from an earlier pick.
                UpdateList(true);

                ABBinit();
                // Called with nulls because the same method also serves as the reflector handler
                // subscribed on the next line.
                this.updateMenu(null, null);

                // Rebuilds the menu whenever XML_FILE_CHANGED is reflected. Dispose unsubscribes
                // the same handler for the same category.
                TafReflector.SubscribeCategory(this, new TafReflectorEventHandler(this.updateMenu), "XML_FILE_CHANGED");
                this.Name = "Jog";
            }
		    catch (Exception exc)
		    {
		        ExceptionHelp.GenerateException(this, "Init", exc);
		    }
        }

		//==============================================================
		public void UpdateList(bool readActive)
		{
		    // Loads all data of the dialog's kind, filters it with _removeLocalItemAndArrays and
		    // refills the list. With readActive true, _currentValue is first replaced by the
		    // controller's active value. With false it keeps the last pick, which is how
		    // DialogClosed keeps the user's row selected after an edit. The row whose name equals
		    // _currentValue is selected; otherwise the last row added is selected. After sorting,
		    // that row is scrolled into view, and ActionItem is enabled only if a row ends up
		    // selected.
		    try
		    {
                // Stays -1 unless a row is selected, which leaves EnsureVisible and SelectedIndex
                // untouched below.
                int selectedIndex = -1;
                ListViewItem lwi;
                ListViewItem selectedItem = null;
                RapidDataInfo[] rdInfoLocal = new RapidDataInfo[0];
                RapidDataInfo[] allRdInfo = new RapidDataInfo[0];
                // The same three-way choice of active value recurs in ActionItem_Click,
                // CancelItem_Click and SetValue; a default type loads nothing.
                switch (this._currentJoggingDlgType)
                {
                    case TpsJoggingDialogType.ToolDialog:
                        allRdInfo = this._dclJogging.GetTools();
                        // Keeps only scalar variables that are built in or not local, so the list
                        // shows no arrays, non-variables or local data.
                        this._removeLocalItemAndArrays(allRdInfo, out rdInfoLocal);
                        if (readActive)
                        {
                            _currentValue = this._dclJogging.ActiveTool;
                        }
                        break;
                    case TpsJoggingDialogType.WorkObjectDialog:
                        allRdInfo = this._dclJogging.GetWorkObjects();
                        this._removeLocalItemAndArrays(allRdInfo, out rdInfoLocal);
                        if (readActive)
                        {
                            this._currentValue = this._dclJogging.ActiveWorkObject;
                        }
                        break;
                    case TpsJoggingDialogType.PayLoadDialog:
                        allRdInfo = this._dclJogging.GetPayLoadObjects();
                        this._removeLocalItemAndArrays(allRdInfo, out rdInfoLocal);
                        // The payload case distinguishes the modal payload modes; other dialog
                        // types just read ActiveTool or ActiveWorkObject.
                        if (readActive)
                        {
                            // In the Active payload mode the active payload is read. In the Locally
                            // mode the total payload is read, and only when the active mechanical
                            // unit is a robot. In every other case _currentValue keeps its
                            // previous text.
                            if (this._dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
                            {
                                this._currentValue = this._dclJogging.ActivePayLoad;
                            }
                            else
                            {
                                if (this._dclJogging.ModalPayloadMode == ModalPayloadActive.Locally)
                                {
                                    if (this._dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
                                    {
                                        this._currentValue = this._dclJogging.TotalPayLoad;
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Shows the wanted value at once. It is overwritten below if the filtered rows do
                // not contain it.
                this.LabelItem.Text = this._currentValue;
                bool currentValueFound;
                // Layout is suspended while every row is replaced and resumed after sorting.
                this._listView.SuspendLayout();
                this._listView.Items.Clear();

                if (rdInfoLocal != null)
                {
                    currentValueFound = false;
                    foreach (RapidDataInfo info in rdInfoLocal)
                    {
                        lwi = new ListViewItem(info.Name);
                        lwi.SubItems.Add(info.ModuleUrl);
                        lwi.SubItems.Add(this.getDataScope(info));
                        lwi.Tag = info;
                        //changing code to reflect CurrentValue
                        if (this._currentValue == info.Name)
                        {
                            currentValueFound = true;
                            lwi.Selected = true;
                            selectedItem = lwi;
                            this._listView.Items.Add(lwi);
                            // This index is the position before sorting. It is computed again from
                            // the item reference after Sort.
                            selectedIndex = this._listView.Items.IndexOf(lwi);
                            this._currentObject = (RapidDataInfo)lwi.Tag;
                            this.LabelItem.Text = this._currentValue;
                        }
                        else
                        {
                            this._listView.Items.Add(lwi);
                        }
                    }
                    // When the active name is not among the listed rows, for example local or
                    // array data, or an empty active value, the last row added becomes the choice.
                    // _currentValue and LabelItem then name a row the dialog can set.
                    if (!currentValueFound)
                    {

                        this._listView.Items[this._listView.Items.Count - 1].Selected = true;
                        selectedItem = this._listView.Items[this._listView.Items.Count - 1];
                        this._currentObject = (RapidDataInfo)this._listView.Items[this._listView.Items.Count - 1].Tag;
                        this._currentValue = this._listView.Items[this._listView.Items.Count - 1].Text;
                        this.LabelItem.Text = this._listView.Items[this._listView.Items.Count - 1].Text;
                    }
                }
                // Sorting can move the selected row, so its index is taken again from selectedItem
                // just below.
                this._listView.Sort();
                if (selectedItem != null)
                {
                    selectedIndex = this._listView.Items.IndexOf(selectedItem);
                }
                this._listView.ResumeLayout();
                // Scrolling and selecting happen after ResumeLayout, so they act on the sorted,
                // laid-out list.
                if (selectedIndex > -1)
                {
                    this._listView.EnsureVisible(selectedIndex);
                    this._listView.SelectedIndex = selectedIndex;
                    this._listView.Invalidate();
                }
                // ActionItem stays disabled when nothing could be selected, so Apply can only run
                // with a row chosen.
                base.ActionItem.Enabled = this._listView.SelectedIndex > -1;
            }
            catch (Exception exc)
		    {
		        ExceptionHelp.GenerateException(this, "UpdateList", exc);
		    }
        }

		//==============================================================
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The IsDisposed check keeps the cleanup to one run. With disposing true it
			// unsubscribes the XML_FILE_CHANGED handler and disposes the list. It also disposes
			// any source, copy and pad left over from an unfinished copy, then drops the jogging
			// and controller references before base.Dispose. With disposing false nothing here
			// runs, base.Dispose included.
			try
			{
				if (!this.IsDisposed)
				{
					if (disposing)
					{
						// Dispose managed resources.
                        TafReflector.UnsubscribeCategory(this, new TafReflectorEventHandler(this.updateMenu), "XML_FILE_CHANGED");

						if (_listView != null)
						{
							this._listView.Dispose();
							this._listView = null;
						}
                        // These copy objects are still held when the dialog closes during a copy,
                        // or after a finished copy, because _onRdWRiteClosed does not release
                        // them.
                        if (sourceData != null)
                        {
                            this.sourceData.Dispose();
                            this.sourceData = null;
                        }
                        if (newRapidData != null)
                        {
                            this.newRapidData.Dispose();
                            this.newRapidData = null;
                        }
                        if (aPad != null)
                        {
                            this.aPad.Dispose();
                            this.aPad = null;
                        }
                        _dclJogging = null;
                        _dclController = null;

						base.Dispose(disposing);
					}
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "Dispose", exc);
			}
		}

        //==============================================================
        private void InitializeComponent()
        {
			try
			{
				this._col1 = new ColumnHeader();
				this._col1.Text = this._title;
				this._col1.Width = 140;
				this._col2 = new ColumnHeader();
				this._col2.Text = this._tpsRM.GetString("VIEWJOG_TXT_DEFINEDIN");
                this._col2.Width = 380;
				this._col3 = new ColumnHeader();
				this._col3.Text = this._tpsRM.GetString("VIEWJOG_TXT_SCOPE");

				this._listView = new ListView();
				this._listView.Location = new System.Drawing.Point(2, -1);
				this._listView.Size = new System.Drawing.Size(636, 224);
				this._listView.View = System.Windows.Forms.View.Details;
				this._listView.BackColor = Color.White;
				this._listView.Columns.Add(this._col1);
				this._listView.Columns.Add(this._col2);
				this._listView.Columns.Add(this._col3);
				
				this._listView.ForeColor = System.Drawing.Color.Green;
				this._listView.ShowNumberOfItems = true;
				this._listView.ShowSelection = true;
				this._col3.Width = this._listView.Width - (this._col1.Width + this._col2.Width);

                this._miChangeDeclaration = new MenuItem();
                this._miChangeDeclaration.Text = this._tpsRM.GetString("VIEWJOG_TXT_CHANGEDECL");
                this._miChangeValue = new MenuItem();
                this._miChangeValue.Text = this._tpsRM.GetString("VIEWJOG_TXT_CHANGEVALUE");
                this._miDelete = new MenuItem();
                this._miDelete.Text = this._tpsRM.GetString("VIEWJOG_TXT_DELETE");
                this._miSpace = new MenuItem();
                this._miSpace.Text = "-";
                this._miDefine = new MenuItem();
                this._miDefine.Text = this._tpsRM.GetString("VIEWJOG_TXT_DEFINE");
                this._miCopy = new MenuItem();
                this._miCopy.Text = this._tpsRM.GetString("VIEWJOG_TXT_COPY");

                this.m_cmdBarAddItem = new MenuItem();
				this.m_cmdBarAddItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_ADD");
                this.m_cmdBarAddItem.Enabled = true;
                
				this._cmdBarDataItem = new MenuItem();
                this._cmdBarDataItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_DATA");
				this._cmdBarDataItem.Enabled = true;

				this._listView.Click +=new EventHandler(ListView_Click);
				this._listView.DoubleClick +=new EventHandler(this._listView_DoubleClick);

                this.LabelItemType.Text = this._tpsRM.GetString("VIEWJOG_TXT_CSEL");
                this.LabelAction.Text = this._tpsRM.GetString("VIEWJOG_TXT_SELECTITEM");

				this.MainPanel.Controls.Add(_listView);

				base.Menu = new MainMenu();
				base.Menu.MenuItems.Add(this.m_cmdBarAddItem);
				base.Menu.MenuItems.Add(this._cmdBarDataItem);

				base.CancelItemEnabled = true;
				base.ActionItemEnabled = true;
				base.ActionItem.Enabled = false;

				
                base.Icon = this._tpsRM.GetImage("tpu-Jogging32.png");

            }
			catch (Exception exc)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", exc);
			}
		}

        /// <summary>
        /// Acts only without the edit right. When showMsg is false, so the commands are blanked, a
        /// double-click on the list named JogLV shows the access-denied message. With showMsg true,
        /// or with the edit right, a double-click does nothing here.
        /// </summary>
        private void _listView_DoubleClick(object sender, EventArgs e)
        {
            if (this._grantEDIT == null)
            {
                if (!this.showMsg && sender != null)
                {
                    if (((ListView)sender).Name == "JogLV")
                    {
                        this.uas_ListView_Click(null, null);
                    }
                }
            }
        }
    	//==============================================================
	
		private void ABBinit()
		{
			// The double-click handler compares against this name, so renaming it here silences
			// that handler's message.
			this._listView.Name = "JogLV";
		}

        //==============================================================
		private void updateMenu(object sender, TafReflectionMessage msg)
		{
		    // Rebuilds the Add command and the Data submenu from the two grants and the view
		    // level. It runs from Init and on every XML_FILE_CHANGED, so it starts by removing all
		    // subitems. Each handler is removed before it is added again, so repeated runs do not
		    // stack the same handler. Without the edit right, commands are either shown but denied
		    // (showMsg) or blanked. With it, they get their real handlers.
		    try
		    {
                // Reset on every run. Only the branch that disables the Data menu sets it.
                this._cmdBarDataItemFlag = false;

                // Read again because the view level may have changed when XML_FILE_CHANGED
                // arrives.
                this._uasViewLevel = fpSystemSetting.GetProperty("UASViewLevel", "level");

                this.showMsg = this._uasViewLevel.Equals(UASViewLevelTypes.uasview.ToString());

                // All subitems are removed first, so each branch below builds the Data menu from
                // empty.
                this._cmdBarDataItem.MenuItems.Remove(this._miChangeDeclaration);
                this._cmdBarDataItem.MenuItems.Remove(this._miChangeValue);
                this._cmdBarDataItem.MenuItems.Remove(this._miDelete);
                this._cmdBarDataItem.MenuItems.Remove(this._miSpace);
                this._cmdBarDataItem.MenuItems.Remove(this._miDefine);
                this._cmdBarDataItem.MenuItems.Remove(this._miCopy);

                // No edit right: the Add command is shown and denied in view mode, otherwise it is
                // blanked and disabled.
                if (this._grantEDIT == null)
                {
                    if (this.showMsg)
                    {
                        this.m_cmdBarAddItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_ADD");
                        this.m_cmdBarAddItem.Enabled = true;
                        this.m_cmdBarAddItem.Click -= new EventHandler(this.uas_ListView_Click);
                        this.m_cmdBarAddItem.Click += new EventHandler(this.uas_ListView_Click);
                    }
                    else
                    {
                        this.m_cmdBarAddItem.Text = string.Empty;
                        this.m_cmdBarAddItem.Enabled = false;
                    }

                    // Neither edit nor current-value right: in view mode every Data subitem shows
                    // the access-denied message; otherwise the whole Data menu is blanked.
                    if (this._grantCURR == null)
                    {
                        if (this.showMsg)
                        {
                            this._cmdBarDataItem.Text = this._tpsRM.GetString("VIEWJOG_TXT_DATA");
                            this._cmdBarDataItem.Enabled = true;

                            this._miChangeDeclaration.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miChangeDeclaration.Click += new EventHandler(this.uas_ListView_Click);
                            this._cmdBarDataItem.MenuItems.Add(this._miChangeDeclaration);

                            this._miChangeValue.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miChangeValue.Click += new EventHandler(this.uas_ListView_Click);
                            this._cmdBarDataItem.MenuItems.Add(this._miChangeValue);

                            this._miCopy.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miCopy.Click += new EventHandler(this.uas_ListView_Click);
                            this._cmdBarDataItem.MenuItems.Add(this._miCopy);

                            this._miDelete.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miDelete.Click += new EventHandler(this.uas_ListView_Click);
                            this._cmdBarDataItem.MenuItems.Add(this._miDelete);

                            // Payload data has no Define command, so the separator and Define are
                            // left out for it.
                            if (this._currentJoggingDlgType != TpsJoggingDialogType.PayLoadDialog)
                            {
                                this._cmdBarDataItem.MenuItems.Add(this._miSpace);

                                this._miDefine.Click -= new EventHandler(this.uas_ListView_Click);
                                this._miDefine.Click += new EventHandler(this.uas_ListView_Click);
                                this._cmdBarDataItem.MenuItems.Add(this._miDefine);
                            }
                        }
                        else
                        {
                            // Disabled with empty text. The flag keeps the popup handler from
                            // being attached at the end of this branch.
                            this._cmdBarDataItem.Text = string.Empty;
                            this._cmdBarDataItem.Enabled = false;
                            this._cmdBarDataItemFlag = true;
                        }
                    }
                    else
                    {
                        // Current-value right without edit right: Change Value always opens the
                        // real value editor. In view mode the other subitems are present but
                        // denied; otherwise Change Value is the only subitem.
                        if (this.showMsg)
                        {
                            this._miChangeDeclaration.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miChangeDeclaration.Click += new EventHandler(this.uas_ListView_Click);
                            this._cmdBarDataItem.MenuItems.Add(this._miChangeDeclaration);
                        }

                        this._cmdBarDataItem.MenuItems.Add(this._miChangeValue);
                        this._miChangeValue.Click -= new EventHandler(this.On_miChangeValueClick);
                        this._miChangeValue.Click +=new EventHandler(this.On_miChangeValueClick);

                        if (this.showMsg)
                        {
                            this._miCopy.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miCopy.Click += new EventHandler(this.uas_ListView_Click);
                            this._cmdBarDataItem.MenuItems.Add(this._miCopy);

                            this._miDelete.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miDelete.Click += new EventHandler(this.uas_ListView_Click);
                            this._cmdBarDataItem.MenuItems.Add(this._miDelete);

                            if (this._currentJoggingDlgType != TpsJoggingDialogType.PayLoadDialog)
                            {
                                this._cmdBarDataItem.MenuItems.Add(this._miSpace);

                                this._miDefine.Click -= new EventHandler(this.uas_ListView_Click);
                                this._miDefine.Click += new EventHandler(this.uas_ListView_Click);
                                this._cmdBarDataItem.MenuItems.Add(this._miDefine);
                            }
                        }
                    }
                    // The popup handler sets the enabled state of the subitems from the module
                    // attributes each time the Data menu opens.
                    if (!this._cmdBarDataItemFlag)
                    {
                        this._cmdBarDataItem.PopUp -= new EventHandler(this._onContextMenuPopup);
                        this._cmdBarDataItem.PopUp += new EventHandler(this._onContextMenuPopup);
                    }
                        
                }
                else
                {
                    // With the edit right, Change Value still depends on the current-value right.
                    // Without it, Change Value is denied in view mode and absent otherwise.
                    if(this._grantCURR == null)
                    {
                        if (this.showMsg)
                        {
                            this._cmdBarDataItem.MenuItems.Add(this._miChangeValue);
                            this._miChangeValue.Click -= new EventHandler(this.uas_ListView_Click);
                            this._miChangeValue.Click += new EventHandler(this.uas_ListView_Click);
                        }
                    }
                    else
                    {
                        this._cmdBarDataItem.MenuItems.Add(this._miChangeValue);
                        this._miChangeValue.Click -= new EventHandler(this.On_miChangeValueClick);
                        this._miChangeValue.Click +=new EventHandler(this.On_miChangeValueClick);
                    }
                    // Each command handler is removed before it is attached, so it runs once a click.
                    this._miChangeDeclaration.Click -= new EventHandler(this.On__miChangeDeclarationClick);
                    this._miChangeDeclaration.Click +=new EventHandler(this.On__miChangeDeclarationClick);
                    this._cmdBarDataItem.MenuItems.Add(this._miChangeDeclaration);

                    this._miCopy.Click -= new EventHandler(this.On_miCopyClick);
                    this._miCopy.Click += new EventHandler(this.On_miCopyClick);
                    this._cmdBarDataItem.MenuItems.Add(this._miCopy);

                    
                    this._miDelete.Click -= new EventHandler(this.On_miDeleteClick);
                    this._miDelete.Click += new EventHandler(this.On_miDeleteClick);
                    _cmdBarDataItem.MenuItems.Add(this._miDelete);

                    // Define is added only for tool and work-object dialogs, matching the two
                    // calibration cases in On_miDefineClick.
                    if (this._currentJoggingDlgType != TpsJoggingDialogType.PayLoadDialog)
                    {
                        this._cmdBarDataItem.MenuItems.Add(this._miSpace);

                        this._miDefine.Click -= new EventHandler(this.On_miDefineClick);
                        this._miDefine.Click +=new EventHandler(this.On_miDefineClick);
                        this._cmdBarDataItem.MenuItems.Add(this._miDefine);
                    }

                    // Only this branch wires Add to Add_CmdBarItemPressed. Without the edit right,
                    // Add is blanked or denied.
                    this._cmdBarDataItem.PopUp -= new EventHandler(this._onContextMenuPopup);
                    this._cmdBarDataItem.PopUp += new EventHandler(this._onContextMenuPopup);
                    this.m_cmdBarAddItem.Click -= new EventHandler(this.Add_CmdBarItemPressed);
				    this.m_cmdBarAddItem.Click += new EventHandler(this.Add_CmdBarItemPressed);
                }
		    }
		    catch (Exception exc)
		    {
		        ExceptionHelp.GenerateException(this, "updateMenu", exc);
		    }
        }

		//==============================================================
		protected override void ActionItem_Click(object sender, EventArgs e)
		{
			// Reads the active value of the dialog's kind from the controller again and calls
			// SetValue only when it differs from the chosen row. The base handler runs only when
			// the write succeeded or no write was needed. With no selection, result stays false
			// and the base handler is not called.
			try
			{
                bool result = false;
				if (this._listView.SelectedIndex != -1)
				{
                    string currentValue = string.Empty;
                    switch(_currentJoggingDlgType)
                    {
                        case TpsJoggingDialogType.ToolDialog :
                                currentValue = _dclJogging.ActiveTool;
                            break;
                        case TpsJoggingDialogType.WorkObjectDialog :
                                currentValue = _dclJogging.ActiveWorkObject;
                            break;
                        case TpsJoggingDialogType.PayLoadDialog :
                            {
                                // In payload modes other than Active, or Locally with a robot
                                // unit, currentValue stays empty, so any chosen row counts as
                                // different and SetValue is attempted.
                                if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
                                {
                                    currentValue = _dclJogging.ActivePayLoad;
                                }
                                else
                                {
                                        if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally)
                                        {
                                            if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
                                            {
                                                currentValue = _dclJogging.TotalPayLoad;
                                            }
                                        }
                                }
                            }
                            break;
                    }
                    // Example: active "tool0" and chosen "tool1" calls SetValue("tool1",
                    // ToolDialog). Chosen "tool0" sets result to true with no write and no
                    // mastership request.
                    if (currentValue != _currentObject.Name)
                    {
                        result = this.SetValue(this._currentObject.Name, this._currentJoggingDlgType);
                    }
                    else
                    {
                        result = true;
                    }
				}
                if (result)
                {
                    base.ActionItem_Click(sender, e);
                }
			}
            catch (DRAVEVIO.Robotics.GeneralException e1)
            {
                // For the one error code tested here, the VIEWRCO_TXT_REQMASTERFAILED message is
                // shown and the base handler still runs. Every GeneralException, this one
                // included, is then passed to HandleException.
                if (e1.HResult == -1073445862)
                {
                    GTPUMessageBox.Show(Parent, null, this._tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED"), this._tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION"), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK);
                    base.ActionItem_Click(sender, e);
                }
                ExceptionHelp.HandleException(this, "ActionItem_Click", e1);
            }
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "ActionItem_Click", exc);
			}
		}

        //==============================================================
        /// <summary>
        /// Remove all local items and array items
        /// </summary>
        /// <param name="items">Collection containing local items</param>
        /// <param name="clearedList">Cleared list</param>
        private void _removeLocalItemAndArrays(RapidDataInfo[] items, out RapidDataInfo[] clearedList)
        {
            // Keeps an item only if it has no dimensions, is a Variable, and is built in or not
            // local. Example: a non-local scalar variable tool1 is kept. The same variable
            // declared local is dropped unless IsBuiltIn is true. Any array is dropped.
            // clearedList stays null when the loop throws, which is why UpdateList checks it for
            // null.
            clearedList = null;
            try
            {
                ArrayList _tempArrayList = new ArrayList();
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].Dimensions.Length == 0 && items[i].SymbolType == SymbolType.Variable)
                    {
                        // Built-in data passes even when it is local.
                        if (items[i].IsBuiltIn || !items[i].IsLocal)
                        {
                            _tempArrayList.Add(items[i]);
                        }
                    }
                }
                // ToArray with the element type gives a typed RapidDataInfo array instead of an
                // object array.
                clearedList = (RapidDataInfo[])_tempArrayList.ToArray(typeof(RapidDataInfo));
            }
            catch (System.Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_removeLocalItemAndArrays", exc);
            }
        }

        //==============================================================
        private Module GetModule(RapidDataInfo info)
        {
            // Builds a Module handle for the data's declaring module from its task and module
            // names.
            TaskInfo task = new TaskInfo(info.TaskName);
            ModuleInfo modInfo = new ModuleInfo(info.ModuleName, task);
            return new Module(modInfo);
        }

        //==============================================================
        private bool IsValid(RapidDataInfo info, ref string component)
		{
            // Built-in data counts as valid without inspection. Other data is checked through a
            // temporary RapidData that validates its declaration and writes the name of any
            // invalid component into component for the caller's message. The evaluator is disposed
            // in finally even if IsValidValue throws. Exceptions are not caught here, so they
            // reach SetValue's handlers.
            bool result = false;
			RapidData evaluater = null;
            try
            {
                result = info.IsBuiltIn;
                if (!result)
                {
                    evaluater = new RapidData(info);
                    result = evaluater.IsValidValue(RapidData.ValueType.Declaration, ref component);
                }
            }
            finally
            {
                if (evaluater != null)
                {
                    evaluater.Dispose();
                }
            }
            return result;
		}

		//==============================================================
		private bool SetValue(string value, TpsJoggingDialogType type)
		{
			// Validates the selected row's data, then requests Configuration mastership and sets
			// the active value of the given type to value. masterIsSet becomes true only after
			// RequestMaster returns, so finally releases mastership only when it was obtained,
			// including after a failed set. Invalid data shows a warning and returns false.
			// GeneralException goes to ReThrowException; other exceptions go to GenerateException.
			bool result = false;
			bool masterIsSet = false;
			try
			{
				string component = string.Empty;
                // The row checked is the list's current selection. The name that is written comes
                // from the value argument.
                RapidDataInfo info = (RapidDataInfo)_listView.Items[_listView.SelectedIndex].Tag;
				result = this.IsValid(info, ref component);

				if (result)
				{
					this._dclController.RequestMaster(MastershipResource.Configuration);
					masterIsSet = true;
					switch (type)
					{
						case TpsJoggingDialogType.WorkObjectDialog :
							_dclJogging.ActiveWorkObject = value;
							break;
						case TpsJoggingDialogType.ToolDialog :
							_dclJogging.ActiveTool = value;
							break;
						case TpsJoggingDialogType.PayLoadDialog :
                            {
                                // In payload modes other than Active, or Locally with a robot
                                // unit, nothing is written, yet result stays true and
                                // ActionItem_Click proceeds.
                                if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
                                {
                                    _dclJogging.ActivePayLoad = value;
                                }
                                else
                                {
                                        if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally)
                                        {
                                            if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
                                            {
                                                _dclJogging.TotalPayLoad = value;
                                            }
                                        }
                                }
                            }
							break;
					}
				}
				else
				{

                    string message = string.Empty;
                    string caption = this._tpsRM.GetString("VIEWJOG_TXT_INVSELCAPTION");
					
					
					// Work objects get a fixed message without detail. Other types format the data
					// name and the invalid component into the message.
					if (info.DataType.ToString() == "wobjdata")
					{
						message = this._tpsRM.GetString("VIEWJOG_TXT_INVWOBJSEL");
					}
					else
					{
                        message = string.Format(this._tpsRM.GetString("VIEWJGN_TXT_INVALIDSEL"), value, component);
                        // Strips every backslash from the formatted text before it is shown.
                        message = message.Replace(@"\",string.Empty);
					}

					GTPUMessageBox.Show(this, null, message, caption, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxButtons.OK);
				}
			}
			catch(GeneralException e)
			{
				ExceptionHelp.ReThrowException(this, "SetValue", e);
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "SetValue", e);
			}
			finally
			{
				// Runs on success, on an invalid selection and on exceptions, so the Configuration
				// mastership is always released after it was taken.
				if (masterIsSet)
				{
					this._dclController.ReleaseMaster(MastershipResource.Configuration);
				}
			}
			return result;
		}

		///<summary>
		/// Activates the first item when no value is active, otherwise closes the dialog.
		///</summary>
		/// <param name="sender">
		/// The object that generates the event
		/// </param>      
		/// <param name="e">
		/// Event information to send to registered event handlers
		/// </param>
		protected override void CancelItem_Click(object sender, EventArgs e)
		{
            // The active value of the dialog's kind is read fresh from the controller. Example: an
            // empty ActiveTool on Cancel selects row 0, the first after sorting, copies it through
            // ListView_Click and applies it through ActionItem_Click. For payload modes other than
            // Active, or Locally with a robot unit, currentValue stays empty, so Cancel always
            // takes this path.
            try
            {
                string currentValue = string.Empty;
                switch (_currentJoggingDlgType)
                {
                    case TpsJoggingDialogType.ToolDialog:
                        currentValue = _dclJogging.ActiveTool;
                        break;
                    case TpsJoggingDialogType.WorkObjectDialog:
                        currentValue = _dclJogging.ActiveWorkObject;
                        break;
                    case TpsJoggingDialogType.PayLoadDialog:
                        {
                            if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Active)
                            {
                                currentValue = _dclJogging.ActivePayLoad;
                            }
                            else
                            {
                                    if (_dclJogging.ModalPayloadMode == ModalPayloadActive.Locally)
                                    {
                                        if (_dclJogging.ActiveMechUnit.Type == MechanicalUnitType.Robot)
                                        {
                                            currentValue = _dclJogging.TotalPayLoad;
                                        }
                                    }
                            }
                        }
                        break;
                }
                if (currentValue == string.Empty)
                {
                    // Selecting by index alone does not update _currentObject, so ListView_Click
                    // is called next to sync it before the action runs.
                    this._listView.SelectedIndex = 0;
                    this.ListView_Click(null, null);
                    this.ActionItem_Click(sender, e);
                }
                else
                {
                    base.CancelItem_Click(sender, e);
                }
            }
		    catch (Exception exc)
		    {
		        ExceptionHelp.HandleException(this, "CancelItem_Click", exc);
		    }
        }

		/// <summary>
		/// Finds the task of the active mechanical unit. An empty name, which
		/// getNameOfActiveMechUnitTask also returns after a controller error, shows the
		/// no-writable-module message. Otherwise it asks TpsCtrlRapidDataAdd for a valid declaring
		/// module under that task and opens the add dialog for the dialog's data type. DialogClosed
		/// then disposes the add dialog and reloads the list without rereading the active value.
		/// </summary>
		private void Add_CmdBarItemPressed(object sender, EventArgs e)
		{
            try
            {
                string taskName = this.getNameOfActiveMechUnitTask();
                if (taskName == string.Empty)
                {
                    GTPUMessageBox.Show(this, null, this._tpsRM.GetString("VIEWRDA_TXT_RDATANOWRITEABLEMDL"), this._tpsRM.GetString("VIEWRDA_TXT_RDATAHANDLINGERRORTITLE"), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK);
                }
                else
                {
                    // Example: task "T_ROB1" gives the controller URL followed by "/RAPID/T_ROB1".
                    string url = string.Format("{0}/RAPID/{1}", DclBase.ControllerUrl, taskName);
         
                    string declMod = TpsCtrlRapidDataAdd.GetValidDeclaringModule(url);

                    // An empty module name means no module accepts the declaration, so the same
                    // error as for a missing task is shown.
                    if (declMod != string.Empty)
                    {
                        TpsCtrlRapidDataAdd rdAdd = new TpsCtrlRapidDataAdd();
                        rdAdd.Init(getDataTypeName(), declMod, getDataTypeUrl());
                        rdAdd.Closed += new EventHandler(DialogClosed);
                        rdAdd.ShowMe(this);
                    }
                    else
                    {
                        GTPUMessageBox.Show(this, null, this._tpsRM.GetString("VIEWRDA_TXT_RDATANOWRITEABLEMDL"), this._tpsRM.GetString("VIEWRDA_TXT_RDATAHANDLINGERRORTITLE"), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "Add_CmdBarItemPressed", exc);
            }
		}

        /// <summary>
        /// Runs when the Data menu opens. Each editing subitem is enabled only when the selected
        /// data's module is neither read-only nor view-only, and Delete also requires non-array
        /// data. Built-in data, or a complete URL with fewer than four segments, disables all five
        /// subitems. Finally ListView_Click copies the selected row into the dialog's state.
        /// </summary>
        private void _onContextMenuPopup(object sender, EventArgs e)
        {
            try
            {
                RapidDataInfo rdInfo = (RapidDataInfo)this._listView.SelectedItem.Tag;

                string completeUrl = rdInfo.CompleteUrl;

                // Trim drops leading and trailing slashes before the split. Example: "/a/b/c/d/e"
                // gives five segments, and the first four rebuild "/a/b/c/d" as the module URL.
                string[] moduleArray = completeUrl.Trim('/').Split('/');

                if(!rdInfo.IsBuiltIn && moduleArray.Length >= 4)
                {
                    string path = "/{0}/{1}/{2}/{3}";
                    string _moduleUrl = string.Format(path,moduleArray[0],moduleArray[1],moduleArray[2],moduleArray[3]);
                    // The module handle is only needed to read its attributes and is disposed
                    // right after.
                    using (Module module = new Module(ModuleInfo.CreateFromUrl(_moduleUrl)))
                    {
                        ModuleAttributes modAttr = module.Attributes;
                        if (this._miChangeDeclaration != null)
                        {
                            this._miChangeDeclaration.Enabled = ((modAttr.ReadOnly == false) && (modAttr.ViewOnly == false));
                        }
                        if (this._miChangeValue != null)
                        {
                            this._miChangeValue.Enabled = ((modAttr.ReadOnly == false) && (modAttr.ViewOnly == false));
                        }
                        if (this._miDelete != null)
                        {
                            this._miDelete.Enabled = (((modAttr.ReadOnly == false) && (modAttr.ViewOnly == false)) && (rdInfo.IsArray == false));
                        }
                        if (this._miDefine != null)
                        {
                            this._miDefine.Enabled = ((modAttr.ReadOnly == false) && (modAttr.ViewOnly == false));
                        }
                        if (this._miCopy != null)
                        {
                            this._miCopy.Enabled = ((modAttr.ReadOnly == false) && (modAttr.ViewOnly == false));
                        }
                    }
                }
                else
                {
                    this._miChangeDeclaration.Enabled = false;
                    this._miChangeValue.Enabled = false;
                    this._miDelete.Enabled = false;
                    this._miDefine.Enabled = false;
                    this._miCopy.Enabled = false;
                }
                this.ListView_Click(null, null);
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "_onContextMenuPopup", exc);
            }
        }

        /// <summary>
        /// Shared handler for every command the user lacks rights to. It only shows the
        /// access-denied information box.
        /// </summary>
        private void uas_ListView_Click(object sender, EventArgs e)
        {
            try
            {
                GTPUMessageBox.Show(this, null, this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"), this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIED"), System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxButtons.OK);
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "uas_ListView_Click", exc);
            }
        }
		//==============================================================
		private void ListView_Click(object sender, EventArgs e)
		{
			// Copies the selected row into _currentObject, _currentValue and LabelItem and enables
			// ActionItem. With no selection nothing changes, ActionItem included.
			// CancelItem_Click, the popup handler and _onRdWRiteClosed call it with nulls after
			// changing the selection in code.
			try
			{
				if (this._listView.SelectedIndex != -1)
				{
					this.ActionItem.Enabled = true;
                    int index = this._listView.SelectedIndex;
                    this._currentObject = (RapidDataInfo)this._listView.Items[index].Tag;
                    this._currentValue = this._currentObject.Name;
					this.LabelItem.Text = this._currentValue;
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "ListView_Click", exc);
			}
		}

		//==============================================================
		private void On__miChangeDeclarationClick(object sender, EventArgs e)
		{
			// Opens the declaration editor for the selected row. DialogClosed disposes the editor
			// when it closes and reloads the list while keeping the chosen name.
			try
			{
                RapidDataInfo info;
                int index = this._listView.SelectedIndex;

                info = (RapidDataInfo)_listView.Items[index].Tag;
                
                if (info.Name != null)
				{
                    TpsCtrlRapidDataEditDeclaration _dec = new TpsCtrlRapidDataEditDeclaration();
                    _dec.Init(info);
                    _dec.Closed += new EventHandler(DialogClosed);
                    _dec.ShowMe(this);
                }
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "On__miChangeDeclarationClick", exc);
			}
		}

		//==============================================================
		private void On_miChangeValueClick(object sender, EventArgs e)
		{
			// Opens the value editor for the selected row. Its Closed event goes to DialogClosed
			// like the other edit dialogs.
			try
			{
                int index = this._listView.SelectedIndex;
                RapidDataInfo info = (RapidDataInfo)_listView.Items[index].Tag;

                if (info.Name != null)
				{
                    TpsCtrlRapidDataEditValue valueDlg = new TpsCtrlRapidDataEditValue();
                    
                    valueDlg.Init(info);
                    valueDlg.Closed += new EventHandler(DialogClosed);
                    valueDlg.ShowMe(this);
                }
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "On_miChangeValueClick", exc);
			}
		}

        //==============================================================
		private void On_miDeleteClick(object sender, EventArgs e)
		{
			// Opens the delete dialog for the selected row. Its Closed event goes to Delete_Close,
			// which reloads the list only when the deletion was confirmed.
			try
			{
                int index = this._listView.SelectedIndex;
                RapidDataInfo info = (RapidDataInfo)_listView.Items[index].Tag;
                if (info.Name != null)
				{
                    TpsCtrlRapidDataDelete deleteDlg = new TpsCtrlRapidDataDelete(info);
                    deleteDlg.Closed += new EventHandler(this.Delete_Close);
                    deleteDlg.ShowMe(this);
                }
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "On_miDeleteClick", exc);
			}
		}
		
		//==============================================================
		private void On_miDefineClick(object sender, EventArgs e)
		{
			// Tool data opens tool calibration and work-object data opens work-object calibration,
			// each titled from resources. The payload dialog does nothing here, in line with
			// updateMenu never adding Define for it.
			try
			{
                int index = this._listView.SelectedIndex;
                RapidDataInfo info = (RapidDataInfo)_listView.Items[index].Tag;
				
				switch (_currentJoggingDlgType)
				{
					case TpsJoggingDialogType.ToolDialog :
                        if (info.Name != null)
						{
                            TpsCtrlToolCalib calDialog = new TpsCtrlToolCalib();
                            calDialog.Text = this._tpsRM.GetString("VIEWJOG_TXT_DEFINETOOLTITLE");
                            calDialog.Icon = this._tpsRM.GetImage("tpu-Jogging32.png");
                            
                            calDialog.Init(info);
                            calDialog.Closed += new EventHandler(this.DialogClosed);
							calDialog.ShowMe(this);
						}
						break;
                    case TpsJoggingDialogType.WorkObjectDialog:
                        if (info.Name != null)
                        {
                            TpsCtrlWorkObjectCalib calDialog = new TpsCtrlWorkObjectCalib();
                            calDialog.Text = this._tpsRM.GetString("VIEWJOG_TXT_DEFINEWOBJTITLE");
                            calDialog.Icon = this._tpsRM.GetImage("tpu-Jogging32.png");

                            calDialog.Init(info);
                            calDialog.Closed += new EventHandler(this.DialogClosed);
                            calDialog.ShowMe(this);
                        }
                        break;
                    default :
						break;
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "On_miDefineClick", exc);
			}
		}

		//==============================================================
		private void On_miCopyClick(object sender, EventArgs e)
		{
			// The name pad opens first; aPad_Closing validates the new name and aPad_Closed
			// continues the copy through _createCopyInstance.
			try
			{
                int index = this._listView.SelectedIndex;
                RapidDataInfo info = (RapidDataInfo)_listView.Items[index].Tag;

                if (info.Name != null)
				{
                    // Copy keeps the source, the new data object and the name pad in fields,
                    // because the pad's Closing and Closed handlers finish the work later. On a
                    // controller error all three are disposed and cleared. A previous copy's source
                    // and new data are released before they are replaced.
                    if (this.sourceData != null)
                    {
                        this.sourceData.Dispose();
                    }
                    if (this.newRapidData != null)
                    {
                        this.newRapidData.Dispose();
                    }
                    this.sourceData = new RapidData(info);
                    // Both positions start empty. GetSymbolDeclaration fills them from the
                    // source's declaration, and fileBegin is passed to the new data object.
                    TextPos fileBegin = TextPos.Empty;
                    TextPos fileEnd = TextPos.Empty;
                    using (DRAVEVIO.Robotics.Dcl.Rapid.Module module = new DRAVEVIO.Robotics.Dcl.Rapid.Module(DRAVEVIO.Robotics.Dcl.Rapid.ModuleInfo.CreateFromUrl(this.sourceData.ModuleUrl)))
                    {
                        module.GetSymbolDeclaration(sourceData.RapidDataInfo.Url, out fileBegin, out fileEnd);
                    }
                    // Array sources are copied as RapidArrayData with the same dimensions. Scalars
                    // get a plain RapidData with an empty name, which the pad then lets the user
                    // set.
                    if (this.sourceData.RapidDataInfo.IsArray)
                    {
                        this.newRapidData = new RapidArrayData(this.sourceData.RapidDataInfo.DataType, sourceData.ParentUrl, this.sourceData.RapidDataInfo.Dimensions, fileBegin);
                    }
                    else
                    {
                        this.newRapidData = new RapidData(this.sourceData.RapidDataInfo.DataType, sourceData.ParentUrl, string.Empty, fileBegin);
                    }
                    this.aPad = new AlphaPad();
                    // The caption is formatted with the source name. The pad starts with the new
                    // object's current name as its text.
                    this.aPad.Text = string.Format(this._tpsRM.GetString("WIEVRDA_TXT_COPYAPADCAPT"), sourceData.Name);
                    this.aPad.SelectedText = newRapidData.Name;
                    this.aPad.Closing += new CancelEventHandler(aPad_Closing);
                    this.aPad.Closed += new EventHandler(aPad_Closed);
                    this.aPad.ShowMe(this);
                }
			}
            catch (GeneralException)
            {
                // A controller error releases the source, the target and the pad and clears the
                // fields, so the next copy starts fresh. No message is shown for it here.
                if (sourceData != null)
                {
                    this.sourceData.Dispose();
                    this.sourceData = null;
                }
                if (newRapidData != null)
                {
                    this.newRapidData.Dispose();
                    this.newRapidData = null;
                }
                if (aPad != null)
                {
                    this.aPad.Dispose();
                    this.aPad = null;
                }
            }
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "_onDublicateDataInstanceClick", exc);
			}
		}

		//==============================================================
		protected void DialogClosed(object sender, EventArgs e)
		{
			// Shared Closed handler of the edit, add and calibration dialogs. It disposes the
			// sender when it is IDisposable and reloads with readActive false, so the user's
			// chosen row stays selected if it still exists.
			try
			{
                if (sender is IDisposable)
                {
				    ((IDisposable)sender).Dispose();
                }
				this.UpdateList(false);
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "DialogClosed", exc);
			}
		}

		//==============================================================
        protected void Delete_Close(object sender, EventArgs e)
        {
            // After OK the selection is cleared and the active value is read again with
            // UpdateList(true), because the deleted row may have been the chosen one. The dialog
            // is disposed in finally whatever the result.
            TpsCtrlRapidDataDelete dlg = null;
			try
            {
                dlg = (TpsCtrlRapidDataDelete)sender;
                if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this._listView.SelectedIndex = -1;
                    this.UpdateList(true);
                }
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "Delete_Close", exc);
			}
            finally
            {
                if(dlg != null)
                {
                    dlg.Dispose();
                    dlg = null;
                }
            }
        }

		/// <summary>
		/// Wraps the active mechanical unit in a MechUnit that using disposes. A GeneralException
		/// is only traced, so the caller receives an empty name.
		/// </summary>
		private string getNameOfActiveMechUnitTask()
		{
			string result = string.Empty;
			try
			{
                using (MechUnit mechUnit = new MechUnit(_dclJogging.ActiveMechUnit))
                {
                    result = mechUnit.Task;
                }
			}
			catch(GeneralException exc)
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "getNameOfActiveMechUnitTask", exc);
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "getNameOfActiveMechUnitTask", exc);
			}
			return result;
		}

		/// <summary>
		/// Default shares the work-object branch, so any type outside the three maps to wobjdata.
		/// Example: ToolDialog gives "RAPID/tooldata".
		/// </summary>
		private string getDataTypeUrl()
		{
			string result = string.Empty;
			try
			{
				switch (this._currentJoggingDlgType)
				{
					default :
					case TpsJoggingDialogType.WorkObjectDialog :
						result = "RAPID/wobjdata";
						break;
					case TpsJoggingDialogType.PayLoadDialog :
						result = "RAPID/loaddata";
						break;
					case TpsJoggingDialogType.ToolDialog :
						result = "RAPID/tooldata";
						break;
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "getDataTypeUrl", exc);
			}
			return result;
		}

		/// <summary>
		/// Same mapping as getDataTypeUrl without the RAPID prefix. The two results are passed
		/// together to the add dialog.
		/// </summary>
		private string getDataTypeName()
		{
			string result = string.Empty;
			try
			{
				switch (_currentJoggingDlgType)
				{
					default :
					case TpsJoggingDialogType.WorkObjectDialog :
						result = "wobjdata";
						break;
					case TpsJoggingDialogType.PayLoadDialog :
						result = "loaddata";
						break;
					case TpsJoggingDialogType.ToolDialog :
						result = "tooldata";
						break;
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "getDataTypeName", exc);
			}
			return result;
        }

        //==============================================================
        //to reflect Scope
        private string getDataScope(DRAVEVIO.Robotics.Dcl.Rapid.RapidDataInfo rdinfo)
        {
            // The order of checks decides the label: task-local wins over local, and local wins
            // over stacked. Example: data that is both IsLocal and IsStacked shows the Local
            // label; data with none of the flags shows Global.
            string strScope = string.Empty;
            try
            {
                if (rdinfo.IsTaskLocal)
                {
                    strScope = _frStrTask;
                }
                else if (rdinfo.IsLocal)
                {
                    strScope = _frStrLocal;
                }
                else if (rdinfo.IsStacked)
                {
                    strScope = _frStrStack;
                }
                else
                {
                    strScope = _frStrGlobal; ;
                }
                
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "getDataTypeName", exc);
            }
            return strScope;
        }

        /// <summary>
        /// Checks the name only when the pad closes with OK. The text is accepted only when the
        /// first match of a letter followed by word characters covers all of it. Example: "tool_2"
        /// passes; "2tool" matches only "tool" and is rejected. Empty text passes this check. Next,
        /// the source URL is rewritten with the new name and rejected if that symbol already
        /// exists. Either rejection sets Cancel, so the pad stays open.
        /// </summary>
        private void aPad_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (this.aPad.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(aPad.SelectedText, @"[a-zA-Z]+\w*");
                    if (match.Value != aPad.SelectedText && aPad.SelectedText != string.Empty)
                    {
                        GTPUMessageBox.Show(this, null, this._tpsRM.GetString("VIEWRDA_TXT_INVCOPYNAME"), this._tpsRM.GetString("VIEWRDA_TXT_INVCOPYCAP"), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK);
                        e.Cancel = true;
                    }
                    else
                    {
                        using (Rapid rapid = new Rapid())
                        {
                            // Example: a URL ending in "/tool1" with the new name "tool2" becomes
                            // the same URL ending in "/tool2".
                            string newUrl = sourceData.RapidDataInfo.Url.Replace("/" + sourceData.Name, "/" + aPad.SelectedText);
                            if (rapid.RobSymbolExist(newUrl))
                            {
                                GTPUMessageBox.Show(this, null, string.Format(this._tpsRM.GetString("VIEWRDA_TXT_INSTEXIST"), aPad.SelectedText), this._tpsRM.GetString("VIEWRDA_TXT_INVCOPYCAP"), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK);
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "aPad_Closing", exc);
            }
        }

        /// <summary>
        /// With OK, the new name is stored on the target, the pad is released and
        /// _createCopyInstance continues. Any other result releases the source, the target and the
        /// pad. A controller error during the copy also releases all three; other errors go to
        /// HandleException.
        /// </summary>
        private void aPad_Closed(object sender, EventArgs e)
        {
            try
            {
                if (this.aPad.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.newRapidData.Name = aPad.SelectedText;
                    this.aPad.Dispose();
                    this.aPad = null;
                    this._createCopyInstance();
                }
                else
                {
                    if (this.sourceData != null)
                    {
                        this.sourceData.Dispose();
                    }
                    this.sourceData = null;
                    if (this.newRapidData != null)
                    {
                        this.newRapidData.Dispose();
                    }
                    this.newRapidData = null;
                    if (this.aPad != null)
                    {
                        this.aPad.Dispose();
                    }
                    this.aPad = null;
                }
            }
            catch (GeneralException)
            {
                if (this.sourceData != null)
                {
                    this.sourceData.Dispose();
                    this.sourceData = null;
                }
                if (this.newRapidData != null)
                {
                    this.newRapidData.Dispose();
                    this.newRapidData = null;
                }
                if (this.aPad != null)
                {
                    this.aPad.Dispose();
                }
                this.aPad = null;
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "aPad_Closed", exc);
            }
        }

        /// <summary>
        /// Gives the target the source's parent URL, locality, sharing and symbol type. For
        /// variables it reads the source's declaration text, otherwise its value. That text is
        /// passed to a write dialog as a Value-type write. shown becomes true only after ShowMe
        /// returns, which decides who disposes the dialog.
        /// </summary>
        private void _createCopyInstance()
        {
            bool shown = false;
            try
            {
                this.newRapidData.ParentUrl = this.sourceData.ParentUrl;
                this.newRapidData.Local = this.sourceData.Local;
                this.newRapidData.Shared = this.sourceData.Shared;
                this.newRapidData.SymbolType = this.sourceData.SymbolType;
                string value = string.Empty;
                // Tested on the target after it took over the source's symbol type, so both
                // objects give the same answer.
                if (this.newRapidData.SymbolType == SymbolType.Variable)
                {
                    value = this.sourceData.Read(RapidData.ValueType.Declaration);
                }
                else
                {
                    value = this.sourceData.Read(RapidData.ValueType.Value);
                }
                ctrlRdWrite = new TpsCtrlRapidDataWrite(newRapidData, value, RapidData.ValueType.Value);
                ctrlRdWrite.Closed += new EventHandler(this._onRdWRiteClosed);
                ctrlRdWrite.ShowMe(this);
                shown = true;
            }
            catch (GeneralException exc)
            {
                // A controller error is handed to ReThrowException; the finally block still runs
                // first for an unshown write dialog.
                ExceptionHelp.ReThrowException(this, "_createCopyInstance", exc);
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "_createCopyInstance", exc);
            }
            finally
            {
                // A write dialog that was not shown is released here; a shown one when it closes.
                if (this.ctrlRdWrite != null && !shown)
                {
                    this.ctrlRdWrite.Dispose();
                    this.ctrlRdWrite = null;
                }
            }
        }

        private void _onRdWRiteClosed(object sender, EventArgs e)
        {
            // Whatever the result, the write dialog is disposed and the field cleared.
            // newRapidData and sourceData stay held until the next copy or Dispose.
            try
            {
                if (((TpsCtrlRapidDataWrite)sender).DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // After a successful write the list is reloaded from the controller, and the
                    // new copy is then selected by name and becomes the current choice.
                    this.UpdateList(true);
                    if (this.newRapidData != null)
                    {
                        foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem lvItem in this._listView.Items)
                        {
                            // Rows are matched by their name column, so the first row whose text
                            // equals the new name is selected and made current.
                            if (lvItem.Text == this.newRapidData.Name)
                            {
                                this._listView.SelectedIndex = lvItem.Index;
                                this.ListView_Click(null, null);
                                break;
                            }
                        }
                    }
                }
                ((TpsCtrlRapidDataWrite)sender).Dispose();
                this.ctrlRdWrite = null;
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "_onRdWRiteClosed", exc);
            }
        }
    }
}
