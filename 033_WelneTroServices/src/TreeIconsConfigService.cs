/*
 * Maps tree nodes to icon images from an XML icon configuration and keeps a second XML file for
 * the tree icon size and sort order. The constructor parses the icon config into a static table
 * keyed by class id, category and status. Lookups resolve a node to that key, pick the nearest
 * stored frame width, scale it to the requested size and cache it per key. RegisterEvent hooks a
 * tree's add, state and scale events so icons are refreshed as nodes change. The first constructed
 * instance serves as the shared instance for static lookups, while all instances share the static
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using WelneTro.Common;
using WelneTro.UiObject;
using System.IO;
using WelneTro.Tree;
using System.Windows;
using System.Windows.Media;

namespace WelneTro.Services
{
    public class TreeIconsConfigService : DependencyObject
    {
        /// <summary>
        /// The first instance constructed is kept here; GetBitMapImage(UiTreeDataNode, int) returns
        /// null until one exists.
        /// </summary>
        private static TreeIconsConfigService s_treeIconsConfigService = null;

        /// <summary>
        /// 属性图标变更事件
        /// </summary>
        public static event EventHandler<TreeDataNodeIconChangedEventArgs> TreeDataNodeStatusChanged;

        /// <summary>
        /// 属性图标对象表
        /// </summary>
        private static Dictionary<long, TreeIconInfo> ImageList
        {
            get;
            set;
        }

        /// <summary>
        /// 图标类别索引表
        /// </summary>
        private static Dictionary<Category, int> IconCategoryIndex
        {
            get;
            set;
        }

        /// <summary>
        /// 树型节点图器缓存
        /// </summary>
        private static Dictionary<long, KeyValuePair<int, System.Windows.Media.Imaging.BitmapSource>> TreeDataNodeIconCache
        {
            get;
            set;
        }

        /// <summary>
        /// 树型节点图标尺寸属性
        /// </summary>
        public static int TreeDataNodeIconSize
        {
            get;
            private set;
        }

        public static TreeNodeSortType TreeNodeSortType { get; private set; }

        static TreeIconsConfigService()
        {
            // These tables are filled before any instance exists, so category lookups already work
            // for every defined Category value.
            IconCategoryIndex = new Dictionary<Category, int>();
            TreeDataNodeIconCache = new Dictionary<long, KeyValuePair<int, System.Windows.Media.Imaging.BitmapSource>>();

            foreach (Category enumValue in Enum.GetValues(typeof(Category)))
            {
                // For example, a category with value 3 maps to 0x30000, leaving the low 16 bits
                // free for the status index.
                IconCategoryIndex.Add(enumValue, ((int)enumValue )<<16);
            }
            TreeNodeSortType = TreeNodeSortType.Default;
        }

        string m_configfileName = "";
        string m_OtherConfigFileName = "";
        public TreeIconsConfigService(string configfileName,string imgFolder)
        {
            // Only the first instance becomes the shared one; later instances still reload the
            // static ImageList below.
            if (s_treeIconsConfigService == null)
            {
                s_treeIconsConfigService = this;
            }
            m_configfileName = configfileName;
            // Load throws when the file is missing or malformed, and the exception leaves the
            // constructor.
            XDocument xDoc = XDocument.Load(m_configfileName);
            XElement root = xDoc.Root;
            XElement xIconConfig = null;
            // ImageList is static, so a second instance clears icons loaded by the first before
            // reading its own file.
            if (ImageList == null)
            {
                ImageList = new Dictionary<long, TreeIconInfo>();
            }
            else
            {
                ImageList.Clear();
            }
            if(root != null)
            { 
                xIconConfig = root.Element("iconConfig");
            }
            LoadIcons(xIconConfig, imgFolder);
        }

        DateTime m_nodeScaleOcurrTime = DateTime.Now;
        public bool LoadTreeOtherConfig(string configfileName)
        {
            if (s_treeIconsConfigService == null)
            {
                s_treeIconsConfigService = this;
            }
            m_OtherConfigFileName = configfileName;
            // A missing file makes the Load below throw, so control goes to the catch block, which
            // also writes a default file.
            if (!File.Exists(configfileName))
            {
                TreeDataNodeIconSize = 30;
                TreeDataView.SortType = TreeNodeSortType;
            }
            try
            {
                int tempValue = 0;
                XDocument xDoc = XDocument.Load(configfileName);
                XElement root = xDoc.Root;
                XElement xIconSize = root.Element("TreeIconSize");
                // The size falls back to 16 when the element is absent or not an integer.
                TreeDataNodeIconSize = 16;
                if (xIconSize != null)
                {
                    if(Int32.TryParse(xIconSize.Value,out tempValue))
                    { 
                        TreeDataNodeIconSize = tempValue;
                    }
                }

                XElement xSortType = root.Element("TreeSortType");
                if (xSortType != null)
                {
                    string xSortStr = xSortType.Value;
                    // An empty or non-numeric sort value leaves the previous sort type unchanged;
                    // a number outside the enum resets it to Default.
                    if (xSortStr != "" && Int32.TryParse(xSortStr, out tempValue))
                    {
                        if (Enum.IsDefined(typeof(TreeNodeSortType), tempValue))
                        {
                            TreeNodeSortType = (TreeNodeSortType)tempValue;
                        }
                        else
                        {
                            TreeNodeSortType = TreeNodeSortType.Default;                        
                        }
                    }
                }
                // The view's sort type is pushed in both the success and failure paths, so the
                // tree always gets the current value.
                TreeDataView.SortType = TreeNodeSortType;
                return true;
            }
            catch
            {
                // Any failure, including a missing file, bad XML or a document without a root,
                // sets size 30 and saves the current settings.
                TreeDataNodeIconSize = 30;
                TreeDataView.SortType = TreeNodeSortType;
                SaveTreeDataIconSize();
                return false;
            }
        }

        /// <summary>
        /// Reads item elements with a ClassId attribute; each holds status elements directly or
        /// inside category elements carrying a value attribute.
        /// </summary>
        private void LoadIcons(XElement xIconConfig, string imgFolder)
        {
            if (xIconConfig != null)
            {
                var icons = xIconConfig.Elements("item");
                int classId, category;
                Category iconCategory;
                XAttribute attr = null;
                IEnumerable<XElement> xCategorys;
                foreach (XElement xItem in icons)
                {
                    attr = xItem.Attribute("ClassId");
                    if (attr != null)
                    {
                        // Items whose ClassId is missing or not an integer are skipped without a
                        // message.
                        if (int.TryParse(attr.Value, out classId))
                        {
                            xCategorys = xItem.Elements("category");
                            if (xCategorys.Count() > 0)
                            {
                                foreach (XElement xCategory in xCategorys)
                                {
                                    // A category element without a usable value attribute falls
                                    // back to category 0.
                                    iconCategory = 0;
                                    if (xCategory.HasAttributes)
                                    {
                                        attr = xCategory.Attribute("value");
                                        if (attr != null)
                                        {
                                            if (int.TryParse(attr.Value, out category))
                                            {
                                                // The parsed number is cut to a short before the
                                                // cast, so only its low 16 bits are used.
                                                iconCategory = (Category)(short)category;
                                            }
                                        }
                                    }
                                    LoadIcons(xCategory.Elements("status"), classId, imgFolder, iconCategory);
                                }
                            }
                            else
                            {
                                // Items with no category element register their statuses under
                                // category 0.
                                LoadIcons(xItem.Elements("status"), classId, imgFolder, 0);
                            }
                        }
                    }
                }
            }
        }

        private void LoadIcons(IEnumerable<XElement> xStatus, int classId, string imgFolder, Category category)
        {
            if (xStatus != null && xStatus.Count() > 0)
            {
                // Categories parsed from the file but not present in the enum get an index entry
                // here, so key building below finds them.
                if (!IconCategoryIndex.ContainsKey(category))
                {
                    IconCategoryIndex.Add(category, ((int)category )<< 16);
                }
                long imageKey;
                TreeIconInfo imageInfo;
                foreach (var item in xStatus)
                {
                    // Every status element needs an integer statusIndex attribute; int.Parse
                    // throws otherwise and the exception leaves the constructor.
                    imageKey = ((long)classId << 32) + (int.Parse(item.Attribute("statusIndex").Value) | IconCategoryIndex[category]);
                    // When the same key appears twice, the first entry wins and the later one is
                    // ignored.
                    if (!ImageList.ContainsKey(imageKey))
                    {
                        imageInfo = new TreeIconInfo();
                        try
                        {
                            imageInfo.m_strIconName = item.Attribute("IconName").Value;
                        }
                        catch
                        {
                            TestHelper.OutputErrorMsg(string.Format("加载图标文件 {0} 失败", imgFolder + "/" + Path.GetFileName(imageInfo.m_strIconName)), true);
                        }
                        ImageList.Add(imageKey, imageInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the file at the given pixel width and height, and returns null when the path
        /// does not exist.
        /// </summary>
        private BitmapImage MakeBitmapImage(string iconPath, int iconWidth, int iconHeight)
        {
            BitmapImage ret = null;
            if (File.Exists(iconPath))
            {
                ret = new BitmapImage();
                ret.BeginInit();
                ret.UriSource = new Uri(iconPath, UriKind.RelativeOrAbsolute);
                ret.DecodePixelWidth = iconWidth;
                ret.DecodePixelHeight = iconHeight;
                ret.EndInit();
            }
            return ret;
        }

        protected virtual string GetIconName(
            TreeNodeIconType type,
            UiNameObjectStatusIndex statusIndex)
        {
            // The type and status arguments do not pick the class here; the lookup always uses the
            // _unknown class id.
            UiClassID classId = UiClassID._unknown;
            return GetClassIconName(classId, statusIndex);
        }

        protected virtual string GetClassIconName(
            UiClassID classId,
            UiNameObjectStatusIndex statusIndex)
        {
            // No category bits are added here, so only category 0 entries can match.
            long imageKey = ((long)classId << 32) + (int)statusIndex;
            TreeIconInfo imageInfo;
            if (ImageList.TryGetValue(imageKey, out imageInfo)&&imageInfo!=null)
            {
                return imageInfo.m_strIconName;
            }
            return null;
        }

        /// <summary>
        /// Works out the node's category and effective status, looks up the icon for that
        /// combination, and falls back to the Normal status icon of the same category.
        /// </summary>
        protected virtual BitmapSource GetImageIndex(UiTreeDataNode dataNode, int iconSize = 16)
        {
            BitmapSource ret = null;
            if (dataNode != null)
            {
                UiNameObjectStatusIndex statusIndex = UiNameObjectStatusIndex._Normal;
                Category category = Category.UnDefined;
                // Root and server nodes always use category 0 (UnDefined) with Normal status, whatever
                // their node status is.
                if (!(dataNode is UiTreeRootDataNode) && !(dataNode is UiTreeServerDataNode))//根节点图标应不受节点状态改变影响，始终为RootDataNode
                {
                    category = dataNode.NameObjectCategory;
                    // Categories without an index entry use UnDefined, so the IconCategoryIndex
                    // lookups below always find a key.
                    if (!IconCategoryIndex.ContainsKey(category))
                    {
                        category = Category.UnDefined;
                    }
                    if (dataNode.ObjectInfo != null)
                    {
                        if (UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId, UiClassID.IAlarmStatus))
                        {
                            // Clears this category's bits from the stored status, so only the
                            // plain status part is compared with _Normal.
                            statusIndex = (dataNode.StatusIndex & (~(UiNameObjectStatusIndex)IconCategoryIndex[category]));
                            if (statusIndex == UiNameObjectStatusIndex._Normal)
                            {
                                // A result of -1 means the object has no alarm level, and the
                                // status stays Normal.
                                int alarmLevel = AlarmService.AlarmManager.GetMaxAlarmLevel(dataNode.ObjectInfo.Id, dataNode.ServerNO.Value);
                                if (alarmLevel != -1)
                                {
                                    statusIndex = GetStatusIndexByAlarmLevel((AlarmLevel)alarmLevel);
                                }
                            }
                            // The node keeps the status without category bits, including any
                            // status derived from the alarm level.
                            dataNode.StatusIndex = statusIndex;
                        }
                    }
                }
                // For example, status 2 in category 1 becomes 0x10002 before the key is built.
                statusIndex = (UiNameObjectStatusIndex)((int)statusIndex | IconCategoryIndex[category]);
                ret = GetImageIndex(dataNode, statusIndex, iconSize);
                if (ret == null)
                {
                    statusIndex = UiNameObjectStatusIndex._Normal;
                    statusIndex = (UiNameObjectStatusIndex)((int)statusIndex | IconCategoryIndex[category]);
                    ret = GetImageIndex(dataNode, statusIndex, iconSize);
                }

                try
                {
                    // Listeners get the category and the status actually used for the lookup,
                    // which is the Normal status when the fallback ran; any exception they throw
                    // is ignored.
                    OnTreeDataNodeStatusChanged(new TreeDataNodeIconChangedEventArgs(dataNode, category, statusIndex));
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the key from the node's class and the given status, and leaves it at 0 when the
        /// node has no ObjectInfo.
        /// </summary>
        protected virtual BitmapSource GetImageIndex(UiTreeDataNode dataNode, UiNameObjectStatusIndex statusIndex, int iconSize = 16)
        {
            long imageKey = 0;
            BitmapSource ret = null;
            if (dataNode.ObjectInfo != null)
            {
                UiClassID classId = dataNode.ObjectInfo.ObjectClassId;
                imageKey = (((long)classId) << 32) +(int)statusIndex;
            }
            ret = GetImageSource(imageKey, iconSize);
            return ret;
        }

        /// <summary>
        /// Returns a cached image when one exists for the key at this size; otherwise it picks the
        /// stored frame width nearest the requested size, loads the icon file once if needed,
        /// scales the frame and caches it.
        /// </summary>
        private static BitmapSource GetImageSource(long imageKey, int iconSize)
        {
            BitmapSource ret = null;
            TreeIconInfo imageInfo;
            // IMAGE_16 stays the chosen width when the entry has no frames, so the lookup below
            // then finds nothing.
            TreeIconInfo.IconSize iconSizeType = TreeIconInfo.IconSize.IMAGE_16;
            
            UiClassID classId = (UiClassID)(int)(imageKey >> 32);
            UiNameObjectStatusIndex statusIndex = (UiNameObjectStatusIndex)(int)(imageKey & 0xFFFFFFFF);
            if(UiNameObject.IsDerivedFrom(classId, UiClassID.IAlarmStatus))
            {
                if (statusIndex == UiNameObjectStatusIndex._Normal || statusIndex == UiNameObjectStatusIndex._Disable)
                {

                }
            }

            KeyValuePair<int, BitmapSource> cachedImage;
            if (TreeDataNodeIconCache.TryGetValue(imageKey, out cachedImage))/// 如果缓存中存在，则从缓存中获取
            {
                if (cachedImage.Key == iconSize)///需要的图标大小与缓存中的相同，则直接返回
                {
                    return cachedImage.Value;
                }
                TreeDataNodeIconCache.Remove(imageKey);///需要的图标大小与缓存中的不同，则更新
            }
            if (ImageList.TryGetValue(imageKey, out imageInfo) && imageInfo != null)///获取图标在资源管理表中的索引
            {
                // The sort below puts the widths in ascending order, which the nearest-width
                // search relies on.
                List<int> iconSizes = imageInfo.m_Icons.Keys.Cast<int>().ToList<int>();///获取此图标的标准模板集
                iconSizes.Sort();
                int iIconSizeCount = iconSizes.Count;
                for (int i = 0; i < iIconSizeCount; i++)
                {
                    if (iconSizes[i] == iconSize)///有与目标尺寸完全相同的标准模板
                    {
                        iconSizeType = (TreeIconInfo.IconSize)iconSizes[i];
                        break;
                    }
                    else if(iconSizes[i] < iconSize)///如果标准模板小于目标模板
                    {
                        if (i + 1 < iconSizes.Count && iconSizes[i + 1] > iconSize)///有大于目标尺寸的标准模板
                        {
                            ///选择比较接近的标准模板
                            if (iconSize - iconSizes[i] < iconSizes[i + 1] - iconSize)
                            {
                                iconSizeType = (TreeIconInfo.IconSize)iconSizes[i];
                            }
                            else
                            {
                                iconSizeType = (TreeIconInfo.IconSize)iconSizes[i + 1];
                            }
                            break;
                        }
                        ///目标尺寸远大于所有的标准模板
                        else if(i == iIconSizeCount - 1)
                        {
                            iconSizeType = (TreeIconInfo.IconSize)iconSizes[i];
                            break;
                        }
                    }
                    ///现有标准模板均大于目标模板
                    else if (i == 0)
                    {
                        iconSizeType = (TreeIconInfo.IconSize)iconSizes[i];
                        break;
                    }
                }
                imageInfo.m_Icons.TryGetValue(iconSizeType, out ret);

                // The recursion happens at most once per entry, because LoadIcons sets
                // HasEverLoaded; the recursive call also caches its own result.
                if (ret == null && !imageInfo.HasEverLoaded)
                {
                    imageInfo.LoadIcons();
                    ret = GetImageSource(imageKey, iconSize);
                }
            }

            // The ContainsKey check skips caching when the recursive call above has already added
            // this key.
            if (ret != null && !TreeDataNodeIconCache.ContainsKey(imageKey))
            {
                TransformedBitmap transIcon = null;
                //为避免锯齿，这里使用下标得到经比例转换之后的图标，这样树图上图标显示清晰许多
                if (ret != null)
                {
                    double scale = 1.0;
                    // For example, a 20-pixel request served from the 24-pixel frame scales by
                    // 20/24, about 0.83.
                    scale = iconSize * 1.0 / (int)iconSizeType;
                    ScaleTransform scTransform = new ScaleTransform(scale, scale);
                    transIcon = new TransformedBitmap(ret, scTransform);
                }
                if (transIcon != null)
                {
                    ret = transIcon;
                }
                var pair = new KeyValuePair<int, BitmapSource>(iconSize, ret);
                TreeDataNodeIconCache.Add(imageKey, pair);
            }
            return ret;
        }

        /// <summary>
        /// AUTO uses the cached, scaled path at the current tree icon size; any other defined size
        /// returns a stored frame directly without scaling or caching.
        /// </summary>
        public static BitmapSource GetBitMapImage(int classId, UiNameObjectStatusIndex statusIndex, TreeIconInfo.IconSize iconSize = TreeIconInfo.IconSize.AUTO)
        {
            long imageKey = ((long)classId << 32) + (int)statusIndex;
            TreeIconInfo imageInfo;
            BitmapSource result = null;
            if (iconSize == TreeIconInfo.IconSize.AUTO)
            {
                result = GetImageSource(imageKey, TreeDataNodeIconSize);
            }
            else if (Enum.IsDefined(typeof(TreeIconInfo.IconSize), iconSize))
            {

                if (!ImageList.TryGetValue(imageKey, out imageInfo))
                {
                    // When no entry exists for this status, the key with the status bits set to
                    // zero is tried as a second choice.
                    if (statusIndex != UiNameObjectStatusIndex._Normal)
                    {
                        imageKey = (long)classId << 32;
                        ImageList.TryGetValue(imageKey, out imageInfo);
                    }
                }
                if (imageInfo != null)
                {
                    if (imageInfo.m_Icons.ContainsKey(iconSize))
                    {
                        result = imageInfo.m_Icons[iconSize];
                    }
                    else if (imageInfo.m_Icons.ContainsKey(TreeIconInfo.IconSize.IMAGE_16))
                    {
                        result = imageInfo.m_Icons[TreeIconInfo.IconSize.IMAGE_16];
                    }
                }
                if (imageInfo != null && result == null && !imageInfo.HasEverLoaded)
                {
                    imageInfo.LoadIcons();
                    // The recursion happens at most once, because LoadIcons sets HasEverLoaded.
                    result = GetBitMapImage(classId, statusIndex, iconSize);
                }
                if (result != null)
                {
                    // A scale of 1 keeps the size and returns a TransformedBitmap around the
                    // stored frame.
                    result = new TransformedBitmap(result, new ScaleTransform(1, 1));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null until an instance has been constructed.
        /// </summary>
        public static BitmapSource GetBitMapImage(UiTreeDataNode dataNode, int iconSize = 16)
        {
            BitmapSource result = null;
            if (s_treeIconsConfigService != null)
            {
                result = s_treeIconsConfigService.GetImageIndex(dataNode, iconSize);
            }
            return result;
        }


        /// <summary>
        /// Writes the tree icon size and sort type into the other config file, creating a skeleton
        /// document when the file does not exist; errors are logged and not rethrown.
        /// </summary>
        public void SaveTreeDataIconSize()
        {
            try
            {
                XDocument xDoc;
                // Only elements already in the document are updated; a loaded file without these
                // elements is saved without them.
                if (File.Exists(m_OtherConfigFileName))
                {
                    xDoc = XDocument.Load(m_OtherConfigFileName);
                }
                else
                {
                    xDoc = new XDocument();
                    xDoc.Add(new XElement("config"));
                    xDoc.Root.Add(new XElement("TreeIconSize"));
                    xDoc.Root.Add(new XElement("TreeSortType"));
                }
                XElement root = xDoc.Root;
                XElement xIconSize = null;
                XElement xSortType = null;
                if (root != null)
                {
                    xIconSize = root.Element("TreeIconSize");
                    xSortType = root.Element("TreeSortType");
                }
                int tempValue;
                if (xIconSize != null)
                {
                    tempValue = TreeDataNodeIconSize;
                    xIconSize.Value = tempValue.ToString();
                }
                if (xSortType != null)
                {
                    tempValue = (int)TreeDataView.SortType;
                    xSortType.Value = tempValue.ToString();
                }
                File.SetAttributes(m_configfileName, FileAttributes.Normal);
                using (FileStream fileStream = new FileStream(m_OtherConfigFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    // Truncating is needed because OpenOrCreate keeps old bytes, and a shorter new
                    // document would otherwise leave stale trailing content.
                    fileStream.SetLength(0);//Truncates the file content to zero byte.
                    xDoc.Save(fileStream);
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputErrorMsg(string.Format("保存树图标配置文件出错: 原因{0}", ex.Message), true);
                return;
            }
        }

        public virtual void Register(UiTreeView treeView)
        {
        }

        private void treeView_NodeScaleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the shared icon size from the tree's scale, updates the root icon at once, and
        /// queues every other node's update on the UI dispatcher.
        /// </summary>
        private void UpdateTreeViewIconToFitSize(UiTreeData uiTreeData)
        {
            if (uiTreeData != null)
            {
                UiTreeDataNode rootNode = uiTreeData.RootNode;
                if (rootNode != null)
                {
                    int iconSize = 16;
                    UiTreeDataNode node = rootNode;
                    try
                    {
                        // When the cast throws, the size falls back to 16.
                        iconSize = (int)uiTreeData.NodeScale;
                    }
                    catch
                    {
                        iconSize = 16;
                    }
                    TreeDataNodeIconSize = iconSize;
                    node.ObjectInfo.Icon = GetImageIndex(node, iconSize);
                    System.Windows.Application appCurrent = System.Windows.Application.Current;
                    if (appCurrent != null)
                    {
                        // Each node is updated in its own Background-priority dispatcher call, so
                        // the UI stays responsive on large trees; every call uses the iconSize
                        // captured here.
                        node.ForEach(m =>
                        {
                            appCurrent.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    m.ObjectInfo.Icon = GetImageIndex(m, iconSize);
                                }
                            ), System.Windows.Threading.DispatcherPriority.Background, null);
                        }
                        );
                    }
                }
            }
        }

        protected virtual void treeView_NodeStatusChanged(object sender, ViewNodeEventArgs e)
        {
            UpdateTreeNodeIcon(e.ViewNode);
        }


        protected virtual void treeView_NodeAdded(object sender, ViewNodeEventArgs e)
        {
            UpdateTreeNodeIcon(e.ViewNode);
        }

        private void UpdateTreeNodeIcon(UiTreeNode treeNode)
        {
            // The node must be a TreeDataViewNode, because the cast throws for any other
            // UiTreeNode type.
            if (treeNode != null && ((TreeDataViewNode)treeNode).DataNode != null)
            {
                UiTreeDataNode node = ((TreeDataViewNode)treeNode).DataNode;
                // This path always requests 16-pixel icons, not the configured
                // TreeDataNodeIconSize.
                node.ObjectInfo.Icon = GetImageIndex(node, 16);
            }
        }

        public void RegisterEvent(UiTreeData treeData)
        {
            if (treeData != null)
            {
                // The stored size is pushed into the tree before the handlers are attached, so
                // treeData_NodeScaleChanged does not handle this assignment.
                treeData.NodeScale = TreeDataNodeIconSize;
                UpdateTreeViewIconToFitSize(treeData);
                treeData.NodeAdded += new EventHandler<AddDataNodeEventArgs>(treeData_NodeAdded);
                treeData.NodeStateChanged += new EventHandler<DataNodeEventArgs>(treeData_NodeStateChanged);
                treeData.NodeScaleChanged += new EventHandler<EventArgs>(treeData_NodeScaleChanged);
            }
        }

        void treeData_NodeScaleChanged(object sender, EventArgs e)
        {
            UiTreeData uiTreeData = sender as UiTreeData;

            if (Application.Current != null)
            {
                DateTime nowTime = DateTime.Now;
                // Scale events arriving within 10 ms of the last accepted one are dropped; an
                // accepted event queues the full refresh on the dispatcher.
                if ((nowTime - m_nodeScaleOcurrTime).TotalMilliseconds > 10)
                {
                    m_nodeScaleOcurrTime = nowTime;
                    Application.Current.Dispatcher.BeginInvoke(new Action<UiTreeData>(UpdateTreeViewIconToFitSize), uiTreeData);
                }
            }
        }

        void treeData_NodeStateChanged(object sender, DataNodeEventArgs e)
        {
            UiTreeDataNode dataNode = e.DataNode;
            if (dataNode != null && dataNode.ObjectInfo != null)
            {
                dataNode.ObjectInfo.Icon = GetImageIndex(dataNode, TreeDataNodeIconSize);
            }
        }

        void treeData_NodeAdded(object sender, AddDataNodeEventArgs e)
        {
            UiTreeDataNode tdn = e.DataNode;
            if (tdn != null && tdn.ObjectInfo != null)
            {
                tdn.ObjectInfo.Icon = GetImageIndex(tdn, TreeDataNodeIconSize);
            }
        }

        #region 属性状态事件
        /// <summary>
        /// 属性图标变更事件
        /// </summary>
        private static void OnTreeDataNodeStatusChanged(TreeDataNodeIconChangedEventArgs e)
        {
            if (TreeDataNodeStatusChanged != null)
            {
                Delegate[] invocationList = TreeDataNodeStatusChanged.GetInvocationList();
                foreach (Delegate del in invocationList)
                {
                    if (del.Target != null)
                    {
                        WeakReference holder = new WeakReference(del.Target);
                        if (holder.IsAlive)
                        {
                            del.DynamicInvoke(null, e);
                            continue;
                        }
                    }
                    TreeDataNodeStatusChanged -= (EventHandler<TreeDataNodeIconChangedEventArgs>)del;
                }
            }
        }
        #endregion
        /// <summary>
        /// Alarm levels other than the four listed map to _Normal.
        /// </summary>
        public static UiNameObjectStatusIndex GetStatusIndexByAlarmLevel(AlarmLevel alarmLevel)
        {
            UiNameObjectStatusIndex retStatus = UiNameObjectStatusIndex._Normal;
            switch (alarmLevel)
            {
                case AlarmLevel._Normal:
                    retStatus = UiNameObjectStatusIndex._Normal;
                    break;
                case AlarmLevel._Level0:
                    retStatus = UiNameObjectStatusIndex._Alarm0;
                    break;
                case AlarmLevel._Level1:
                    retStatus = UiNameObjectStatusIndex._Alarm1;
                    break;
                case AlarmLevel._Level2:
                    retStatus = UiNameObjectStatusIndex._Alarm2;
                    break;
            }
            return retStatus;
        }

        /// <summary>
        /// Bit 0 decides Normal versus Disable, and bit 24 matters only when bit 0 is set:
        /// 0x01000001 gives _DelayInvalid, 0x00000001 gives _Normal, and 0x01000000 gives _Disable.
        /// </summary>
        public static UiNameObjectStatusIndex GetStatusIndexByDeviceStatus(int deviceStatus)
        {
            UiNameObjectStatusIndex retStatus = UiNameObjectStatusIndex._Normal;
            if ((deviceStatus & 0x01000000) == 0x01000000
                                && (deviceStatus & 0x1) == 0x1)
            {
                retStatus = UiNameObjectStatusIndex._DelayInvalid;
            }
            else if ((deviceStatus & 0x1) == 0x1)
            {
                retStatus = UiNameObjectStatusIndex._Normal;
            }
            else
            {
                retStatus = UiNameObjectStatusIndex._Disable;
            }
            return retStatus;
        }
    }
}
