/*
 * Drives a WPF window that shows two fast-charge USB ports and lets the user switch each port's
 * charge mode through a native driver library. Almost every refresh path (USB attach or removal,
 * resume from sleep, skin change, mode clicks and rescan) reads the current skin color and calls
 * Update_ControlColor. That method queries the driver with Apcall_Function0_Get_ChargerPort_Info
 * and repaints the images, labels and check boxes from the answer. Mode clicks and rescan fetch a
 * CHARGERINFO, change gpio_mode on the entries whose portphysic is 0 (port 1) or 1 (port 2), and
 * write it back with Apcall_Function1_Set_ChargerPort_Mode. Two WMI registry watchers reload the
 * language XML and the skin when they change, marshalling the work onto the UI thread.
 */
using System;
using System.IO;
using System.Management;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

using Microsoft.Win32;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;



namespace OnOffCharge2
{
    /// <summary>
    /// このクラスは、CHARGERINFO構造体のインスタンス化を行っている。
    /// また、Apcall.dllの公開関数である
    /// Apcall_Function0_Get_ChargerPort_InfoとApcall_Function1_Set_ChargerPort_Modeの
    /// プロトタイプ宣言を行っている。
    /// </summary>
    /// <returns></returns>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Used as the caption of the error box shown when the language watcher cannot be started.
        /// </summary>
        private const string STR_MESSAGEBOX_TITLE = "ON/OFF Charge 2";
        private const string STR_DEFAULT_LANGUAGE = "ENG";
        /// <summary>
        /// ChangeSkin maps each GuiSkinColor to one of these names and loads the file from the
        /// Themes folder of this assembly.
        /// </summary>
        private const string STR_FILE_NAME_BLUE_SKIN = "BlueSkin.xaml";
        private const string STR_FILE_NAME_ORANGE_SKIN = "OrangeSkin.xaml";
        private const string STR_FILE_NAME_GREEN_SKIN = "GreenSkin.xaml";
        /// <summary>
        /// Each watcher is created at most once by its Init method and is stopped in
        /// Dispatcher_ShutdownStarted.
        /// </summary>
        private ManagementEventWatcher m_cultureWatcher;
        private ManagementEventWatcher m_skinWatcher;
        /// <summary>
        /// Last skin color that was applied. HandleSkinChangeEvent compares a newly read color
        /// against it to skip repainting when nothing changed.
        /// </summary>
        private GuiSkinColor m_skinColor;
        /// <summary>
        /// Matches the signatures of ChangeSkin and ChangeWindowIcon, so the WMI thread can pass
        /// either one to Dispatcher.Invoke together with the new color.
        /// </summary>
        delegate void OnChangeSkinColor(GuiSkinColor newSkinColor);

        /// <summary>
        /// MessageProc compares these against msg and wParam. Only the suspend and
        /// resume-from-suspend codes lead to a routed event being raised.
        /// </summary>
        const int WM_POWERBROADCAST = 0x218;         // BROADCAST
        const int PBT_APMPOWERSTATUSCHANGE = 0xa;    // 電源（ACやバッテリー）の状態が変更された
        const int PBT_APMSUSPEND = 0x4;              // 電源サスペンド: スリープの直前
        const int PBT_APMRESUMESUSPEND = 0x7;        // 電源レジューム: スリープ復帰
        const int PBT_POWERSETTINGCHANGE = 0x8013;   // 電源プランの変更
        const int PBT_APMRESUMEAUTOMATIC = 0x12;     // 復帰

        /// <summary>
        /// Stays null until MainWindow_Loaded runs. MainWindow_Closed uses that null to tell that
        /// no registrations were made.
        /// </summary>
        private UsbClassLib.UsbDetect m_usbDetector;

