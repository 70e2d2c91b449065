/*
 * A wizard page for choosing a map template and a background image for the device held by a tree
 * node. The constructor finds the node's main communicator and asks for the device's name object
 * asynchronously; from its Modbus or COM device type it picks the templates that fill the combo
 * box. The map control is built once, on the first Loaded event. The template and image handlers
 * both draw on that map control, so they rely on Loaded having already run. The chosen template
 * and image path are exposed as dependency properties, and EnterPage and ExitPage always allow
 * navigation.
 */
namespace SyvoRo.WorkStation.DeviceManager
{
    using SyvoRo.Common.NameObjectViewAbout;
    using SyvoRo.MapControl;
    using WelneTro.Common;
    using WelneTro.MapCtrl;
    using WelneTro.MessageCommonStruct;
    using WelneTro.Services;
    using WelneTro.Tree;
    using WelneTro.UiMessage;
    using WelneTro.UiObject;
    using VCom.Windows;
    using VCom.Windows.Common;
    using VCom.Windows.SystemDialogControl;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using WelneTro.Utility.MultiLanguage;

    public partial class SettingMapPage : UserControl, IWizardContent
    {
        /// <summary>
        /// This node may be null. In that case no templates are loaded and the map gets no focused
        /// node.
        /// </summary>
        private UiTreeNode m_CurrentTreeNode;
        /// <summary>
        /// Stays null until SettingMapPage_Loaded creates it.
        /// </summary>
        internal ShowMapControl m_MapCtrl;
        /// <summary>
        /// Stays null if the node has no main communicator. It is passed to the template loader
        /// when a template is chosen.
        /// </summary>
        private UiServerTcpCommunication m_Communication;

