/*
 * Shows a master dialog listing the mechanical units from the jogging object, with a type icon,
 * the activation state and whether configuration forbids deactivation, and lets the user toggle
 * the selected unit. The constructor builds the controls and fills the list through UpdateList,
 * then subscribes to the jogging object's activation-change event, whose handler rewrites the
 * state columns in place. The command-bar item toggles the selected unit while jogging mastership
 * is held, and AdjustCmdBar hides or relabels that item. _DoNotAllowDeactivation holds one flag
 * per row position and is filled after the list is sorted. Cancel and Dispose unsubscribe from the
 * event.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;

using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Motion ;

using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using ColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using SortOrder = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder;
using ImageList = System.Windows.Forms.ImageList;
using View = System.Windows.Forms.View;
using MechanicalUnitType = DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Master dialog used to activate and deactivate mech units. 
	/// </summary>
	internal class TpsJoggingActivateUnitDlg: GTPUMasterDialog_Input1
	{
		private TpsResourceManager	_tpsRM;
		private ListView			_listView;
		private ColumnHeader		    _col1;
		private ColumnHeader		    _col2;
		private ColumnHeader		    _col3;
		private ImageList           _imageList;
		private Dcl.Jogging			_dclJogging;
		private Dcl.Controller		_dclController;
		/// <summary>
		/// The unit the command bar acts on; it is seeded from the jogging object's active unit and
		/// replaced when UpdateList finds a selection or a row is clicked.
		/// </summary>
		private MechUnitInfo		_currentMechUnit;
		private MenuItem				_cbarItemActivate;
		private Dcl.Cfg.Cfg         _dclCfg;

		/// <summary>
		/// The base path and the suffix below are joined around a unit name to form the
		/// configuration path read in InitAllowDeactivation.
		/// </summary>
		private const string    _BASE_URL = "/CONFIG/MOC/MECHANICAL_UNIT/" ;
		private const string    _DO_NOT_ALLOW_DEACTIVATION = "/deactivation_forbidden";

		/// <summary>
		/// Indexed by list row position after sorting; AdjustCmdBar and the change handler look it
		/// up with list indices.
		/// </summary>
		private bool[] _DoNotAllowDeactivation;

		private string			_strActivate = string.Empty;
		private string			_strDeactivate = string.Empty;
		private string			_strActDisabled = string.Empty;
		private string          _strDeactForbidden = string.Empty;

		private string			_strCmdBarActivate = string.Empty;
		private string			_strCmdBarDeactivate = string.Empty;
		/// <summary>
		/// Name of the unit whose row UpdateList selects; each unit name is compared against it.
		/// </summary>
		private string			_currentValue = string.Empty;

		public TpsJoggingActivateUnitDlg(Dcl.Jogging dclJogging, Dcl.Controller dclController)
		{
			try
			{
				_tpsRM = new TpsResourceManager();
				_dclJogging = dclJogging;
				_dclController=dclController;
				_strActivate = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATED");
				_strDeactivate = _tpsRM.GetString("VIEWJOG_TXT_DEACTIVATED");
				_strActDisabled = _tpsRM.GetString("VIEWJOG_TXT_ACTDISABLED");
				_strDeactForbidden = _tpsRM.GetString("VIEWJOG_TXT_DEACTFORB");
				_strCmdBarActivate = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATE");
				_strCmdBarDeactivate = _tpsRM.GetString("VIEWJOG_TXT_DEACTIVATE");

				_dclCfg = new  Dcl.Cfg.Cfg();
				InitializeComponent();

				// Seeds the selection with the active unit, so UpdateList, which finds no
				// selection in the new list, selects that unit's row.
				this._currentMechUnit = _dclJogging.ActiveMechUnit;
				this._currentValue = _currentMechUnit.Name;

				UpdateList();
				GetMechUnitStatus();

				// Subscribed after the list is filled, so the handler runs against existing rows
				// and an initialized flag array.
				_dclJogging.MechUnitsActivationChange+=new EventHandler(_dclJogging_MechUnitsActivationChange);

				ABBinit();
				Name = "JogActUnit";
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "TpsJoggingActivateUnitDlg", exc);
			}
		}
		/// <summary>
		/// Initial status of the mech units displayed in the dialog
		/// </summary>
		public void GetMechUnitStatus()
		{
			try
			{
				ArrayList mechUnitList = new ArrayList();
				TpsJoggingMechUnitListItem item;

				MechUnitInfo[] mechUnits = _dclJogging.GetMechUnits();
				if ( mechUnits != null )
				{
					foreach( MechUnitInfo mechUnitInfo in mechUnits )
					{
						item = new TpsJoggingMechUnitListItem(mechUnitInfo.Name);
						MechUnit mechUnit = new MechUnit(mechUnitInfo);
						// The MechUnit wrapper is disposed as soon as its Activated flag has been
						// read.
						using ( mechUnit )
						{
							if ( mechUnit.Activated )
								item.Active = true;
							else
								item.Active = false;
						}
						mechUnitList.Add(item);
					}
				}
			}
			catch(GeneralException gEx)
			{
				ExceptionHelp.ReThrowException( this, "GetMechUnitStatus", gEx );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "GetMechUnitStatus", exc);
			}
		}
		/// <summary>
		/// Initalize the listview
		/// </summary>
		private void UpdateList()
		{
			try
			{	
				int index		= -1;
				// A row selected before the refresh keeps its unit as the current one; with no
				// selection the stored _currentValue is used.
				int  selIndex	= _listView.SelectedIndex;

				if(selIndex>-1)
				{
					this._currentMechUnit=(MechUnitInfo)((TpsJoggingMechUnitListItem)_listView.Items[selIndex]).Tag;
					this._currentValue = _currentMechUnit.Name;
					LabelItem.Text = _currentValue;
				}
				else
					LabelItem.Text = _currentValue;

				// Layout is suspended while rows are cleared and re-added, and resumed before
				// scrolling to the selected row.
				this._listView.SuspendLayout();

				_listView.Items.Clear();
		        
				TpsJoggingMechUnitListItem item;
				// A detached placeholder; if no unit name matches _currentValue it stays detached
				// and its IndexOf gives -1.
				TpsJoggingMechUnitListItem activeItem=new TpsJoggingMechUnitListItem();
				MechUnitInfo[] mechUnits = _dclJogging.GetMechUnits();
				if(mechUnits!=null)
				{
					foreach(MechUnitInfo mechUnit in mechUnits)
					{
						item = new TpsJoggingMechUnitListItem( mechUnit.Name );
						

						// The image index follows the order in which images were added in
						// InitializeComponent: 0 robot, 1 single, 2 any other type.
						if ( mechUnit.Type == MechanicalUnitType.Robot )
						{
							item.ImageIndex = 0;
						}
						else if ( mechUnit.Type == MechanicalUnitType.Single )
						{
							item.ImageIndex = 1;
						}
						else
						{
							item.ImageIndex = 2;
						}
                        
						MechUnit mechUnitLocal = new MechUnit(mechUnit);
						using ( mechUnitLocal )
						{
							if ( mechUnitLocal.Activated ) 
							{
								// Subitem 1 holds the activation text, which UpdateDlg and the
								// change handler later overwrite by that index.
								item.SubItems.Add( _strActivate );
								item.Active = true;
							}
							else
							{
								item.SubItems.Add( _strDeactivate );
								item.Active = false;
							}
						}
                        
						// The MechUnitInfo travels with the row so clicks can recover the unit
						// directly.
						item.Tag=mechUnit;

						if(_currentValue==mechUnit.Name)
						{
							item.Selected = true;
							activeItem=item;
							_listView.Items.Add(item);
							index = _listView.Items.IndexOf(item);
						}
						else
						{
							_listView.Items.Add(item);
						}
					}
					// Sorting can move rows, so the selection is set again from activeItem, and
					// the permission flags are read only after this.
					_listView.Sort();
					_listView.SelectedIndex = _listView.Items.IndexOf(activeItem);

					InitAllowDeactivation();

                    // Adds subitem 2, the permission column, from the flag at each row's sorted
                    // position.
                    foreach(ListViewItem viewItem in _listView.Items)
                    {
                        if ( _DoNotAllowDeactivation[viewItem.Index] )
                        {
                            viewItem.SubItems.Add( _strDeactForbidden );
                        }
                        else
                        {
                            viewItem.SubItems.Add( String.Empty ); 
                        }
                    }


					// The command bar follows the active unit: an activated unit offers
					// Deactivate, otherwise Activate.
					MechUnit activeUnitLocal = new MechUnit((MechUnitInfo)activeItem.Tag);
					using ( activeUnitLocal )
					{
						if (activeUnitLocal.Activated)
							AdjustCmdBar(false);
						else
							AdjustCmdBar(true);
					}
				}

				// Recomputed after sorting, because the index captured while adding may no longer
				// match.
				index = _listView.Items.IndexOf(activeItem);
				this._listView.ResumeLayout();
				if(index > -1)
				{
					_listView.EnsureVisible(index);
					_listView.SelectedIndex=index;
					_listView.Invalidate();
				}
			}
			catch(GeneralException gEx)
			{
				ExceptionHelp.ReThrowException( this, "UpdateList", gEx );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "UpdateList", exc);
			}
		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				if(!IsDisposed)
				{
					if(disposing)
					{
						if(this._listView!=null)
						{
							_listView.Dispose();
							_listView=null;
						}
						// A new delegate for the same method removes the existing subscription, so
						// the jogging object stops calling into this disposed dialog.
						if(this._dclJogging!=null)
							_dclJogging.MechUnitsActivationChange-=new EventHandler(_dclJogging_MechUnitsActivationChange);

						_dclJogging=null;
						_dclController=null;

						if ( this._dclCfg != null )
						{
							this._dclCfg.Dispose();
							this._dclCfg = null;
						}
						if ( this._imageList != null )
						{
							this._imageList.Dispose();
							this._imageList = null;
						}

						base.Dispose(disposing);
					}
				}
			}
			catch(GeneralException gEx)
			{
				ExceptionHelp.ReThrowException( this, "Dispose", gEx );
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "Dispose", e);
			}
		}

		/// <summary>
		/// Builds the three-column list with its image list, the toggle menu item and the labels;
		/// ItemActivate and TapAndHold both route to ListView_Click.
		/// </summary>
		private void InitializeComponent()
		{
			try
			{
				_col1 = new ColumnHeader();
				_col1.Text = _tpsRM.GetString("VIEWJOG_TXT_MECHANICALUNIT");
				_col1.Width = 286;

				_col2 = new ColumnHeader();
				_col2.Text = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATESTATUS");
				_col2.Width = 114;

				_col3 = new ColumnHeader();
				_col3.Text = _tpsRM.GetString("VIEWJOG_TXT_PERMISSION");
				_col3.Width = 240;

				this._imageList=new ImageList();
				this._imageList.ImageSize = new Size(32,32);
				this._imageList.Images.Add(_tpsRM.GetImage("TpsQuickSetMechUnitRobot.png"));
				this._imageList.Images.Add(_tpsRM.GetImage("TpsQuickSetMechUnitExternalSingle.png"));
				this._imageList.Images.Add(_tpsRM.GetImage("TpsQuickSetMechUnitExternalMulti.png"));

				_listView = new ListView();
				_listView.Location=new Point(2,-1);
				_listView.Size = new Size(636, 224);
				_listView.View=View.Details;
				_listView.BackColor=Color.White;
				_listView.SmallImageList = _imageList;
				_listView.LargeImageList = _imageList;
				_listView.Columns.Add (_col1);
				_listView.Columns.Add( _col2);
                _listView.Columns.Add( _col3 );
				_listView.ForeColor=Color.Green;
				_listView.ShowNumberOfItems=true;
				_listView.ShowSelection = true;
				_listView.Sorting 	= SortOrder.None;

				this._listView.ItemActivate+=new EventHandler(this.ListView_Click);
				this._listView.TapAndHold+=new EventHandler(this.ListView_Click);
                
				MainPanel.Controls.Add(_listView);
			
				_cbarItemActivate = new MenuItem();
				_cbarItemActivate.Text = _tpsRM.GetString("VIEWJOG_TXT_ACTIVATE");
				_cbarItemActivate.Width=128;
				_cbarItemActivate.Click += new EventHandler(this.CbarItemActivate_CmdBarItemPressed);

				Menu = new MainMenu();
				Menu.MenuItems.Add(_cbarItemActivate);

				CancelItemEnabled=true;
				CancelItem.Text = _tpsRM.GetString("COMMON_TXT_CLOSE");
			
				this.Text = _tpsRM.GetString("VIEWJOG_TXT_PROPACTIVATE");
				LabelDescription.Text = string.Empty;
				LabelItemType.Text = _tpsRM.GetString("VIEWJOG_TXT_CSEL");
				LabelAction.Text = _tpsRM.GetString("VIEWJOG_TXT_DEACTINFO");
				
				Icon= _tpsRM.GetImage("tpu-Jogging32.png");
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", exc);
			}
		}
		private void ABBinit()
		{
			_listView.Name = "JogActUnitLV";
		}
		/// <summary>Reads if there is an entry about deactivation restriction of the files that are configured.</summary>
		private void InitAllowDeactivation()
		{
			try
			{
				string strVal = string.Empty;

				ArrayList arrayDeactivation = new ArrayList();
				foreach(ListViewItem listViewItem in _listView.Items)
				{
					// For a row named UNIT_A the path is the controller URL followed by
					// /CONFIG/MOC/MECHANICAL_UNIT/UNIT_A/deactivation_forbidden; bool.Parse
					// accepts only true or false in any letter case.
					_dclCfg.ReadData(DclBase.ControllerUrl + _BASE_URL + listViewItem.Text + _DO_NOT_ALLOW_DEACTIVATION, out strVal);
					arrayDeactivation.Add( bool.Parse(strVal) );
				}     

				// Rows are read in list order, so each array index equals its row index.
				_DoNotAllowDeactivation = (bool[])arrayDeactivation.ToArray(typeof(bool));
			}
			catch(GeneralException gEx)
			{
				ExceptionHelp.ReThrowException( this, "InitAllowDeactivation", gEx );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "InitAllowDeactivation", exc);
			}
		}

		/// <summary>Eliminated the referens to _dclJogging.</summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">EventArg.</param>
		protected override void CancelItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Unsubscribes before the base closes the dialog, so no further activation events
				// reach it.
				_dclJogging.MechUnitsActivationChange-=new EventHandler(_dclJogging_MechUnitsActivationChange);
				base.CancelItem_Click (sender, e);
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "CancelItem_Click", exc);
			}
		}

		private void CbarItemActivate_CmdBarItemPressed(object sender,EventArgs e)
		{
			try
			{
				// Reads the unit's present state from the controller and asks UpdateDlg for the
				// opposite one.
				using ( MechUnit mechUnit = new MechUnit(this._currentMechUnit) )
				{
					this.UpdateDlg(!mechUnit.Activated);
				}
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "CbarItemActivate_CmdBarItemPressed", exc);
			}
		}

		private void UpdateDlg(bool active)
		{
			bool rwResourceTaken = false;
			
			try
			{
				int i=_listView.SelectedIndex;
				// Acts only when a valid row is selected; the unit changed is _currentMechUnit,
				// which clicks and UpdateList keep in step with the selection.
				if(i>=0 && _listView.Items.Count>i)
				{
					// Jogging mastership is held while activation changes; the flag lets the
					// finally block release it only if it was granted.
					_dclController.RequestMaster(MastershipResource.Jogging);
					rwResourceTaken = true;

					using ( MechUnit mechUnit = new MechUnit(this._currentMechUnit) )
					{
						mechUnit.Activated=active;
						// The state is read back, and only if the controller took the change are
						// the row text and command bar updated.
						if(mechUnit.Activated==active)
						{
							((TpsJoggingMechUnitListItem)_listView.Items[i]).Active=active;
							if(active)
							{
								((TpsJoggingMechUnitListItem)_listView.Items[i]).SubItems[1].Text = _strActivate ;
							}
							else
							{
								((TpsJoggingMechUnitListItem)_listView.Items[i]).SubItems[1].Text = _strDeactivate;
							}
					
							// After activating, the bar offers Deactivate (false), and after
							// deactivating it offers Activate.
							AdjustCmdBar(!active);
						}
					}

					_listView.Invalidate();
				}
			}
			catch(GeneralException gEx)
			{
				ExceptionHelp.ReThrowException( this, "UpdateDlg", gEx );
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "UpdateDlg", exc);
			}
			finally
			{
				if(rwResourceTaken)
				{
					_dclController.ReleaseMaster(MastershipResource.Jogging);
				}
			}
		}

		private void AdjustCmdBar(bool showAsActivate)
		{
			try
			{
                // A unit whose deactivation is forbidden has the toggle removed; otherwise the
                // toggle is re-added if missing and labelled.
                if ( this._DoNotAllowDeactivation[this._listView.SelectedIndex] )
                {
                    if( Menu.MenuItems.Contains( _cbarItemActivate ) )
                    {
                        Menu.MenuItems.Remove( _cbarItemActivate );
                    }
                }
                else
                {
                    if( !Menu.MenuItems.Contains( _cbarItemActivate ) )
                    {
                        Menu.MenuItems.Add( _cbarItemActivate );
                    }

				    // True means the unit is currently deactivated, so the item offers Activate.
				    if (showAsActivate)
					    _cbarItemActivate.Text = _strCmdBarActivate;
				    else
					    _cbarItemActivate.Text=_strCmdBarDeactivate;
                }
			}
			catch(Exception exc)
			{
				ExceptionHelp.GenerateException(this, "AdjustCmdBar", exc);
			}
		}

		private void ListView_Click(object sender, EventArgs e)
		{
			try
			{
				int selIndex=_listView.SelectedIndex;
				// The tapped row becomes the current unit, so the command bar acts on it.
				this._currentMechUnit=(MechUnitInfo)((TpsJoggingMechUnitListItem)_listView.Items[selIndex]).Tag;
				this._currentValue = _currentMechUnit.Name;
				LabelItem.Text = _currentValue;

				// Uses the row's cached Active flag rather than asking the controller.
				if(((TpsJoggingMechUnitListItem)_listView.Items[selIndex]).Active)
					AdjustCmdBar(false);
				else
					AdjustCmdBar(true);

				Invalidate();
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "ListView_Click", exc);
			}
		}

		/// <summary>This method is fire if a mech unit changes its activation status.</summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">EventArg.</param>
		private void _dclJogging_MechUnitsActivationChange(object sender, EventArgs e)
		{
			try
			{
				// Controller events arrive off the UI thread, so the work is marshalled to the UI
				// thread before the list is touched.
				if (InvokeRequired)
				{
					Invoke(new EventHandler(_dclJogging_MechUnitsActivationChange), new object[] { sender, e });
					return;
				}
				// Each ActiveMode carries a unit name and its state, and rows are matched to it by
				// their displayed text.
				ActiveMode[] activeModeList = _dclJogging.GetMechUnitsActivationModeList();
				if ( activeModeList != null )
				{
					foreach ( ActiveMode activeMode in activeModeList )
					{
						foreach ( ListViewItem listViewItem in _listView.Items )
						{
							if ( listViewItem.Text == activeMode.MechUnitName )
							{
								((TpsJoggingMechUnitListItem)listViewItem).Active = activeMode.Activated;
								if ( activeMode.Activated )
								{
									listViewItem.SubItems[1].Text = _strActivate;
									// Only the selected row drives the command bar.
									if (object.Equals(listViewItem, _listView.SelectedItem))
										AdjustCmdBar(false);
								}
								else
								{
									listViewItem.SubItems[1].Text = _strDeactivate;
									if (object.Equals(listViewItem, _listView.SelectedItem))
										AdjustCmdBar(true);
								}
                                
								// Rewrites subitem 2 from the flag at the row's current index.
								if( this._DoNotAllowDeactivation[ listViewItem.Index ] )
                                {
                                    listViewItem.SubItems[2].Text = _strDeactForbidden;
                                }
                                else
                                {
                                    listViewItem.SubItems[2].Text = String.Empty; 
                                }

								// The inner loop stops at the first row whose text matches this
								// mode's unit name.
								break;
							}
						}
					} 
				}
				else
				{        
					// A null mode list leaves no state to show: the toggle is removed and both
					// state columns read N/A.
					if(Menu.MenuItems.Contains(_cbarItemActivate))
					{
						Menu.MenuItems.Remove(_cbarItemActivate);    
					}

					foreach ( TpsJoggingMechUnitListItem listViewItem in _listView.Items )
					{
						listViewItem.SubItems[1].Text = "N/A" ;
						listViewItem.SubItems[2].Text = "N/A" ;
					}
				}
                
				Invalidate();
			}
			catch(Exception exc)
			{
				ExceptionHelp.HandleException(this, "_dclJogging_MechUnitsActivationChange", exc);
			}
		}
	}
	/// <summary>
	/// A list row that caches a unit's activation state beside its display text; the parameterless
	/// constructor serves as UpdateList's placeholder.
	/// </summary>
	internal class TpsJoggingMechUnitListItem: ListViewItem
	{
		
		#region properties
		public bool Active
		{
			get
			{
				return this._activated;
			}
			set
			{
				this._activated=value;
			}
		}
		#endregion properties
        
		#region fields
		/// <summary>
		/// Starts as true until UpdateList, UpdateDlg or the change handler sets it.
		/// </summary>
		private bool _activated=true;
		#endregion fields
        
		#region methods

		public TpsJoggingMechUnitListItem () : base()
		{
		}

		public TpsJoggingMechUnitListItem( string str ) : base( str )
		{
		}
		#endregion methods		
	}
}
