/*
 * Drives one LCC25 device through the native command library, using the handle, connection state,
 * serial number, invoke wrapper and queue thread inherited from DataService. TryOpenDevice closes
 * any open device, opens the new one, reads its ID to pull out the hardware version, and only then
 * starts the queue thread; TryCloseDevice stops that thread before it releases the handle. Every
 * exported getter and setter runs its native call through invoke and throws when the status is
 * nonzero. GetActions uses reflection to turn the ExportAction and Parameter attributes on these
 * methods into a JSON list of actions with their parameter ranges, units and enum values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Thorlabs.Device.Plugin.Common;
using Thorlabs.Device.Shared.DeviceDataService;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.PluginInterfaces;

namespace Thorlabs.Device.Plugin.Model
{
    public class LCCDataService : DataService
    {
        /// <summary>
        /// Return codes of TryOpenDevice and TryCloseDevice only; the wrapped native getters and
        /// setters report success as 0.
        /// </summary>
        public const int ERROR = -1;
        public const int SUCCESS = 1;

        /// <summary>
        /// Stays null until an open succeeds and the ID reply has been parsed.
        /// </summary>
        private string _hardwareVersion;
        /// <summary>
        /// Set while a close is in progress, so a second TryCloseDevice call during that time skips
        /// the close and returns SUCCESS.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// Size of the GetId reply buffer; GetId decodes the first MAX_BUFFER - 1 bytes.
        /// </summary>
        private const int MAX_BUFFER = 256;

        public string GetHardwareVersion()
        { 
            return _hardwareVersion;
        }

        /// <summary>
        /// Acts only when connected and not already closing; it then returns the native Close
        /// result. In every other case it returns SUCCESS without touching the device.
        /// </summary>
        public override int TryCloseDevice()
        {
            if (IsConnected && !isClosing)
            {
                try
                {
                    isClosing = true;
                    // The queue thread is stopped before Close, and the handle is set to -1 right
                    // after, so nothing handed to the thread afterwards gets the old handle.
                    StopQueueThread();
                    var cr = LCC25CommandProvider.Close(deviceHandle);
                    deviceHandle = -1;
                    isClosing = false;

                    return cr;
                }
                catch (Exception e)
                {
                    LogHelper.Error(e.Message);
                }
            }
            return SUCCESS;
        }

        public override int TryOpenDevice(string serialNo)
        {
            try
            {
                // Closes any device already open, so only one handle is held at a time.
                TryCloseDevice();

                deviceHandle = LCC25CommandProvider.Open(serialNo, 115200, 3);

                // A negative handle means Open failed; SerialNO is cleared and ERROR is returned
                // without starting the queue thread.
                if (deviceHandle >= 0)
                {
                    SerialNO = serialNo;

                    // The hardware version is the fourth space-separated token on the second
                    // CR-separated line. For example, a second line of "a b c 2.0" gives "2.0". A
                    // shorter reply throws IndexOutOfRangeException, and the catch below closes the
                    // device and returns ERROR.
                    string[] readData = GetId().Split('\r');
                    _hardwareVersion = readData[1].Split(' ')[3];

                    // Started only after the ID was read and parsed, so a failed parse never
                    // leaves a running thread.
                    StartQueueThread();

                    return SUCCESS;
                }
                else
                {
                    SerialNO = string.Empty;
                    return ERROR;
                }
            }
            catch
            {
                // Reached when Open or the ID parse throws; a handle that was obtained is closed
                // so it is not leaked, and the method reports ERROR.
                if (deviceHandle >= 0)
                {
                    LCC25CommandProvider.Close(deviceHandle);
                    deviceHandle = -1;
                }
                SerialNO = string.Empty;
                return ERROR;
            }
        }

        /// <summary>
        /// Calls the native library directly instead of through invoke. Trim strips NUL and CR from
        /// both ends, so a reply such as "X\r" followed by NUL padding becomes "X", while CRs
        /// inside the text are kept for the split in TryOpenDevice.
        /// </summary>
        public string GetId()
        {
            var data = new byte[MAX_BUFFER];
            LCC25CommandProvider.GetId(deviceHandle, data);
            return Encoding.UTF8.GetString(data, 0, MAX_BUFFER - 1).Trim('\0', '\r');
        }

        [ExportAction(Unit = "V")]
        public double GetVoltage1()
        {
            double voltage = 0.0;
            // The lambda captures voltage, so the ref inside it writes to this same local, and the
            // value can be read after invoke returns.
            if (invoke(() => LCC25CommandProvider.GetVoltage1(deviceHandle, ref voltage)) != 0)
            {
                throw new Exception("GetVoltage1 Failed");
            }
            return voltage;
        }

        [ExportAction(Unit = "V")]
        public double GetVoltage2()
        {
            double voltage = 0.0;
            if (invoke(() => LCC25CommandProvider.GetVoltage2(deviceHandle, ref voltage)) != 0)
            {
                throw new Exception("GetVoltage2 Failed");
            }
            return voltage;
        }

        [ExportAction(Unit = "Hz")]
        public double GetFrequency()
        {
            double readValue = 0.0;
            // Same pattern as GetVoltage1: the captured local receives the value, and a nonzero
            // status throws.
            if (invoke(() => LCC25CommandProvider.GetModulationFrequency(deviceHandle, ref readValue)) != 0)
            {
                throw new Exception("GetFrequency Failed");
            }
            return readValue;
        }

        [ExportAction()]
        public int GetOutputMode()
        {
            int value = 0;
            // Returns the raw device number; LCCModel.UpdateStatus maps it to LCCOutputMode.
            if (invoke(() => LCC25CommandProvider.GetOutputMode(deviceHandle, ref value)) != 0)
            {
                throw new Exception("GetOutputMode Failed");
            }
            return value;
        }

        [ExportAction()]
        public int GetOutputEnable()
        {
            int value = 0;
            if (invoke(() => LCC25CommandProvider.GetOutputEnable(deviceHandle, ref value)) != 0)
            {
                throw new Exception("GetOutputEnable Failed");
            }
            return value;
        }

        [ExportAction()]
        public int GetExternalEnable()
        {
            int value = 0;
            if (invoke(() => LCC25CommandProvider.GetExternalModulation(deviceHandle, ref value)) != 0)
            {
                throw new Exception("GetExternalEnable Failed");
            }
            return value;
        }

        /// <summary>
        /// Min and Max on the attribute are only metadata that GetActions exports; this method
        /// sends value as given, without a range check.
        /// </summary>
        [ExportAction()]
        public bool SetVoltage1([Parameter(Name = "Voltage", Min = 0, Max = 25, Unit = "V")]double value)
        {
            if (invoke(() => LCC25CommandProvider.SetVoltage1(deviceHandle, value)) != 0)
            {
                throw new Exception("SetVoltage1 Failed");
            }
            return true;
        }

        [ExportAction()]
        public bool SetVoltage2([Parameter(Name = "Voltage", Min = 0, Max = 25, Unit = "V")]double value)
        {
            if (invoke(() => LCC25CommandProvider.SetVoltage2(deviceHandle, value)) != 0)
            {
                throw new Exception("SetVoltage2 Failed");
            }
            return true;
        }

        [ExportAction()]
        public bool SetFrequency([Parameter(Name = "Frequency", Min = 0.5, Max = 150, Unit = "Hz")]double value)
        {
            if (invoke(() => LCC25CommandProvider.SetModulationFrequency(deviceHandle, value)) != 0)
            {
                throw new Exception("SetFrequency Failed");
            }
            return true;
        }

        [ExportAction()]
        public bool SetExternalEnable([Parameter(Name = "ExternalMode", Min = 0, Max = 1)]ExternalEnable value)
        {
            // The enum is cast to its underlying int, so the enum's numeric values must match what
            // the device expects.
            if (invoke(() => LCC25CommandProvider.SetExternalModulation(deviceHandle, (int)value)) != 0)
            {
                throw new Exception("SetExterntEnable Failed");
            }
            return true;
        }

        [ExportAction()]
        public bool SetOutputMode([Parameter(Name = "OutputMode", Min = 0, Max = 2)]LCCOutputMode value)
        {
            if (invoke(() => LCC25CommandProvider.SetOutputMode(deviceHandle, (int)value)) != 0)
            {
                throw new Exception("SetOutputMode Failed");
            }
            return true;
        }

        [ExportAction()]
        public bool SetOutputEnable([Parameter(Name = "OutputEnable", Min = 0, Max = 1)]OutputEnable value)
        {
            if (invoke(() => LCC25CommandProvider.SetOutputEnable(deviceHandle, (int)value)) != 0)
            {
                throw new Exception("SetOutputEnable Failed");
            }
            return true;
        }

        public bool SetRemote(bool isEnable)
        {
            // Unlike the other setters, this one returns false without calling the device when
            // there is no open handle.
            if (!IsConnected || deviceHandle < 0) return false;

            int en = isEnable ? 1 : 0;

            if (invoke(() => LCC25CommandProvider.SetRemote(deviceHandle, en)) != 0)
            {
                throw new Exception("SetOutputEnable Failed");
            }
            return true;
        }

        /// <summary>
        /// Has no ExportAction attribute, so GetActions does not list it.
        /// </summary>
        public void RestoreFactorySetting()
        {
            if (invoke(() => LCC25CommandProvider.RestoreDefaultParameters(deviceHandle)) != 0)
            {
                throw new Exception("RestoreFactorySetting Failed");
            }
        }

        /// <summary>
        /// Lists every public method of t that carries ExportAction, in the order GetMethods
        /// returns them, as indented JSON. Every parameter of such a method needs a
        /// ParameterAttribute, because it is read without a null check.
        /// </summary>
        public static string GetActions(Type t)
        {
            List<DeviceAction> listSupportedActions = new List<DeviceAction>();

            // GetMethods() with no arguments returns public instance and static methods, including
            // inherited ones, so exported methods on base types are listed as well.
            MethodInfo[] methods = t.GetMethods();
            foreach (MethodInfo m in methods)// 获取所有的方法
            {
                ExportActionAttribute exportAttribute = (ExportActionAttribute)Attribute.GetCustomAttribute(m, typeof(ExportActionAttribute));
                if (exportAttribute == null)
                    continue;
                DeviceAction deviceAction = new DeviceAction();
                deviceAction.Name = m.Name;
                // Types that ConvertToBaseType does not recognise map to Void, so the
                // bool-returning setters here are exported with ReturnType Void.
                deviceAction.ReturnType = ConvertToBaseType(m.ReturnType);
                deviceAction.Unit = exportAttribute.Unit;
                deviceAction.Parameters = new List<ActionParameter>();
                ParameterInfo[] parameters = m.GetParameters();
                foreach (var p in parameters)
                {
                    ParameterAttribute parameterAttribute = (ParameterAttribute)Attribute.GetCustomAttribute(p, typeof(ParameterAttribute));

                    ActionParameter ap = new ActionParameter();
                    // An empty or missing Name falls back to the C# parameter name.
                    if (String.IsNullOrEmpty(parameterAttribute.Name))
                    {
                        ap.Name = p.Name;
                    }
                    else
                    {
                        ap.Name = parameterAttribute.Name;
                    }
                    ap.Max = parameterAttribute.Max;
                    ap.Min = parameterAttribute.Min;
                    ap.Unit = parameterAttribute.Unit;
                    ap.ParamType = ConvertToBaseType(p.ParameterType);
                    // EnumDefinition becomes one flat comma-separated list of name,value pairs;
                    // for example, an enum with members A = 0 and B = 1 gives "A,0,B,1". It starts
                    // out null, and appending to null with += behaves as appending to an empty
                    // string.
                    if (ap.ParamType == BaseType.Enum)
                    {
                        string[] names = Enum.GetNames(p.ParameterType);
                        for (int i = 0; i < names.Length; i++)
                        {
                            ap.EnumDefinition += String.Format("{0},{1}", names[i], Convert.ToInt32(Enum.Parse(p.ParameterType, names[i])));
                            if (i != names.Length - 1)
                            {
                                ap.EnumDefinition += ",";
                            }
                        }
                    }
                    deviceAction.Parameters.Add(ap);
                }
                listSupportedActions.Add(deviceAction);
            }
            // 将action 信息 转换为json格式
            return Newtonsoft.Json.JsonConvert.SerializeObject(listSupportedActions, Newtonsoft.Json.Formatting.Indented);
        }

        internal void SetChannelEnable(int v)
        {
            
        }

        /// <summary>
        /// Only void, int, double, string and enum types get their own BaseType; anything else,
        /// such as bool or float, falls through to Void.
        /// </summary>
        private static BaseType ConvertToBaseType(Type t)
        {
            if (t == typeof(void))
            {
                return BaseType.Void;
            }
            else if (t == typeof(int))
            {
                return BaseType.Int;
            }
            else if (t == typeof(Double))
            {
                return BaseType.Double;
            }
            else if (t == typeof(string))
            {
                return BaseType.String;
            }
            else if (t.IsEnum)
            {
                return BaseType.Enum;
            }
            return BaseType.Void;
        }

    }
}
