/*
 * Lets the user choose a display mode with two radio buttons and sends it through the management
 * object's MethodDEVS, after reading the current mode and a support bit from MethodDSTS. The
 * constructor reads /debug, the support flag, the OS name and the current mode. Window_Loaded then
 * loads localized text from an INI file and preselects the radio button that matches the current
 * mode. The radio handlers set dTargetMode. buttonOK_Click writes a Run registry entry, sends the
 * mode and offers a reboot dialog. After a confirmed OK, buttonClose_Click chooses the mode to
 * leave behind from the /keep flag in that Run entry, then shuts the application down.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Automation.Peers;


namespace DisplaySwitch
{
    public partial class MainWindow : Window
    {
        private  const string EXE_FILENAME = @"\BRIVERIA\GraphicsSwitch\GraphicsSwitch.exe";

        /// <summary>
        /// Appended to the ProgramFiles environment variable in Window_Loaded to locate the INI
        /// file that holds all localized UI text.
        /// </summary>
        private  const string INI_UITEXT = @"\BRIVERIA\GraphicsSwitch\GraphicsSwitch.ini";
        
        private  const string EXE_VGAPATCHEX = @"\BRIVERIA\GraphicsSwitch\VGAPatchEx.exe";

        /// <summary>
        /// Appended to ProgramFiles and written in quotes into the Run entry by
        /// WriteRegistryForStartup.
        /// </summary>
        private  const string EXE_GPUSTATUSMONITOR = @"\BRIVERIA\GraphicsSwitch\GPUStatusMonitor.exe";        

        /// <summary>
        /// These codes equal the two low bits of the DSTS result, so GetCurrentDisplayMode can
        /// return them directly. UNKNOWN (0) leaves both radio buttons unchecked and OK disabled.
        /// </summary>
        private  const uint DisplayMode_UNKNOWN = 0x0;
        private  const uint DisplayMode_IGD = 0x01;
        private  const uint DisplayMode_DIS = 0x02;
        private  const uint DisplayMode_OPTIMUS = 0x03;

        /// <summary>
        /// Read once in the constructor and compared in Window_Loaded and buttonOK_Click; it is not
        /// refreshed after a mode is sent.
        /// </summary>
        private uint dCurrentMode;
        /// <summary>
        /// The mode OK will send. It is set by Window_Loaded and the radio handlers, and
        /// buttonClose_Click overwrites it when it resets the mode.
        /// </summary>
        private uint dTargetMode;

        /// <summary>
        /// ProductName from the registry. Every OS branch compares it exactly with "Windows 7
        /// Starter", so any other string takes the non-Starter path.
        /// </summary>
        private string OSVer;
        private bool IsSupported;
        /// <summary>
        /// Mirrors the keep checkbox and decides whether WriteRegistryForStartup appends /keep to
        /// the Run entry.
        /// </summary>
        private bool IsDebugMode;
        private bool IsKeepMode;
        /// <summary>
        /// Set only by buttonOK_Click. While it is false, buttonClose_Click exits without sending
        /// any mode.
        /// </summary>
        private bool IsConfirmClicked;
        /// <summary>
        /// One dialog instance, reused for both the unsupported warning and the reboot prompt; its
        /// fields are refilled before each ShowDialog.
        /// </summary>
        private MyMessageBox MsgBox = new MyMessageBox();
        /// <summary>
        /// INI section name from GetLanguage, passed to every IniReadValue call.
        /// </summary>
        private string OSLang;

        private Ini.IniFile UITextIni;

        public MainWindow()
        {
            InitializeComponent();
            //====parser CLI commend eg: GraphicsSwitch.exe/debug"
            string[] cmds = System.Environment.GetCommandLineArgs();
            string[] paras = new string[cmds.GetLength(0)];
            IsDebugMode = false;

            if ( cmds.GetLength(0) > 1)
            {
                // Copies the arguments from index 1 on, skipping the program path at index 0. Only
                // an exact, case-sensitive "/debug" enables the debug message boxes.
                for( int i=1 ; i<cmds.GetLength(0) ; i++)
                {
                    paras[i-1] = cmds[i];

                    if ( paras[i-1].CompareTo("/debug") == 0) { IsDebugMode = true; } 
                }
            }
            else 
                paras = null;

            // Runs after the /debug scan so that the support query and the mode read below can
            // already show their debug boxes.
            IsSupported = IsSupportGraphicsSwitch();

            OSVer = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", "").ToString();
           
            // Read here, before Window_Loaded, so the loaded handler can preselect the radio
            // button for the mode that DSTS currently reports.
            dCurrentMode = GetCurrentDisplayMode();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void buttonMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Runs its mode logic only after OK was pressed. If the Run value contains "/keep", the
        /// mode is read again and sent unchanged. Otherwise it is reset to DIS on Windows 7 Starter
        /// or to OPTIMUS elsewhere. The application then exits with code 0 in every case.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Perform the DIS/IGD window close
           
            if (IsConfirmClicked)
            {
                string strReg = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\Run", "GraphicsSwitch", "").ToString();

                // The Run value holds "/keep" only if IsKeepMode was true when
                // WriteRegistryForStartup last ran.
                if ( strReg.IndexOf("/keep") >= 0)
                {
                    SetDisplayMode ( GetCurrentDisplayMode() );
                }

                else
                {
                    if (OSVer.CompareTo("Windows 7 Starter") == 0)
                    {
                        dTargetMode = DisplayMode_DIS;
                    }
    
                    else
                    {
                        dTargetMode = DisplayMode_OPTIMUS;
                    }

                    SetDisplayMode(dTargetMode); 
                }          
            }
            
            // Close this Utility
            System.Windows.Application.Current.Shutdown(0);          
        }

        /// <summary>
        /// Tests bit 16 of the DSTS status word and nothing else. For example, 0x00010002 masks to
        /// 0x00010000, shifts to 1 and returns true, while 0x00000002 gives 0 and returns false.
        /// </summary>
        private bool IsSupportGraphicsSwitch()
        {
            DralaVo.BriveriaManagement amBIOSGet = new DralaVo.BriveriaManagement();

            uint retval = 0x0;
            uint value = 0x0;

            amBIOSGet.MethodDSTS(DralaVo.BriveriaManagement.DEVICE_ID_GPU, ref retval);

            value = retval & 0x00010000;
            value >>= 16;

            if (IsDebugMode)
            {
                MessageBox.Show("Is supported = " + Convert.ToString(value), "IsSupportGraphicsSwitch( )");
            }

            if (value == 0x01)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each known mode keeps the 0x00c000 prefix and puts its own code in the low digit, so DIS
        /// sends 0x00c002. Any other value, including UNKNOWN, sends 0x00c000 itself.
        /// </summary>
        private void SetDisplayMode(uint dMode)
        {
            uint ctrl_param = 0x0;

            switch (dMode)
            {
                case DisplayMode_IGD: ctrl_param = 0x00c001; break;

                case DisplayMode_DIS: ctrl_param = 0x00c002; break;

                case DisplayMode_OPTIMUS: ctrl_param = 0x00c003; break;

                default: ctrl_param = 0x00c000; break;
            }

            DralaVo.BriveriaManagement amBIOSSet = new DralaVo.BriveriaManagement();
            amBIOSSet.MethodDEVS(DralaVo.BriveriaManagement.DEVICE_ID_GPU, ctrl_param);

            if (IsDebugMode)
            {
                MessageBox.Show("DEVS ctrl_param = " + Convert.ToString(ctrl_param, 16), "SetDisplayMode( )");
            }
        }

        /// <summary>
        /// Makes the same DSTS query as IsSupportGraphicsSwitch but keeps only bits 1:0. For
        /// example, 0x00010003 becomes 3 and returns OPTIMUS. Since the mask limits retval to 0..3,
        /// the default branch is reached only for 0.
        /// </summary>
        private uint GetCurrentDisplayMode()
        {
            DralaVo.BriveriaManagement amBIOSGet = new DralaVo.BriveriaManagement();

            uint retval = 0x0;

            amBIOSGet.MethodDSTS(DralaVo.BriveriaManagement.DEVICE_ID_GPU, ref retval);
            retval &= 0x03;

            if (IsDebugMode)
            {
                MessageBox.Show("DSTS return ctrl_param[1:0] = " + Convert.ToString(retval, 16), "GetCurrentDisplayMode( )");
            }

            switch (retval)
            {
                case DisplayMode_IGD:
                    return DisplayMode_IGD;

                case DisplayMode_DIS:
                    return DisplayMode_DIS;

                case DisplayMode_OPTIMUS:
                    return DisplayMode_OPTIMUS;

                default:
                    return DisplayMode_UNKNOWN;
            }
        }

        /// <summary>
        /// Arms buttonClose_Click, loads the reboot prompt text and records the startup entry
        /// before sending the mode. If the chosen mode equals the one read at startup, the mode is
        /// sent again and the window closes with no prompt. Otherwise the prompt is shown, and the
        /// window closes only if a reboot button set IsConfirmed; the dialog's close button leaves
        /// the main window open.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            IsConfirmClicked = true;

            MsgBox.szTitle = UITextIni.IniReadValue(OSLang, "Reboot.Title");
            MsgBox.IsButtonLeftShow = true;
            MsgBox.IsButtonRightShow = true;
            MsgBox.szLableRight = UITextIni.IniReadValue(OSLang, "Reboot.Later");
            MsgBox.szLableLeft = UITextIni.IniReadValue(OSLang, "Reboot.Now");
            MsgBox.szMsg = UITextIni.IniReadValue(OSLang, "Reboot.Message");

            WriteRegistryForStartup();

            //If the desired mode radio button selected is the same as the current mode

            if ( dCurrentMode == dTargetMode)
            {
                SetDisplayMode(dTargetMode);
                // Close does not run buttonClose_Click, so the mode just sent is not replaced by
                // the reset logic there.
                Close();
            }

            else
            {
                SetDisplayMode(dTargetMode);
                MsgBox.ShowDialog();

                if (MsgBox.IsConfirmed)
                {
                    Close();
                }
               
            }      
        }

        /// <summary>
        /// The INI file and language must be set before any text is read. dTargetMode starts as
        /// UNKNOWN so that it stays UNKNOWN when no radio button matches dCurrentMode. DIS
        /// preselects radioMode1 on any OS. radioMode2 is the Intel option on Windows 7 Starter,
        /// preselected for IGD, and the "both" option elsewhere, preselected for OPTIMUS. The
        /// preselected radio button gets the Main.ModeRemark suffix.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The file's existence is not checked; a missing file or key makes IniReadValue return
            // the ENG text or an empty string.
            UITextIni = new Ini.IniFile( System.Environment.GetEnvironmentVariable("ProgramFiles") + INI_UITEXT);

            OSLang = UITextIni.GetLanguage();

            MsgBox.Owner = this;
            richMsg.Document.Blocks.Clear();
            dTargetMode = DisplayMode_UNKNOWN;

            // Set window button/lable text 
            lableOK.Content = UITextIni.IniReadValue(OSLang, "Main.OKButton");
            checkboxKeepSetting.Content = UITextIni.IniReadValue(OSLang, "Main.CheckBox");
            checkboxKeepSetting.IsChecked = false;

            // Set GUI for NV mode 
            radioMode1.Content = UITextIni.IniReadValue(OSLang, "Main.ModeNV");

            if (dCurrentMode == DisplayMode_DIS)
            {
                radioMode1.IsChecked = true;
                radioMode1.Content = radioMode1.Content + UITextIni.IniReadValue(OSLang, "Main.ModeRemark");
                dTargetMode = DisplayMode_DIS;
            }

            // Set GUI according to OS version

            if (OSVer.CompareTo("Windows 7 Starter") == 0)
            {
                radioMode2.Content = UITextIni.IniReadValue(OSLang, "Main.ModeIntel");

                if (dCurrentMode == DisplayMode_IGD)
                {
                    radioMode2.IsChecked = true;
                    radioMode2.Content = radioMode2.Content + UITextIni.IniReadValue(OSLang, "Main.ModeRemark"); 
                    dTargetMode = DisplayMode_IGD;
                    // On Starter the keep box starts checked when IGD is current; elsewhere it
                    // starts checked when DIS is current.
                    checkboxKeepSetting.IsChecked = true;
                }
                            
            }
            
            else
            {
                radioMode2.Content = UITextIni.IniReadValue(OSLang, "Main.ModeBoth");

                if (dCurrentMode == DisplayMode_OPTIMUS)
                {
                    radioMode2.IsChecked = true;
                    radioMode2.Content = radioMode2.Content + UITextIni.IniReadValue(OSLang, "Main.ModeRemark");
                    dTargetMode = DisplayMode_OPTIMUS;
                }

                if (dCurrentMode == DisplayMode_DIS)
                {
                    checkboxKeepSetting.IsChecked = true;
                }
            }

            // The box is locked in the checked state for radioMode1 on Starter and for radioMode2
            // elsewhere. IsKeepMode is set false after the box is checked, so no /keep is written.
            // A later close then sends the default mode, which is that locked radio button's own
            // mode (DIS on Starter, OPTIMUS elsewhere).
            if (OSVer.CompareTo("Windows 7 Starter") == 0)
            {
                if ( radioMode1.IsChecked == true)
                {
                    checkboxKeepSetting.IsChecked = true;
                    checkboxKeepSetting.IsEnabled = false;
                    IsKeepMode = false;
                }
                   
            }

            else
            {
                if (radioMode2.IsChecked == true)
                {
                    checkboxKeepSetting.IsChecked = true;
                    checkboxKeepSetting.IsEnabled = false;
                    IsKeepMode = false;
                }
            }


            // No radio button matches the current mode, so OK stays disabled until one is picked.
            // If the support bit was clear, a warning with only the right-hand button is shown and
            // the window closes. Otherwise the reboot prompt text is loaded in advance.
            if (radioMode1.IsChecked == false && radioMode2.IsChecked == false)
            {
                buttonOK.IsEnabled = false;

                if (IsSupported != true)
                {                   
                    MsgBox.szTitle = "GraphicsSwitch";
                    MsgBox.IsButtonLeftShow = false;
                    MsgBox.IsButtonRightShow = true;
                    MsgBox.szLableRight = UITextIni.IniReadValue(OSLang, "Warning.Exit");
                    MsgBox.szLableLeft = "";
                    MsgBox.szMsg = UITextIni.IniReadValue(OSLang, "Warning.Message");

                    MsgBox.ShowDialog();

                    Close();
                }

                else
                {
                    MsgBox.szTitle = UITextIni.IniReadValue(OSLang, "Reboot.Title");
                    MsgBox.IsButtonLeftShow = true;
                    MsgBox.IsButtonRightShow = true;
                    MsgBox.szLableRight = UITextIni.IniReadValue(OSLang, "Reboot.Later");
                    MsgBox.szLableLeft = UITextIni.IniReadValue(OSLang, "Reboot.Now");
                    MsgBox.szMsg = UITextIni.IniReadValue(OSLang, "Reboot.Message");
                }
            }
        }

        /// <summary>
        /// Always targets DIS and replaces the info text with Main.MsgNV. The keep-box block is the
        /// same as in radioMode2_Checked. It reads both radio buttons: the box is locked and
        /// checked for radioMode1 on Starter or radioMode2 elsewhere, and otherwise unchecked and
        /// enabled.
        /// </summary>
        private void radioMode1_Checked(object sender, RoutedEventArgs e)
        {
            dTargetMode = DisplayMode_DIS;
            richMsg.Document.Blocks.Clear();

            buttonOK.IsEnabled = true;
            richMsg.AppendText(UITextIni.IniReadValue(OSLang, "Main.MsgNV") );

            if (OSVer.CompareTo("Windows 7 Starter") == 0)
            {
                if ( radioMode1.IsChecked == true)
                {
                    checkboxKeepSetting.IsChecked = true;
                    checkboxKeepSetting.IsEnabled = false;
                }

                else
                {
                    checkboxKeepSetting.IsChecked = false;
                    checkboxKeepSetting.IsEnabled = true;
                }
                   
            }

            else
            {
                if (radioMode2.IsChecked == true)
                {
                    checkboxKeepSetting.IsChecked = true;
                    checkboxKeepSetting.IsEnabled = false;
                }

                else
                {
                    checkboxKeepSetting.IsChecked = false;
                    checkboxKeepSetting.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Targets IGD on Windows 7 Starter, with an extra HDMI note, and OPTIMUS elsewhere. Each
        /// switch that lands on an unlocked radio button unchecks the keep box, which discards an
        /// earlier choice.
        /// </summary>
        private void radioMode2_Checked(object sender, RoutedEventArgs e)
        {
            richMsg.Document.Blocks.Clear();

            if (OSVer.CompareTo("Windows 7 Starter") == 0)
            {
                richMsg.AppendText( UITextIni.IniReadValue(OSLang, "Main.MsgIntel") );
                richMsg.AppendText("\n* " + UITextIni.IniReadValue(OSLang, "Main.MsgHDMIDisable"));
               
                dTargetMode = DisplayMode_IGD;
            }

            else
            {
                richMsg.AppendText(UITextIni.IniReadValue(OSLang, "Main.MsgBoth") );
                dTargetMode = DisplayMode_OPTIMUS;
            }

            buttonOK.IsEnabled = true;

            if (OSVer.CompareTo("Windows 7 Starter") == 0)
            {
                if ( radioMode1.IsChecked == true)
                {
                    checkboxKeepSetting.IsChecked = true;
                    checkboxKeepSetting.IsEnabled = false;
                }

                else
                {
                    checkboxKeepSetting.IsChecked = false;
                    checkboxKeepSetting.IsEnabled = true;
                }
                   
            }

            else
            {
                if (radioMode2.IsChecked == true)
                {
                    checkboxKeepSetting.IsChecked = true;
                    checkboxKeepSetting.IsEnabled = false;
                }

                else
                {
                    checkboxKeepSetting.IsChecked = false;
                    checkboxKeepSetting.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Builds the startup command: the sender executable name, the monitor path in quotes, then
        /// " /keep" and " /debug" in that order when set. With both flags the value ends in "\"
        /// /keep /debug". It is written to HKLM Run under GraphicsSwitch only when the support bit
        /// was set, and the return value reports whether it was written. Writing to HKLM needs
        /// write access to that key.
        /// </summary>
        private bool WriteRegistryForStartup()
        {
            string strMonitor = System.Environment.GetEnvironmentVariable("ProgramFiles") + EXE_GPUSTATUSMONITOR;
            string strArgument = "BriveriaSender.exe \"" + strMonitor + "\"";

            if (IsKeepMode)
                strArgument += " /keep";

            if (IsDebugMode)
                strArgument += " /debug";

            if (IsSupported)
            {
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\Run", "GraphicsSwitch",strArgument, Microsoft.Win32.RegistryValueKind.String);

                if (IsDebugMode)
                {
                    MessageBox.Show("Write RUN reg: \n \"" + strArgument + "\"", "WriteRegistryForStartup( )");
                }                  

                return true;
            }

            else
            {
                return false;
            }            
        }

        /// <summary>
        /// Keeps IsKeepMode in step with the checkbox; Window_Loaded also sets IsKeepMode directly.
        /// </summary>
        private void checkboxKeepSetting_Checked(object sender, RoutedEventArgs e)
        {
            IsKeepMode = true;
        }

        private void checkboxKeepSetting_Unchecked(object sender, RoutedEventArgs e)
        {
            IsKeepMode = false;
        }

        /// <summary>
        /// Creates the marker key with the value "true" in the same call that finds it absent, so
        /// later calls return false. Registry.GetValue returns null only when the key itself is
        /// missing. An existing key without the value yields the "" default and counts as already
        /// switched.
        /// </summary>
        private bool CheckFristSwitchIntelVGA()
        {        
            // Return true, if "value" doesn't exist in registry
            if (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Briveria\\GraphicsSwitch\\SwitchedToIntelVGA", "value", "") == null)
            {
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\Software\\Briveria\\GraphicsSwitch\\SwitchedToIntelVGA", "value", "true", Microsoft.Win32.RegistryValueKind.String);
                    
                // MsgBox will pop up to ask end user to reboot system now.
                return true; 
            }

            return false;
        }
    }
}

namespace DisplaySwitch
{
    public partial class App : Application
    {
        /// <summary>
        /// Adds no behavior to Application.
        /// </summary>
        public App()
        {
        }
    }
}
