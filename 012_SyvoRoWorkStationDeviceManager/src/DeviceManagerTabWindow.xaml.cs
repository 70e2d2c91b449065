/*
 * Hosts a device-management tab made of three parts: a searchable device tree, a content pane that
 * swaps between a group view and a device view, and a top-docked search pane whose control changes
 * with the focused node. Dragging a tree node onto another node works like this: MouseMove arms
 * the drag, IsCanDrop approves the target, the user confirms, and MouseLeftButtonUp sends a
 * MoveObject request through the dragged node's server connection. External drops of network
 * devices, serial devices, cascaded sub-devices or a List<object> batch become new device objects.
 * These objects are either opened in an add dialog or inserted one after another. Drag state lives
 * in shared fields that the press, move and release handlers read and write in that order.
 */
using SyvoRo.Common.DeviceSettingAbout;
using SyvoRo.Common.NameObjectViewAbout;
using SyvoRo.Data;
using SyvoRo.DevicePointControl;
using SyvoRo.DevicePointConverterLib;
using SyvoRo.MapControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WelneTro;
using WelneTro.Windows.DockingLibrary;
using WelneTro.Tree;
using VCom.Windows;
using VCom.Windows.Common;
using VCom.Windows.DragDrop;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.Utility.MultiLanguage;
using System.IO;
using System.Runtime.InteropServices;
using SubDeviceInfo = SyvoRo.Common.NameObjectViewAbout.SubDeviceInfo;
using VCom.DeviceAPI;

namespace SyvoRo.WorkStation.DeviceManager
{
	/// <summary>
    /// DeviceManagerTabWindow.xaml 的交互逻辑
	/// </summary>
	public partial class DeviceManagerTabWindow : BaseTreeViewTabWindow
	{
		/// <summary>
		/// Builds the XAML tree first because LoadTreeData reads treeWithSearch, which only exists
		/// after InitializeComponent. The docking layout waits for the Loaded handler, and the drag
		/// handlers are wired last.
		/// </summary>
		public DeviceManagerTabWindow()
		{
			this.InitializeComponent();

			this.LoadTreeData();

			// A WPF control can be loaded more than once. The handler removes itself on its first
			// run, so the panes and search controls are added only once.
			this.Loaded += new RoutedEventHandler(DeviceManagerTabWindow_Loaded);

			this.InitDropDevice();
		}

		/// <summary>
		/// Turns on dropping for the window, its root layout and the tree host, so external drags
		/// are accepted wherever the pointer passes. It then hooks the tree for both the external
		/// drag-and-drop events and the mouse events that drive internal node moves.
		/// </summary>
		private void InitDropDevice()
		{
			this.AllowDrop = true;
			LayoutRoot.AllowDrop = true;
			treeWithSearch.AllowDrop = true;

			// PreviewDragOver and Drop serve data dragged in from outside. The three mouse
			// handlers below serve moves of existing tree nodes.
			TreeView.PreviewDragOver += new DragEventHandler(TreeView_PreviewDragOver);
			TreeView.Drop += new DragEventHandler(TreeView_Drop);

			TreeView.MouseMove += new MouseEventHandler(TreeView_MouseMove);
			// Preview (tunnelling) events run before the tree's own handling of the button, so the
			// press and release are seen even if the tree handles them.
			TreeView.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TreeView_MouseLeftButtonDown);
			TreeView.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(TreeView_MouseLeftButtonUp);
		}

		#region 拖动
		/// <summary>
		/// Pointer position at the last left-button press, relative to this window. MouseMove
		/// ignores a move that reports exactly this point, so a click alone does not start a drag.
		/// </summary>
		private Point m_MouseDownpoint;