        /// <summary>
        /// Sequential layout with fixed four-element arrays lets the marshaller pass the whole
        /// struct by reference to the native functions. Index i describes one fast-charge entry and
        /// is only meaningful for i &lt; fastchargeportnum. portphysic[i] says which GUI port (0 or
        /// 1) the entry belongs to. A gpio_mode of 1 is shown as Mode0 checked and 0 as Mode1
        /// checked. A freshly constructed value has null arrays, and the code reads them only after
        /// a Get call has returned true.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CHARGERINFO
        {
            internal UInt32 fastchargeportnum;      // Port number (max=4)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] portmap;                // Port map ( PortX -> HUB_X) If no relevant device, set to “0xFFFF”
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] portset;                  // Port set ( 0x1=1HUB1Port, 0x2=1HUB2Port, 0x3=2HUB1Port aso) Per one HUB a bit. 5bit is unusing
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] portphysic;               // Port physical ( HUB1/2/3/4)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] portRMH;                  // Port RMH (remote HUB =0x01) 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] garbage;                // Garbage port number (If no relevant device, set to “0xFFFF”)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] idVendor;               // idVendor (direct acquisition)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] idProduct;              // idProduct (direct acquisition)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] gpio_number;            // GPIO numbers used
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] gpio_base;              // Base GPIO (like 0- , 32-, 64-)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] gpio_source;            // GPIO source ( 1: HUB 2: expander etc)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] gpio_mode;                // GPIO mode
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] hubport;                  // HUB port
        };

        /// <summary>
        /// Returns false when the driver cannot supply the port table. Update_ControlColor then
        /// shows the not-ready status and falls back to mode 1 for both ports.
        /// </summary>
        [DllImport("Apcall.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO data);

        /// <summary>
        /// Callers first fill the struct with the Get call, then change only gpio_mode entries
        /// before passing it here.
        /// </summary>
        [DllImport("Apcall.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO data);



        /// <summary>
        /// システムのスリープ状態が変更された時に呼び出されるイベント。
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    // スリープに入る

                    break;
                case PowerModes.Resume:
                    // スリープから復帰した

                    break;
            }
        }


        /// <summary>
        /// システムのスリープ一覧
        /// 
        /// </summary>
        public static readonly RoutedEvent SystemSuspendingEvent = EventManager.RegisterRoutedEvent("SystemSuspendingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));
        /// <summary>
        /// Both events are raised on this window itself by MessageProc. Handlers attached through
        /// the SystemSuspending and SystemResuming wrappers below therefore receive them without
        /// any other element in the tree.
        /// </summary>
        private static readonly RoutedEvent SystemResumingEvent = EventManager.RegisterRoutedEvent("SystemResumingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));

        private void MainWindow_SystemSuspending(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// After wake-up the port table may have changed, so the window re-reads the skin color and
        /// lets Update_ControlColor query the driver again.
        /// </summary>
        private void MainWindow_SystemResuming(object sender, RoutedEventArgs e)
        {
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);
            Update_ControlColor(skinColor);
        }

        // OnSystemSuspending イベントのイベントハンドラ用ルーティングイベント
        public event RoutedEventHandler SystemSuspending
        {
            add { this.AddHandler(SystemSuspendingEvent, value); }
            remove { this.RemoveHandler(SystemSuspendingEvent, value); }
        }

        // このイベントを発生させます
        private void RaiseSystemSuspendingEvent()
        {
            // Builds the routed args with this window as the source, so the bubbling event starts
            // here.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MainWindow.SystemSuspendingEvent, this);
            this.RaiseEvent(newEventArgs);
        }

        // OnSystemResuming イベントのイベントハンドラ用ルーティングイベント
        public event RoutedEventHandler SystemResuming
        {
            add { this.AddHandler(SystemResumingEvent, value); }
            remove { this.RemoveHandler(SystemResumingEvent, value); }
        }

        // このイベントを発生させます
        private void RaiseSystemResumingEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MainWindow.SystemResumingEvent, this);
            this.RaiseEvent(newEventArgs);
        }


        /// <summary>
        /// サスペンド状態を捕まえる
        /// </summary>
        IntPtr MessageProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // For WM_POWERBROADCAST, wParam carries the power event code, so it is compared
            // against the PBT constants.
            if (msg == WM_POWERBROADCAST)
            {
                if (wParam.ToInt32() == PBT_APMSUSPEND)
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
                        break;  // 電源（ACやバッテリー）の状態が変更された
                    case PBT_APMSUSPEND:
                        break;  // 電源サスペンド: スリープの直前
                    case PBT_APMRESUMESUSPEND:
                        break;  // 電源レジューム: スリープ復帰
                    case PBT_POWERSETTINGCHANGE:
                        break;  // 電源プランの変更
                    case PBT_APMRESUMEAUTOMATIC:
                        break;  // 復帰
                    default:
                        break;
                }
            }

            // handled is never set, so WPF and the default window procedure still process every
            // message that passes through here.
            return IntPtr.Zero;
        }





        /// <summary>
        /// GUIクラス
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent has to come first: LoadLanguageResource looks up the "Language"
            // resource and ChangeSkin works on _grdUsbDeviceForm, both of which come from the
            // XAML.
            InitializeComponent();
            // Makes the folder holding the executable the working directory, so relative paths
            // resolved against the working directory point beside the program no matter where it
            // was started from.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            this.Loaded += MainWindow_Loaded;
            Closed += new EventHandler(MainWindow_Closed);
            // The order below loads the language first, then starts its watcher, then applies the
            // saved skin (which also queries the driver through Update_ControlColor) and finally
            // starts the skin watcher.
            LoadLanguageResource();
            InitCultureNotification();
            InitSkinResource();
            InitSkinNotification();
           
        }

        /// <summary>
        /// 保持しているスキン情報
        /// </summary>
        public GuiSkinColor SkinColor
        {
            get
            {
                // The value is set only after a skin has been fully applied, by InitSkinResource
                // or HandleSkinChangeEvent.
                return m_skinColor;
            }
            set
            {
                m_skinColor = value;
            }
        }


        /// <summary>
        /// USBの状態変更のコールバックを登録
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only once the window has been shown, which is why the
            // detector and the message hook are set up in Loaded rather than in the constructor.
            IntPtr hWnd = new WindowInteropHelper(this).Handle;

            // Loaded can fire more than once. The null check keeps the detector from being created
            // and subscribed twice.
            if (null == m_usbDetector)
            {
                m_usbDetector = new UsbClassLib.UsbDetect(hWnd);
                m_usbDetector.Register();
                m_usbDetector.DeviceAttached += USB_DeviceAttached;
                m_usbDetector.DeviceRemoved += USB_DeviceRemoved;
            }

            //	システムのスリープ状態が変更された時のイベントを登録
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            //WPFでWndProcを使う
            HwndSource source = HwndSource.FromHwnd(hWnd);

            // MessageProc now sees every message of this window, which is how power broadcast
            // messages are turned into the routed events.
            source.AddHook(new HwndSourceHook(this.MessageProc));

            this.SystemSuspending += MainWindow_SystemSuspending;
            this.SystemResuming += MainWindow_SystemResuming;
        }


        /// <summary>
        /// ウィンドウが破棄された時に呼び出されるイベントハンドラ
        /// USB接続の状態変更のコールバックを終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // The detector and the PowerModeChanged subscription are both made in
            // MainWindow_Loaded. A null detector therefore means neither was made and there is
            // nothing to undo.
            if (null == m_usbDetector)
            {
                return; //何もしない
            }
            m_usbDetector.UnRegister();
            Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
        }

        /// <summary>
        /// Refreshボタンのされた時に実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRescanUsbDevice_Click(object sender, RoutedEventArgs e)
        {
            // Only shows a notice. The real rescan sequence is in RescanImage_MouseDown_1.
            MessageBox.Show("Scan USB devices.");
        }


        /// <summary>
        /// 閉じるボタンボタンが押された時
        /// アプリケーションを終了する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExitWindow_Click(object sender, RoutedEventArgs e)
        {
            // Shutting down closes this window, which runs MainWindow_Closed, and starts
            // dispatcher shutdown, which stops the WMI watchers.
            Application.Current.Shutdown();

        }

        /// <summary>
        /// Deviceが更新された時のコールバック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void USB_DeviceAttached(object sender, EventArgs e)
        {
            // An attach or removal can change the vendor IDs the driver reports, so the whole
            // display is rebuilt from a fresh driver query.
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);
            Update_ControlColor(skinColor);
        }

        private void USB_DeviceRemoved(object sender, EventArgs e)
        {
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);
            Update_ControlColor(skinColor);
        }
        /// <summary>
        /// スキン情報を取得して画面に適用する。
        /// </summary>
        private void InitSkinResource()
        {
            // Blue is the starting value, but GetColor overwrites it through its out parameter.
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            try
            {
                skininfo.GetColor(out skinColor);
                ChangeSkin(skinColor);
                ChangeWindowIcon(skinColor);
                // Stored only after both ChangeSkin and ChangeWindowIcon succeed. If any step
                // throws, the exception is swallowed and m_skinColor keeps its default.
                this.SkinColor = skinColor;
            }
            catch (Exception excep)
            {
                return;
            }
        }




        /// <summary>
        /// ベンダーIDからベンダー名を取得する。
        /// </summary>
        private string Get_VendorName( ushort vendorid, ushort productid)
        {
            string vendorname;

            // Returns the display label for a vendor ID. A vendor of 0 gives "No Device" and any
            // ID not listed gives "Non-Mobile Device". Every ID that gets a mobile label here
            // returns true in Check_Mobile, so the two switches must be edited together.
            switch ( vendorid )
            {
                case 32903:
                    vendorname = "Intel Mobile";
                    break;
                case 2334:
                    vendorname = "Garmin-Asus Mobile";
                    break;
                case 8888:
                    vendorname = "Motorola Mobile";
                    break;
                case 2389:
                    vendorname = "Nvidia Mobile";
                    break;
                case 1057:
                    vendorname = "Nokia Mobile";
                    break;
                case 1161:
                    vendorname = "Foxconn Mobile";
                    break;
                case 2821:
                    vendorname = "ASUS Mobile";
                    break;
                case 4046:
                    vendorname = "Sony Ericsson Mobile";
                    break;
                case 1282:
                    vendorname = "Acer Mobile";
                    break;
                case 4100:
                    vendorname = "LG Mobile";
                    break;
                case 1452:
                    vendorname = "APPLE Mobile";
                    break;
                case 6353:
                    vendorname = "GOOGLE Mobile";
                    break;
                case 2996:
                    vendorname = "HTC Mobile";
                    break;
                case 1044:
                    vendorname = "GIGABYTE Mobile";
                    break;
                case 1256:
                    vendorname = "Samsung Mobile";
                    break;
                case 4817:
                    vendorname = "HUAWEI Mobile";
                    break;
                case 1478:
                    vendorname = "QUALCOMM Mobile";
                    break;
                case 1105:
                    vendorname = "TI Mobile";
                    break;
                case 6610:
                    vendorname = "ZTE Mobile";
                    break;
                case 3868:
                    vendorname = "FUNAI Mobile";
                    break;
                case 0:
                    vendorname = "No Device";
                    break;
                case 1118:

                    // One vendor ID is split further by product ID. For example, (1118, 0x1D) and
                    // (1118, 0xD1) give "Non-Mobile Device", while (1118, 0x2A) gives the mobile
                    // label.
                    switch ( productid )
                    {
                        case 0x1D:
                        case 0xD1:  
                            vendorname = "Non-Mobile Device";
                            break;
                        default:
                            vendorname = "Microsoft Mobile";
                            break;
                    }

                    break;
                default:
                    vendorname = "Non-Mobile Device";
                    break;
            }

            return vendorname;
        }

        /// <summary>
        /// モバイル機器かどうかを判定する。
        /// </summary>
        private Boolean Check_Mobile(ushort vendorid, ushort productid)
        {
            // The result decides in Update_ControlColor whether a port's mode check boxes stay
            // enabled. Vendor 0 returns true, so an empty port keeps its check boxes usable.
            switch (vendorid)
            {
                case 32903:     //Intel Mobile	
                case 2334:      //Garmin-Asus Mobile
                case 8888:      //Motorola Mobile
                case 2389:      //Nvidia Mobile
                case 1057:      //Nokia Mobile
                case 1161:      //Foxconn Mobile
                case 2821:      //ASUS Mobile
                case 4046:      //Sony Ericsson Mobile
                case 1282:      //Acer Mobile
                case 4100:      //LG Mobile
                case 1452:      //APPLE Mobile
                case 6353:      //GOOGLE Mobile
                case 2996:      //HTC Mobile
                case 1044:      //GIGABYTE Mobile
                case 1256:      //Samsung Mobile
                case 4817:      //HUAWEI Mobile
                case 1478:      //QUALCOMM Mobile
                case 1105:      //TI Mobile
                case 6610:      //ZTE Mobile
                case 3868:      //FUNAI Mobile
                case 0:         //No Device
                    return true;  //Mobile device
                case 1118:      //Microsoft Mobile

                    switch (productid)
                    {
                        case 0x1D:
                        case 0xD1:  
                            return false;
                        default:
                            return true;
                    }

                default:
                    return false;
            }
        }


        /// <summary>
        /// ポートのコントロールカラーを変更する。
        /// </summary>
        private void Update_ControlColor(GuiSkinColor skinColor)
        {
            // Rebuilds the whole port display from one driver query. This is the method that every
            // refresh path ends in.
            CHARGERINFO CHARGERINFO = new CHARGERINFO();
            // Both ports default to mode 1, shown as Mode0 checked. This default stays in effect
            // when the driver query fails.
            byte[] GPIO_Mode = new byte[2] { 0x1, 0x1 }; // GPIO Mode
            ushort[] Vendor = new ushort[2] { 0x0, 0x0 };  // Vendor ID
            ushort[] Product = new ushort[2] { 0x0, 0x0 };  // Product ID


            uint k;
            uint l;

            uint i, j;


            // On failure no arrays are read. Both vendors stay 0, so both ports are drawn as
            // empty, in mode 0, with "No Device" labels.
            if (Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO) == false)
            {
                this.StatusLabel.Content = "UsbCharger Driver Not Ready!!!!";
                GPIO_Mode[0] = 0x1;
                GPIO_Mode[1] = 0x1;
            }
            else
            {
                this.StatusLabel.Content = "";

                // For each GUI port k, the first entry whose portphysic equals k supplies that
                // port's mode, and the break ignores later entries of the same port.
                for (k = 0; k < 2; k++)
                {
                    for (i = 0; i < CHARGERINFO.fastchargeportnum; i++)
                    {
                        if (CHARGERINFO.portphysic[i] == k)
                        {
                            GPIO_Mode[k] = CHARGERINFO.gpio_mode[i];
                            break;
                        }
                    }
                }

                // Vendor and product IDs of all entries belonging to a port are OR-combined, so
                // one attached device makes the port nonzero. For example, with fastchargeportnum
                // 3, portphysic {0,1,0} and idVendor {0,1256,0}, Vendor[0] becomes 0 and Vendor[1]
                // becomes 1256.
                for (l = 0; l < 2; l++)
                {
                    Vendor[l] = 0x0;
                    Product[l] = 0x0;
                    for (j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                    {
                        if (CHARGERINFO.portphysic[j] == l)
                        {
                            Vendor[l] = (ushort)(Vendor[l] | CHARGERINFO.idVendor[j]);
                            Product[l] = (ushort)(Product[l] | CHARGERINFO.idProduct[j]);
                        }
                    }
                }
            }

            // 初期のチェックボックス色
            SolidColorBrush RedBrush = new SolidColorBrush();
            RedBrush.Color = Color.FromArgb(255, 255, 100, 100);

            Port1Mode0CheckBox.Foreground = RedBrush;
            // The two check boxes of a port always end up opposite: mode 1 checks Mode0 and
            // unchecks Mode1, and any other mode value does the reverse.
            Port1Mode0CheckBox.IsChecked = (GPIO_Mode[0] == 1) ? true : false;
            Port1Mode1CheckBox.IsChecked = (Port1Mode0CheckBox.IsChecked == true) ? false : true;

            Port2Mode0CheckBox.IsChecked = (GPIO_Mode[1] == 1) ? true : false;
            Port2Mode1CheckBox.IsChecked = (Port2Mode0CheckBox.IsChecked == true) ? false : true;

            // ブラシの作成
            SolidColorBrush FontBrush = new SolidColorBrush();
            SolidColorBrush UnSpotlightBrush = new SolidColorBrush();
            BitmapImage emptyPortImage = new BitmapImage(new Uri("Resources/04-All.bmp", UriKind.Relative));
            BitmapImage frameImage, deviceOnImage, noDeviceOnImage, portOffImage, rescanImage, attachedPortImage;
            ImageBrush MainDeskTop = new ImageBrush();

            // 非アクティブ時のチェックボックス色
            UnSpotlightBrush.Color = Color.FromArgb(255, 100, 100, 100);


            // Orange and Green have their own assets. Blue and any other value fall to the default
            // branch.
            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    FontBrush.Color = Color.FromArgb(255, 254, 101, 0);
                    frameImage = new BitmapImage(new Uri("Resources/02-Orange.bmp", UriKind.Relative));
                    rescanImage = new BitmapImage(new Uri("Resources/08-Orange.bmp", UriKind.Relative));
                    noDeviceOnImage = new BitmapImage(new Uri("Resources/07-Orange.bmp", UriKind.Relative));
                    portOffImage = new BitmapImage(new Uri("Resources/06-Orange.bmp", UriKind.Relative));
                    deviceOnImage = new BitmapImage(new Uri("Resources/05-Orange.bmp", UriKind.Relative));
                    attachedPortImage = new BitmapImage(new Uri("Resources/03-Orange.bmp", UriKind.Relative));
                    MainDeskTop.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/OnOffCharge2;component/Resources/12 ON-OFF Charge 2 O-01.png", UriKind.RelativeOrAbsolute));
                    break;
                case GuiSkinColor.Green:
                    FontBrush.Color = Color.FromArgb(255, 126, 224, 0);
                    frameImage = new BitmapImage(new Uri("Resources/02-Green.bmp", UriKind.Relative));
                    rescanImage = new BitmapImage(new Uri("Resources/08-Green.bmp", UriKind.Relative));
                    noDeviceOnImage = new BitmapImage(new Uri("Resources/07-Green.bmp", UriKind.Relative));
                    portOffImage = new BitmapImage(new Uri("Resources/06-Green.bmp", UriKind.Relative));
                    deviceOnImage = new BitmapImage(new Uri("Resources/05-Green.bmp", UriKind.Relative));
                    attachedPortImage = new BitmapImage(new Uri("Resources/03-Green.bmp", UriKind.Relative));
                    MainDeskTop.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/OnOffCharge2;component/Resources/12 ON-OFF Charge 2 G-01.png", UriKind.RelativeOrAbsolute));
                    break;
                default:
                    FontBrush.Color = Color.FromArgb(255, 0, 165, 255);
                    frameImage = new BitmapImage(new Uri("Resources/02-Blue.bmp", UriKind.Relative));
                    rescanImage = new BitmapImage(new Uri("Resources/08-Blue.bmp", UriKind.Relative));
                    noDeviceOnImage = new BitmapImage(new Uri("Resources/07-Blue.bmp", UriKind.Relative));
                    portOffImage = new BitmapImage(new Uri("Resources/06-Blue.bmp", UriKind.Relative));
                    deviceOnImage = new BitmapImage(new Uri("Resources/05-Blue.bmp", UriKind.Relative));
                    attachedPortImage = new BitmapImage(new Uri("Resources/03-Blue.bmp", UriKind.Relative));
                    MainDeskTop.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/OnOffCharge2;component/Resources/12 ON-OFF Charge 2 B-01.png", UriKind.RelativeOrAbsolute));
                    break;
            }

            this.Background = MainDeskTop;
            this.Port1Label.Foreground = FontBrush;
            this.Port2Label.Foreground = FontBrush;

            // The checked box of each pair is drawn in the skin color and the unchecked one in
            // gray.
            if (true == Port1Mode0CheckBox.IsChecked)
            {
                Port1Mode0CheckBox.Foreground = FontBrush;
                Port1Mode1CheckBox.Foreground = UnSpotlightBrush;
            }
            else
            {
                Port1Mode0CheckBox.Foreground = UnSpotlightBrush;
                Port1Mode1CheckBox.Foreground = FontBrush;
            }

            if (true == Port2Mode0CheckBox.IsChecked)
            {
                Port2Mode0CheckBox.Foreground = FontBrush;
                Port2Mode1CheckBox.Foreground = UnSpotlightBrush;
            }
            else
            {
                Port2Mode0CheckBox.Foreground = UnSpotlightBrush;
                Port2Mode1CheckBox.Foreground = FontBrush;
            }

            // 色の設定
            PortStatusFrame.Source = frameImage;
            PortStatusFrame.Stretch = System.Windows.Media.Stretch.Fill;

            // my Devices Label
            if (Vendor[0] != 0x0)
            {
                Port1StatusImage.Source = (true == Port1Mode0CheckBox.IsChecked) ? deviceOnImage : portOffImage;
                Port1Label.Content = (true == Port1Mode0CheckBox.IsChecked) ? Get_VendorName(Vendor[0], Product[0]) : "";
            }
            else
            {
                // With no device, Get_VendorName(0, …) yields "No Device" in mode 0, and the label
                // is grayed in both modes.
                Port1StatusImage.Source = (true == Port1Mode0CheckBox.IsChecked) ? noDeviceOnImage : portOffImage;
                Port1Label.Content = (true == Port1Mode0CheckBox.IsChecked) ? Get_VendorName(Vendor[0], Product[0]) : "";
                Port1Label.Foreground = UnSpotlightBrush;
            }

            if (Vendor[1] != 0x0)
            {
                Port2StatusImage.Source = (true == Port2Mode0CheckBox.IsChecked) ? deviceOnImage : portOffImage;
                Port2Label.Content = (true == Port2Mode0CheckBox.IsChecked) ? Get_VendorName(Vendor[1], Product[1]) : "";
            }
            else
            {
                Port2StatusImage.Source = (true == Port2Mode0CheckBox.IsChecked) ? noDeviceOnImage : portOffImage;
                Port2Label.Content = (true == Port2Mode0CheckBox.IsChecked) ? Get_VendorName(Vendor[1], Product[1]) : "";
                Port2Label.Foreground = UnSpotlightBrush;
            }

            // The port image depends only on whether a nonzero vendor was found, not on the mode.
            Port1Fact.Source = (Vendor[0] != 0x0) ? attachedPortImage : emptyPortImage;
            Port2Fact.Source = (Vendor[1] != 0x0) ? attachedPortImage : emptyPortImage;

            Rescan_Image.Source = rescanImage;

            // This runs last on purpose: for a non-mobile device it disables both check boxes and
            // overrides the foreground colors set above with gray.
            if (true == Check_Mobile(Vendor[0], Product[0]))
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

            if (true == Check_Mobile(Vendor[1], Product[1]))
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
        /// 指定された色に合わせ、画面のGUIを変更する。
        /// </summary>
        /// <param name="guicolor">GUIの色</param>
        private void ChangeSkin(GuiSkinColor skinColor)
        {
            String skinFileName = string.Empty;
            // Any color without its own theme file falls back to the blue theme.
            switch (skinColor)
            {
                case GuiSkinColor.Blue:
                    skinFileName = STR_FILE_NAME_BLUE_SKIN;
                    break;
                case GuiSkinColor.Orange:
                    skinFileName = STR_FILE_NAME_ORANGE_SKIN;
                    break;
                case GuiSkinColor.Green:
                    skinFileName = STR_FILE_NAME_GREEN_SKIN;
                    break;
                default:
                    skinFileName = STR_FILE_NAME_BLUE_SKIN;
                    break;
            }
            try
            {
                // Clearing both the local resources and the merged dictionaries first means only
                // one theme dictionary is merged at a time.
                _grdUsbDeviceForm.Resources.Clear();
                _grdUsbDeviceForm.Resources.MergedDictionaries.Clear();
                ResourceDictionary dictionary = Application.LoadComponent(new Uri("/OnOffCharge2;component/Themes/" + skinFileName, UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                _grdUsbDeviceForm.Resources.MergedDictionaries.Add(dictionary);
            }
            catch (Exception e)
            {
                // If the theme cannot be loaded, the method returns before Update_ControlColor, so
                // the port display is not repainted either.
                return;
            }
            // Repaints the images and brushes to match the new theme, and this also re-reads the
            // port state from the driver.
            Update_ControlColor(skinColor);
        }

        private void ChangeWindowIcon(GuiSkinColor skinColor)
        {
            Uri uri;
            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    uri = new Uri(@"pack://application:,,,/OnOffCharge2;component/Resources/WindowIcon_Orange.ico", UriKind.RelativeOrAbsolute);
                    break;
                case GuiSkinColor.Green:
                    uri = new Uri(@"pack://application:,,,/OnOffCharge2;component/Resources/WindowIcon_Green.ico", UriKind.RelativeOrAbsolute);
                    break;
                default:
                    uri = new Uri(@"pack://application:,,,/OnOffCharge2;component/Resources/WindowIcon_Blue.ico", UriKind.RelativeOrAbsolute);
                    break;
            }
            try
            {
                // If the icon cannot be created, the exception is swallowed and the window keeps
                // its previous icon.
                Icon = BitmapFrame.Create(uri);
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// スキン通知の初期化。
        /// </summary>
        private void InitSkinNotification()
        {
            // Only one skin watcher is ever created, even if this method runs again.
            if (null != m_skinWatcher)
            {
                return;
            }
            string skinKeyLocation = string.Empty;
            try
            {
                GuiSkinInfo guiSkinInfo = new GuiSkinInfo();
                // GuiSkinInfo supplies the WQL text that watches the registry location holding the
                // skin setting.
                guiSkinInfo.GetWqlSyntaxForRegisterKeyPath(out skinKeyLocation);

                WqlEventQuery query = new WqlEventQuery(skinKeyLocation);
                m_skinWatcher = new ManagementEventWatcher(query);

                Console.WriteLine("Waiting for an event...");

                // EventArrived is raised on a WMI worker thread, not on the UI thread, so
                // HandleSkinChangeEvent must marshal its UI work.
                m_skinWatcher.EventArrived += new EventArrivedEventHandler(HandleSkinChangeEvent);

                this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);

                // Events are delivered only after Start. A ManagementException from any step is
                // reported in a message box and leaves the watcher not running.
                m_skinWatcher.Start();
            }
            catch (ManagementException err)
            {
                MessageBox.Show("An error occurred while trying to receive an event: " + err.Message);
            }
        }

        /// <summary>
        /// スキンが変更された時に呼ばれるイベントハンドラ。
        /// </summary>
        /// <param name="sender">送信元を表すインスタンス</param>
        /// <param name="e">値の変更通知の内容</param>
        private void HandleSkinChangeEvent(object sender, EventArrivedEventArgs e)
        {
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            try
            {
                skininfo.GetColor(out skinColor);

                // Nothing is repainted when the stored color already matches the one just read.
                if (this.SkinColor == skinColor)
                {
                    return;
                }
                // Dispatcher.Invoke waits for the UI thread to finish, so the icon is changed
                // before the skin and both are done before SkinColor is updated.
                this.Dispatcher.Invoke(new OnChangeSkinColor(ChangeWindowIcon), skinColor);
                this.Dispatcher.Invoke(new OnChangeSkinColor(ChangeSkin), skinColor);
                
                // If either invoked call throws, this line is skipped. The stored color then stays
                // old, and the next event tries the change again.
                this.SkinColor = skinColor;
            }
            catch (Exception exception)
            {
                return;
            }
        }

        /// <summary>
        /// 言語通知の初期化。
        /// </summary>
        private void InitCultureNotification()
        {
            // Only one culture watcher is ever created, even if this method runs again.
            if (null != m_cultureWatcher)
            {
                return;
            }
            string currentLanguageKeyLocation = string.Empty;
            try
            {
                MultiLanguagePath mlp = new MultiLanguagePath();
                // MultiLanguagePath supplies the WQL text for the registry location holding the
                // current language.
                mlp.GetWqlSyntaxForRegisterKeyPath(out currentLanguageKeyLocation);

                WqlEventQuery query = new WqlEventQuery(currentLanguageKeyLocation);
                m_cultureWatcher = new ManagementEventWatcher(query);

                Console.WriteLine("Waiting for an event...");

                m_cultureWatcher.EventArrived += new EventArrivedEventHandler(HandleCultureChangeEvent);

                m_cultureWatcher.Start();

                this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);
            }
            catch (ManagementException err)
            {
                MessageBox.Show("An error occurred while trying to receive an event: " + err.Message, STR_MESSAGEBOX_TITLE);
            }
        }

        /// <summary>
        /// 言語からの通知のイベントハンドラ。
        /// </summary>
        /// <param name="sender">送信元を表すインスタンス</param>
        /// <param name="e">値の変更通知の内容</param>
        private void HandleCultureChangeEvent(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // Runs on the WMI worker thread, so FindResource and the XmlDataProvider source
                // change go through Dispatcher.Invoke; any exception is swallowed.
                this.Dispatcher.Invoke(new Action(LoadLanguageResource));
            }
            catch (Exception exception)
            {
                return;
            }
        }

        /// <summary>
        /// ウィンドウのDispatcher.ShutdownStartedイベントハンドラ。
        /// システムからのイベント通知の登録を削除を行います。
        /// </summary>
        /// <param name="sender">送信元を表すインスタンス</param>
        /// <param name="e">値の変更通知の内容</param>
        void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            // Stops WMI delivery so no handler tries to dispatch onto a dispatcher that is
            // shutting down.
            m_cultureWatcher.Stop();
            m_skinWatcher.Stop();
        }

        private void LoadLanguageResource()
        {
            string language = string.Empty;
            string uriPath = string.Empty;
            MultiLanguagePath mlp = new MultiLanguagePath();
            try
            {
                // The language code read here selects which XML file GetUriPath returns as an
                // absolute URI.
                mlp.GetLanguage(out language);

                mlp.GetUriPath(language, out uriPath);

                XmlDataProvider xmlData = (XmlDataProvider)this.FindResource("Language");
                xmlData.IsInitialLoadEnabled = true;
                // Setting Source makes the XmlDataProvider load the new file, and every binding
                // that uses the Language resource picks up the new text. If any step throws, the
                // exception is swallowed and the previous language stays on screen.
                xmlData.Source = new Uri(uriPath, UriKind.Absolute);
                //「 DataContext="{Binding Source={StaticResource Language}}"」箇所に反映する。
            }
            catch (Exception e)
            {
                return;
            }
        }

        private void RetrieveMessageBoxStringFromResource(String nodeName, out String displayText)
        {
            displayText = string.Empty;

            // An empty node name is rejected with ArgumentException before any lookup.
            if (nodeName.Length == 0)
            {
                throw new System.ArgumentException();
            }

            XmlDataProvider xmlData = (XmlDataProvider)this.FindResource("Language");
            // When the language XML has not been loaded, the node name itself is returned as the
            // text. For example, "Error" yields "Error".
            if (xmlData.Document == null)
            {
                displayText = nodeName;
                return;
            }

            XmlDocument doc = xmlData.Document;
            // Looks up the text under OnOffCharge/MessageBox/<nodeName>. Empty text also falls
            // back to the node name.
            displayText = doc.SelectSingleNode("OnOffCharge/MessageBox/" + nodeName).InnerText;
            if (displayText.Length == 0)
            {
                displayText = nodeName;
            }
        }

        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Checked Port 1.");
            CHARGERINFO CHARGERINFO = new CHARGERINFO();

            // Only queries the driver. Its result is used just to show the not-ready status, and
            // no mode is written.
            if (Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO) == false)
            {
                MessageBox.Show("Checked Port 1.False");
                this.StatusLabel.Content = "UsbCharger Not Ready!!!!";
            }
        }
        private async void RescanImage_MouseDown_1(object sender, MouseButtonEventArgs e)
        {

            // Disabling the image while the sequence runs keeps a second click from starting an
            // overlapping rescan.
            Rescan_Image.IsEnabled = false;

            

                CHARGERINFO CHARGERINFO = new CHARGERINFO();
            if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
            {
                // First puts every entry into mode 1 so that all ports are switched on before
                // looking for devices.
                for (int i = 0; i < CHARGERINFO.fastchargeportnum; i++)
                {
                    CHARGERINFO.gpio_mode[i] = 0x1;
                }

                Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                // The 500 ms pause gives the driver and the device time to settle before the state
                // is read back.
                await Task.Delay(500);

                // Reads the table again after the pause so that vendor IDs show what enumerated
                // after the ports were switched on.
                if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
                {
                    ushort Vendor1 = 0x0;

                    for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                    {
                        if (CHARGERINFO.portphysic[j] == 0)
                        {
                            Vendor1 = (ushort)(Vendor1 | CHARGERINFO.idVendor[j]);
                        }
                    }

                    // Nothing found on port 1 (portphysic 0): its entries are switched to mode 0,
                    // then back to mode 1 after a pause, so a connected device gets another chance
                    // to enumerate.
                    if (Vendor1 == 0x0)
                    {
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                        await Task.Delay(500);
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                    }
                }


                // The table is read again before checking port 2, so the writes made for port 1
                // are already in the struct.
                if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
                {
                    ushort Vendor2 = 0x0;

                    for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                    {
                        if (CHARGERINFO.portphysic[j] == 0x1)
                        {
                            Vendor2 = (ushort)(Vendor2 | CHARGERINFO.idVendor[j]);
                        }
                    }

                    // Same off-and-on cycle as above, applied to the entries of port 2 (portphysic
                    // 1).
                    if (Vendor2 == 0x0)
                    {
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0x1)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                        await Task.Delay(500);
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0x1)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                    }
                }
            }

            // This also runs when the first driver query fails, and Update_ControlColor then shows
            // the not-ready status.
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            // The pauses above are awaited, so the window keeps repainting during them.
            skininfo.GetColor(out skinColor);
            Update_ControlColor(skinColor);

            Rescan_Image.IsEnabled = true;
        }
        private void Port2Mode1CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Both check boxes are set explicitly, making the pair act like radio buttons whatever
            // toggle the click itself applied.
            Port2Mode0CheckBox.IsChecked = false;
            Port2Mode1CheckBox.IsChecked = true;

            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);

            CHARGERINFO CHARGERINFO = new CHARGERINFO();
            // Writes mode 0 to every entry of port 2 (portphysic 1). The repaint below reads the
            // driver again, so if the query fails the display falls back to Mode0 checked despite
            // this click.
            if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
            {
                for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                {
                    if (CHARGERINFO.portphysic[j] == 0x1)
                    {
                        CHARGERINFO.gpio_mode[j] = 0x0;
                    }
                }
                Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
            }

            Update_ControlColor(skinColor);
        }

        private void Port2Mode0CheckBox_Click(object sender, RoutedEventArgs e)
        {
            Port2Mode1CheckBox.IsChecked = false;
            Port2Mode0CheckBox.IsChecked = true;

            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);

            CHARGERINFO CHARGERINFO = new CHARGERINFO();
            // Writes mode 1 to port 2's entries and, if no vendor shows up after the pause, cycles
            // them through mode 0 and back, like the rescan does. Unlike the rescan, Thread.Sleep
            // holds the UI thread, so the window does not repaint until the handler returns.
            if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
            {
                for (int i = 0; i < CHARGERINFO.fastchargeportnum; i++)
                {
                    if (CHARGERINFO.portphysic[i] == 0x1)
                    {
                        CHARGERINFO.gpio_mode[i] = 0x1;
                    }
                }

                Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                Thread.Sleep(500);

                if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
                {
                    ushort Vendor1 = 0x0;

                    for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                    {
                        if (CHARGERINFO.portphysic[j] == 0x1)
                        {
                            Vendor1 = (ushort)(Vendor1 | CHARGERINFO.idVendor[j]);
                        }
                    }

                    if (Vendor1 == 0x0)
                    {
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0x1)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                        Thread.Sleep(500);
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0x1)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                    }
                }
            }

            Update_ControlColor(skinColor);
        }

        private void Port1Mode0CheckBox_Click(object sender, RoutedEventArgs e)
        {
            Port1Mode1CheckBox.IsChecked = false;
            Port1Mode0CheckBox.IsChecked = true;

            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);

            CHARGERINFO CHARGERINFO = new CHARGERINFO();
            // Port 1 version of the Mode0 handler above. It matches entries with portphysic 0,
            // writes mode 1, and power-cycles them when no vendor appears after the pause.
            if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
            {
                for (int i = 0; i < CHARGERINFO.fastchargeportnum; i++)
                {
                    if (CHARGERINFO.portphysic[i] == 0x0)
                    {
                        CHARGERINFO.gpio_mode[i] = 0x1;
                    }
                }

                Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                Thread.Sleep(500);

                if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
                {
                    ushort Vendor1 = 0x0;

                    for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                    {
                        if (CHARGERINFO.portphysic[j] == 0x0)
                        {
                            Vendor1 = (ushort)(Vendor1 | CHARGERINFO.idVendor[j]);
                        }
                    }

                    if (Vendor1 == 0x0)
                    {
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0x0)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x0;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                        Thread.Sleep(500);
                        for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                        {
                            if (CHARGERINFO.portphysic[j] == 0x0)
                            {
                                CHARGERINFO.gpio_mode[j] = 0x1;
                            }
                        }
                        Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
                    }
                }
            }

            Update_ControlColor(skinColor);
        }

        private void Port1Mode1CheckBox_Click(object sender, RoutedEventArgs e)
        {
            Port1Mode0CheckBox.IsChecked = false;
            Port1Mode1CheckBox.IsChecked = true;

            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);

            CHARGERINFO CHARGERINFO = new CHARGERINFO();
            // Writes mode 0 to every entry of port 1 (portphysic 0). Update_ControlColor then
            // shows whatever mode the driver reports.
            if (true == Apcall_Function0_Get_ChargerPort_Info(ref CHARGERINFO))
            {
                for (int j = 0; j < CHARGERINFO.fastchargeportnum; j++)
                {
                    if (CHARGERINFO.portphysic[j] == 0x0)
                    {
                        CHARGERINFO.gpio_mode[j] = 0x0;
                    }
                }
                Apcall_Function1_Set_ChargerPort_Mode(ref CHARGERINFO);
            }

            Update_ControlColor(skinColor);
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("dssdc");
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // DragMove must be called while the left mouse button is down. This handler runs on
            // left-button-down, so the user can move the window by dragging the image.
            this.DragMove();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Routes to the same shutdown path as the exit button.
            btnExitWindow_Click(sender, e);
        }

        private void CloseButton_MouseDown_1(object sender, MouseEventArgs e)
        {
            btnExitWindow_Click(sender, e);
        }

        private void CloseButton_MouseLeave_1(object sender, MouseEventArgs e)
        {
            // Restores the normal close-button image when the pointer leaves. MouseEnter swaps in
            // the hover image.
            BitmapImage myBitmapImage = new BitmapImage(new Uri("Resources/close_normal.png", UriKind.Relative));
            CloseButton.Source = myBitmapImage;
        }

        private void CloseButton_MouseEnter_1(object sender, MouseEventArgs e)
        {
            BitmapImage myBitmapImage = new BitmapImage(new Uri("Resources/close_hover.png", UriKind.Relative));
            CloseButton.Source = myBitmapImage;
        }

        private void RescanImage_MouseEnter(object sender, MouseEventArgs e)
        {
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);
            BitmapImage cpic;

            // Picks the hover image that matches the current skin, with blue as the fallback for
            // any other color.
            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    cpic = new BitmapImage(new Uri("Resources/Rescan O2.jpg", UriKind.Relative));
                    break;
                case GuiSkinColor.Green:
                    cpic = new BitmapImage(new Uri("Resources/Rescan G2.jpg", UriKind.Relative));
                    break;
                default:
                    cpic = new BitmapImage(new Uri("Resources/Rescan B2.jpg", UriKind.Relative));
                    break;
            }
            // Shrinks the image to 95% around the point (50, 50) for the hover look. MouseLeave
            // removes the transform again.
            ScaleTransform scaleTransform = new ScaleTransform(0.95, 0.95, 50, 50);
            Rescan_Image.Source = cpic;
            Rescan_Image.RenderTransform = scaleTransform;
        }

        private void RescanImage_MouseLeave(object sender, MouseEventArgs e)
        {
            GuiSkinInfo skininfo = new GuiSkinInfo();
            GuiSkinColor skinColor = GuiSkinColor.Blue;
            skininfo.GetColor(out skinColor);
            BitmapImage cpic;

            switch (skinColor)
            {
                case GuiSkinColor.Orange:
                    // These are the same normal rescan images that Update_ControlColor uses for
                    // each skin, so leaving the image restores what the last repaint showed.
                    cpic = new BitmapImage(new Uri("Resources/08-Orange.bmp", UriKind.Relative));
                    break;
                case GuiSkinColor.Green:
                    cpic = new BitmapImage(new Uri("Resources/08-Green.bmp", UriKind.Relative));
                    break;
                default:
                    cpic = new BitmapImage(new Uri("Resources/08-Blue.bmp", UriKind.Relative));
                    break;
            }

            Rescan_Image.Source = cpic;
            Rescan_Image.RenderTransform = null;
        }
    }
    
}
