/*
 * Selects the third drive configuration. Running the service fetches the device's parameter
 * manager port and reads the default value of the CNFS parameter. In "SINGLE" CONFMODE it forces
 * that value to 1, and otherwise it writes 3 unless the value already reads "CNF2". Enabled states
 * are refreshed through ConfigurationTools before each write. The port field is filled by
 * GetActiveConfiguration, so setActiveConfiguration depends on being called from it or after it.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using ATV32DriveV1DeviceServices.src.Tools;
using ATV32ParametersManager;
using DD.SysDev.Architecture;
using DD.SysDev.Device;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ActiveConfigurationSelection
{
    public class Conf3Service : FunctionService
    {
        public const String _FunctionModelId = "Configuration3Service";
        private const String MODEL_PATH = "ATV32#DEV#Drive#DeviceModule.CD.ParameterModel";
        public const String _ServiceId = "Configuration3Service";
        private readonly IDeviceBrick m_DeviceBrick;
        private const String _ParametersManagerPortName = "ParametersManagerPort";
        public const String ReadOnly_PARAMETER_PATH =
            "MDL#DeviceParameters|CFG#HMI_Column_Info|PRM#ConfReadOnly";
        private ATV32ParametersManagerPort parametersManager = null;
        public const String _ConfParametersManagerPath = "MDL#DeviceParameters|CFG#RAM|PRM#CNFS";
        public const String _ConfModeParameterManagerPath = "MDL#DeviceParameters|CFG#ConfModeInfo|PRM#CONFMODE|ATB#Value";


        public Conf3Service(IArchitectureElement serviceOwner)
            : base(_FunctionModelId, _ServiceId, serviceOwner)
        {
            m_DeviceBrick = (IDeviceBrick)serviceOwner;
        }

        public void GetActiveConfiguration()
        {
            // Re-read on each run. It must be an ATV32ParametersManagerPort, or the field stays
            // null.
            parametersManager = m_DeviceBrick.ParametersManager as ATV32ParametersManagerPort;
            setActiveConfiguration();
        }

        public void SetEnabledStates()
        {
            // If the inherited kernel is null, this is a silent no-op, and callers continue with
            // their write.
            if (kernel != null)
            {
                ConfigurationTools tool = new ConfigurationTools(kernel);
                tool.SetEnabledStates();
            }
        }

        public void setActiveConfiguration()
        {
            var parameter =
               parametersManager.GetElement(_ConfParametersManagerPath) as IParameter;
            if (parameter != null)
            {
                var value = ParametersManagerTools._GetParameterDefaultValueAttribute(parameter);
                // "SINGLE" mode takes priority over the current value. For example, "CNF2" under
                // "SINGLE" is rewritten to 1, while under any other mode "CNF0" or "CNF1" becomes
                // 3 and "CNF2" is kept.
                if (parametersManager.GetAttribute(_ConfModeParameterManagerPath).AsString() == "SINGLE")
                {
                    SetEnabledStates();
                    value.ChangeFrom(this, 1);
                }
                else if (value.AsString() != "CNF2")
                {
                    SetEnabledStates();
                    value.ChangeFrom(this, 3);
                }
            }
        }

        protected override bool ExecuteFunction()
        {
            // Returns true on every path that does not throw.
            GetActiveConfiguration();
            return true;
        }
    }
}
