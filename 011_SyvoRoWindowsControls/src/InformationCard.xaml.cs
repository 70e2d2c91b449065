/*
 * A button that shows one report card. Its text fields and flags are string and boolean dependency
 * properties that default to an empty string or false. Setting ImageURL through the property also
 * loads that address into ImageCtrl, and MeasureOverride sizes the BackGround element to the space
 * offered. A right press rebuilds the context menu each time and offers a localized delete item
 * only when ParentLibraryName has non-blank text; choosing that item raises DeleteReportTemplate
 * with the card. OnClick forwards clicks to MouseClickEvent subscribers.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.Windows.Controls
{
    public partial class InformationCard : Button
    {      
        /// <summary>
        /// Each string property below is registered with an empty-string default, so its getter
        /// returns "" until code sets another value.
        /// </summary>
        public static readonly DependencyProperty ReportNameProperty =
           DependencyProperty.Register("ReportName", typeof(string), typeof(InformationCard),
               new FrameworkPropertyMetadata (""));
        public static readonly DependencyProperty ReportKeyProperty =
            DependencyProperty.Register("ReportKey", typeof(string), typeof(InformationCard),
                new FrameworkPropertyMetadata (""));
        public static readonly DependencyProperty LibraryNameProperty =
            DependencyProperty.Register("LibraryName", typeof(string), typeof(InformationCard),
                new FrameworkPropertyMetadata (""));
        public static readonly DependencyProperty ImageURLProperty =
           DependencyProperty.Register("ImageURL", typeof(string), typeof(InformationCard),
              new FrameworkPropertyMetadata (""));
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(InformationCard),
                new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(InformationCard),
                  new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty ParentLibraryNameProperty =
             DependencyProperty.Register("ParentLibraryName", typeof(string), typeof(InformationCard),
                 new UIPropertyMetadata (""));
        public static readonly DependencyProperty TemplatePathProperty=
        DependencyProperty.Register("TemplatePath", typeof(string), typeof(InformationCard),
                new UIPropertyMetadata (""));

        public static readonly DependencyProperty IsCheckVersionProperty =
            DependencyProperty.Register("IsCheckVersion", typeof(bool), typeof(InformationCard),
                new UIPropertyMetadata(false));




        public static readonly DependencyProperty IsCheckSQLLimitProperty =
           DependencyProperty.Register("IsCheckSQLLimit", typeof(bool), typeof(InformationCard),
               new UIPropertyMetadata(false));

        public string ReportName
        {
            get { return (string)GetValue(ReportNameProperty); }
            set { SetValue(ReportNameProperty, value); }
        }
        public string ReportKey
        {
            get { return (string)GetValue(ReportKeyProperty); }
            set { SetValue(ReportKeyProperty, value); }
        }
        
        public string LibraryName
        {
            get { return (string)GetValue(LibraryNameProperty); }
            set { SetValue(LibraryNameProperty, value); }
        }

        public string ImageURL
        {
            get { return (string)GetValue(ImageURLProperty); }
            set
            {
                // The bitmap is loaded only when ImageCtrl exists and only through this CLR
                // setter; SetValue calls and bindings store the string without loading an image.
                if (ImageCtrl != null)
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // The value must be an absolute URI, such as a full file path or a web
                    // address. A relative or null string throws here, before SetValue runs, so the
                    // property keeps its old value.
                    image.UriSource = new Uri(value);
                    image.EndInit();
                    ImageCtrl.Source = image;
                }
               
                SetValue(ImageURLProperty, value); 
            }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public string ParentLibraryName
        {
            get { return (string)GetValue(ParentLibraryNameProperty); }
            set { SetValue(ParentLibraryNameProperty, value); }
        }

        public string TemplatePath
        {
            get { return (string)GetValue(TemplatePathProperty); }
            set { SetValue(TemplatePathProperty, value); }
        }

        public bool IsCheckVersion
        { 
            get { return (bool)GetValue(IsCheckVersionProperty); }
            set { SetValue(IsCheckVersionProperty, value); }
        }

        public bool IsCheckSQLLimit
        {
            get { return (bool)GetValue(IsCheckSQLLimitProperty); }
            set { SetValue(IsCheckSQLLimitProperty, value); } 
        }

        public event RoutedEventHandler MouseClickEvent;
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            if (BackGround != null)
            {
                 // An unbounded side, as inside a StackPanel or ScrollViewer, becomes NaN, which
                 // means auto size, so the background follows its content instead of taking an
                 // infinite size; a finite constraint of 200 makes it exactly 200 wide.
                 BackGround.Width = double.IsInfinity(constraint.Width) ? double.NaN : constraint.Width;
                BackGround.Height = double.IsInfinity(constraint.Height) ? double.NaN : constraint.Height;               
            }
           
            return base.MeasureOverride(constraint); 
        }

        public InformationCard()
        {
            InitializeComponent();

            // The preview event fires before the context menu opens, so the menu built in the
            // handler is the one shown for that click.
            this.PreviewMouseRightButtonDown += InformationCard_PreviewMouseRightButtonDown;
        }

        #region MouseEvent
        void InformationCard_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing first means that a card whose ParentLibraryName has become blank no longer
            // shows a menu left over from an earlier click.
            this.ContextMenu = null;
            // Names made only of whitespace count as empty. The call needs a non-null value, which
            // the empty-string default provides until code sets null.
            if(!string.IsNullOrEmpty(ParentLibraryName.Trim()))
            {

                ContextMenu contMenu = new ContextMenu();
                MenuItem menu = new MenuItem();
                // The header text is looked up by key through the multi-language helper, so it
                // follows the current language each time the menu is rebuilt.
                menu.Header = MultiLanguageHelper.GetMultiLanguage("Common.Delete");
                menu.Click += (menuSender, args) =>
                {
                    // With no subscriber, the item stays visible but does nothing.
                    if (DeleteReportTemplate != null)
                    {
                        DeleteReportTemplate(this);
                    }
                };
                contMenu.Items.Add(menu);
                this.ContextMenu = contMenu;
            }
        }

        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {

        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Subscribers receive this card as the sender and the original routed arguments
            // unchanged.
            if (MouseClickEvent != null)
            {
                MouseClickEvent(this, e);
            }
        }

        /// <summary>
        /// Raised with the card itself, so a handler can tell which card to remove.
        /// </summary>
        public event Action<InformationCard> DeleteReportTemplate;
    }
}
