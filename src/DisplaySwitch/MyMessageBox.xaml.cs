/*
 * A reusable modal prompt. The owner sets the public text and visibility fields, then calls
 * ShowDialog, and MyMsgBox_Loaded copies the fields into the controls. The close button and the
 * later button hide the window with IsConfirmed false or true. The now button sets IsConfirmed and
 * asks WMI to reboot the machine.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Management;
using System.Windows.Resources; 

namespace DisplaySwitch
{
    public partial class MyMessageBox : Window
    {
        /// <summary>
        /// Must be set before ShowDialog, because they are read only in MyMsgBox_Loaded.
        /// </summary>
        public string szTitle;
        public bool IsButtonLeftShow;
        public bool IsButtonRightShow;
        public string szLableRight;
        public string szLableLeft;
        public string szMsg;
        /// <summary>
        /// True after either reboot button and false after the close button; the owner reads it
        /// once the dialog ends.
        /// </summary>
        public bool IsConfirmed;

        public MyMessageBox()
        {
            InitializeComponent();
            
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            IsConfirmed = false;
            // Hide rather than Close keeps this instance usable for the next ShowDialog, since a
            // closed WPF window cannot be shown again.
            Hide();
        }

        private void MyMsgBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void buttonRestartLater_Click(object sender, RoutedEventArgs e)
        {
            IsConfirmed = true;
            Hide();
        }

        private void buttonRestartNow_Click(object sender, RoutedEventArgs e)
        {
            IsConfirmed = true;
            // Does not hide the dialog; it starts the reboot directly.
            SystemReboot();
        }

        private void SystemReboot()
        {
            ManagementClass mcWin32 = new ManagementClass("Win32_OperatingSystem");
            // Loads the class definition so that GetMethodParameters can build the Win32Shutdown
            // parameter object.
            mcWin32.Get();

            // You can't shutdown without security privileges
            mcWin32.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject mboShutdownParams = mcWin32.GetMethodParameters("Win32Shutdown");

            // Flag 2 means a reboot
            mboShutdownParams["Flags"] = "2";
            mboShutdownParams["Reserved"] = "0";
            // Sends the shutdown request to each operating-system instance that WMI returns.
            foreach (ManagementObject manObj in mcWin32.GetInstances())
            {
                manObj.InvokeMethod("Win32Shutdown", mboShutdownParams, null);
            }
        }

        private void MyMsgBox_Loaded(object sender, RoutedEventArgs e)
        {
            titleLable.Text = szTitle;
            lableLeft.Content = szLableLeft;
            lableRight.Content = szLableRight;
            textRemark.Text = szMsg;

            // Hidden, unlike Collapsed, keeps each button's layout space, so the other button
            // stays in place.
            if (IsButtonLeftShow)
                buttonLeft.Visibility = Visibility.Visible;
    
            else
                buttonLeft.Visibility = Visibility.Hidden;

            if (IsButtonRightShow)
                buttonRight.Visibility = Visibility.Visible;

            else
                buttonRight.Visibility = Visibility.Hidden;
        }
    }
}