        public SettingMapPage(UiTreeNode node)
        {
            this.InitializeComponent();
            this.m_CurrentTreeNode = node;
            if(this.m_CurrentTreeNode != null)
            {
                UiServerTcpCommunication mainCommunicator = WelneTro.Tree.UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(this.m_CurrentTreeNode);
                if (mainCommunicator != null)
                {
                    this.m_Communication = mainCommunicator;
                    // The config id stays 0 when the callback gets no object or a class that is
                    // neither a Modbus TCP device nor a COM device. In that case templates for id
                    // 0 are requested.
                    UiNameObjectManager.Single.GetNameObject(mainCommunicator, this.m_CurrentTreeNode.DataNode.ObjectInfo.Id, this.m_CurrentTreeNode.DataNode.ObjectInfo.ObjectClassId, delegate(UiNameObject obj)
                    {
                        int modbusConfigId = 0;
                        if (obj != null)
                        {
                            // The Modbus check runs first, so a class derived from both bases uses
                            // DeviceType.
                            if (UiNameObject.IsDerivedFrom(obj.ObjectClassId, UiClassID.ModbusTcpDeviceBase))
                            {
                                UiModbusTcpDeviceBase modbusDevice = obj as UiModbusTcpDeviceBase;
                                if (modbusDevice != null)
                                {
                                    modbusConfigId = modbusDevice.DeviceType;
                                }
                            }
                            else if (UiNameObject.IsDerivedFrom(obj.ObjectClassId, UiClassID.ComDeviceBase))
                            {
                                UiComDeviceBase comDevice = obj as UiComDeviceBase;
                                if (comDevice != null)
                                {
                                    modbusConfigId = comDevice.ComDeviceType;
                                }
                            }
                        }
                        // The ItemsSource is set inside the callback, so the combo box fills only
                        // once the name object has been returned.
                        this.cmbMapTemplate.ItemsSource = MapTemplateManager.Single.GetMapTemplateConfig(modbusConfigId);
                    });
                }
            }
            // Creating the map control waits until the page is loaded.
            this.Loaded += new RoutedEventHandler(this.SettingMapPage_Loaded);
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            UiOpenFileDialog openFile = new UiOpenFileDialog();
            openFile.Filter = MultiLanguageHelper.GetMultiLanguage("图片文件", this) + "(*.bmp;*.gif;*.jpg;*.png;*.wmf)|*.bmp;*.gif;*.jpg;*.png;*.wmf";
            openFile.PreviewImageVisibility = Visibility.Visible;
            openFile.PreviewImageAreaWidth = 250.0;
            // The dialog reports its result through this callback. The path is stored and the
            // image is drawn only when the result is OK.
            openFile.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs args)
            {
                if (openFile.DialogResult == VCom.Windows.DialogResult.OK)
                {
                    this.MapImageFile = openFile.TempImagePath;
                    this.SetMapBackImage(this.MapImageFile);
                }
            }, false, false);
        }

        private void cmbMapTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler reads the SelectedMapTemplate property, not the combo box's
            // SelectedItem.
            if (this.SelectedMapTemplate != null)
            {
                // Existing map items are cleared first, so a new template replaces the layout
                // instead of merging with it.
                this.m_MapCtrl.MapCtrl.UiMapCanvas.ClearAllItem();
                // If the template has no image file on disk, the current background and
                // MapImageFile are left as they are.
                if ((this.SelectedMapTemplate.MapImageFile != null) && File.Exists(this.SelectedMapTemplate.MapImageFile))
                {
                    this.SetMapBackImage(this.SelectedMapTemplate.MapImageFile);
                    this.MapImageFile = this.SelectedMapTemplate.MapImageFile;
                }
                ImportMapTemeplate template = new ImportMapTemeplate();
                UiObjectIdentity objectIdentity = new UiObjectIdentity(this.m_CurrentTreeNode.DataNode.ObjectInfo.ObjectClassId, this.m_CurrentTreeNode.DataNode.ObjectInfo.Id);
                // Loads the template's items onto the map control for this device's class and id,
                // using the communicator found in the constructor.
                template.LoadLoacalMapTemeplateData(this.SelectedMapTemplate.MapTemplateFile, objectIdentity, this.m_MapCtrl, this.m_Communication, false);
            }
        }

        private void SetMapBackImage(string imgFileName)
        {
            // A missing file or empty name is ignored silently, and the current background stays.
            if (!string.IsNullOrEmpty(imgFileName) && File.Exists(imgFileName))
            {
                byte[] imageBytes = DeviceDataParse.GetImageBytes(imgFileName);
                this.m_MapCtrl.MapCtrl.UiMapCanvas.LoadBackImage(imageBytes);
            }
        }

        private void SettingMapPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself so it runs once. The null check also stops a second
            // map control from being created.
            this.Loaded -= new RoutedEventHandler(this.SettingMapPage_Loaded);
            if (this.m_MapCtrl == null)
            {
                this.m_MapCtrl = new ShowMapControl();
                this.m_MapCtrl.IsShowMapEditMenu = false;
                this.m_MapCtrl.IsShowFullScreen = false;
                // The canvas is put into edit drawing mode, while the edit menu and full-screen
                // option are hidden.
                this.m_MapCtrl.MapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Edit);
                // The map control's Tag points back to this page.
                this.m_MapCtrl.Tag = this;
                if (this.m_CurrentTreeNode != null)
                {
                    this.m_MapCtrl.FocuseTreeNode = this.m_CurrentTreeNode.DataNode;
                }
                // The canvas is started before the control is placed inside borderMap.
                this.m_MapCtrl.MapCtrl.UiMapCanvas.StartRunning();
                this.borderMap.Child = this.m_MapCtrl;
            }
        }

        public string WizardContentTitle { get; set; }

        /// <summary>
        /// Entering the page is always allowed.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            return true;
        }

        /// <summary>
        /// Leaving the page is always allowed, whether or not a template or image was chosen.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            return true;
        }

        public MapTemplateConfigInfo SelectedMapTemplate
        {
            get
            {
                return (MapTemplateConfigInfo) base.GetValue(SelectedMapTemplateProperty);
            }
            set
            {
                base.SetValue(SelectedMapTemplateProperty, value);
            }
        }

        public string MapImageFile
        {
            get
            {
                return (string) base.GetValue(MapImageFileProperty);
            }
            set
            {
                base.SetValue(MapImageFileProperty, value);
            }
        }

        /// <summary>
        /// MapImageFile defaults to an empty string, and SelectedMapTemplate defaults to null until
        /// a template is chosen.
        /// </summary>
        public static readonly DependencyProperty MapImageFileProperty = DependencyProperty.Register("MapImageFile", typeof(string), typeof(SettingMapPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty SelectedMapTemplateProperty = DependencyProperty.Register("SelectedMapTemplate", typeof(MapTemplateConfigInfo), typeof(SettingMapPage), new UIPropertyMetadata(null));
    }
}
