/*
 * Loads one device point from the server by class and id, opens an editor that matches its
 * concrete point type, and writes the edited point back. ShowEditDevicePointWin sends an
 * asynchronous lookup. Its reply callback builds either a wizard window (analog, digital, numeric)
 * or a popup dialog (binary, string, date-time). Each editor gets a handler that validates the
 * input, copies the editor's fields onto the point object and calls editDevicePointObject. That
 * method sends a blocking edit request and reports the outcome through the caller's Action<bool,
 * UiDevicePoint> on a thread-pool task, while error messages go through the WPF dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VCom.Windows;

using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;
using System.Windows;

using WelneTro.UiMessage;

using System.Windows.Controls;
using System.Windows.Forms;

using VCom.DeviceAPI;


using System.Resources;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.Utility.MultiLanguage;
using System.Windows.Threading;
using System.ComponentModel;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Keeps no per-call state. Every editor, dialog and handler is created inside the reply
    /// callback of ShowEditDevicePointWin, so repeated calls never share editors.
    /// </summary>
    public  class DevicePointManager
    {
        /// <summary>
        /// Backing field for Single. It stays null until Single is first read.
        /// </summary>
        private static DevicePointManager s_Manager;

        /// <summary>
        /// 单键的实例
        /// </summary>
        public static DevicePointManager Single
        {
            get
            {
                // The instance is created on the first read only; every later read returns that
                // same object.
                if (s_Manager == null)
                {
                    s_Manager = new DevicePointManager();

                }
                return s_Manager;
            }
        }
        /// <summary>
        /// No access modifier makes this constructor private, so Single is the only way to get an
        /// instance.
        /// </summary>
        DevicePointManager()
        {
        }

        /// <summary>
        /// 编辑设备点
        /// </summary>
        public void ShowEditDevicePointWin(UiClassID classid,int id, UiServerTcpCommunication communication, Action<bool, UiDevicePoint> action) // true 修改成功，false， 修改失败
        {
            //支持多线程，异步调用 
            UiMessageBag messageBag = new UiMessageBag((UInt16)(UiServerMessageTypesEnum.GetObjectListFromID), communication.TopLevelServerNO);
            // The payload order is [0] save mode and [1] identity list; the reply is read on the
            // same layout, with its object list at index 1.
            messageBag.MessageData.Add(UiObjectSaveMode.All);
            List<UiObjectIdentity> uiObjectIDList = new List<UiObjectIdentity>();
            // Only one identity is requested, so the reply handler reads just element 0 of the
            // returned list.
            uiObjectIDList.Add(new UiObjectIdentity(classid, id));
            messageBag.MessageData.Add(uiObjectIDList);
            //发送信，看回包，根据类型　　激活相应的　ＵＩ
            communication.SendMessageBag(messageBag, delegate(UiServerTcpCommunication comm, UiMessageBag responseBag, UiMessageBag sndMsg)
            {
                // This treats as a failed load a null reply, fewer than two data items, an item 1
                // that is not a List<UiNameObject>, or an empty list. For example, a reply with
                // MessageData.Count == 1 reports false with a null point and opens no dialog.
                if (responseBag == null || responseBag.MessageData.Count < 2 || (responseBag.MessageData[1] as List<UiNameObject>) == null || (responseBag.MessageData[1] as List<UiNameObject>).Count < 1) // 清单件超时
                {
                    if (action != null)
                    {
                        // The callback runs on a thread-pool thread, so the
                        // caller must marshal any UI work itself.
                        System.Threading.Tasks.Task.Run(() => action(false, null));
                    }
                    // Returning here means no editor is built and action gets exactly one false
                    // call.
                    return;
                }
                // The remote machine code selects which set of point classes is looked up for the
                // type selector.
                string strCode = communication.RemoteStringMachineCode;
                // The first returned object is cast to UiDevicePoint, and its ObjectClassId picks
                // the editor below.
                UiNameObject obj = (UiDevicePoint)(responseBag.MessageData[1] as List<UiNameObject>)[0];

                // At most one of these two is assigned by the switch, and the code after the
                // switch uses whichever is non-null to decide what to show.
                DevicePopupDialog _popupDialog = null;
                DeviceOptionWizardWindow _deviceWin = null;

                // This full class list is handed to each editor as its choices, while SelectItem
                // is preset to the class matching the point's current DevicePointType.
                List<UiDevicePointClass> list = VCom.Windows.DevicePointClassUtility.Singleton.GetDevicePointClassList(communication.RemoteStringMachineCode);

                // A class id not listed here leaves both windows null, so nothing is shown and
                // action is never invoked.
                switch (obj.ObjectClassId)
                {
                    //模拟量点
                    case UiClassID.UiAnalogPoint:
                        // The analog editor gets the point, its parent device id, the connection
                        // and the class list.
                        SimulationDevicePoint simDevicePoint = new SimulationDevicePoint(obj as UiAnalogPoint, (obj as UiDevicePoint).ParentDeviceID, communication, list);

                        simDevicePoint.SelectItem = VCom.Windows.DevicePointClassUtility.Singleton.GetDevicePointClass(strCode, (obj as UiDevicePoint).DevicePointType);

                        simDevicePoint.Margin = new Thickness(5);

                        simDevicePoint.WizardContentTitle = Services.Text.GetText("DevicePoint.EditSimulationDevicePoint");

                        // Wizard windows are created for the analog, digital and numeric cases and
                        // get a fixed 950 by 650 size; the alarm page is appended after the
                        // switch.
                        _deviceWin = new DeviceOptionWizardWindow(communication, obj.ObjectClassId, obj as UiDevicePoint);
                        _deviceWin.AddContentControl(simDevicePoint);
                        _deviceWin.Width = 950;
                        _deviceWin.Height = 650;

                        // A null point skips the whole update and only closes the window. A
                        // validation failure returns before Close, so the window stays open for
                        // correction.
                        _deviceWin.FinishedEditDevicePoint += (UiDevicePoint devicePoint) =>
                        {
                            if (devicePoint != null)
                            {
                                UiAnalogPoint _obj = devicePoint as UiAnalogPoint;

                                // A blank or whitespace-only name shows an error and leaves the
                                // wizard open.
                                if (string.IsNullOrWhiteSpace(simDevicePoint.PointName))
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }

                                // The index may only change if it is unassigned (-1) or attribute
                                // 117481476 is absent. Example: Index 3 with the attribute set and
                                // PointNumber 5 is rejected, while PointNumber 3 passes.
                                if (_obj.Index != -1 && _obj.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, 117481476) && _obj.Index != simDevicePoint.PointNumber)
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.DevicePointCannotEdit"), null);
                                    return;
                                }

                                // The range must not be inverted; min 10 with max 5 shows the tip
                                // and returns, and min equal to max is accepted.
                                if (simDevicePoint.CommonStateMinValue > simDevicePoint.CommonStateMaxValue)
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("EditDevicePoint.MsgBoxTip", typeof(EditDevicePoint)), null);
                                    return;
                                }
                                _obj.MinValue = simDevicePoint.CommonStateMinValue;
                                _obj.MaxValue = simDevicePoint.CommonStateMaxValue;
                                _obj.Conversion = simDevicePoint.Conversion;
                                _obj.FullName = simDevicePoint.PointName;

                                // The point is changed only after every check has passed, so a
                                // rejected edit leaves this analog object untouched.
                                _obj.Index = simDevicePoint.PointNumber;
                                _obj.Units = simDevicePoint.PointUnits;
                                // The editor's threshold is narrowed to float to fit the point's
                                // field.
                                _obj.Threshold = (float)simDevicePoint.PointThreshold;

                                _obj.PointSaveToDB = simDevicePoint.PointSaveToDB;
                                _obj.SaveThreshold = simDevicePoint.SaveThreshold;
                                // Casting to UInt32 turns the editor's interval into the unsigned
                                // field the point stores.
                                _obj.PointIntervalTime = (UInt32)simDevicePoint.PointIntervalTime;
                                // The condition is stored as the decimal text of the Int32
                                // conversion of the editor value, not as the value itself.
                                _obj.SaveToDBCondition = (Convert.ToInt32(simDevicePoint.SaveToDataBase)).ToString();

                                // With no class selected, the point keeps its previous
                                // DevicePointType.
                                if (simDevicePoint.SelectItem != null)
                                {
                                    _obj.DevicePointType = simDevicePoint.SelectItem.Id;
                                }
                                _obj.Description = simDevicePoint.Desc;
                                //显示状态
                                if (simDevicePoint.Display)
                                {
                                    // Attribute 117481474 follows the Display checkbox here and in
                                    // every other branch: it is added when checked and removed
                                    // otherwise.
                                    _obj.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, 117481474);
                                }
                                else
                                {
                                    _obj.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, 117481474);
                                }

                                _obj.IntervalTime = simDevicePoint.SaveTime;
                                // Format holds the accuracy as text, produced by calling ToString
                                // on the editor's AccuracyValue.
                                _obj.Format = simDevicePoint.AccuracyValue.ToString();

                                if (simDevicePoint.Output)
                                {
                                    // Only the IsOut bit is set or cleared; any other direction
                                    // bits already on the point are preserved.
                                    _obj.Direction |= UiDevicePoint.IoDirection.IsOut;
                                }
                                else
                                {
                                    _obj.Direction &= ~UiDevicePoint.IoDirection.IsOut;
                                }

                                // The edit request blocks until the server replies, so the window
                                // closes only after editDevicePointObject returns.
                                editDevicePointObject(_obj, communication, action);
                            }
                            _deviceWin.Close();
                        };

                        break;
                    //数字点
                    case UiClassID.UiDigitalPoint:

                        // The digital editor is built from the connection and the point, and gets
                        // the class list through NameObjectData rather than its constructor.
                        OpenAndCloseDevicePoint _openAndClose = new OpenAndCloseDevicePoint(communication, obj as UiDigitalPoint);

                        _openAndClose.NameObjectData = list;

                        _openAndClose.SelectItem = VCom.Windows.DevicePointClassUtility.Singleton.GetDevicePointClass(strCode, (obj as UiDevicePoint).DevicePointType);

                        _openAndClose.Margin = new Thickness(5, 0, 0, 0);

                        _openAndClose.WizardContentTitle = Services.Text.GetText("DevicePoint.EditDigitalPoint");

                        _deviceWin = new DeviceOptionWizardWindow(communication, obj.ObjectClassId, obj as UiDevicePoint);
                        _deviceWin.AddContentControl(_openAndClose);
                        _deviceWin.Width = 950;
                        _deviceWin.Height = 650;

                        _deviceWin.FinishedEditDevicePoint += (UiDevicePoint devicePoint) =>
                        {
                            if (devicePoint != null)
                            {
                                // Fields are copied onto the editor's own DevicePoint, not onto
                                // the event argument; the argument only signals non-null
                                // completion.
                                UiDigitalPoint _obj = _openAndClose.DevicePoint;
                                //名字要唯一
                                if (string.IsNullOrWhiteSpace(_openAndClose.PointName))
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }
                                // The name is written before the index check, so a rejected index
                                // change still leaves the new name on this in-memory object,
                                // though nothing is sent.
                                _obj.FullName = _openAndClose.PointName;
                                if (_obj.Index != -1 && _obj.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, 117481476) && _obj.Index != _openAndClose.PointNumber)
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.DevicePointCannotEdit"), null);
                                    return;
                                }

                                _obj.Index = _openAndClose.PointNumber;

                                _obj.Signal0Type = (byte)_openAndClose.Value0SelectType;

                                // Signal0Type decides SignalType. For example, a 0-value type of
                                // BottomStatus or PluseSignal gives PulseThenResume, and any other
                                // value gives SignalPersist.
                                if (_obj.Signal0Type == (byte)SyvoRo.DevicePointControl.DigtalPointValueType.BottomStatus || _obj.Signal0Type == (byte)SyvoRo.DevicePointControl.DigtalPointValueType.PluseSignal)
                                {
                                    _obj.SignalType = (byte)UiDigitalPoint.SignalTypeDefine.PulseThenResume;
                                }
                                else
                                {
                                    _obj.SignalType = (byte)UiDigitalPoint.SignalTypeDefine.SignalPersist;
                                }

                                _obj.Signal0Desc = _openAndClose.Value0Value;
                                _obj.Signal1Desc = _openAndClose.Value1Value;
                                _obj.PulseTime = _openAndClose.PulseTime;
                                // As in the analog branch, the condition is the decimal text of
                                // the Int32 conversion of the editor's value.
                                _obj.SaveToDBCondition = (Convert.ToInt32(_openAndClose.SaveDataBase)).ToString();
                                _obj.IntervalTime = _openAndClose.SaveintervalTime;

                                if (_openAndClose.SelectItem != null)
                                {
                                    _obj.DevicePointType = _openAndClose.SelectItem.Id;
                                }
                                // 描述
                                _obj.Description = _openAndClose.Desc;

                                //输入输出
                                if (_openAndClose.Output)
                                {
                                    _obj.Direction |= UiDigitalPoint.IoDirection.IsOut;
                                }
                                else
                                {
                                    _obj.Direction &= ~UiDigitalPoint.IoDirection.IsOut;
                                }
                                //显示
                                if (_openAndClose.Display)
                                {
                                    _obj.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, 117481474);
                                }
                                else
                                {
                                    _obj.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, 117481474);
                                }

                                editDevicePointObject(_obj, communication, action);
                            }
                            _deviceWin.Close();



                        };

                        break;
                    case UiClassID.UiNumericPoint:

                        // The numeric editor gets the point, its parent device id and the
                        // connection; the class list is assigned afterwards.
                        ValueDevicePoint valuePoint = new ValueDevicePoint(obj as UiNumericPoint, (obj as UiDevicePoint).ParentDeviceID, communication);
                        valuePoint.SelectItem = VCom.Windows.DevicePointClassUtility.Singleton.GetDevicePointClass(strCode, (obj as UiDevicePoint).DevicePointType);
                        valuePoint.NameObjectData = list;
                        valuePoint.Margin = new Thickness(5);

                        valuePoint.WizardContentTitle = Services.Text.GetText("DevicePoint.EditNumericPoint");

                        _deviceWin = new DeviceOptionWizardWindow(communication, obj.ObjectClassId, obj as UiDevicePoint);
                        _deviceWin.AddContentControl(valuePoint);
                        _deviceWin.Width = 950;
                        _deviceWin.Height = 650;

                        _deviceWin.FinishedEditDevicePoint += (UiDevicePoint devicePoint) =>
                        {
                            if (devicePoint != null)
                            {
                                if (string.IsNullOrWhiteSpace(valuePoint.PointName))
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }
                                // The event argument is cast only after the name check, and the
                                // new name is again set before the index check.
                                UiNumericPoint _obj = devicePoint as UiNumericPoint;
                                _obj.FullName = valuePoint.PointName;
                                if (_obj.Index != -1 && _obj.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, 117481476) && _obj.Index != valuePoint.PointNumber)
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.DevicePointCannotEdit"), null);
                                    return;
                                }

                                _obj.Conversion = valuePoint.Conversion;
                                _obj.Index = valuePoint.PointNumber;
                                // The point's value-description table is replaced by the editor's
                                // dictionary instead of being merged into it.
                                _obj.Values = valuePoint.DicValueDescription;
                                _obj.IntervalTime = valuePoint.SaveintervalTime;
                                _obj.SaveToDBCondition = (Convert.ToInt32(valuePoint.SaveDataBase)).ToString();
                                _obj.Units = valuePoint.PointUnits;

                                _obj.SignalType = valuePoint.SignalType == true ? (byte)1 : (byte)0;// false:存在状态

                                _obj.Threshold = valuePoint.PointThreshold;

                                _obj.PointSaveToDB = valuePoint.PointSaveToDB;
                                _obj.SaveThreshold = valuePoint.SaveThreshold;
                                _obj.PointIntervalTime = (UInt32)valuePoint.PointIntervalTime;


                                // DataType is taken from the editor's display-format choice.
                                _obj.DataType = valuePoint.DisplayFormat;

                                if (valuePoint.SelectItem != null)
                                {
                                    _obj.DevicePointType = valuePoint.SelectItem.Id;
                                }
                                // 描述
                                _obj.Description = valuePoint.Desc;

                                //显示
                                if (valuePoint.Display)
                                {
                                    _obj.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, 117481474);
                                }
                                else
                                {
                                    _obj.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, 117481474);
                                }



                                //输入输出
                                if (valuePoint.Output)
                                {
                                    // The IsOut flag from UiDigitalPoint.IoDirection is applied to
                                    // the numeric point, and only that bit changes.
                                    _obj.Direction |= UiDigitalPoint.IoDirection.IsOut;
                                }
                                else
                                {
                                    _obj.Direction &= ~UiDigitalPoint.IoDirection.IsOut;
                                }

                                editDevicePointObject(_obj, communication, action);
                            }
                            _deviceWin.Close();



                        };

                        break;
                    //离散的 或者二进制的
                    case UiClassID.UiBinaryPoint:

                        // Binary points use a small popup instead of the wizard, so this branch
                        // gets no alarm page.
                        var binaryPoint = new BinaryDevicePoint(obj as UiDevicePoint);
                        binaryPoint.NameObjectData = list;
                        binaryPoint.Comm = communication;
                        binaryPoint.Margin = new Thickness(5);

                        binaryPoint.SelectItem = VCom.Windows.DevicePointClassUtility.Singleton.GetDevicePointClass(strCode, (obj as UiDevicePoint).DevicePointType);

                        // The popup is sized 320 by 220; the editor becomes its content only after
                        // the Finshed handler is attached.
                        _popupDialog = new DevicePopupDialog();
                        _popupDialog.Header = Services.Text.GetText("DevicePoint.EditBinaryPoint");
                        _popupDialog.Width = 320;
                        _popupDialog.Height = 220;

                        // A false result skips the update and only closes the popup; validation
                        // failures return early and leave it open.
                        binaryPoint.Finshed += (bool isFinish) =>
                        {
                            if (isFinish)
                            {
                                // Edits are applied to the editor's DevicePointObject, which is
                                // also the object sent to the server.
                                UiDevicePoint _OutObj = binaryPoint.DevicePointObject;

                                if (string.IsNullOrWhiteSpace(binaryPoint.PointName))
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }
                                _OutObj.FullName = binaryPoint.PointName;

                                // This uses the same index rule as the other branches: a set
                                // attribute 117481476 with an assigned index blocks a new point
                                // number.
                                if (_OutObj.Index != -1 && _OutObj.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, 117481476) && _OutObj.Index != binaryPoint.PointNumber)
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.DevicePointCannotEdit"), null);
                                    return;
                                }

                                _OutObj.Index = binaryPoint.PointNumber;

                                if (binaryPoint.SelectItem != null)
                                {
                                    _OutObj.DevicePointType = binaryPoint.SelectItem.Id;
                                }


                                _OutObj.Description = binaryPoint.Desc;

                                //显示
                                if (binaryPoint.Display)
                                {
                                    _OutObj.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, 117481474);
                                }
                                else
                                {
                                    _OutObj.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, 117481474);
                                }



                                //输入输出
                                if (binaryPoint.Output)
                                {
                                    _OutObj.Direction |= UiDigitalPoint.IoDirection.IsOut;
                                }
                                else
                                {
                                    _OutObj.Direction &= ~UiDigitalPoint.IoDirection.IsOut;
                                }

                                editDevicePointObject(_OutObj, communication, action);
                            }

                            _popupDialog.Close();
                        };

                        // The content is set here, and the popup is shown only after the switch.
                        _popupDialog.Content = binaryPoint;
                        break;
                    // 字符串
                    case UiClassID.UiStringPoint:

                        // String points reuse the binary editor with its output option made
                        // visible.
                        var stringPoint = new BinaryDevicePoint(obj as UiDevicePoint);
                        stringPoint.OutputVisibility = Visibility.Visible;

                        stringPoint.NameObjectData = list;
                        stringPoint.Comm = communication;
                        stringPoint.SelectItem = VCom.Windows.DevicePointClassUtility.Singleton.GetDevicePointClass(strCode, (obj as UiDevicePoint).DevicePointType);

                        stringPoint.Margin = new Thickness(5);

                        _popupDialog = new DevicePopupDialog();
                        _popupDialog.Header = Services.Text.GetText("DevicePoint.EditStringPoint");
                        _popupDialog.Width = 300;
                        _popupDialog.Height = 220;

                        stringPoint.Finshed += (bool isFinish) =>
                        {
                            if (isFinish)
                            {
                                UiDevicePoint _OutObj = stringPoint.DevicePointObject;
                                if (string.IsNullOrWhiteSpace(stringPoint.PointName))
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }

                                _OutObj.FullName = stringPoint.PointName;
                                // The index is copied directly; this branch runs no check on
                                // attribute 117481476.
                                _OutObj.Index = stringPoint.PointNumber;
                                if (stringPoint.SelectItem != null)
                                {
                                    _OutObj.DevicePointType = stringPoint.SelectItem.Id;
                                }

                                //描述
                                _OutObj.Description = stringPoint.Desc;

                                //显示
                                if (stringPoint.Display)
                                {
                                    _OutObj.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, 117481474);
                                }
                                else
                                {
                                    _OutObj.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, 117481474);
                                }
                                //输入输出
                                if (stringPoint.Output)
                                {
                                    _OutObj.Direction |= UiDigitalPoint.IoDirection.IsOut;
                                }
                                else
                                {
                                    _OutObj.Direction &= ~UiDigitalPoint.IoDirection.IsOut;
                                }

                                editDevicePointObject(_OutObj, communication, action);
                            }

                            _popupDialog.Close();
                        };

                        _popupDialog.Content = stringPoint;
                        break;
                    // 时间
                    case UiClassID.UiDateTimePoint:
                        // The date-time editor shows a popup sized 320 by 285, and its MinWidth is
                        // set to 0 before the width.
                        var amountPoint = new AmountTimePoint(obj as UiDateTimePoint);
                        amountPoint.Margin = new Thickness(5);
                        amountPoint.Comm = communication;
                        amountPoint.NameObjectData = list;
                        amountPoint.SelectItem = VCom.Windows.DevicePointClassUtility.Singleton.GetDevicePointClass(strCode, (obj as UiDevicePoint).DevicePointType);

                        _popupDialog = new DevicePopupDialog();
                        _popupDialog.Header = Services.Text.GetText("DevicePoint.EditDateTimePoint");

                        _popupDialog.MinWidth = 0;
                        _popupDialog.Width = 320;
                        _popupDialog.Height = 285;

                        amountPoint.Finshed += (bool isFinish) =>
                        {
                            if (isFinish)
                            {
                                if (string.IsNullOrWhiteSpace(amountPoint.PointName))
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }

                                // The point object is read from the editor after the name check;
                                // this branch also sets Index without an attribute check.
                                UiDateTimePoint _Obj = amountPoint.DevicePointObject;

                                _Obj.FullName = amountPoint.PointName;
                                _Obj.Threshold = amountPoint.Threshold;
                                _Obj.Index = amountPoint.PointNumber;
                                _Obj.Description = amountPoint.Desc;
                                if (amountPoint.SelectItem != null)
                                {
                                    _Obj.DevicePointType = amountPoint.SelectItem.Id;
                                }
                                _Obj.Description = amountPoint.Desc;
                                //显示
                                if (amountPoint.Display)
                                {
                                    _Obj.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, 117481474);
                                }
                                else
                                {
                                    _Obj.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, 117481474);
                                }

                                // DateType is taken from the editor's selected date-time string
                                // format.
                                _Obj.DateType = amountPoint.SelectedDTStringFormat;

                                editDevicePointObject(_Obj, communication, action);
                            }
                            _popupDialog.Close();
                        };
                        _popupDialog.Content = amountPoint;
                        break;
                }
                // Only the wizard window gets an extra alarm-binding page, which shares the same
                // connection, and it is added after the type-specific editor page.
                if (_deviceWin!=null)
                {
                    BindDevicePointAlarmDialog _bindAlarm = new BindDevicePointAlarmDialog();
                    // This title is a fixed string rather than one looked up through Services.Text
                    // like the other titles.
                    _bindAlarm.WizardContentTitle = "全局自定义告警";
                    _bindAlarm.Communicator = communication;
                    _deviceWin.AddContentControl(_bindAlarm);
                    _deviceWin.ShowDialog(null, false, false);
                }
                else if (_popupDialog != null)
                {
                    // Popups are shown with the same arguments as the wizard window.
                    _popupDialog.ShowDialog(null, false, false);
                }
            });
        }

           
        
        /// <summary>
        /// Sends one edited point to the server and reports the result. A null point, a null reply
        /// or a reply with no data sends nothing to action.
        /// </summary>
        void editDevicePointObject(UiDevicePoint devicePoint, UiServerTcpCommunication communication, Action<bool, UiDevicePoint> action)
        {
            if (devicePoint != null)
            {
                // The request is addressed with the point's own ServerNO, unlike the lookup, which
                // used TopLevelServerNO.
                UiMessageBag messageBag = new UiMessageBag((UInt16)(UiServerMessageTypesEnum.EditNameObjectRqst), devicePoint.ServerNO);
                messageBag.MessageData.Add(new List<UiNameObject>() { devicePoint });
                // This call waits for the reply, blocking the thread that runs the editor's finish
                // handler.
                UiMessageBag responseMag = communication.SendMessageBagWait(messageBag);
                if (responseMag != null && responseMag.MessageData.Count > 0)
                {
                    // Item 0 of the reply is read as the list of per-object results.
                    List<OperatingResultsStruct> resultsStruct = responseMag.MessageData[0] as List<OperatingResultsStruct>;
                    if (resultsStruct.Count > 0)
                    {
                        Action showMsg = null;
                        OperatingResultsStruct result = resultsStruct[0];

                        // Only the first result is examined. If it failed, a message is shown and
                        // action gets false. If it succeeded, action is not called.
                        if (ResultCodeEnumJudgeHelper.IsFailed(result.OperationResult))
                        {
                            // The message box is posted to the application dispatcher so it runs
                            // on the UI thread regardless of which thread is running here.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(showMsg ?? (showMsg = () =>
                            {
                                UiMessageBox.ShowDialog(Services.GetText(result.OperationResult), null);
                            }));

                            if (action != null)
                            {
                                // The point is passed back with the failure, so the caller can see
                                // the values that were rejected.
                                System.Threading.Tasks.Task.Run(() => action(false, devicePoint));
                            }
                        }
                    }
                    else
                    {
                        // An empty result list counts as success only when the reply header's
                        // ErrorCode succeeded; otherwise action is not called.
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(responseMag.Head.ErrorCode))
                        {
                            if (action != null)
                            {
                                System.Threading.Tasks.Task.Run(() => action(true, devicePoint));
                            }
                        }
                    }


                }
            }
        }
    }
}
