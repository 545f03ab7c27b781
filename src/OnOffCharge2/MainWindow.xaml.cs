/*
 * Shows the state of two physical charging ports, skinned in one of four colors, and lets the user
 * switch each port on or off through the native Apcall query and set calls. Every refresh goes
 * through Update_ControlColor, which rereads the port table and repaints checkboxes, images and
 * labels. It runs after USB attach or removal, resume from suspend, the rescan image, any mode
 * checkbox click and any skin change. Two WMI watchers follow the skin and language registry
 * values and marshal UI work through Dispatcher.Invoke. The constructor loads language and skin;
 * Loaded registers USB and power notifications once a window handle exists.
 */
using System;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Linq;
using System.IO;
using UsbClassLib;
using System.Management;
using System.Reflection;
using System.Resources;
using System.Xml;
using System.Windows.Data;

namespace OnOffCharge2
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Bubbling routed event raised from MessageProc when Windows reports a suspend. Handlers
        /// attach through the SystemSuspending CLR event wrapper below.
        /// </summary>
        static public readonly RoutedEvent SystemSuspendingEvent = EventManager.RegisterRoutedEvent(
            "SystemSuspendingEvent",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(MainWindow));

        /// <summary>
        /// Raised from MessageProc on resume from suspend. MainWindow_Loaded attaches
        /// MainWindow_SystemResuming to it, and that handler repaints the port panel.
        /// </summary>
        private static readonly RoutedEvent SystemResumingEvent = EventManager.RegisterRoutedEvent(
            "SystemResumingEvent",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(MainWindow));

        // message box title

        private const string STR_MESSAGEBOX_TITLE = "ON/OFF Charge 2";

        // Self definition parameters

        private const string STR_DEFAULT_LANGUAGE = "ENG";
        /// <summary>
        /// ChangeSkin maps colors with these copies rather than with GuiSkinInfo.GetFileName, so
        /// both sets must name the same theme files.
        /// </summary>
        private const string STR_FILE_NAME_BLUE_SKIN = "BlueSkin.xaml";
        private const string STR_FILE_NAME_ORANGE_SKIN = "OrangeSkin.xaml";
        private const string STR_FILE_NAME_GREEN_SKIN = "GreenSkin.xaml";
        private const string STR_FILE_NAME_RED_SKIN = "RedSkin.xaml";
        /// <summary>
        /// Message and wParam codes compared in MessageProc. Only the suspend and
        /// resume-from-suspend codes lead to any action.
        /// </summary>
        private const int WM_POWERBROADCAST = 536;
        private const int PBT_APMPOWERSTATUSCHANGE = 10;
        private const int PBT_APMSUSPEND = 4;
        private const int PBT_APMRESUMESUSPEND = 7;
        private const int PBT_POWERSETTINGCHANGE = 0x8013;
        private const int PBT_APMRESUMEAUTOMATIC = 18;

        /// <summary>
        /// WMI watchers for the language and skin registry values. Each Init method creates its
        /// watcher only once, and the field stays null if WMI setup throws a ManagementException.
        /// </summary>
        private ManagementEventWatcher m_cultureWatcher;
        private ManagementEventWatcher m_skinWatcher;
        /// <summary>
        /// Last color applied to the window. HandleSkinChangeEvent compares against it to skip
        /// reloading when a registry write leaves the color unchanged.
        /// </summary>
        private GuiSkinColor m_skinColor;
        /// <summary>
        /// Created on the first Loaded. MainWindow_Closed uses it as the marker that USB and power
        /// notifications were registered.
        /// </summary>
        private UsbClassLib.UsbDetect m_usbDetector;
        /// <summary>
        /// Lets ChangeSkin and ChangeWindowIcon be handed to Dispatcher.Invoke with the color as
        /// their single argument.
        /// </summary>
        private delegate void OnChangeSkinColor(GuiSkinColor newSkinColor);
        
        /// <summary>
        /// Written only by InitSkinResource and HandleSkinChangeEvent. The button and USB handlers
        /// reread the registry instead of using this value.
        /// </summary>
        public GuiSkinColor SkinColor
        {
            get { return m_skinColor; }
            set { m_skinColor = value; }
        }

        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                    break;

                case Microsoft.Win32.PowerModes.StatusChange:
                    break;

                default:
                    break;
            }
        }

        private void MainWindow_SystemSuspending(object sender, RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// Rereads the color from the registry and runs the same full port refresh the USB handlers
        /// use, so the panel matches the hardware after resume.
        /// </summary>
        private void MainWindow_SystemResuming(object sender, RoutedEventArgs e)
        {
            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue; 
            config.GetColor( out skinColor );
            Update_ControlColor(skinColor);
        }
        /// <summary>
        /// CLR wrapper that stores handlers in the window's routed-event table, so
        /// RaiseSystemSuspendingEvent reaches each handler added here.
        /// </summary>
        public event RoutedEventHandler SystemSuspending
        {
            add { this.AddHandler(MainWindow.SystemSuspendingEvent, value); }
            remove { this.RemoveHandler(MainWindow.SystemSuspendingEvent, value); }
        }
        /// <summary>
        /// Creates args bound to the suspending routed event with this window as source, then
        /// raises it on the window.
        /// </summary>
        private void RaiseSystemSuspendingEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(MainWindow.SystemSuspendingEvent, this);
            this.RaiseEvent(args);
        }
        public event RoutedEventHandler SystemResuming
        {
            add { this.AddHandler(MainWindow.SystemResumingEvent, value); }
            remove { this.RemoveHandler(MainWindow.SystemResumingEvent, value); }
        }
        /// <summary>
        /// Same pattern for resume: the args name the resuming event and the window as source.
        /// </summary>
        private void RaiseSystemResumingEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(MainWindow.SystemResumingEvent, this);
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Hook added to the window's HwndSource in MainWindow_Loaded, so it sees raw window
        /// messages before WPF handles them. Power broadcasts carry the event code in wParam.
        /// Suspend raises SystemSuspending, and resume from suspend raises SystemResuming. The hook
        /// always returns zero and never sets handled, so WPF still processes every message.
        /// </summary>
        private IntPtr MessageProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if( msg == WM_POWERBROADCAST )
            {
                if( wParam.ToInt32() == PBT_APMSUSPEND )
                {
                    RaiseSystemSuspendingEvent();
                }
                if (wParam.ToInt32() == PBT_APMRESUMESUSPEND)
                {
                    RaiseSystemResumingEvent();
                }

                switch (wParam.ToInt32())
                {
                    case PBT_APMPOWERSTATUSCHANGE:
                        break;

                    case PBT_APMSUSPEND:
                        break;

                    case PBT_APMRESUMESUSPEND:
                        break;

                    case PBT_POWERSETTINGCHANGE:
                        break;

                    case PBT_APMRESUMEAUTOMATIC:
                        break;

                    default:
                        break;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// InitializeComponent must come first, because it creates the Language resource and the
        /// named controls that the language and skin loaders use. The working directory is set to
        /// the executable's folder before LoadLanguageResource, because
        /// MultiLanguagePath.GetUriPath builds the language file path from it. USB and power
        /// registration waits for Loaded, which needs a window handle.
        /// </summary>
        public MainWindow()
        {
            // Init Component
            InitializeComponent();
            // Change current directory to entry point path
            System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // Add load window notify
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            // Closed undoes the USB registration and the static PowerModeChanged subscription made
            // in Loaded.
            Closed += new EventHandler(MainWindow_Closed);

            // Load language resource
            LoadLanguageResource();
            // Init detect OS language change function
            InitCultureNotification();

            // Load GUI skin resource
            InitSkinResource();
            // Init detect GUI skin configuration change function
            InitSkinNotification();
        }

        //  Register USB device and power notifications when the window is loaded
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle exists once the window is shown, which is why this registration
            // runs in Loaded rather than in the constructor.
            WindowInteropHelper wid = new WindowInteropHelper( this );
            IntPtr handle = wid.Handle;

            // Keeps a second Loaded from creating another detector and registering for USB
            // notifications twice.
            if (m_usbDetector == null)
            {
                m_usbDetector = new UsbDetect(handle);
                m_usbDetector.Register();
                m_usbDetector.DeviceAttached += new EventHandler(USB_DeviceAttached);
                m_usbDetector.DeviceRemoved += new EventHandler(USB_DeviceRemoved);
            }

            // SystemEvents is static and holds this handler, and with it the window, until
            // MainWindow_Closed removes it.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);

            // FromHwnd returns the WPF source for this window's handle. The hook added to it
            // receives the raw messages, including power broadcasts.
            HwndSource source = HwndSource.FromHwnd(handle);
            source.AddHook(MessageProc);
            SystemSuspending += new RoutedEventHandler(MainWindow_SystemSuspending);
            SystemResuming += new RoutedEventHandler(MainWindow_SystemResuming);
        }

        /// <summary>
        /// A null detector means Loaded never ran, so there is neither a USB registration nor a
        /// power subscription to undo.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            if (m_usbDetector == null)
            {
                return;
            }

            m_usbDetector.UnRegister();
            Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
        }

        // 按下rescan按鈕: 顯示掃描訊息
        private void btnRescanUsbDevice_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Scan USB devices.");
        }

        // 按下close按鈕: 結束Windows並關閉程式
        private void btnExitWindow_Click(object sender, RoutedEventArgs e)
        {
            // Ends the application; once Run returns, Main goes on to the single-instance cleanup.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Attach and removal share the same full refresh: the color is reread from the registry
        /// and the port table from the driver.
        /// </summary>
        private void USB_DeviceAttached(object sender, EventArgs e)
        {
            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            config.GetColor( out skinColor );
            Update_ControlColor(skinColor);
        }

        private void USB_DeviceRemoved(object sender, EventArgs e)
        {
            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue; 
            config.GetColor( out skinColor );
            Update_ControlColor(skinColor);
        }

        /// <summary>
        /// Applies the registry color at startup: the theme dictionary and port panel through
        /// ChangeSkin, then the icon. If GetColor or ChangeSkin throws, the exception is swallowed,
        /// the later steps are skipped and SkinColor keeps its previous value.
        /// </summary>
        private void InitSkinResource()
        {
            GuiSkinInfo gui_config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            try
            {
                gui_config.GetColor(out skinColor);
                ChangeSkin(skinColor);
                ChangeWindowIcon(skinColor);
                SkinColor = skinColor;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a USB vendor ID to the text shown on a port label. Vendor 0 reads "No Device".
        /// productid matters only for 0x045E, where product 0x001D or 0x00D1 counts as non-mobile.
        /// Any unlisted vendor reads "Non-Mobile Device".
        /// </summary>
        private string Get_VendorName(UInt16 vendorid , UInt16 productid)
        {
            string vendorname;
            switch (vendorid)
            {
                case 0x8087:
                    vendorname = "Intel Mobile";
                    break;
                case 0x091E:
                    vendorname = "Garmin-Asus Mobile";
                    break;
                case 0x22B8:
                    vendorname = "Motorola Mobile";
                    break;
                case 0x955:
                    vendorname = "Nvidia Mobile";
                    break;
                case 0x421:
                    vendorname = "Nokia Mobile";
                    break;
                case 0x489:
                    vendorname = "Foxconn Mobile";
                    break;
                case 0xb05:
                    vendorname = "ASUS Mobile";
                    break;
                case 0xfce:
                    vendorname = "Sony Ericsson Mobile";
                    break;
                case 0x502:
                    vendorname = "Acer Mobile";
                    break;
                case 0x1004:
                    vendorname = "LG Mobile";
                    break;

                case 0x5ac:
                    vendorname = "APPLE Mobile";
                    break;

                case 0x18d1:
                    vendorname = "GOOGLE Mobile";
                    break;

                case 0xbb4:
                    vendorname = "HTC Mobile";
                    break;

                case 0x414:
                    vendorname = "GIGABYTE Mobile";
                    break;

                case 0x04E8:
                    vendorname = "Samsung Mobile";
                    break;

                case 0x12D1:
                    vendorname = "HUAWEI Mobile";
                    break;

                case 0x05C6:
                    vendorname = "QUALCOMM Mobile";
                    break;

                case 0x451:
                    vendorname = "TI Mobile";
                    break;

                case 0x19D2:
                    vendorname = "ZTE Mobile";
                    break;

                case 0x0F1C:
                    vendorname = "FUNAI Mobile";
                    break;

                case 0x00:
                    vendorname = "No Device";
                    break;

                case 0x045E:
                    if (productid == 0x001D || productid == 0x00D1)
                    {
                        vendorname = "Non-Mobile Device";
                    }
                    else
                    {
                        vendorname = "Microsoft Mobile";
                    }
                    break;
                default:
                    vendorname = "Non-Mobile Device";
                    break;
            }
            return vendorname;
        }

        /// <summary>
        /// Decides whether a port's mode checkboxes stay enabled. It lists the same vendor IDs and
        /// the same two product exceptions as Get_VendorName, so a port is enabled exactly when its
        /// label would not read "Non-Mobile Device". An empty port (vendor 0) stays enabled. A new
        /// vendor must be added to both switches.
        /// </summary>
        private bool Check_Mobile(UInt16 vendorid, UInt16 productid)
        {
            switch (vendorid)
            {
                case 0x00:
                case 0x0421:
                case 0x0451:
                case 0x0489:
                case 0x04E8:
                case 0x0502:
                case 0x05AC:
                case 0x05C6:
                case 0x0955:
                case 0x091E:
                case 0x0B05:
                case 0x0BB4:
                case 0x0F1C:
                case 0x0FCE:
                case 0x1004:
                case 0x12D1:
                case 0x18D1:
                case 0x19D2:
                case 0x22B8:
                case 0x414:
                case 0x8087:
                    return true;
                case 0x045E:
                    if (productid == 0x001D || productid == 0x00D1)
                    {
                        return false;
                    }
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Central refresh. It reads the charger port table, derives each physical port's mode and
        /// attached vendor, then repaints the whole panel in the given color. Physical port 0
        /// drives the Port1 controls and physical port 1 drives the Port2 controls.
        /// </summary>
        private void Update_ControlColor(GuiSkinColor skinColor)
        {
            // Defaults used when the port table cannot be read: both ports drawn as mode 1 (Mode0
            // checked) with no device.
            byte[] gpio_mode = { 1, 1 };
            UInt16[] possible_vendorid = { 0, 0 };
            UInt16[] possible_productid = { 0, 0 };
            CHARGERINFO data = new CHARGERINFO( );
            // The table's fields are read only after the query returns true.
            if (!Apcall_Function0_Get_ChargerPort_Info(ref data))
            {
                StatusLabel.Content = "Hardware Not Support UsbCharger Feature !";
                gpio_mode[0] = 1;
                gpio_mode[1] = 1;
            }
            else
            {
                StatusLabel.Content = "";

                // The table lists logical entries, and portphysic[j] names the physical port each
                // entry belongs to. For each physical port, the first matching entry's gpio_mode
                // wins; a port with no matching entry keeps 1.
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < data.fastchargeportnum; j++)
                    {
                        if (data.portphysic[j] == i)
                        {
                            gpio_mode[i] = data.gpio_mode[j];
                            break;
                        }
                    }
                }

                // Vendor and product IDs are ORed over every entry of the physical port. With
                // portphysic {0, 0, 1} and idVendor {0, 0x1234, 0}, physical port 0 gets 0x1234
                // and port 1 gets 0, which is later drawn as no device.
                for (int i = 0; i < 2; i++)
                {
                    possible_vendorid[i] = 0x00;
                    possible_productid[i] = 0x00;
                    for (int j = 0; j < data.fastchargeportnum; j++)
                    {
                        if (data.portphysic[j] == i)
                        {
                            possible_vendorid[i] |= data.idVendor[j];
                            possible_productid[i] |= data.idProduct[j];
                        }
                    }
                }
            }
            SolidColorBrush RedBrush = new SolidColorBrush();
            RedBrush.Color = System.Windows.Media.Color.FromArgb(255, 255, 100, 100);
            Port1Mode0CheckBox.Foreground = RedBrush;
            // gpio_mode 1 checks Mode0 and 0 checks Mode1. The checkboxes are reset from the
            // hardware here, whatever the user clicked just before.
            Port1Mode0CheckBox.IsChecked = ( gpio_mode[0] == 1 ? true : false );
            Port1Mode1CheckBox.IsChecked = !Port1Mode0CheckBox.IsChecked;
            Port2Mode0CheckBox.IsChecked = ( gpio_mode[1] == 1 ? true : false );
            Port2Mode1CheckBox.IsChecked = !Port2Mode0CheckBox.IsChecked;
            SolidColorBrush FontBrush = new SolidColorBrush();
            SolidColorBrush UnSpotlightBrush = new SolidColorBrush();
            BitmapImage emptyPortImage = new BitmapImage(new Uri("Resources/04-All.png", UriKind.Relative));
            ImageBrush MainDeskTop = new ImageBrush();
            UnSpotlightBrush.Color = System.Windows.Media.Color.FromArgb(255, 100, 100, 100);
            BitmapImage frameImage = new BitmapImage(new Uri("Resources/02-All.png", UriKind.Relative));
            BitmapImage noDeviceOnImage, portOffImage, deviceOnImage, attachedPortImage, rescanImage;

            // Only the accent brush, rescan image, port images and background change with the
            // skin; the frame, empty-port image and grey brush are shared. Any value not listed is
            // drawn as Blue.
            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    FontBrush.Color = System.Windows.Media.Color.FromArgb(255, 254, 101, 0);
                    rescanImage = new BitmapImage(new Uri("Resources/Rescan O1.png", UriKind.Relative));
                    noDeviceOnImage = new BitmapImage(new Uri("Resources/07-Orange.png", UriKind.Relative));
                    portOffImage = new BitmapImage(new Uri("Resources/06-Orange.png", UriKind.Relative));
                    deviceOnImage = new BitmapImage(new Uri("Resources/05-Orange.png", UriKind.Relative));
                    attachedPortImage = new BitmapImage(new Uri("Resources/03-Orange.png", UriKind.Relative));
                    MainDeskTop.ImageSource = new BitmapImage(new Uri("pack://application:,,,/OnOffCharge2;component/Resources/12 ON-OFF Charge 2 O-01.png",
                                                                       UriKind.RelativeOrAbsolute));
                    break;
                case GuiSkinColor.Green:
                    FontBrush.Color = System.Windows.Media.Color.FromArgb(255, 126, 224, 0);
                    rescanImage = new BitmapImage(new Uri("Resources/Rescan G1.png", UriKind.Relative));
                    noDeviceOnImage = new BitmapImage(new Uri("Resources/07-Green.png", UriKind.Relative));
                    portOffImage = new BitmapImage(new Uri("Resources/06-Green.png", UriKind.Relative));
                    deviceOnImage = new BitmapImage(new Uri("Resources/05-Green.png", UriKind.Relative));
                    attachedPortImage = new BitmapImage(new Uri("Resources/03-Green.png", UriKind.Relative));
                    MainDeskTop.ImageSource = new BitmapImage(new Uri("pack://application:,,,/OnOffCharge2;component/Resources/12 ON-OFF Charge 2 G-01.png",
                                                                       UriKind.RelativeOrAbsolute));
                    break;
                case GuiSkinColor.Red:
                    FontBrush.Color = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
                    rescanImage = new BitmapImage(new Uri("Resources/Rescan R1.png", UriKind.Relative));
                    noDeviceOnImage = new BitmapImage(new Uri("Resources/07-Red.png", UriKind.Relative));
                    portOffImage = new BitmapImage(new Uri("Resources/06-Red.png", UriKind.Relative));
                    deviceOnImage = new BitmapImage(new Uri("Resources/05-Red.png", UriKind.Relative));
                    attachedPortImage = new BitmapImage(new Uri("Resources/03-Red.png", UriKind.Relative));
                    MainDeskTop.ImageSource = new BitmapImage(new Uri("pack://application:,,,/OnOffCharge2;component/Resources/12 ON-OFF Charge 2 R-01.png",
                                                                       UriKind.RelativeOrAbsolute));
                    break;
                case GuiSkinColor.Blue:
                default:
                    FontBrush.Color = System.Windows.Media.Color.FromArgb(255, 0, 165, 255);
                    rescanImage = new BitmapImage(new Uri("Resources/Rescan B1.png", UriKind.Relative));
                    noDeviceOnImage = new BitmapImage(new Uri("Resources/07-Blue.png", UriKind.Relative));
                    portOffImage = new BitmapImage(new Uri("Resources/06-Blue.png", UriKind.Relative));
                    deviceOnImage = new BitmapImage(new Uri("Resources/05-Blue.png", UriKind.Relative));
                    attachedPortImage = new BitmapImage(new Uri("Resources/03-Blue.png", UriKind.Relative));
                    MainDeskTop.ImageSource = new BitmapImage(new Uri("pack://application:,,,/OnOffCharge2;component/Resources/12 ON-OFF Charge 2 B-01.png",
                                                                       UriKind.RelativeOrAbsolute));
                    break;
            }

            // The background is the skin's full-window picture, loaded by pack URI from this
            // assembly's resources.
            this.Background = MainDeskTop;
            Port1Label.Foreground = FontBrush;
            Port2Label.Foreground = FontBrush;

            // The checkbox of the active mode gets the skin color and the other checkbox is
            // greyed.
            if (Port1Mode0CheckBox.IsChecked == true)
            {
                Port1Mode0CheckBox.Foreground = FontBrush;
                Port1Mode1CheckBox.Foreground = UnSpotlightBrush;
            }
            else
            {
                Port1Mode0CheckBox.Foreground = UnSpotlightBrush;
                Port1Mode1CheckBox.Foreground = FontBrush;
            }

            if (Port2Mode0CheckBox.IsChecked == true)
            {
                Port2Mode0CheckBox.Foreground = FontBrush;
                Port2Mode1CheckBox.Foreground = UnSpotlightBrush;
            }
            else
            {
                Port2Mode0CheckBox.Foreground = UnSpotlightBrush;
                Port2Mode1CheckBox.Foreground = FontBrush;
            }
            

            PortStatusFrame.Source = frameImage;
            PortStatusFrame.Stretch = Stretch.Fill;
            

            // With a nonzero vendor, an on port shows deviceOnImage and the vendor name, and an
            // off port shows portOffImage and a blank label. With vendor 0, an on port shows
            // noDeviceOnImage and the "No Device" text from Get_VendorName, greyed.
            if (possible_vendorid[0] != 0x00)
            {
                Port1StatusImage.Source = (Port1Mode0CheckBox.IsChecked == true) ? 
                    deviceOnImage : portOffImage;
                Port1Label.Content = (Port1Mode0CheckBox.IsChecked == true)? 
                    Get_VendorName(possible_vendorid[0], possible_productid[0]) :
                    "";
            }
            else
            {
                Port1StatusImage.Source = (Port1Mode0CheckBox.IsChecked == true) ? 
                    noDeviceOnImage : portOffImage;
                Port1Label.Content = (Port1Mode0CheckBox.IsChecked == true) ? 
                    Get_VendorName(possible_vendorid[0], possible_productid[0]) :
                    "";
                Port1Label.Foreground = UnSpotlightBrush;
            }

            if (possible_vendorid[1] != 0x00)
            {
                Port2StatusImage.Source = (Port2Mode0CheckBox.IsChecked == true) ? 
                    deviceOnImage : portOffImage;
                Port2Label.Content = (Port2Mode0CheckBox.IsChecked == true) ? 
                    Get_VendorName(possible_vendorid[1], possible_productid[1]) :
                    "";
            }
            else
            {
                Port2StatusImage.Source = (Port2Mode0CheckBox.IsChecked == true) ? 
                    noDeviceOnImage : portOffImage;
                Port2Label.Content = (Port2Mode0CheckBox.IsChecked == true) ?
                    Get_VendorName(possible_vendorid[1], possible_productid[1]) :
                    "";
                Port2Label.Foreground = UnSpotlightBrush;
            }

            // The port picture depends only on whether a vendor ID is present, not on the on/off
            // mode.
            Port1Fact.Source = (possible_vendorid[0] == 0x00) ? emptyPortImage : attachedPortImage;
            Port2Fact.Source = (possible_vendorid[1] == 0x00) ? emptyPortImage : attachedPortImage;
            Rescan_Image.Source = rescanImage;

            // A non-mobile device disables the port's mode checkboxes and greys them, overriding
            // the colors set above.
            if (Check_Mobile(possible_vendorid[0],possible_productid[0]))
            {
                Port1Mode0CheckBox.IsEnabled = true;
                Port1Mode1CheckBox.IsEnabled = true;
            }
            else
            {
                Port1Mode0CheckBox.IsEnabled = false;
                Port1Mode1CheckBox.IsEnabled = false;
                Port1Mode0CheckBox.Foreground = UnSpotlightBrush;
                Port1Mode1CheckBox.Foreground = UnSpotlightBrush;
            }

            if (Check_Mobile(possible_vendorid[1], possible_productid[1]))
            {
                Port2Mode0CheckBox.IsEnabled = true;
                Port2Mode1CheckBox.IsEnabled = true;
            }
            else
            {
                Port2Mode0CheckBox.IsEnabled = false;
                Port2Mode1CheckBox.IsEnabled = false;
                Port2Mode0CheckBox.Foreground = UnSpotlightBrush;
                Port2Mode1CheckBox.Foreground = UnSpotlightBrush;
            }
        }

        /// <summary>
        /// ChangeSkin
        /// </summary>
        /// <param name="skinColor">specify color</param>
        private void ChangeSkin(GuiSkinColor skinColor)
        {
            string skinFileName = string.Empty;
            ResourceDictionary skinRes;

            // Get GUI skin file name
            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    skinFileName = STR_FILE_NAME_ORANGE_SKIN;
                    break;

                case GuiSkinColor.Green:
                    skinFileName = STR_FILE_NAME_GREEN_SKIN;
                    break;

                case GuiSkinColor.Red:
                    skinFileName = STR_FILE_NAME_RED_SKIN;
                    break;

                case GuiSkinColor.Blue:
                default:
                    skinFileName = STR_FILE_NAME_BLUE_SKIN;
                    break;
            }

            //
            // Load skin resource file
            //
            try
            {
                // Clears the grid's own resources and merged dictionaries so only the new theme
                // remains, then loads the compiled dictionary from this assembly's Themes folder.
                // Any failure is swallowed.
                _grdUsbDeviceForm.Resources.Clear();
                _grdUsbDeviceForm.Resources.MergedDictionaries.Clear();
                skinRes = System.Windows.Application.LoadComponent(new Uri(@"/OnOffCharge2;component/Themes/" + skinFileName,
                                                                           UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                _grdUsbDeviceForm.Resources.MergedDictionaries.Add(skinRes);
            }
            catch (Exception)
            {
            }
            // Runs even when loading failed, so the panel is repainted with the new color's
            // brushes and images.
            Update_ControlColor(skinColor);
        }

        /// <summary>
        /// ChangeWindowIcon
        /// </summary>
        /// <param name="skinColor">Specify window icon color</param>
        private void ChangeWindowIcon(GuiSkinColor skinColor)
        {
            Uri iconUri;

            //
            // Get window icon file name
            //
            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    iconUri = new Uri(@"pack://application:,,,/" + "OnOffCharge2;component" +
                                        @"/" + "Resources" + @"/" + "WindowIcon_Orange.ico",
                                      UriKind.RelativeOrAbsolute);
                    break;

                case GuiSkinColor.Green:
                    iconUri = new Uri(@"pack://application:,,,/" + "OnOffCharge2;component" +
                                        @"/" + "Resources" + @"/" + "WindowIcon_Green.ico",
                                      UriKind.RelativeOrAbsolute);
                    break;

                case GuiSkinColor.Red:
                    iconUri = new Uri(@"pack://application:,,,/" + "OnOffCharge2;component" +
                                        @"/" + "Resources" + @"/" + "WindowIcon_Red.ico",
                                      UriKind.RelativeOrAbsolute);
                    break;

                case GuiSkinColor.Blue:
                default:
                    iconUri = new Uri(@"pack://application:,,,/" + "OnOffCharge2;component" +
                                        @"/" + "Resources" + @"/" + "WindowIcon_Blue.ico",
                                      UriKind.RelativeOrAbsolute);
                    break;
            }

            //
            // Replace window icon
            //
            try
            {
                // Any exception while creating the frame is swallowed and the current icon stays.
                this.Icon = BitmapFrame.Create(iconUri);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// InitSkinNotification
        /// </summary>
        private void InitSkinNotification()
        {
            GuiSkinInfo gui_config;
            string configWqlPath = string.Empty;

            // Check whether watcher has been initialized
            if (m_skinWatcher != null)
            {
                return;
            }

            try
            {
                //
                // Get GUI WMI WQL statement for monitoring
                // registry key change
                //
                gui_config = new GuiSkinInfo();
                // The query comes from GuiSkinInfo, so the watched value is the same one GetColor
                // reads.
                gui_config.GetWqlSyntaxForRegisterKeyPath(out configWqlPath);

                //
                // Specify an event type
                //
                WqlEventQuery query = new WqlEventQuery(configWqlPath);

                //
                // Allocate watcher
                //
                m_skinWatcher = new ManagementEventWatcher(query);

                //
                // Register event function
                //
                Console.WriteLine("Waiting for an event...");
                // EventArrived is raised on a WMI worker thread, not the UI thread, so
                // HandleSkinChangeEvent routes UI work through Dispatcher.Invoke.
                m_skinWatcher.EventArrived += new EventArrivedEventHandler(HandleSkinChangeEvent);

                //
                // Stop watchers when the dispatcher shuts down
                //
                this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);

                //
                // Run watch
                //
                m_skinWatcher.Start();
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// HandleSkinChangeEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSkinChangeEvent(object sender, EventArrivedEventArgs e)
        {
            // Only the registry is touched on the WMI thread; icon and dictionary changes go
            // through the dispatcher.
            GuiSkinInfo gui_config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;

            try
            {
                //
                // Get GUI skin color configuration
                //
                gui_config.GetColor(out skinColor);

                //
                // Make the following operation only if color has been changed
                //
                if (SkinColor == skinColor)
                {
                    // An unchanged color means the write did not change the skin, so nothing is
                    // reloaded.
                    return;
                }

                //
                // Use dispatcher for replacing window icon
                //
                this.Dispatcher.Invoke(new OnChangeSkinColor(ChangeWindowIcon), skinColor);

                //
                // Use dispatcher for resource dictionary
                // Because we're going to modify the UI component so we need to switch to the main thread
                //
                this.Dispatcher.Invoke(new OnChangeSkinColor(ChangeSkin), skinColor);

                // 
                // Save skin color
                //
                SkinColor = skinColor;
            }
            catch (Exception)
            {
                // After a failure, SkinColor still holds the old color, so the next change event
                // compares against it and tries the reload again.
                return;
            }
        }

        /// <summary>
        /// InitCultureNotification
        /// </summary>
        private void InitCultureNotification()
        {
            MultiLanguagePath multiLanguagePath;
            string wqlPath = string.Empty;

            // Check whether watcher has been initialized
            if (m_cultureWatcher != null)
            {
                return;
            }

            try
            {
                //
                // Get UI language WMI WQL statement for monitoring
                // registry key change
                //
                multiLanguagePath = new MultiLanguagePath();
                // MultiLanguagePath supplies the query for the Lang value, the same value its
                // GetLanguage reads.
                multiLanguagePath.GetWqlSyntaxForRegisterKeyPath(out wqlPath);

                //
                // Specify an event type
                //
                WqlEventQuery query = new WqlEventQuery(wqlPath);

                //
                // Allocate watcher
                //
                m_cultureWatcher = new ManagementEventWatcher(query);

                //
                // Register event function
                //
                Console.WriteLine("Waiting for an event...");
                // Each write to the Lang value triggers a full reload of the language file.
                m_cultureWatcher.EventArrived += new EventArrivedEventHandler(HandleCultureChangeEvent);

                //
                // Run watch
                //
                m_cultureWatcher.Start();

                //
                // Stop watchers when the dispatcher shuts down
                //
                this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// HandleCultureChangeEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleCultureChangeEvent(object sender, EventArrivedEventArgs e)
        {
            // Also runs on the WMI event thread, so the resource is loaded through Dispatcher.Invoke.
            // Any failure is swallowed and the current language stays.
            try
            {
                //
                // Load language resource
                //
                this.Dispatcher.Invoke(new Action(LoadLanguageResource));
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Stops both WMI watchers as the dispatcher shuts down so they stop delivering events.
        /// Both Init methods subscribe it, so it can run once per subscription.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            m_cultureWatcher.Stop();
            m_skinWatcher.Stop();
        }

        /// <summary>
        /// LoadLanguageResource
        /// </summary>
        private void LoadLanguageResource()
        {
            string uiLanguage = string.Empty;
            string uriPath = string.Empty;
            MultiLanguagePath mlPath = new MultiLanguagePath();

            try
            {
                //
                // Get UI language
                //
                mlPath.GetLanguage(out uiLanguage);

                //
                // Get binding path
                //
                mlPath.GetUriPath(uiLanguage, out uriPath);

                //
                // Get binding parameter
                //
                XmlDataProvider resource = (XmlDataProvider)base.FindResource("Language");
                // Enabling initial load and then setting Source makes the XmlDataProvider load the
                // chosen file. Bindings to the Language resource then show its text.
                resource.IsInitialLoadEnabled = true;
                // uriPath is an absolute file path such as <exe folder>\Language\ENG\data.xml, so
                // UriKind.Absolute yields a file URI.
                resource.Source = new Uri(uriPath, UriKind.Absolute);
            }
            catch (Exception)
            {
                // Any failure keeps the language that was already loaded.
                return;
            }
        }

        /// <summary>
        /// Get message box display string
        /// </summary>
        /// <param name="nodeName">Specify node name</param>
        /// <param name="displayText">Output display message string</param>
        private void RetrieveMessageBoxStringFromResource(
            string nodeName,
            out string displayText)
        {
            //
            // Initialize output parameter
            //
            displayText = string.Empty;

            //
            // Check parameter
            //
            if (nodeName.Length == 0)
            {
                throw new ArgumentException();
            }

            //
            // Get xml document
            //
            XmlDataProvider resource = (XmlDataProvider)FindResource("Language");
            // Before the XML has loaded, the node name itself is shown as the text.
            if (resource.Document == null)
            {
                displayText = nodeName;
                return;
            }

            //
            // Get display string with matchable node name
            //
            XmlDocument languageXml = resource.Document;
            // Looks up OnOffCharge/MessageBox/<nodeName>. For nodeName "Exit" the path is
            // OnOffCharge/MessageBox/Exit, and empty node text falls back to "Exit".
            displayText = languageXml.SelectSingleNode(
                "OnOffCharge/MessageBox/" + nodeName).InnerText;

            if (displayText.Length == 0)
            {
                displayText = nodeName;
            }
        }

        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Checked Port 1.");
            CHARGERINFO data = new CHARGERINFO( );
            // Only a failed port query changes the status label; a successful one leaves the
            // display unchanged.
            if (!Apcall_Function0_Get_ChargerPort_Info(ref data)) {
                MessageBox.Show("Checked Port 1.False");
                // error handle: can't get charger info from driver
                StatusLabel.Content = "UsbCharger Not Ready!!!!";
            }
        }

        /// <summary>
        /// Switches every port on, then power-cycles each physical port that still reports no
        /// vendor. A port that already reports a device is left on. With 500 ms pauses the handler
        /// can take up to 1.5 s: one pause after switching on and one per cycled port. The pauses
        /// are awaited, so the window keeps repainting meanwhile.
        /// </summary>
        private async void RescanImage_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Disabled while the awaited pauses run, so clicks on the image are ignored until the
            // refresh at the end re-enables it.
            Rescan_Image.IsEnabled = false;
            
            CHARGERINFO data = new CHARGERINFO( );
            if (Apcall_Function0_Get_ChargerPort_Info(ref data))
            {
                for (int i = 0; i < data.fastchargeportnum; i++)
                {
                    // gpio_mode 1 switches an entry on. Every logical entry is set, covering both
                    // physical ports.
                    data.gpio_mode[i] = 1;
                }
                Apcall_Function1_Set_ChargerPort_Mode(ref data);
                
                await Task.Delay(500);
                
                // Read again after the pause, so the vendor check sees what each port reports once
                // power is applied.
                CHARGERINFO data2 = new CHARGERINFO();
                if (Apcall_Function0_Get_ChargerPort_Info(ref data2))
                {
                    UInt16 possible_vendorid = 0x00;
                    for (int i = 0; i < data2.fastchargeportnum; i++)
                    {
                        if (data2.portphysic[i] == 0)
                        {
                            possible_vendorid |= data2.idVendor[i];
                        }
                    }

                    // Physical port 0 is cycled off, paused and switched back on only when none of
                    // its entries reports a vendor.
                    if (possible_vendorid == 0x00)
                    {
                        for (int i = 0; i < data2.fastchargeportnum; i++)
                        {
                            if (data2.portphysic[i] == 0)
                            {
                                data2.gpio_mode[i] = 0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data2);

                        await Task.Delay(500);

                        // Power goes back on without another read; the final refresh shows the
                        // outcome.
                        for (int i = 0; i < data2.fastchargeportnum; i++)
                        {
                            if (data2.portphysic[i] == 0)
                            {
                                data2.gpio_mode[i] = 1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data2);
                    }
                }

                // Physical port 1 gets the same check from a third read, taken after any cycling
                // of port 0.
                CHARGERINFO data3 = new CHARGERINFO();
                if (Apcall_Function0_Get_ChargerPort_Info(ref data3))
                {
                    UInt16 possible_vendorid = 0x00;
                    for (int i = 0; i < data3.fastchargeportnum; i++)
                    {
                        if (data3.portphysic[i] == 1)
                        {
                            possible_vendorid |= data3.idVendor[i];
                        }
                    }

                    if (possible_vendorid == 0x00)
                    {
                        for (int i = 0; i < data3.fastchargeportnum; i++)
                        {
                            if (data3.portphysic[i] == 1)
                            {
                                data3.gpio_mode[i] = 0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data3);

                        await Task.Delay(500);

                        for (int i = 0; i < data3.fastchargeportnum; i++)
                        {
                            if (data3.portphysic[i] == 1)
                            {
                                data3.gpio_mode[i] = 1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data3);
                    }
                }
            }

            // Runs even when the first query failed, so the panel is redrawn from the hardware and
            // the image is enabled again.
            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            config.GetColor(out skinColor);
            Update_ControlColor(skinColor);
            Rescan_Image.IsEnabled = true;
        }

        /// <summary>
        /// Switches physical port 1 off with gpio_mode 0. The checkbox pair is set first, then
        /// Update_ControlColor rereads the hardware and may reset them.
        /// </summary>
        private void Port2Mode1CheckBox_Click(object sender, RoutedEventArgs e)
        {
            Port2Mode0CheckBox.IsChecked = false;
            Port2Mode1CheckBox.IsChecked = true;

            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            config.GetColor(out skinColor);
            CHARGERINFO data = new CHARGERINFO();
            // If the query fails nothing is written, and the refresh draws the default both-on
            // state.
            if (Apcall_Function0_Get_ChargerPort_Info(ref data))
            {
                for (int i = 0; i < data.fastchargeportnum; i++)
                {
                    if (data.portphysic[i] == 1)
                    {
                        data.gpio_mode[i] = 0;
                    }
                }
                Apcall_Function1_Set_ChargerPort_Mode(ref data);
            }

            Update_ControlColor(skinColor);
        }

        /// <summary>
        /// Switches physical port 1 on and waits 500 ms. If no entry of that port then reports a
        /// vendor, it cycles the port off and on with another 500 ms pause. Thread.Sleep holds the
        /// UI thread, so the window does not repaint for 0.5 s or 1 s, unlike the awaited rescan.
        /// </summary>
        private void Port2Mode0CheckBox_Click(object sender, RoutedEventArgs e)
        {
            Port2Mode1CheckBox.IsChecked = false;
            Port2Mode0CheckBox.IsChecked = true;

            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            config.GetColor(out skinColor);
            
            CHARGERINFO data = new CHARGERINFO();
            if (Apcall_Function0_Get_ChargerPort_Info(ref data))
            {
                for (int i = 0; i < data.fastchargeportnum; i++)
                {
                    // portphysic 1 is the second physical port, drawn by the Port2 controls.
                    if (data.portphysic[i] == 1)
                    {
                        data.gpio_mode[i] = 1;
                    }
                }
                Apcall_Function1_Set_ChargerPort_Mode(ref data);

                Thread.Sleep(500);

                // Read again after the pause, so the vendor check sees the state after power-up.
                CHARGERINFO data2 = new CHARGERINFO();
                if (Apcall_Function0_Get_ChargerPort_Info(ref data2))
                {
                    UInt16 possible_vendorid = 0x00;
                    for (int i = 0; i < data2.fastchargeportnum; i++)
                    {
                        if (data2.portphysic[i] == 1)
                        {
                            possible_vendorid |= data2.idVendor[i];
                        }
                    }

                    if (possible_vendorid == 0x00)
                    {
                        for (int i = 0; i < data2.fastchargeportnum; i++)
                        {
                            if (data2.portphysic[i] == 1)
                            {
                                data2.gpio_mode[i] = 0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data2);

                        Thread.Sleep(500);

                        for (int i = 0; i < data2.fastchargeportnum; i++)
                        {
                            if (data2.portphysic[i] == 1)
                            {
                                data2.gpio_mode[i] = 1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data2);
                    }
                }
            }

            Update_ControlColor(skinColor);
        }

        /// <summary>
        /// Same sequence as Port2Mode0CheckBox_Click, applied to physical port 0 and the Port1
        /// controls, including the sleeps and the optional power cycle.
        /// </summary>
        private void Port1Mode0CheckBox_Click(object sender, RoutedEventArgs e)
        {
            Port1Mode1CheckBox.IsChecked = false;
            Port1Mode0CheckBox.IsChecked = true;

            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            config.GetColor(out skinColor);

            CHARGERINFO data = new CHARGERINFO();
            if (Apcall_Function0_Get_ChargerPort_Info(ref data))
            {
                for (int i = 0; i < data.fastchargeportnum; i++)
                {
                    if (data.portphysic[i] == 0)
                    {
                        data.gpio_mode[i] = 1;
                    }
                }
                Apcall_Function1_Set_ChargerPort_Mode(ref data);

                Thread.Sleep(500);

                CHARGERINFO data2 = new CHARGERINFO();
                if (Apcall_Function0_Get_ChargerPort_Info(ref data2))
                {
                    UInt16 possible_vendorid = 0x00;
                    for (int i = 0; i < data2.fastchargeportnum; i++)
                    {
                        if (data2.portphysic[i] == 0)
                        {
                            possible_vendorid |= data2.idVendor[i];
                        }
                    }

                    if (possible_vendorid == 0x00)
                    {
                        for (int i = 0; i < data2.fastchargeportnum; i++)
                        {
                            if (data2.portphysic[i] == 0)
                            {
                                data2.gpio_mode[i] = 0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data2);

                        Thread.Sleep(500);

                        for (int i = 0; i < data2.fastchargeportnum; i++)
                        {
                            if (data2.portphysic[i] == 0)
                            {
                                data2.gpio_mode[i] = 1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref data2);
                    }
                }
            }


            Update_ControlColor(skinColor);
        }

        /// <summary>
        /// Turns physical port 0 off with a single write and no pause, then refreshes from the
        /// hardware.
        /// </summary>
        private void Port1Mode1CheckBox_Click(object sender, RoutedEventArgs e)
        {
            Port1Mode0CheckBox.IsChecked = false;
            Port1Mode1CheckBox.IsChecked = true;

            GuiSkinInfo config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            config.GetColor(out skinColor);

            CHARGERINFO data = new CHARGERINFO();
            if (Apcall_Function0_Get_ChargerPort_Info(ref data))
            {
                for (int i = 0; i < data.fastchargeportnum; i++)
                {
                    if (data.portphysic[i] == 0)
                    {
                        data.gpio_mode[i] = 0;
                    }
                }
                Apcall_Function1_Set_ChargerPort_Mode(ref data);
            }

            Update_ControlColor(skinColor);
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("dssdc");
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging this image. DragMove needs the left button
            // down, which this handler guarantees.
            DragMove();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            btnExitWindow_Click(sender, e);
        }

        /// <summary>
        /// Mouse down on the close image takes the same shutdown path as the exit button.
        /// </summary>
        private void CloseButton_MouseDown_1(object sender, MouseEventArgs e)
        {
            btnExitWindow_Click(sender, e);
        }

        /// <summary>
        /// The pointer leaving restores the normal close image; MouseEnter shows the hover image.
        /// </summary>
        private void CloseButton_MouseLeave_1(object sender, MouseEventArgs e)
        {
            BitmapImage cpic = new BitmapImage(new Uri("Resources/close_normal.png", UriKind.Relative));
            CloseButton.Source = cpic;
        }

        private void CloseButton_MouseEnter_1(object sender, MouseEventArgs e)
        {
            BitmapImage cpic = new BitmapImage(new Uri("Resources/close_hover.png", UriKind.Relative));
            CloseButton.Source = cpic;
        }

        /// <summary>
        /// Rereads the skin color on every hover. The file chosen is the same one
        /// Update_ControlColor and MouseLeave set, so the visible change is the shrink.
        /// </summary>
        private void RescanImage_MouseEnter(object sender, MouseEventArgs e)
        {
            GuiSkinInfo gui_config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            BitmapImage cpic;
            ScaleTransform scaleTransform;

            gui_config.GetColor(out skinColor);

            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    cpic = new BitmapImage(new Uri("Resources/Rescan O1.png", UriKind.Relative));
                    break;

                case GuiSkinColor.Green:
                    cpic = new BitmapImage(new Uri("Resources/Rescan G1.png", UriKind.Relative));
                    break;

                case GuiSkinColor.Red:
                    cpic = new BitmapImage(new Uri("Resources/Rescan R1.png", UriKind.Relative));
                    break;

                case GuiSkinColor.Blue:
                default:
                    cpic = new BitmapImage(new Uri("Resources/Rescan B1.png", UriKind.Relative));
                    break;
            }

            // Scales to 0.95 around point (50, 50) of the image; a point at (150, 50) moves to 50
            // + 0.95 × 100 = 145.
            scaleTransform = new ScaleTransform(0.95, 0.95, 50, 50);
            
            Rescan_Image.Source = cpic;
            Rescan_Image.RenderTransform = scaleTransform;
        }

        /// <summary>
        /// Restores the same image and removes the scale, undoing MouseEnter.
        /// </summary>
        private void RescanImage_MouseLeave(object sender, MouseEventArgs e)
        {
            GuiSkinInfo gui_config = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue; 
            BitmapImage cpic;

            gui_config.GetColor( out skinColor );

            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    cpic = new BitmapImage(new Uri("Resources/Rescan O1.png", UriKind.Relative));
                    break;

                case GuiSkinColor.Green:
                    cpic = new BitmapImage(new Uri("Resources/Rescan G1.png", UriKind.Relative));
                    break;

                case GuiSkinColor.Red:
                    cpic = new BitmapImage(new Uri("Resources/Rescan R1.png", UriKind.Relative));
                    break;

                case GuiSkinColor.Blue:
                default:
                    cpic = new BitmapImage(new Uri("Resources/Rescan B1.png", UriKind.Relative));
                    break;
            }

            Rescan_Image.Source = cpic;
            Rescan_Image.RenderTransform = null;
        }
        /// <summary>
        /// Marshaled by value with sequential layout, and every array is a fixed four-element
        /// inline block. Field order, element types and sizes must therefore match the native
        /// structure. Each index is one logical port entry; the code reads only the first
        /// fastchargeportnum entries and treats portphysic values 0 and 1 as the two panel ports.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CHARGERINFO
        {
            /// <summary>
            /// Count of valid entries in the arrays below; every loop in the window uses it as its
            /// bound.
            /// </summary>
            internal System.UInt32 fastchargeportnum;

            [MarshalAs(UnmanagedType.ByValArray,SizeConst = 4)]
            public System.UInt16[] portmap;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.Byte[] portset;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.Byte[] portphysic;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.Byte[] portRMH;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.UInt16[] garbage;

            /// <summary>
            /// Vendor ID per entry; 0 is drawn as an empty port.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.UInt16[] idVendor;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.UInt16[] idProduct;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.UInt16[] gpio_number;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.UInt16[] gpio_base;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.UInt16[] gpio_source;

            /// <summary>
            /// 1 draws the entry's port as on (Mode0) and 0 as off (Mode1). The click and rescan
            /// handlers write these values back through the set call.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.Byte[] gpio_mode;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public System.Byte[] hubport;
        };
        
        /// <summary>
        /// Queries the port table into data. Callers treat false as no charger support and read the
        /// fields only after true.
        /// </summary>
        [DllImport("Apcall.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO data);

        /// <summary>
        /// Applies the gpio_mode values in data. Every caller passes a table returned by the query
        /// with only gpio_mode entries changed.
        /// </summary>
        [DllImport("Apcall.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO data);
    }





}
