using System;
using Thorlabs.Device.Plugin.Common;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.PluginInterfaces;

namespace Thorlabs.Device.Plugin
{
    /// <summary>
    /// Declare a LCCSDK object. LCC25 Actions are query and nonquery, which are indispensable
    /// to the third-part application. LCC25 provides a wrapper method for each specific LCC25
    /// action.
    /// </summary>
    public class LCCSDK : DeviceSDK
    {
        private LCCDataService _dataService;

        // Initialize LCCSDK instance, used to connect the third-party application with
        // the LCC25 Plugin. 
        public LCCSDK(LCCDataService dataService)
        {
            _dataService = dataService;
        }

        // Implement GetActions method. 
        public override string GetActions()
        {
            return LCCDataService.GetActions(typeof(LCCDataService));
        }

        // Implement a method to let the third-part application invoke a LCC25 NonQuery
        // action. The method is dependent on the LCC25 Action and will route the
        // third-parts request for LCC25 State.
        public override void InvokeNonQueryAction(string actionName, double paramValue)
        {
            // Action names must match exactly, case included. Any unknown name throws.
            switch (actionName)
            {
                case "SetVoltage1":
                    _dataService.SetVoltage1(paramValue);
                    break;
                case "SetVoltage2":
                    _dataService.SetVoltage2(paramValue);
                    break;
                case "SetFrequency":
                    _dataService.SetFrequency(paramValue);
                    break;
                case "SetOutputMode":
                    // The double is cast straight to the enum. A fractional part is truncated, and
                    // a number with no matching member is passed on as is.
                    _dataService.SetOutputMode((LCCOutputMode)paramValue);
                    break;
                case "SetOutputEnable":
                    _dataService.SetOutputEnable((OutputEnable)paramValue);
                    break;
                case "SetExternalEnable":
                    _dataService.SetExternalEnable((ExternalEnable)paramValue);
                    break;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Actions with string parameters are not supported.
        /// </summary>
        public override void InvokeNonQueryAction(string actionName, string strParams)
        {
            throw new NotSupportedException();
        }

        // Implement a method to let the third-part application invoke a LCC25 Query
        // action. The method is dependent on the LCC25 Action and will route the
        // third-parts request for LCC25 State.
        public override void InvokeQueryAction(string actionName, out double returnValue)
        {
            // Any failure, an unknown name included, is logged and rethrown as a plain Exception
            // that keeps only the message. On that path returnValue is 0.0.
            try
            {
                switch (actionName)
                {
                    case "GetVoltage1":
                        returnValue = _dataService.GetVoltage1();
                        break;
                    case "GetVoltage2":
                        returnValue = _dataService.GetVoltage2();
                        break;
                    case "GetFrequency":
                        returnValue = _dataService.GetFrequency();
                        break;
                    case "GetOutputMode":
                        returnValue = _dataService.GetOutputMode();
                        break;
                    case "GetOutputEnable":
                        returnValue = _dataService.GetOutputEnable();
                        break;
                    case "GetExternalEnable":
                        returnValue = _dataService.GetExternalEnable();
                        break;

                    default:
                        // An out parameter must be assigned before throwing.
                        returnValue = 0.0;
                        throw new Exception();
                }
            }
            catch (Exception e)
            {
                returnValue = 0.0;
                LogHelper.Error(e.Message);
                throw new Exception(e.Message);
            }
        }

        public override void InvokeQueryAction(string actionName, out string returnValue)
        {
            // Unlike the double overload, an unknown name returns an empty string instead of
            // throwing.
            returnValue = "";
            switch (actionName)
            {
                case "GetHardwareVersion":
                    returnValue = _dataService.GetHardwareVersion();
                    break;
            }
        }
    }
}
