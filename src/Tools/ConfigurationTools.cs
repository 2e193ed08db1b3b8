using System;
using ActiveConfigurationSelection;
using ArchitectureLayer.Architecture;
using DD.SysDev.Architecture;

namespace ATV32DriveV1DeviceServices.src.Tools
{
    public class ConfigurationTools
    {
        public const String MODEL_PATH = "ATV32#DEV#Drive#DeviceModule.CD.ParameterModel";
        public const String FUNCTION_MODEL_PATH = "ATV32#FunctionModule#FunctionModule.CD.ParameterModel";
        private readonly Kernel kernel;

        public ConfigurationTools(Kernel kernel)
        {
            this.kernel = kernel;
        }

        // Configuration 1 is always available; 2 and 3 only when the drive is not in SINGLE configuration mode.
        public void SetEnabledStates()
        {
            var device = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH).parameterManagerPort;
            bool enabled = device.GetAttribute(Conf1Service._ConfModeParameterManagerPath).AsString() != "SINGLE";
            var functions = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(FUNCTION_MODEL_PATH).parameterManagerPort.GetModel("DEV#DriveFunctions");
            functions.GetConfiguration(Conf2Service._ServiceId).GetParameter("Status").GetAttribute("enabled").ChangeFrom(this, enabled);
            functions.GetConfiguration(Conf3Service._ServiceId).GetParameter("Status").GetAttribute("enabled").ChangeFrom(this, enabled);
        }
    }
}
