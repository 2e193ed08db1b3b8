/*
 * Returns a parameter's DefaultValue attribute through IParameter.GetAttribute; nothing checks for
 * a null parameter, so one throws NullReferenceException.
 */
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ATV32DriveV1DeviceServices.src.Tools
{
    public static class ParametersManagerTools
    {
        public static ParameterAttribute _GetParameterDefaultValueAttribute(IParameter parameter)
        {
            return parameter.GetAttribute("DefaultValue");
        }
    }
}
