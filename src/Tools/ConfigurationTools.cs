/*
 * Reads and writes the checked and enabled flags of the configurations' Status parameter in the
 * function model. Both parameter models are looked up in the kernel by the two path constants,
 * which Program.Host registers. SetEnabledStates turns the device's configuration-mode value into
 * the enabled flag of configurations 2 and 3.
 */
using System;
using ActiveConfigurationSelection;
using ArchitectureLayer.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATV32DriveV1DeviceServices.src.Tools
{
    public class ConfigurationTools
    {
        public const String MODEL_PATH = "ATV32#DEV#Drive#DeviceModule.CD.ParameterModel";
        public const String FUNCTION_MODEL_PATH = "ATV32#FunctionModule#FunctionModule.CD.ParameterModel";
        /// <summary>
        /// Both lookups below need the two bricks already registered in this kernel under
        /// MODEL_PATH and FUNCTION_MODEL_PATH.
        /// </summary>
        private readonly Kernel kernel;

        public ConfigurationTools(Kernel kernel)
        {
            this.kernel = kernel;
        }

        // Configuration 1 is always available; 2 and 3 only when the drive is not in SINGLE configuration mode.
        public void SetEnabledStates()
        {
            var device = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH).parameterManagerPort;
            // The comparison is exact and case-sensitive against the label AsString returns. Any
            // other mode, for example "MULTIPLE", enables both configurations, and configuration
            // 1's flag is never written here.
            bool enabled = device.GetAttribute(Conf1Service._ConfModeParameterManagerPath).AsString() != "SINGLE";
            // A bool is passed; the tests read it back as the strings "True" and "False".
            GetStatusAttribute(Conf2Service._ServiceId, "enabled").ChangeFrom(this, enabled);
            GetStatusAttribute(Conf3Service._ServiceId, "enabled").ChangeFrom(this, enabled);
        }

        // The checked or enabled attribute of a configuration's Status in the function model.
        public ParameterAttribute GetStatusAttribute(String serviceId, String attribute)
        {
            var functions = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(FUNCTION_MODEL_PATH).parameterManagerPort;
            // The service id is also the configuration id: the model DEV#DriveFunctions, then the
            // configuration named serviceId, then its Status parameter and the named attribute.
            return functions.GetModel("DEV#DriveFunctions").GetConfiguration(serviceId).GetParameter("Status").GetAttribute(attribute);
        }
    }
}
