/*
 * Calls firmware methods exposed through WMI in the root\WMI namespace, using two wrapper classes,
 * one for BRIVERIAManagement and one for ASUSHW. The only state either class holds is an object
 * path string, built once in its constructor from the InstanceName of the first BRIVERIAManagement
 * object found. BriveriaHW relies on BriveriaManagement for that lookup. Every method binds a
 * fresh ManagementObject from that path, fetches the input parameter object of the named WMI
 * method, sets the inputs by name, invokes the method and converts the named outputs into the
 * caller's ref arguments. A ManagementException anywhere in a call is caught and ignored, so the
 * ref arguments then keep whatever the caller passed in.
 */
using System;
using System.Management;

namespace DralaVo
{

    /// <summary>
    /// Wraps one WMI instance of BRIVERIAManagement under root\WMI. Each method binds that
    /// instance, fills the named input parameters, invokes the named method and copies the named
    /// outputs back.
    /// </summary>
    class BriveriaManagement
    {
        /// <summary>
        /// These device identifiers are not read anywhere in this class. A caller can pass them as
        /// the DeviceID argument of MethodDEVP, MethodDEVS, MethodDSTS and MethodSFBD, which send
        /// it unchanged as device_id.
        /// </summary>
        public const uint DEVICE_ID_WLAN = 0x00010011;
        public const uint DEVICE_ID_BT = 0x00010013;
        public const uint DEVICE_ID_GPS = 0x00010015;
        public const uint DEVICE_ID_WIMAX = 0x00010017;
        public const uint DEVICE_ID_3G = 0x00010019;
        public const uint DEVICE_ID_IRDA = 0x00010023;

        public const uint DEVICE_ID_ALS = 0x00050001;
        public const uint DEVICE_ID_BACKLIGHT = 0x00050011;
        public const uint DEVICE_ID_PANELBRIGHTNESS = 0x00050012;

        public const uint DEVICE_ID_CAMERA = 0x00060013;
        public const uint DEVICE_ID_DTV = 0x00060015;
        public const uint DEVICE_ID_RADIO = 0x00060017;
        public const uint DEVICE_ID_USBCHARGER = 0x00060021;

        public const uint DEVICE_ID_MODEM = 0x00070011;
        public const uint DEVICE_ID_LAN = 0x00070013;

        public const uint DEVICE_ID_ODD = 0x00080011;
        public const uint DEVICE_ID_REMOVABLE = 0x00080012;
        public const uint DEVICE_ID_CARDREADER = 0x00080013;
        public const uint DEVICE_ID_HDD = 0x00080014;
        public const uint DEVICE_ID_GSENSOR = 0x00080021;
        public const uint DEVICE_ID_HDDHIDDEN = 0x00080031;

        public const uint DEVICE_ID_DISPLAY = 0x00090011;
        public const uint DEVICE_ID_GPU = 0x00090013;

        public const uint DEVICE_ID_TOUCHPAD = 0x00100011;

        public const uint DEVICE_ID_SHE = 0x00120000;
        public const uint DEVICE_ID_SHERESET = 0x00120021;
        public const uint DEVICE_ID_NEWSHE = 0x00120022;

        public const uint DEVICE_ID_POWER4GEAR = 0x00120011;

        /// <summary>
        /// This WMI object path is set once by the constructor and never changed. Every method
        /// binds its instance through it.
        /// </summary>
        private string InstanceName;

        public BriveriaManagement()
        {
            // The constructor runs the WMI query at once and puts the result in single quotes as
            // the key value of the path. For example, a reported name X gives
            // BRIVERIAManagement.InstanceName='X'. A null result does not stop construction; the
            // path is still built.
            InstanceName = "BRIVERIAManagement.InstanceName='" + QueryInstanceName() + "'";
        }

        ~BriveriaManagement()
        {
        }