		/// <summary>
		/// Records the press point and takes the node under the pointer as the drag source, but
		/// only when no source is held yet. A source left over from an earlier plain click is kept
		/// here; MouseMove re-syncs it from the tree's focused node once a drag really begins.
		/// </summary>
		private void TreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			m_MouseDownpoint = e.GetPosition(this);
			if (m_FocusedTreeNode == null)
			{
				// The position is taken relative to the tree, because GetTreeNodeFromPosition
				// expects tree coordinates, while the stored press point is relative to the
				// window.
				m_FocusedTreeNode = this.TreeView.GetTreeNodeFromPosition(e.GetPosition(this.TreeView));
			}
		}

		/// <summary>
		/// Node being dragged for an internal move. It is cleared only when a move finishes, is
		/// cancelled or is refused; a click without a drag leaves it set.
		/// </summary>
		private UiTreeNode m_FocusedTreeNode = null;
		/// <summary>
		/// Visual copy of the dragged node that follows the pointer. It is created on the first
		/// qualifying move and removed on button release.
		/// </summary>
		private DragDropAdorner m_dragdropadorner = null;
		/// <summary>
		/// Ends an internal drag. The adorner is always removed first. A move is tried only when
		/// MouseMove set m_Candrop, the source has a visual control, and the pointer is over a
		/// different node that IsCanDrop accepts. Each refused path resets both m_Candrop and
		/// m_FocusedTreeNode, so the next press starts fresh.
		/// </summary>
		private void TreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Restores the cursor that MouseMove may have switched to Cursors.No over a refused
			// target.
			this.Cursor = Cursors.Arrow;

			// Clear removes the visual copy from the tree; dropping the reference lets the next
			// drag build a new one.
			if (m_dragdropadorner != null)
			{
				m_dragdropadorner.Clear();
				m_dragdropadorner = null;
			}

			if (m_FocusedTreeNode != null)
			{
                // Taking capture on the source control and releasing it again ends the capture
                // that MouseMove set with Mouse.Capture. After that the pointer returns to normal
                // hit testing.
                if (m_FocusedTreeNode.Control != null && m_Candrop)
                {
                    if (m_FocusedTreeNode.Control.CaptureMouse())
                    {
                        m_FocusedTreeNode.Control.ReleaseMouseCapture();
                    }
                }

				if (m_FocusedTreeNode.Control != null && m_Candrop)
				{
					// The target is read from the pointer position at release time, not from the
					// node last highlighted during the move.
					UiTreeNode mouseTreeNode = this.TreeView.GetTreeNodeFromPosition(e.GetPosition(this.TreeView));
					// Releasing over empty space, or over the node being dragged, cancels the drag
					// without a prompt.
					if (mouseTreeNode != null && m_FocusedTreeNode != mouseTreeNode)
					{
						// IsCanDrop is checked again here because the cursor feedback in MouseMove
						// does not block the release.
						if (IsCanDrop(mouseTreeNode.DataNode, m_FocusedTreeNode.DataNode))
						{
							// The confirm-and-move step is wrapped in a delegate so it can run
							// either at once or later, after the asynchronous cascade check below
							// returns. In both cases the drag state is reset once the dialog
							// closes, whatever the answer.
							Action moveNodeAction = delegate
							{
								// The prompt inserts the dragged object's full name into the
								// localized confirmation text; the title also comes from the
								// localized texts.
								UiMessageBox.ShowDialog(string.Format(MultiLanguageHelper.GetMultiLanguage("DeviceManagerTabWindow.ConfirmMoveNode",this) ,m_FocusedTreeNode.DataNode.ObjectInfo.FullName),
									MultiLanguageHelper.GetMultiLanguage("DeviceManagerTabWindow.Tip",this), UiMessageButtons.OKCancel, dialog =>
									{
										// Cancel leaves the tree unchanged and only clears the
										// drag state.
										if (dialog == DialogResult.Cancel)
										{
											m_Candrop = false;
											m_FocusedTreeNode = null;
											return;
										}

										// MoveTreeNode reads m_FocusedTreeNode, so the state is
										// cleared only after this call.
										this.MoveTreeNode(mouseTreeNode);
										m_Candrop = false;
										m_FocusedTreeNode = null;
									});
							};

							//如果是级联设备
							if (UiNameObject.IsDerivedFrom(mouseTreeNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.UiModbusTcpDevice) && UiNameObject.IsDerivedFrom(m_FocusedTreeNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.UiComDeviceBase))
							{
								// Dropping a serial device onto a network device makes it a
								// cascaded child, so the target's full object is fetched from the
								// server to read its model. If GetNameObject finds no
								// communicator, this callback never runs.
								UiTreeDataNode node = mouseTreeNode.DataNode;
								GetNameObject(node, (obj) =>
								{
									// Defaults to allowing the move; only a known model whose Flag
									// lacks the CanBeSubDevice bit refuses it. A null object, an
									// object that is not a network device, or a model
									// DeviceModelManager does not know all allow the move. For
									// example, a Flag with that bit clear gives 0 from the AND,
									// and the move is refused.
									bool isSubDevice = true;
									UiModbusTcpDeviceBase device = obj as UiModbusTcpDeviceBase;
									if (device != null)
									{
										VCom.Windows.Common.DeviceModelInfo modelInfo = VCom.Windows.Common.DeviceModelManager.Single.GetDeviceModelInfo(device.DeviceType);
										if (modelInfo != null)
										{
											if ((modelInfo.Flag & (int)DeviceFlag.CanBeSubDevice) == 0)
											{
												isSubDevice = false;
											}
										}
									}

									//如果该设备支持级联设备
									if (isSubDevice)
									{
										// The confirmation runs inside the server reply callback,
										// so it appears only after the target object has arrived.
										moveNodeAction();
									}
									else
									{
										// The refusal clears the drag state the same way a
										// cancelled confirmation does.
										UiMessageBox.ShowDialog("该设备不支持级联设备!");
										m_Candrop = false;
										m_FocusedTreeNode = null;
									}
								});
							}
							else
							{
								// Every other pair that IsCanDrop accepts, such as a group into a
								// group, goes straight to confirmation without a server lookup.
								moveNodeAction();
							}
						}
						else
						{
							m_Candrop = false;
							m_FocusedTreeNode = null;
						}
					}
					else
					{
						m_Candrop = false;
						m_FocusedTreeNode = null;
					}
				}
			}
		}

		/// <summary>
		/// Sends one MoveObject request that names three objects, each by class id, object id and
		/// server number: the new parent (the drop target), the old parent (the dragged node's
		/// current tree parent) and the dragged object. Nothing is sent for a node without data or
		/// without a tree parent. The reply handler here only reports a failure code as localized
		/// text; it changes nothing in the tree itself.
		/// </summary>
		private void MoveTreeNode(UiTreeNode mouseTreeNode)
		{
			if (m_FocusedTreeNode.DataNode != null)
			{
				// A root node has no parent to detach from, so it is never moved.
				UiTreeNode parentNode = m_FocusedTreeNode.Parent;
				if (parentNode != null)
				{
					// The server is told both the old and the new parent, so it can unlink the
					// object from one and link it under the other in a single request.
					MoveObjectIdentityInfo moveInfo = new MoveObjectIdentityInfo();
					moveInfo.MoveToParentObjectInfo = new UiObjectIdentityWithServerNO(
						new UiObjectIdentity(mouseTreeNode.DataNode.ObjectInfo.ObjectClassId, mouseTreeNode.DataNode.ObjectInfo.Id),
						mouseTreeNode.DataNode.ObjectInfo.ServerNO);

					moveInfo.DeleteParentObjectInfo = new UiObjectIdentityWithServerNO(
						new UiObjectIdentity(parentNode.DataNode.ObjectInfo.ObjectClassId, parentNode.DataNode.ObjectInfo.Id),
						parentNode.DataNode.ObjectInfo.ServerNO);

					moveInfo.DraggingObjectInfo = new UiObjectIdentityWithServerNO(
						new UiObjectIdentity(m_FocusedTreeNode.DataNode.ObjectInfo.ObjectClassId, m_FocusedTreeNode.DataNode.ObjectInfo.Id),
						m_FocusedTreeNode.DataNode.ObjectInfo.ServerNO);

					UiServerTcpCommunication communication = m_FocusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                    // The request goes to the communicator's TopLevelServerNO, which is the same
                    // for all three objects named in it.
                    UiMessageBag msgBag = new UiMessageBag(CommNO.MoveObject, communication.TopLevelServerNO, MsgProperty.Original, false);
					// The payload is a list even for a single move; the reply handler reads back
					// only the first entry.
					msgBag.MessageData.Add(new List<MoveObjectIdentityInfo>() { moveInfo });

					communication.SendMessageBag(msgBag, (comm, rndMsg, sndMsg) =>
					{
						if (rndMsg.MessageData.Count > 0)
						{
							// A reply without data, or whose first item is not such a list, is
							// ignored silently.
							List<MoveObjectIdentityInfo> infos = rndMsg.MessageData[0] as List<MoveObjectIdentityInfo>;
							if (infos != null && infos.Count > 0)
							{
								MoveObjectIdentityInfo info = infos[0];
								// Success shows no message.
								if (ResultCodeEnumJudgeHelper.IsFailed(info.ReturnError))
								{
									UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(info.ReturnError));
								}
							}
						}
					});
				}
			}
		}
		/// <summary>
		/// Set once MouseMove has seen the left button held over a drag source. MouseLeftButtonUp
		/// tries a move only while this is true.
		/// </summary>
		private bool m_Candrop = false;
		/// <summary>
		/// Node under the pointer during an external drag. TreeView_PreviewDragOver writes it and
		/// TreeView_Drop reads it to find the server connection. It is a separate field from
		/// m_FocusedTreeNode, which tracks internal moves; the two names differ only by letter
		/// case.
		/// </summary>
		private UiTreeNode m_focusedTreeNode = null;
		/// <summary>
		/// Drives an internal drag while the left button is held. On the first move it creates the
		/// adorner and captures the mouse. After that it makes the adorner follow the pointer,
		/// scrolls at the edges of the view, and arms a 500 ms timer that expands the hovered node.
		/// It also sets m_Candrop and shows Cursors.No over targets that IsCanDrop refuses.
		/// </summary>
		private void TreeView_MouseMove(object sender, MouseEventArgs e)
		{
			// Exact equality with the press point means the pointer has not moved yet, so nothing
			// starts.
			if (e.GetPosition(this) == m_MouseDownpoint)
			{
				return;
			}
			if (m_FocusedTreeNode != null)
			{
				if (e.LeftButton == MouseButtonState.Pressed)
				{
					// The adorner is built only once per drag; later moves just reposition it.
					if (m_dragdropadorner == null)
					{
						if (m_FocusedTreeNode.Control == null)
						{
							return;
						}

						if (m_FocusedTreeNode.Control == null)
						{
							return;
						}
						// The tree's focused node wins over the stored source when both exist and
						// differ. This keeps the source correct when m_FocusedTreeNode survived
						// from an earlier click.
						if (this.treeWithSearch.TreeView.FocusedNode != m_FocusedTreeNode && this.treeWithSearch.TreeView.FocusedNode != null)
						{
							m_FocusedTreeNode = this.treeWithSearch.TreeView.FocusedNode;
						}
						// The adorner is drawn over treeWithSearch and keeps the offset of the
						// grab point inside the source control, so the copy does not jump under
						// the pointer.
						m_dragdropadorner = new DragDropAdorner(this.treeWithSearch, m_FocusedTreeNode.Control, e.GetPosition(m_FocusedTreeNode.Control));
						m_dragdropadorner.IsShowLine = false;
						// Capture keeps move and release events coming to the source while the
						// pointer is over other nodes or outside the tree.
						Mouse.Capture(m_FocusedTreeNode.Control);
					}
					// The position is given relative to treeWithSearch, the same element the
					// adorner was attached to.
					m_dragdropadorner.SetMousePosition(e.GetPosition(this.treeWithSearch));

					// Hovering over the first or last node currently in view scrolls the tree one
					// step, so targets outside the view can be reached during the drag.
					UiTreeNode treeNode = this.TreeView.GetTreeNodeFromPosition(e.GetPosition(this.treeWithSearch.TreeView));
					if (treeNode != null)
					{
						if (treeNode.IsFirstNodeInView)
						{
							if (treeNode.TreeView != null)
							{
								treeNode.TreeView.ScollUp();
							}
						}
						if (treeNode.IsLastNodeInView)
						{
							if (treeNode.TreeView != null)
							{
								treeNode.TreeView.ScrollDown();
							}
						}
					}
					// Hovering over a different node selects it and restarts the hover timer at
					// 500 ms. When the timer fires, the node is expanded only if it is still under
					// the pointer, so passing quickly over a node does not open it.
					if (treeNode != null && treeNode != m_FocusedTreeNode)
					{
						treeNode.IsSelected = true;
						m_ExpanderTreeNode.Enabled = false;
						m_ExpanderTreeNode.Close();
						m_ExpanderTreeNode.Interval = 500;
						m_ExpanderTreeNode.Start();
						// Elapsed from System.Timers.Timer is raised on a worker thread, so the
						// tree is touched only inside Dispatcher.Invoke. The timer disables itself
						// before switching threads.
						m_ExpanderTreeNode.Elapsed += new ElapsedEventHandler(delegate(object obj, ElapsedEventArgs even)
						{
							m_ExpanderTreeNode.Enabled = false;
							this.Dispatcher.Invoke((Action)(() =>
								{
									try
									{
										// The position is read again through the captured event
										// args, and the result is compared with the node that
										// armed the timer.
										if (this.treeWithSearch.TreeView.FocusedNode != null)
										{
											UiTreeNode mouseTreeNode = this.TreeView.GetTreeNodeFromPosition(e.GetPosition(this.treeWithSearch.TreeView));
											if (mouseTreeNode == treeNode && this.treeWithSearch.TreeView.FocusedNode != null)
											{
												treeNode.IsExpanded = true;
											}
										}
									}
									catch (Exception)
									{
									}
								}));
							m_ExpanderTreeNode.Close();
						});

					}
					// Reached on every move with the left button held and a source present, even
					// when the pointer is still over the source node.
					m_Candrop = true;
				}
			}

			// The cursor changes only while a drag is armed and the button is still down. Over
			// empty space it keeps its last shape.
			if (m_Candrop && m_FocusedTreeNode != null)
			{
				if (m_FocusedTreeNode.Control != null)
				{
					if (m_Candrop && e.LeftButton == MouseButtonState.Pressed)
					{
						UiTreeNode mouseTreeNode = this.TreeView.GetTreeNodeFromPosition(e.GetPosition(this.treeWithSearch.TreeView));
						if (mouseTreeNode != null)
						{
							// Over a target that IsCanDrop refuses the cursor shows No; the
							// release handler checks the same rule again before moving anything.
							if (!IsCanDrop(mouseTreeNode.DataNode, m_FocusedTreeNode.DataNode))
							{
								this.Cursor = Cursors.No;
							}
							else
							{
								this.Cursor = Cursors.Arrow;
							}
						}
					}
				}

			}
		}

		/// <summary>
		/// Decides whether the dragged node (focuseNode) may be placed under mouseNode. Rules
		/// compare exact class ids, not derived classes. A device group may go under another group
		/// or the device tree. A serial device (UiComDeviceBase) may go under a group or a network
		/// device (UiModbusTcpDevice). A network device may go only under a group. Dropping onto
		/// the node's current parent is refused in each case, and any other dragged class returns
		/// false. For example, dragging a serial device from group A onto network device B returns
		/// true, but dropping it back onto group A returns false.
		/// </summary>
		private bool IsCanDrop(UiTreeDataNode mouseNode, UiTreeDataNode focuseNode)
		{
			UiTreeDataNode parentNode = focuseNode.ParentNode;
			bool isCanDrop = false;

			if (focuseNode.ObjectInfo.ObjectClassId == UiClassID.UiDeviceGroup)
			{
				// The parent test compares references, so it refuses only a drop onto the exact
				// tree data node that already holds the dragged node.
				if (parentNode != mouseNode)
				{
					if ((mouseNode.ObjectInfo.ObjectClassId == UiClassID.UiDeviceGroup) || (mouseNode.ObjectInfo.ObjectClassId == UiClassID.DeviceTree))
					{
						isCanDrop = true;
					}
				}
			}
			else if (focuseNode.ObjectInfo.ObjectClassId == UiClassID.UiComDeviceBase)
			{
				if (parentNode != mouseNode)
				{
					if ((mouseNode.ObjectInfo.ObjectClassId == UiClassID.UiDeviceGroup) || (mouseNode.ObjectInfo.ObjectClassId == UiClassID.UiModbusTcpDevice))
					{
						isCanDrop = true;
					}
				}
			}
			else if (focuseNode.ObjectInfo.ObjectClassId == UiClassID.UiModbusTcpDevice)
			{
				if (parentNode != mouseNode)
				{
					if (mouseNode.ObjectInfo.ObjectClassId == UiClassID.UiDeviceGroup)
					{
						isCanDrop = true;
					}
				}
			}
			return isCanDrop;
		}

		/// <summary>
		/// Runs for each drag-over of external data. It expands the node under the pointer at once,
		/// with no hover delay unlike internal moves, and scrolls at the edges of the view. The
		/// effect is Copy by default, and None when no node is under the pointer or the data does
		/// not fit the target. Network and serial device descriptions need a target derived from
		/// UiDeviceGroup; a cascaded sub-device needs one derived from UiModbusTcpDevice. Other
		/// data, such as a batch List&lt;object&gt;, keeps Copy on any node.
		/// </summary>
		private void TreeView_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
		{
			// Stored in a field because TreeView_Drop reads the communicator from it, so Drop
			// relies on this handler having run for the same target.
			m_focusedTreeNode = this.TreeView.GetTreeNodeFromPosition(e.GetPosition(this.treeWithSearch.TreeView));
			if (m_focusedTreeNode != null)
			{
				m_focusedTreeNode.IsExpanded = true;

				e.Effects = System.Windows.DragDropEffects.Copy;

				// At the top edge the tree scrolls up one step. At the bottom edge the node is
				// brought into view instead.
				if (m_focusedTreeNode.IsFirstNodeInView)
				{
					if (m_focusedTreeNode.TreeView != null)
					{
						this.treeWithSearch.TreeView.ScollUp();
					}
				}
				if (m_focusedTreeNode.IsLastNodeInView)
				{
					if (m_focusedTreeNode.TreeView != null)
					{
						this.treeWithSearch.TreeView.ScrollIntoView(m_focusedTreeNode);
					}
				}

				// The data formats are checked in a fixed order, and the first one present decides
				// the rule.
				if (e.Data.GetDataPresent(typeof(NetWorkDeviceInfo)))
				{
					if (!UiNameObject.IsDerivedFrom(m_focusedTreeNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.UiDeviceGroup))
					{
						e.Effects = System.Windows.DragDropEffects.None;
					}
				}
				else if (e.Data.GetDataPresent(typeof(SerialPortDeviceInfo)))
				{
					if (!UiNameObject.IsDerivedFrom(m_focusedTreeNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.UiDeviceGroup))
					{
						e.Effects = System.Windows.DragDropEffects.None;
					}
				}
				else if (e.Data.GetDataPresent(typeof(SubDeviceInfo)))
				{
					if (!UiNameObject.IsDerivedFrom(m_focusedTreeNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.UiModbusTcpDevice))
					{
						e.Effects = System.Windows.DragDropEffects.None;
					}
				}
			}
			else
			{
				// With no node under the pointer the drop is refused; TreeView_Drop also returns
				// early in that case.
				e.Effects = System.Windows.DragDropEffects.None;
			}
		}

		/// <summary>
		/// Handles external data dropped on a tree node. The node under the pointer becomes the
		/// parent of the new device, and the server connection comes from m_focusedTreeNode, set
		/// during drag-over. The data type picks the branch. A network device opens the add dialog
		/// for a Modbus TCP device, a serial device or a cascaded sub-device opens the sub-device
		/// dialog, and a List&lt;object&gt; inserts its items in sequence without dialogs.
		/// </summary>
		private void TreeView_Drop(object sender, DragEventArgs e)
		{
			UiTreeNode node = this.TreeView.GetTreeNodeFromPosition(e.GetPosition(this.treeWithSearch.TreeView));
			// A drop over empty space, or over a node without data, does nothing.
			if (node == null || node.DataNode == null)
			{
				return;
			}

			if (e.Data.GetDataPresent(typeof(NetWorkDeviceInfo)))
			{
				NetWorkDeviceInfo deviceInfo = e.Data.GetData(typeof(NetWorkDeviceInfo)) as NetWorkDeviceInfo;
				if (deviceInfo != null)
				{
					// Fetches the stored setting block for this model, MAC and IP. Without a block
					// the drop does nothing, because the work mode, port and upload flag all come
					// from it.
					byte[] settingData = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(deviceInfo.ModelId, deviceInfo.MAC, deviceInfo.IP);
					if (settingData != null)
					{
                        // Any exception while parsing the block or building the device, for
                        // example from a null MAC array, is caught and written only to the test
                        // output.
                        try
                        {
                            // The block's byte length is the only thing that tells the layouts
                            // apart. Each branch compares it with the marshaled size of one
                            // setting struct and, on a match, converts the bytes into that struct.
                            // Every branch then builds the same network device; they differ only
                            // in where the work mode, port and upload flag come from.
                            if (settingData.Length == Marshal.SizeOf(typeof(NewDeviceSettingStruct)))
                            {
                                NewDeviceSettingStruct setting = (NewDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(NewDeviceSettingStruct));
                                // The communicator comes from m_focusedTreeNode, which drag-over
                                // set from the same pointer position as node.
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    // CreateObject returns a new object of the network device
                                    // class; the cast yields null if the object is of some other
                                    // type, and then nothing more happens.
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        // The MAC bytes are padded with zeros to 8 so that
                                        // BitConverter.ToInt64 can read them as one 64-bit number
                                        // in the machine's byte order. For a 6-byte MAC, two zero
                                        // bytes are appended. With 8 or more bytes the loop adds
                                        // nothing and only the first 8 are read.
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        // The model number from the search result becomes
                                        // DeviceType, which later selects the model information
                                        // and point configuration.
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        // Convert.ToBoolean turns a non-zero AutoUploadData into
                                        // true and zero into false.
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                        // The response time is fixed at 1000 for every device
                                        // added here, whatever the setting block holds.
                                        netWorkDevice.ResponseTime = 1000;

                                        // The dialog receives the server connection, its top-level
                                        // server number, the prepared device, and the drop
                                        // target's class id and object id as the parent.
                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        // After the dialog closes, CurrentAddModbusTcpDeviceBase
                                        // is non-null only when a device was added. In that case
                                        // the user is asked whether to sync, and Yes opens
                                        // SyncDeviceParamDialog with the added device and the same
                                        // raw setting bytes.
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                // The delegate is assigned to a local while being
                                                // passed, so the callback object has a name; the
                                                // local itself is not read again.
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate (DialogResult dialogResult)
                                                        {
                                                            if (dialogResult == DialogResult.Yes)
                                                            {
                                                                SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication,networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                                syncDlg.ShowDialog();
                                                            }

                                                        });
                                            }
                                        });

                                    }
                                }
                            }

                            // The following branches repeat the same steps, each for another
                            // struct layout.
                            if (settingData.Length == Marshal.SizeOf(typeof(ZGBDeviceSettingStruct)))
                            {
                                ZGBDeviceSettingStruct setting = (ZGBDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(ZGBDeviceSettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });
                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(DeviceComSettingStruct)))
                            {
                                // Same steps for the DeviceComSettingStruct layout, whose work
                                // type, port and upload flag sit at its top level.
                                DeviceComSettingStruct setting = (DeviceComSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceComSettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });

                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(CustomASettingStruct)))
                            {
                                // Same steps for the CustomASettingStruct layout.
                                CustomASettingStruct setting = (CustomASettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(CustomASettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });

                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(DeviceMultiComSettingStruct)))
                            {
                                // Same steps for the DeviceMultiComSettingStruct layout.
                                DeviceMultiComSettingStruct setting = (DeviceMultiComSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceMultiComSettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });

                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(DeviceWIFISettingStruct)))
                            {
                                // The WiFi layout keeps work type, port and upload flag inside its
                                // nested BaseSettingStruct, so they are read from there.
                                DeviceWIFISettingStruct setting = (DeviceWIFISettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceWIFISettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.BaseSettingStruct.WorkType;
                                        netWorkDevice.Port = (int)setting.BaseSettingStruct.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.BaseSettingStruct.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });
                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(Device4GIOSettingStruct)))
                            {
                                // The 4G I/O layout also nests these fields in BaseSettingStruct.
                                Device4GIOSettingStruct setting = (Device4GIOSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(Device4GIOSettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.BaseSettingStruct.WorkType;
                                        netWorkDevice.Port = (int)setting.BaseSettingStruct.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.BaseSettingStruct.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });
                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(OldDeviceSettingStruct)))
                            {
                                // The old layout supplies no work type or port that is read here.
                                // The work mode is set to 0 and the port to 502, the standard
                                // Modbus TCP port, and InitiativeUpload keeps the value
                                // CreateObject gave it. The struct conversion still runs, so a
                                // malformed block fails inside the try.
                                OldDeviceSettingStruct setting = (OldDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(OldDeviceSettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = 0;
                                        netWorkDevice.Port = 502;
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });

                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(LoraSettingStruct)))
                            {
                                // Same steps for the LoraSettingStruct layout.
                                LoraSettingStruct setting = (LoraSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(LoraSettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }
                                                    });
                                            }
                                        });

                                    }
                                }
                            }
                            else if (settingData.Length == Marshal.SizeOf(typeof(DeviceCom140SettingStruct)))
                            {
                                // Same steps for the DeviceCom140SettingStruct layout.
                                DeviceCom140SettingStruct setting = (DeviceCom140SettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceCom140SettingStruct));
                                UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                                if (communication != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    if (netWorkDevice != null)
                                    {
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;

                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                        netWorkDevice.ResponseTime = 1000;

                                        ModbusDeviceManagerDialog networkWindow = new ModbusDeviceManagerDialog(communication, communication.TopLevelServerNO, netWorkDevice, node.DataNode.ObjectInfo.ObjectClassId,
                                            node.DataNode.ObjectInfo.Id, true);
                                        networkWindow.ShowDialog((obj, args) =>
                                        {
                                            if (networkWindow.CurrentAddModbusTcpDeviceBase != null)
                                            {
                                                UiMessageBox.OKAndCanelEvenTreatment action = null;
                                                UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
                                                    action = delegate(DialogResult dialogResult)
                                                    {
                                                        if (dialogResult == DialogResult.Yes)
                                                        {
                                                            SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, networkWindow.CurrentAddModbusTcpDeviceBase, settingData);
                                                            syncDlg.ShowDialog();
                                                        }

                                                    });
                                            }
                                        });

                                    }
                                }
                            }
                            else
                            {
                                // A block whose length matches none of the structs adds nothing;
                                // only its length is logged.
                                TestHelper.OutputMsg("处理树拖放添加设备数据长度不正确，长度为：" + settingData.Length);
                            }
                        }
                        catch (Exception ex)
                        {
                            TestHelper.OutputMsg("处理树拖放添加设备出错，原因：" + ex.Message);
                        }

                    }
				}

			}
			else if (e.Data.GetDataPresent(typeof(SerialPortDeviceInfo)))
			{
				// A serial device is built from the dropped description with fixed timing values:
				// 20 for the interval timeout, 500 for the head timeout and 1000 for the response
				// time.
				SerialPortDeviceInfo deviceInfo =  e.Data.GetData(typeof(SerialPortDeviceInfo)) as SerialPortDeviceInfo;
				if (deviceInfo != null)
				{
					// As in the network branch, the communicator comes from m_focusedTreeNode, set
					// during drag-over.
					UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
					if (communication != null)
					{
						UiComDeviceBase serialPort = UiNameObject.CreateObject(UiClassID.UiComDeviceBase) as UiComDeviceBase;
						if (serialPort != null)
						{
							serialPort.FullName = deviceInfo.Name;
							serialPort.Com = deviceInfo.Com;
							// The RS-485 address from the search result is cast to int for the
							// Address property.
							serialPort.Address = (int)deviceInfo.Address485;
							serialPort.ComDeviceType=deviceInfo.ModelId;
							serialPort.Rate = deviceInfo.Baudrate;
							serialPort.Parity = deviceInfo.Parity;
							serialPort.IntervalTimeOut = 20;
							serialPort.HeadTimeOut=500;
							serialPort.DataBits = deviceInfo.DataBit;
							serialPort.StopBit = deviceInfo.StopBit;
							serialPort.ResponseTime = 1000;

							// The dialog is opened with Containers.MoreDetach, while the
							// sub-device branch uses Containers.Comprise. No sync prompt follows
							// in this branch.
							SubDeviceManagerDialog comWindow = new SubDeviceManagerDialog(communication, communication.TopLevelServerNO, serialPort,
								node.DataNode.ObjectInfo.ObjectClassId, node.DataNode.ObjectInfo.Id, Containers.MoreDetach,true,false);
							comWindow.ShowDialog();
							
						}
					}
				}
			}
			else if (e.Data.GetDataPresent(typeof(SubDeviceInfo)))
			{
				SubDeviceInfo deviceInfo = e.Data.GetData(typeof(SubDeviceInfo)) as SubDeviceInfo;
				if (deviceInfo != null)
				{
					UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
					if (communication != null)
					{
						// A cascaded sub-device description carries no port settings, so the
						// serial values are fixed: port 1, 9600 baud, 8 data bits, 1 stop bit and
						// parity 0. Only the address and model come from the dropped data.
						UiComDeviceBase serialPort = UiNameObject.CreateObject(UiClassID.UiComDeviceBase) as UiComDeviceBase;
						if (serialPort != null)
						{
							serialPort.Com = 0x01;
							serialPort.Address = deviceInfo.Address;
							serialPort.ComDeviceType = deviceInfo.ModelId;
							serialPort.Rate = 9600;
							serialPort.StopBit = 1;
							serialPort.DataBits = 8;
							serialPort.Parity = 0;
							serialPort.IntervalTimeOut = 20;
							serialPort.HeadTimeOut = 500;
							serialPort.ResponseTime = 1000;

							SubDeviceManagerDialog dialog = new SubDeviceManagerDialog(communication, communication.TopLevelServerNO, serialPort,
								node.DataNode.ObjectInfo.ObjectClassId, node.DataNode.ObjectInfo.Id, Containers.Comprise,true,true);
							// When the add succeeds and the user chooses to sync, the parent
							// network device (the drop target) is fetched from the server so its
							// own setting block can be looked up. The sync dialog then opens for
							// that parent device, not for the new sub-device.
							dialog.ShowDialog((obj, args) =>
							{
								if (dialog.IsAddSuccess)
								{
									UiMessageBox.OKAndCanelEvenTreatment okCanelAction = null;
									UiMessageBox.ShowDialog("是否进行数据同步?", "提示", UiMessageButtons.YesNo,
										okCanelAction = delegate(DialogResult dialogResult)
										{
											if (dialogResult == DialogResult.Yes)
											{
												UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiModbusTcpDeviceBase>(communication, 
													communication.TopLevelServerNO, node.DataNode.ObjectInfo.ObjectClassId, node.DataNode.ObjectInfo.Id, 
													(netWorkDevice) =>
													{
														if (netWorkDevice != null)
														{
															// BitConverter.GetBytes turns the stored 64-bit MAC
															// back into 8 bytes in the machine's byte order,
															// which reverses the ToInt64 packing used when the
															// device was added. That byte array is formatted
															// into the MAC string the setting lookup takes.
															byte[] settingData = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(netWorkDevice.DeviceType, VCom.Windows.Common.DeviceDataParse.BytesToMACString(BitConverter.GetBytes(netWorkDevice.MACAddress)), netWorkDevice.NetAddress);
															if (settingData != null)
															{
																SyncDeviceParamDialog syncDlg = new SyncDeviceParamDialog(communication, netWorkDevice, settingData);
																syncDlg.ShowDialog();
															}
															else
															{
																// Without a stored block nothing is synced, and the
																// user is told.
																UiMessageBox.ShowDialog("无法获取设备的参数!");
															}
														}
													});
											}

										});
								}
							});									
						}
					}
				}

			}
            else if (e.Data.GetDataPresent(typeof(List<object>)))
            {
                // 设备批量导入
                List<object> msgObjs = e.Data.GetData(typeof(List<object>)) as List<object>;
                // Batch import: each recognised item becomes a device under the drop target, and
                // an InsertObject message is queued for it. The queued messages are then sent one
                // after another with no dialogs, and a single summary dialog appears at the end.
                if (msgObjs != null)
                {
                    // Without a communicator, the whole batch is dropped.
                    UiServerTcpCommunication communication = m_focusedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
                    if (communication == null)
                        return;

                    List<UiMessageBag> msgBags = new List<UiMessageBag>();

                    UiNameObject deviceObj = null;
                    foreach (object obj in msgObjs)
                    {
                        // Items are matched by runtime type, in the same three kinds that single
                        // drops accept.
                        if (obj is NetWorkDeviceInfo) // 网络设备
                        {
                            NetWorkDeviceInfo deviceInfo = obj as NetWorkDeviceInfo;
                            if (deviceInfo != null)
                            {
                                // A network item without a stored setting block is skipped by
                                // continue and adds no message.
                                byte[] settingData = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(deviceInfo.ModelId, deviceInfo.MAC, deviceInfo.IP);
                                if (settingData != null)
                                {
                                    UiModbusTcpDeviceBase netWorkDevice = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice) as UiModbusTcpDeviceBase;
                                    // Uses the same length dispatch as the single-device drop, but
                                    // only copies the work mode, port and upload flag; no dialog
                                    // is shown.
                                    if (settingData.Length == Marshal.SizeOf(typeof(NewDeviceSettingStruct)))
                                    {
                                        NewDeviceSettingStruct setting = (NewDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(NewDeviceSettingStruct));
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                    }

                                    if (settingData.Length == Marshal.SizeOf(typeof(ZGBDeviceSettingStruct)))
                                    {
                                        ZGBDeviceSettingStruct setting = (ZGBDeviceSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(ZGBDeviceSettingStruct));
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(DeviceComSettingStruct)))
                                    {
                                        DeviceComSettingStruct setting = (DeviceComSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceComSettingStruct));
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(CustomASettingStruct)))
                                    {
                                        CustomASettingStruct setting = (CustomASettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(CustomASettingStruct));
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(DeviceMultiComSettingStruct)))
                                    {
                                        DeviceMultiComSettingStruct setting = (DeviceMultiComSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceMultiComSettingStruct));
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(DeviceWIFISettingStruct)))
                                    {
                                        DeviceWIFISettingStruct setting = (DeviceWIFISettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceWIFISettingStruct));
                                        netWorkDevice.WorkMode = setting.BaseSettingStruct.WorkType;
                                        netWorkDevice.Port = (int)setting.BaseSettingStruct.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.BaseSettingStruct.AutoUploadData);
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(Device4GIOSettingStruct)))
                                    {
                                        Device4GIOSettingStruct setting = (Device4GIOSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(Device4GIOSettingStruct));
                                        netWorkDevice.WorkMode = setting.BaseSettingStruct.WorkType;
                                        netWorkDevice.Port = (int)setting.BaseSettingStruct.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.BaseSettingStruct.AutoUploadData);
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(OldDeviceSettingStruct)))
                                    {
                                        // As in the single drop, the old layout gets work mode 0
                                        // and port 502.
                                        netWorkDevice.WorkMode = 0;
                                        netWorkDevice.Port = 502;
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(LoraSettingStruct)))
                                    {
                                        LoraSettingStruct setting = (LoraSettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(LoraSettingStruct));
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                    }
                                    else if (settingData.Length == Marshal.SizeOf(typeof(DeviceCom140SettingStruct)))
                                    {
                                        DeviceCom140SettingStruct setting = (DeviceCom140SettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(DeviceCom140SettingStruct));
                                        netWorkDevice.WorkMode = setting.WorkType;
                                        netWorkDevice.Port = (int)setting.ListenPort;
                                        netWorkDevice.InitiativeUpload = Convert.ToBoolean(setting.AutoUploadData);
                                    }
                                    else
                                    {
                                        // An unknown block length is logged, but the device is
                                        // still queued with the mode and port that CreateObject
                                        // gave it.
                                        TestHelper.OutputMsg("处理树拖放添加设备数据长度不正确，长度为：" + settingData.Length);
                                    }

                                    deviceObj = netWorkDevice;

                                    if (netWorkDevice != null)
                                    {
                                        // An empty or whitespace name falls back to the model
                                        // string, so the new object gets a name whenever a model
                                        // string exists.
                                        netWorkDevice.FullName = deviceInfo.Name;
                                        if (string.IsNullOrWhiteSpace(netWorkDevice.FullName))
                                            netWorkDevice.FullName = deviceInfo.ModelString;

                                        List<byte> listUIMAC2 = new List<byte>();
                                        listUIMAC2.AddRange(deviceInfo.SearchDeviceInfo.byMac);
                                        for (int i = 0; i < 8 - deviceInfo.SearchDeviceInfo.byMac.Length; i++)
                                        {
                                            listUIMAC2.Add(0x00);
                                        }
                                        netWorkDevice.MACAddress = BitConverter.ToInt64(listUIMAC2.ToArray(), 0);
                                        netWorkDevice.NetAddress = deviceInfo.IP;
                                        netWorkDevice.DeviceType = (int)deviceInfo.SearchDeviceInfo.dwModel;
                                        netWorkDevice.ResponseTime = 1000;
                                    }

                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        else if (obj is SerialPortDeviceInfo) // 串口设备
                        {
                            // A serial item is built exactly like the single serial drop: its
                            // values come from the description, with the same fixed timeouts.
                            SerialPortDeviceInfo deviceInfo = obj as SerialPortDeviceInfo;
                            if (deviceInfo != null)
                            {
                                UiComDeviceBase serialPort = UiNameObject.CreateObject(UiClassID.UiComDeviceBase) as UiComDeviceBase;
                                deviceObj = serialPort;

                                if (serialPort != null)
                                {
                                    serialPort.FullName = deviceInfo.Name;
                                    if (string.IsNullOrWhiteSpace(serialPort.FullName))
                                        serialPort.FullName = deviceInfo.ModelString;

                                    serialPort.Com = deviceInfo.Com;
                                    serialPort.Address = (int)deviceInfo.Address485;
                                    serialPort.ComDeviceType = deviceInfo.ModelId;
                                    serialPort.Rate = deviceInfo.Baudrate;
                                    serialPort.Parity = deviceInfo.Parity;
                                    serialPort.IntervalTimeOut = 20;
                                    serialPort.HeadTimeOut = 500;
                                    serialPort.DataBits = deviceInfo.DataBit;
                                    serialPort.StopBit = deviceInfo.StopBit;
                                    serialPort.ResponseTime = 1000;
                                }
                            }
                        }
                        else if (obj is SubDeviceInfo) // 串口下子设备
                        {
                            // A sub-device item gets the same fixed serial values as the single
                            // sub-device drop.
                            SubDeviceInfo deviceInfo = obj as SubDeviceInfo;
                            if (deviceInfo != null)
                            {
                                UiComDeviceBase serialPort = UiNameObject.CreateObject(UiClassID.UiComDeviceBase) as UiComDeviceBase;
                                deviceObj = serialPort;

                                if (serialPort != null)
                                {
                                    serialPort.Com = 0x01;
                                    serialPort.Address = deviceInfo.Address;
                                    serialPort.ComDeviceType = deviceInfo.ModelId;
                                    serialPort.Rate = 9600;
                                    serialPort.StopBit = 1;
                                    serialPort.DataBits = 8;
                                    serialPort.Parity = 0;
                                    serialPort.IntervalTimeOut = 20;
                                    serialPort.HeadTimeOut = 500;
                                    serialPort.ResponseTime = 1000;
                                }
                            }
                        }

                        if (deviceObj != null)
                        {
                            // Each message carries the parent's identity followed by the device
                            // object, and is addressed to the communicator's top-level server.
                            msgBags.Add(new UiMessageBag(CommNO.InsertObject, communication.TopLevelServerNO, MsgProperty.Original, false)
                            {
                                MessageData = new List<object>() { 
                                    new UiObjectIdentity(node.DataNode.ObjectInfo.ObjectClassId, node.DataNode.ObjectInfo.Id), 
                                    deviceObj }
                            });
                        }
                    }

                    // Holds one entry per reply that carries data, true for success; the
                    // completion callback counts the false entries.
                    List<bool> results = new List<bool>();         
                    // Sends the bags in order. The first callback runs for each reply, and the
                    // last argument runs once after the sequence ends.
                    communication.SendMessageBagInSequence(msgBags,
                        (comm, rndMsgBag, rstMsgBag) =>
                        {
                            // Success comes from the first OperatingResultsStruct when the reply
                            // holds such a list, otherwise from the error code in the reply
                            // header.
                            if (rndMsgBag.MessageData.Count > 0)
                            {
                                List<OperatingResultsStruct> results2 = rndMsgBag.MessageData[0] as List<OperatingResultsStruct>;
                                bool ret = false;
                                if (results2 != null && results2.Count > 0)
                                {
                                    OperatingResultsStruct info = results2[0];
                                    ret = ResultCodeEnumJudgeHelper.IsSucceeded(info.OperationResult);                            
                                }   
                                else
                                {
                                    ret = ResultCodeEnumJudgeHelper.IsSucceeded(rndMsgBag.Head.ErrorCode);
                                } 
                                
                                results.Add(ret);

                                // Device points are imported only for devices the server accepted;
                                // the reply handler reads the inserted object from index 1 of the
                                // reply data.
                                if (ret)
                                {
                                    UiNameObject netWorkDevice = null;
                                    int deviceTypeId = 0;

                                    // The inserted object's class decides where the model number
                                    // comes from: DeviceType for a network device, ComDeviceType
                                    // for any other device.
                                    if ((rndMsgBag.MessageData[1] as UiNameObject).ObjectClassId == UiClassID.UiModbusTcpDevice)
                                    {
                                        UiModbusTcpDeviceBase netDevice = rndMsgBag.MessageData[1] as UiModbusTcpDeviceBase;
                                        if (netDevice != null)
                                        {
                                            deviceTypeId = netDevice.DeviceType;
                                        }

                                        netWorkDevice = netDevice;
                                    }
                                    else
                                    {
                                        UiComDeviceBase netDevice = rndMsgBag.MessageData[1] as UiComDeviceBase;
                                        if (netDevice != null)
                                        {
                                            deviceTypeId = netDevice.ComDeviceType;
                                        }

                                        netWorkDevice = netDevice;
                                    }

                                    if (netWorkDevice != null)
                                    {
                                        //通过deviceTypeId得到设备点配置
                                        DevicePointConfigInfo devicePointConfigInfo = DevicePointConfigManager.Single.GetDevicePointConfigInfo(deviceTypeId);
                                        if (devicePointConfigInfo != null && !string.IsNullOrEmpty(devicePointConfigInfo.DevicePointFile) && File.Exists(devicePointConfigInfo.DevicePointFile))
                                        {
                                            LoadGeneralPointData loadPoint = new LoadGeneralPointData();
                                            string errorMsg = "";
                                            //然后根据 ExcelPath，得到对应的所有点位信息List
                                            ObservableCollection<GeneralDevicePoint> devicePointList = loadPoint.GetExcelPointData(devicePointConfigInfo.DevicePointFile, out errorMsg);

                                            //添加设备点信息
                                            if (devicePointList != null && devicePointList.Count > 0)
                                            {
                                                GeneralLoadPointControl load = new GeneralLoadPointControl();
                                                // A failure in the point import is logged through
                                                // Dispatcher.BeginInvoke. The log reports how many
                                                // points were left uncreated, plus the localized
                                                // text of the error code.
                                                load.addNewDevicePoint(devicePointList, netWorkDevice, communication,
                                                (result, errorCode, lostCount) =>
                                                {
                                                    if (result == false)
                                                    {
                                                        this.Dispatcher.BeginInvoke((Action)(() =>
                                                        {

                                                            TestHelper.OutputMsg(string.Format("设备点导入失败，剩余{0}个设备点未创建，原因：{1}", lostCount, WelneTro.Utility.MultiLanguage.Services.GetText(errorCode)));
                                                        }));
                                                    }
                                                });

                                            }
                                            // A read error from the point file is logged even when
                                            // some points were loaded.
                                            if (!string.IsNullOrEmpty(errorMsg))
                                            {
                                                TestHelper.OutputMsg(string.Format("导入设备点失败，原因：{0}", errorMsg));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A successful reply whose object is neither of the
                                        // expected device types is logged, and no points are
                                        // imported for it.
                                        TestHelper.OutputMsg("获取设备信息为null，添加设备点信息异常。");
                                    }

                                }
                            }
                        }, false, () =>
                            {
                                // Runs after the sequence ends. For example, five replies of which
                                // two failed leave two false entries, and the dialog reports 2
                                // failures. Replies without data add no entry, so they are counted
                                // neither way.
                                if (results.Contains(false))
                                {
                                    int errorCount = results.FindAll(a => { return !a; }).Count;
                                    UiMessageBox.ShowDialog(string.Format("批量添加设备结束，失败个数：{0}", errorCount));
                                }
                                else
                                {
                                    UiMessageBox.ShowDialog("批量添加设备信息成功！");
                                }
                            }
                            );
                }
            }
        }
		#endregion

        /// <summary>
        /// Builds the docking layout once. A document pane holds the content grid, and a search
        /// pane docked at the top shows the device search with the cascaded-device search hidden.
        /// It then listens for communications being created or removed, and hooks
        /// MessageBagReceived on each communication that already exists.
        /// </summary>
        private void DeviceManagerTabWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself first, so the panes and controls are not added twice if
            // the tab is loaded again.
            this.Loaded -= new RoutedEventHandler(DeviceManagerTabWindow_Loaded);

            ManagedContent tabPage = new DocumentContent();    //文档面板
            tabPage.DockManager = dockManager;
            tabPage.Content = m_ContentViewGrid;
            tabPage.Show();

            m_DockContent.DockManager = dockManager;            
            m_DockContent.Title = MultiLanguageHelper.GetMultiLanguage("DeviceManagerTabWindow.SearchDevice",this);

            m_DockContent.Content = m_SearchViewGrid;
            // The search pane is docked at the top; TreeView_FocusedNodeChanged later changes only
            // its title and which search control is visible.
            m_DockContent.Show(Dock.Top, true);
         
            this.m_SearchViewGrid.Children.Add(m_SearchControl);
            this.m_SearchViewGrid.Children.Add(m_SearchSubControl);
            // Both search controls live in the same grid; exactly one of them is visible at any
            // time, starting with the device search.
            m_SearchSubControl.Visibility = System.Windows.Visibility.Collapsed;


            SyvoRo.Data.ServerManager.GlobalServerManager.CommunicationCreated += new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(GlobalServerManager_CommunicationCreated);
            SyvoRo.Data.ServerManager.GlobalServerManager.CommunicationRemoved += new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(GlobalServerManager_CommunicationRemoved);

            List<UiServerTcpCommunication> comm = SyvoRo.Data.ServerManager.GlobalServerManager.Communications;
            if (comm != null && comm.Count > 0)
            {
                foreach (UiServerTcpCommunication c in comm)
                {
                    c.MessageBagReceived += new EventHandler<MessageBagEventArgs>(Communication_MessageBagReceived);
                }
            }
        }

        /// <summary>
        /// Unhooks a removed communication. A new delegate for the same method and target is equal
        /// to the one added, so -= removes it.
        /// </summary>
        void GlobalServerManager_CommunicationRemoved(object sender, CommunicationEventArgs e)
        {
            if (e.Communication != null)
            {
                e.Communication.MessageBagReceived -= new EventHandler<MessageBagEventArgs>(Communication_MessageBagReceived);
            }
        }

        /// <summary>
        /// Hooks connections created after the tab loaded, which were not in the list read by the
        /// Loaded handler.
        /// </summary>
        void GlobalServerManager_CommunicationCreated(object sender, CommunicationEventArgs e)
        {
            if (e.Communication != null)
            {
                e.Communication.MessageBagReceived += new EventHandler<MessageBagEventArgs>(Communication_MessageBagReceived);
            }
        }
        /// <summary>
        /// Reacts only to UpdateObject messages, taking the object from index 1 of the message
        /// data; every other command falls to default and is ignored.
        /// </summary>
        void Communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            if (e.MessageBag != null)
            {
                int cmd = e.MessageBag.Head.CommandID;
                switch(cmd)
                {
                    case CommNO.UpdateObject:
                        {
                            UiNameObject obj = e.MessageBag.MessageData[1] as UiNameObject;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Fetches one object from the server that owns node and passes it to action. It sends
        /// GetObject with save mode MainExtendSubHistory and a one-item identity list, then takes
        /// the first object from the list at index 1 of the reply. The action gets null when the
        /// reply reports an error or the list is empty. When node is null or has no communicator,
        /// nothing is sent and the action is never called, so callers cannot rely on it for
        /// cleanup.
        /// </summary>
        private void GetNameObject(UiTreeDataNode node, Action<UiNameObject> action)
        {
            if (node == null)
            {
                return;
            }
            UiServerTcpCommunication communication = node.GetMainCommunicator<UiServerTcpCommunication>();
            if (communication != null)
            {
                UiMessageBag bag = new UiMessageBag(CommNO.GetObject, communication.TopLevelServerNO, MsgProperty.Original, false);
                // The save mode comes first in the message data, and the identity list second.
                bag.MessageData.Add(UiObjectSaveMode.MainExtendSubHistory);
                bag.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id) });

                communication.SendMessageBag(bag,
                    (comm, msgRnd, rstMsg) =>
                    {
                        UiNameObject o = null;
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode))
                        {
                            List<UiNameObject> objs = msgRnd.MessageData[1] as List<UiNameObject>;
                            if (objs != null && objs.Count > 0)
                            {
                                o = objs[0];
                            }
                        }
                        if (action != null)
                        {
                            action(o);
                        }
                    });
            }
        }
		/// <summary>
		/// Every TreeView use in this class, including the drag handlers, goes to the tree inside
		/// treeWithSearch.
		/// </summary>
		public override UiTreeView TreeView
		{
			get
			{
				return treeWithSearch.TreeView;
			}
		}

		/// <summary>
		/// The getter builds a new BitmapImage from Images/DeviceTabItem.png under the application
		/// base directory on each read, and ignores any value stored through the setter. The empty
		/// verbatim strings add nothing to the path.
		/// </summary>
		public override BitmapImage ItemImage
		{
			get
			{
				return new BitmapImage(new Uri(@"" + AppDomain.CurrentDomain.BaseDirectory + @"" + @"Images/DeviceTabItem.png"));
			}
			set
			{
				base.ItemImage = value;
			}
		}

		/// <summary>
		/// Backing value for FolderKey; it starts as "DeviceManager" and the setter replaces it.
		/// </summary>
		private string m_FolderKey = "DeviceManager";
		public override string FolderKey
		{
			get
			{
				return m_FolderKey;
			}
			set
			{
				m_FolderKey = value;
			}
		}

		/// <summary>
		/// Limits the tree to device trees, groups, network devices and serial devices;
		/// IsControlSubs is set only for the two device classes. It then loads the shared server
		/// tree data and hooks focus changes. The constructor calls it before the tab is loaded, so
		/// the handler is in place before any node is focused.
		/// </summary>
		public override void LoadTreeData()
		{
			this.treeWithSearch.TreeView.FilterItems.AddRange(new List<FilterItem>()
			   {
				   new FilterItem(){ClassaID=(int)UiClassID.UiDeviceTree},
				   new FilterItem(){ClassaID=(int)UiClassID.UiDeviceGroup},
				   new FilterItem(){ClassaID=(int)UiClassID.UiModbusTcpDevice,IsControlSubs=true},
				   new FilterItem(){ClassaID=(int)UiClassID.UiComDeviceBase,IsControlSubs=true},
			   });
			this.treeWithSearch.TreeView.LoadData(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData);
			this.treeWithSearch.TreeView.FocusedNodeChanged += new EventHandler<FocusedNodeChangedEventArgs>(TreeView_FocusedNodeChanged);
		}

		/// <summary>
		/// Top-docked pane that hosts m_SearchViewGrid. Its title switches between the device
		/// search and the cascaded-device search as the focused node changes.
		/// </summary>
		private DockableContent m_DockContent = new DockableContent();
        private SearchDeviceControl m_SearchControl = new SearchDeviceControl();
        private SearchSubDeviceControl m_SearchSubControl = new SearchSubDeviceControl();
		private Grid m_ContentViewGrid = new Grid();
		private Grid m_SearchViewGrid = new Grid();
		/// <summary>
		/// Both content views are created on the first focus of a matching node. They then stay in
		/// m_ContentViewGrid and are shown or collapsed as focus moves.
		/// </summary>
		private DeviceGroupContentView m_DeviceGroupView;
		private DeviceContentView m_DeviceView;
		/// <summary>
		/// Hover timer for internal drags; each hover change in MouseMove restarts it at 500 ms.
		/// </summary>
		private Timer m_ExpanderTreeNode = new Timer();

		/// <summary>
		/// Returns the map control of a visible content view in m_ContentViewGrid. If several views
		/// are visible, the last one in child order wins; the result is null when no view is
		/// visible or the view has no map.
		/// </summary>
		public ShowMapControl GetCurrentViewMapControl()
		{
			ShowMapControl currentMapControl = null;
			foreach (object control in m_ContentViewGrid.Children)
			{
				BaseNameObjectContentView view = control as BaseNameObjectContentView;
				if (view != null)
				{
					if (view.Visibility == System.Windows.Visibility.Visible)
					{
						currentMapControl = view.GetCurrentMapControl();
					}
				}
			}
			return currentMapControl;
		}
		/// <summary>
		/// Reacts to a new focused node that has data and a server connection. For network devices
		/// it fetches the device asynchronously to choose the search pane. A model whose flags lack
		/// CanBeSubDevice keeps the normal search; otherwise the cascaded-device search opens for
		/// that device's id, type and MAC. It then shows the group view for groups and device
		/// trees, or the device view for any UiDeviceBase. The shown view's map canvas is started,
		/// the other view's canvas is stopped, and every other child of the content grid is
		/// collapsed.
		/// </summary>
		private void TreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			if (e.NewFocusedNode != null)
			{
				UiTreeDataNode dataNode = e.NewFocusedNode.DataNode;
				var communication = e.NewFocusedNode.GetMainCommunicator<UiServerTcpCommunication>();
				if (dataNode != null && communication != null)
				{
                    if (UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId, UiClassID.UiModbusTcpDevice)){
                        UiTreeDataNode n = dataNode;
                        GetNameObject(n, (nameObject)=>{
                            // type and MAC stay 0 when the object cannot be fetched or is not a
                            // network device. isSubDevice stays true in that case, so the cascaded
                            // search is still shown.
                            int type = 0;
                            Int64 mc = 0;
                            bool isSubDevice = true; //判断此设备是否支持级联设备。

                            if (nameObject != null)
                            {
                                UiModbusTcpDeviceBase device = nameObject as UiModbusTcpDeviceBase;
                                if (device != null)
                                {
                                    type = device.DeviceType;
                                    mc = device.MACAddress;

                                    VCom.Windows.Common.DeviceModelInfo modelInfo = VCom.Windows.Common.DeviceModelManager.Single.GetDeviceModelInfo(type);
                                    if (modelInfo != null)
                                    {
                                        if ((modelInfo.Flag & (int)DeviceFlag.CanBeSubDevice) == 0)
                                        {
                                            isSubDevice = false;
                                        }
                                    }
                                }
                            }

                            //如果可以设置级联设备
                            if (isSubDevice)
                            {
                                m_SearchSubControl.Visibility = System.Windows.Visibility.Visible;
                                m_SearchControl.Visibility = System.Windows.Visibility.Collapsed;
                                m_DockContent.Title = MultiLanguageHelper.GetMultiLanguage("搜索级联设备",this);

                                // The sub-device search gets the focused device's id, model,
                                // packed MAC and communicator, so its search results belong to
                                // that device.
                                m_SearchSubControl.SetSelectedNetWorkDeviceInfo(dataNode.ObjectInfo.Id, type, mc, communication);
                            }
                            else
                            {
                                m_DockContent.Title = MultiLanguageHelper.GetMultiLanguage("DeviceManagerTabWindow.SearchDevice",this);
                                m_SearchSubControl.Visibility = System.Windows.Visibility.Collapsed;
                                m_SearchControl.Visibility = System.Windows.Visibility.Visible;
                            }
                        });
				    }else
                    {
                        m_DockContent.Title = MultiLanguageHelper.GetMultiLanguage("DeviceManagerTabWindow.SearchDevice",this);
                        m_SearchSubControl.Visibility = System.Windows.Visibility.Collapsed;
                        m_SearchControl.Visibility = System.Windows.Visibility.Visible;
                    }

                    // Runs without waiting for the fetch above, so the content view may switch
                    // before the search pane does.
                    BaseNameObjectContentView nameObjectView = null;

                    if (UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId, UiClassID.UiDeviceGroup) || UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId, UiClassID.DeviceTree))
					{
						if (m_DeviceGroupView == null)
						{
							m_DeviceGroupView = new DeviceGroupContentView();
							m_ContentViewGrid.Children.Add(m_DeviceGroupView);
						}

						// Starting the map here and stopping the device view's map keeps only the
						// visible view's canvas running.
						ShowMapControl showMapCtrl = m_DeviceGroupView.GetCurrentMapControl();
						if (showMapCtrl != null)
						{
							showMapCtrl.MapCtrl.UiMapCanvas.StartRunning();
						}

						if (m_DeviceView != null)
						{
							ShowMapControl oldCtrl = m_DeviceView.GetCurrentMapControl();
							if (oldCtrl != null)
							{
								oldCtrl.MapCtrl.UiMapCanvas.StopRunning();
							}
						}
						m_DeviceGroupView.Visibility = Visibility.Visible;
						nameObjectView = m_DeviceGroupView;
					}
					else if (UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId, UiClassID.UiDeviceBase))
					{
						if (m_DeviceView == null)
						{
							// The device view is built with the first focused device and its
							// communicator, then reused; later devices reach it only through
							// SetFocusNode.
							m_DeviceView = new DeviceContentView(dataNode, communication);
                            // Point edit and control requests from the device view are forwarded
                            // to the two handlers at the end of this class.
                            m_DeviceView.ControlDevicePointHandler += m_DeviceView_ControlDevicePointHandler;
                            m_DeviceView.EditDevicePointHandler += m_DeviceView_EditDevicePointHandler;
                            m_ContentViewGrid.Children.Add(m_DeviceView);
						}

						if (m_DeviceGroupView != null)
						{
							ShowMapControl oldCtrl = m_DeviceGroupView.GetCurrentMapControl();
							if (oldCtrl != null)
							{
								oldCtrl.MapCtrl.UiMapCanvas.StopRunning();
							}
						}

						ShowMapControl mapCtrl = m_DeviceView.GetCurrentMapControl();
						if (mapCtrl != null)
						{
							mapCtrl.MapCtrl.UiMapCanvas.StartRunning();
						}
						m_DeviceView.Visibility = Visibility.Visible;
						nameObjectView = m_DeviceView;
					}

					if (nameObjectView != null)
					{
						// The view receives the tree node itself, not only its data, so it can
						// read the node's own details.
						nameObjectView.SetFocusNode(e.NewFocusedNode);
					}

					// Hides every other view in the grid. When the node is neither a group, a
					// device tree nor a device, nameObjectView is null and all views are
					// collapsed.
					foreach (object control in m_ContentViewGrid.Children)
					{
						FrameworkElement view = control as FrameworkElement;
						if (view != null)
						{
							if (view != nameObjectView)
							{
								view.Visibility = Visibility.Collapsed;
							}
						}
					}
				}
			}

		}

        /// <summary>
        /// Opens the point edit window for the point the device view reported, using the
        /// communicator of the tree's currently focused node. The completion callback does nothing.
        /// </summary>
        private void m_DeviceView_EditDevicePointHandler(DevicePointOperationEventArgs obj)
        {
            if (obj != null && obj.DevicePoint != null)
            {
                UiTreeNode node = this.treeWithSearch.TreeView.FocusedNode;
                if (node != null)
                {
                    UiServerTcpCommunication comm = node.GetMainCommunicator<UiServerTcpCommunication>();
                    if (comm != null)
                    {
                        DevicePointManager.Single.ShowEditDevicePointWin(obj.DevicePoint.ObjectClassId, obj.DevicePoint.Id, comm, (result, point) =>
                        {

                        });
                    }
                }
            }
        }

        /// <summary>
        /// Opens the control window for a device point. The focused node's full object is fetched
        /// to find the model number: DeviceType for network devices, ComDeviceType for serial
        /// devices. The window opens only when that number is above 0, so an unknown class or a
        /// failed fetch opens nothing.
        /// </summary>
        private void m_DeviceView_ControlDevicePointHandler(DevicePointOperationEventArgs obj)
        {
            if (obj != null && obj.DevicePoint != null)
            {
                UiTreeNode node = this.treeWithSearch.TreeView.FocusedNode;
                if (node != null)
                {
                    UiServerTcpCommunication comm = node.GetMainCommunicator<UiServerTcpCommunication>();
                    if (comm != null)
                    {
                        UiNameObjectManager.Single.GetNameObject(comm, node.DataNode.ObjectInfo.Id, node.DataNode.ObjectInfo.ObjectClassId, (nameObject) =>
                        {
                            if (nameObject != null)
                            {
                                int deviceType = 0;
                                if (UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, UiClassID.UiModbusTcpDevice))
                                {
                                    UiModbusTcpDeviceBase netDevice = nameObject as UiModbusTcpDeviceBase;
                                    if (netDevice != null)
                                    {
                                        deviceType = netDevice.DeviceType;
                                    }
                                }
                                else if (UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, UiClassID.UiComDeviceBase))
                                {
                                    UiComDeviceBase netDevice = nameObject as UiComDeviceBase;
                                    if (netDevice != null)
                                    {
                                        deviceType = netDevice.ComDeviceType;
                                    }
                                }

                                if (deviceType > 0)
                                {
                                    DevicePointControlManager.Single.ShowDevicePointControl(deviceType, obj.DevicePoint, comm, (result) =>
                                    {
                                    });
                                }
                            }
                        });
                    }
                }
            }
        }
	}
}
