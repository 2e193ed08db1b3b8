/*
 * Selects the first drive configuration. Running the service fetches the device's parameter
 * manager port. If the default value of the CNFS parameter does not read as "CNF0", it refreshes
 * enabled states through ConfigurationTools and then writes 1 into that value.
 * GetActiveConfiguration must run before setActiveConfiguration, because it fills the
 * parametersManager field that the latter dereferences. SetCheckedStatus separately sets the
 * "checked" status attributes of the three configuration services so that only the first one is
 * checked.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using ATV32DriveV1DeviceServices.src.Tools;
using ATV32ParametersManager;
using DD.SysDev.Architecture;
using DD.SysDev.Device;
using ParametersManager.Architecture;

namespace ActiveConfigurationSelection
{
    public class Conf1Service : FunctionService
    {
        public const String _FunctionModelId = "Configuration1Service";
        public const String _ServiceId = "Configuration1Service";
        private const String MODEL_PATH = "ATV32#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Holds the owner passed to the constructor, which supplies the parameter manager port on
        /// every run.
        /// </summary>
        private readonly IDeviceBrick m_DeviceBrick;
        private const String _ParametersManagerPortName = "ParametersManagerPort";
        public const String ReadOnly_PARAMETER_PATH =
            "MDL#DeviceParameters|CFG#HMI_Column_Info|PRM#ConfReadOnly";
        private ParametersManagerBrick provider = null;
        private ATV32ParametersManagerPort parametersManager = null;
        public const String _ConfParametersManagerPath = "MDL#DeviceParameters|CFG#RAM|PRM#CNFS";
        public const String _ConfModeParameterManagerPath = "MDL#DeviceParameters|CFG#ConfModeInfo|PRM#CONFMODE|ATB#Value";
        private List<String> AvailableConfigurationNames = new List<string>(
            new[]
            {
                "Conf0", "Conf1", "Conf2"
            });
		
        public Conf1Service(IArchitectureElement serviceOwner)
            : base(_FunctionModelId, _ServiceId, serviceOwner)
        {
            // An explicit cast, so an owner that does not implement IDeviceBrick throws
            // InvalidCastException at construction.
            m_DeviceBrick = (IDeviceBrick) serviceOwner;
        }

        public void GetActiveConfiguration()
        {
            // The port is re-read from the brick on every run instead of being cached. It must be
            // an ATV32ParametersManagerPort, because the `as` cast otherwise leaves the field
            // null.
            parametersManager = m_DeviceBrick.ParametersManager as ATV32ParametersManagerPort;
            setActiveConfiguration();
        }

        public void setActiveConfiguration()
        {
            var parameter = parametersManager.GetElement(_ConfParametersManagerPath) as ParametersManager.Valorizations.Parameters.IParameter;
            if (parameter != null)
            {
                var value = ParametersManagerTools._GetParameterDefaultValueAttribute(parameter);
                // For example, a default value of "CNF0" changes nothing, while "CNF2" refreshes
                // the enabled states and then sets the value to 1. The enabled states are
                // refreshed before the write.
                if (value.AsString() != "CNF0")
                {
                    SetEnabledStates();
                    value.ChangeFrom(this, 1);
                }
            }
        }

        public void SetEnabledStates()
        {
            // If the inherited kernel is null, this does nothing.
            if (kernel != null)
            {
                var tool = new ConfigurationTools(kernel);
                tool.SetEnabledStates();
            }
        }
		
        public bool SetCheckedStatus()
        {
            // The provider field is overwritten on each call.
            provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATV32#FunctionModule#FunctionModule.CD.ParameterModel");
            var conf1 = provider.parameterManagerPort.GetModel("DEV#DriveFunctions").GetConfiguration("Configuration1Service").GetParameter("Status").GetAttribute("checked");
            var conf2 = provider.parameterManagerPort.GetModel("DEV#DriveFunctions").GetConfiguration("Configuration2Service").GetParameter("Status").GetAttribute("checked");
            var conf3 = provider.parameterManagerPort.GetModel("DEV#DriveFunctions").GetConfiguration("Configuration3Service").GetParameter("Status").GetAttribute("checked");
            // The first service's attribute is set only when it reads "False", and the other two
            // are set to false unconditionally. The method returns true on every path that does
            // not throw.
            if (conf1.AsString() == "False")
            {
                conf1.ChangeFrom(this, true);
            }
            conf2.ChangeFrom(this, false);
            conf3.ChangeFrom(this, false);
            return true;
        }
        protected override bool ExecuteFunction()
        {
            // Always reports success; a failure inside GetActiveConfiguration surfaces as an
            // exception.
            GetActiveConfiguration();
            return true;
        }
    }
}