        /// <summary>
        /// Returns the InstanceName of the first BRIVERIAManagement object. It returns null when
        /// there is none or when WMI raises a ManagementException. Any further instances are
        /// ignored, because the loop returns on its first pass.
        /// </summary>
        public string QueryInstanceName()
        {
            ManagementObjectSearcher Searcher;
            try
            {
                // The searcher and the result collection are both disposed when the using blocks
                // exit, including on the early return from inside the loop.
                using (Searcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM BRIVERIAManagement"))
                using (ManagementObjectCollection Results = Searcher.Get())
                foreach (ManagementObject SearcherInstance in Results)
                {
                    return SearcherInstance["InstanceName"].ToString();
                }
                return null;
            }
            catch (ManagementException)
            {
                return null;
            }
        }

        /// <summary>
        /// Calls the WMI method initialize with AP_version and stores its BIOS_version output. On a
        /// ManagementException, BIOS_version keeps the caller's prior value, which is then the only
        /// sign that the call failed.
        /// </summary>
        public void MethodSPEC(uint AP_version, ref uint BIOS_version)
        {
            try
            {
                // A new ManagementObject is bound from the stored path on each call, so nothing
                // from an earlier call is reused. Every method in both classes follows this same
                // pattern.
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("initialize");
                InputParameters["AP_version"] = AP_version;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("initialize", InputParameters, null);
                // Convert.ToUInt32 turns a null output into 0. It raises OverflowException for a
                // negative or oversized value, and that exception is not caught here.
                BIOS_version = Convert.ToUInt32(OutputParameters["BIOS_version"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Sends the device_id and device_control pair to set_devctrl_policy and copies back its
        /// result output. Result is left unchanged on a ManagementException.
        /// </summary>
        public void MethodDEVP(uint DeviceID, uint DeviceControl, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("set_devctrl_policy");
                InputParameters["device_id"] = DeviceID;
                InputParameters["device_control"] = DeviceControl;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("set_devctrl_policy", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Passes ActiveDisplay as active_display to set_display and returns the method's result
        /// output through Result.
        /// </summary>
        public void MethodSDSP(uint ActiveDisplay, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("set_display");
                InputParameters["active_display"] = ActiveDisplay;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("set_display", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Calls get_display_info with an action code and returns its display_devices output as a
        /// single unsigned 32-bit value.
        /// </summary>
        public void MethodGDSP(uint Action, ref uint DisplayDevices)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("get_display_info");
                InputParameters["action"] = Action;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("get_display_info", InputParameters, null);
                DisplayDevices = Convert.ToUInt32(OutputParameters["display_devices"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Calls device_ctrl with a device ID and a control parameter. Unlike most other calls it
        /// reads no output, so the caller gets neither a result value nor any sign of a
        /// ManagementException.
        /// </summary>
        public void MethodDEVS(uint DeviceID, uint CtrlParam)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("device_ctrl");
                InputParameters["device_id"] = DeviceID;
                InputParameters["ctrl_param"] = CtrlParam;
                SearcherInstance.InvokeMethod("device_ctrl", InputParameters, null);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Reads device_status for one device ID. Its ctrl_param output comes back through
        /// CtrlParam, the same parameter name that MethodDEVS sends as input.
        /// </summary>
        public void MethodDSTS(uint DeviceID, ref uint CtrlParam)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("device_status");
                InputParameters["device_id"] = DeviceID;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("device_status", InputParameters, null);
                CtrlParam = Convert.ToUInt32(OutputParameters["ctrl_param"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Calls resolution and returns width_pixel and height_pixel as 16-bit values.
        /// </summary>
        public void MethodGPID(ref ushort WidthPixel, ref ushort HeightPixel)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                // The input object is still fetched and passed even though nothing is set on it.
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("resolution");
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("resolution", InputParameters, null);
                // Convert.ToUInt16 raises OverflowException for values above 65535, such as 70000,
                // and that exception is not caught. If it happens on the height line, WidthPixel
                // has already been written; if it happens on the width line, neither value
                // changes.
                WidthPixel = Convert.ToUInt16(OutputParameters["width_pixel"]);
                HeightPixel = Convert.ToUInt16(OutputParameters["height_pixel"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Calls fire_ec_event with an input object that has nothing set on it and returns its
        /// result output.
        /// </summary>
        public void MethodHKEY(ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("fire_ec_event");
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("fire_ec_event", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Sends Mode to set_ec_event_mode and returns its result output. Result keeps the caller's
        /// value on a ManagementException.
        /// </summary>
        public void MethodKBFT(uint Mode, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("set_ec_event_mode");
                InputParameters["mode"] = Mode;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("set_ec_event_mode", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Passes a device ID to set_boot_device. Like MethodDEVS, it reads no output and reports
        /// nothing back.
        /// </summary>
        public void MethodSFBD(uint DeviceID)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("set_boot_device");
                InputParameters["device_id"] = DeviceID;

                SearcherInstance.InvokeMethod("set_boot_device", InputParameters, null);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Sends Mode to set_SHE and returns its result output through Result.
        /// </summary>
        public void MethodCFVS(uint Mode, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("set_SHE");
                InputParameters["mode"] = Mode;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("set_SHE", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Sends Mode to set_power4gear and returns its result output through Result.
        /// </summary>
        public void MethodSPGS(uint Mode, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("set_power4gear");
                InputParameters["mode"] = Mode;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("set_power4gear", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }
    }
    /// <summary>
    /// Targets the ASUSHW class. It reuses the InstanceName that BriveriaManagement reports, so
    /// both classes must expose the same instance name.
    /// </summary>
    class BriveriaHW
    {
        /// <summary>
        /// This object path to the ASUSHW instance is fixed at construction. Every read_smbus_* and
        /// write_smbus_* call binds through it.
        /// </summary>
        private string InstanceName;

        public BriveriaHW()
        {
            // A BriveriaManagement is created only to run its instance query. Its own constructor
            // runs that same query too, so WMI is queried twice here.
            BriveriaManagement AM = new BriveriaManagement();
            // The key value comes from the BRIVERIAManagement query, so no query against ASUSHW
            // itself is ever made.
            InstanceName = "ASUSHW.InstanceName='" + AM.QueryInstanceName() + "'";
        }

        ~BriveriaHW()
        {
        }

        /// <summary>
        /// Calls read_smbus_byte, addressed by Slave and Cmd, and returns its result output in
        /// Result and its data output in Data. Both keep the caller's values on a
        /// ManagementException.
        /// </summary>
        public void MethodRSMB(uint Slave, uint Cmd, ref uint Result, ref uint Data)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("read_smbus_byte");
                InputParameters["salve"] = Slave;
                InputParameters["cmd"] = Cmd;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("read_smbus_byte", InputParameters, null);
                // Result is written before Data, so an OverflowException while converting data
                // leaves Result updated and Data unchanged.
                Result = Convert.ToUInt32(OutputParameters["result"]);
                Data = Convert.ToUInt32(OutputParameters["data"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Writes Data through write_smbus_byte at the given Slave and Cmd and returns only the
        /// result output.
        /// </summary>
        public void MethodWSMB(uint Slave, uint Cmd, uint Data, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("write_smbus_byte");
                InputParameters["salve"] = Slave;
                InputParameters["cmd"] = Cmd;
                InputParameters["data"] = Data;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("write_smbus_byte", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Follows the same flow as MethodRSMB against read_smbus_word. Data still comes back as
        /// one uint, and Result is set before Data.
        /// </summary>
        public void MethodRSMW(uint Slave, uint Cmd, ref uint Result, ref uint Data)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("read_smbus_word");
                InputParameters["salve"] = Slave;
                InputParameters["cmd"] = Cmd;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("read_smbus_word", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
                Data = Convert.ToUInt32(OutputParameters["data"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Follows the same flow as MethodWSMB against write_smbus_word. Data is sent as a uint,
        /// and only result is read back.
        /// </summary>
        public void MethodWSMW(uint Slave, uint Cmd, uint Data, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("write_smbus_word");
                InputParameters["salve"] = Slave;
                InputParameters["cmd"] = Cmd;
                InputParameters["data"] = Data;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("write_smbus_word", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Follows the same flow as MethodRSMB against read_smbus_block. The data output is
        /// converted to one uint, as in the byte and word reads.
        /// </summary>
        public void MethodRSMK(uint Slave, uint Cmd, ref uint Result, ref uint Data)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("read_smbus_block");
                InputParameters["salve"] = Slave;
                InputParameters["cmd"] = Cmd;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("read_smbus_block", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
                Data = Convert.ToUInt32(OutputParameters["data"]);
            }
            catch (ManagementException)
            {
            }
        }

        /// <summary>
        /// Follows the same flow as MethodWSMB against write_smbus_block. The single uint Data is
        /// the only value sent besides Slave and Cmd.
        /// </summary>
        public void MethodWSMK(uint Slave, uint Cmd, uint Data, ref uint Result)
        {
            try
            {
                ManagementObject SearcherInstance = new ManagementObject(@"root\WMI", InstanceName, null);
                ManagementBaseObject InputParameters = SearcherInstance.GetMethodParameters("write_smbus_block");
                InputParameters["salve"] = Slave;
                InputParameters["cmd"] = Cmd;
                InputParameters["data"] = Data;
                ManagementBaseObject OutputParameters = SearcherInstance.InvokeMethod("write_smbus_block", InputParameters, null);
                Result = Convert.ToUInt32(OutputParameters["result"]);
            }
            catch (ManagementException)
            {
            }
        }
    }
}
