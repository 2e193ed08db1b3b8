// The host's part, which the drive's device framework plays: loads the two parameter models, registers
// their bricks in a kernel, creates the device brick and executes the service named by the first argument.
using System;
using System.IO;
using ActiveConfigurationSelection;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using ATV32DriveV1DeviceServices.src.Tools;
using ATV32ParametersManager;
using DD.SysDev.Architecture;
using DD.SysDev.Device;
using ParametersManager.Architecture;

public static class Program
{
    /// <summary>
    /// Appends an attribute step to the selection path, so that Cnfs reads the DefaultValue
    /// attribute under Conf1Service's configuration-selection element.
    /// </summary>
    public const String CNFS_PATH = Conf1Service._ConfParametersManagerPath + "|ATB#DefaultValue";
    /// <summary>
    /// The path is built from AppContext.BaseDirectory rather than the working directory, so the
    /// example and the tests find the same Models folder wherever they are started.
    /// </summary>
    public static readonly String DEVICE_MODEL_FILE = Path.Combine(AppContext.BaseDirectory, "Models", "DeviceModule.xml");

    /// <summary>
    /// A null model file falls back to DEVICE_MODEL_FILE, while the function model always comes
    /// from the fixed path. Both ports are registered under the ConfigurationTools constants
    /// because that class looks them up only by those ids.
    /// </summary>
    public static DeviceBrick Host(String deviceModelFile)
    {
        var kernel = new Kernel();
        var device = new ATV32ParametersManagerPort(deviceModelFile ?? DEVICE_MODEL_FILE);
        var functions = new ParametersManagerPort(Path.Combine(AppContext.BaseDirectory, "Models", "FunctionModule.xml"));
        // The brick wraps the same device port object that the DeviceBrick receives below, so a
        // value written through brick.ParametersManager is seen by kernel lookups too.
        kernel.ElementsProvider.AddElement(ConfigurationTools.MODEL_PATH, new ParametersManagerBrick(device));
        kernel.ElementsProvider.AddElement(ConfigurationTools.FUNCTION_MODEL_PATH, new ParametersManagerBrick(functions));
        return new DeviceBrick(kernel, device);
    }

    public static void Start(String serviceId, DeviceBrick brick)
    {
        // Ids are matched by exact, case-sensitive string comparison, and an unknown id throws
        // before any model value changes.
        FunctionService service = serviceId switch
        {
            Conf1Service._ServiceId => new Conf1Service(brick),
            Conf2Service._ServiceId => new Conf2Service(brick),
            Conf3Service._ServiceId => new Conf3Service(brick),
            _ => throw new ArgumentException("unknown service " + serviceId),
        };
        // The bool from Execute is ignored. The `as` cast gives null for Conf2Service and
        // Conf3Service, so only Conf1Service gets SetCheckedStatus afterwards.
        service.Execute();
        (service as Conf1Service)?.SetCheckedStatus();
    }

    /// <summary>
    /// Gives "none" instead of throwing when GetAttribute returns null for the selection path.
    /// </summary>
    public static String Cnfs(DeviceBrick brick) => brick.ParametersManager.GetAttribute(CNFS_PATH)?.AsString() ?? "none";

    /// <summary>
    /// Builds a new ConfigurationTools on each call; it holds only the kernel, so nothing is cached
    /// between calls.
    /// </summary>
    public static String Status(DeviceBrick brick, String serviceId, String attribute) =>
        new ConfigurationTools(brick.Kernel).GetStatusAttribute(serviceId, attribute).AsString();

    public static void Main(String[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: Configuration1Service|Configuration2Service|Configuration3Service [device model file]");
            return;
        }
        // The second argument is optional; passing null makes Host use the default device model.
        var brick = Host(args.Length > 1 ? args[1] : null);
        Console.WriteLine("CNFS before: " + Cnfs(brick));
        Start(args[0], brick);
        Console.WriteLine("CNFS after: " + Cnfs(brick));
        // All three statuses are printed whichever service ran, so the effect on the other
        // configurations shows.
        foreach (var id in new[] { Conf1Service._ServiceId, Conf2Service._ServiceId, Conf3Service._ServiceId })
        {
            Console.WriteLine(id + ": checked " + Status(brick, id, "checked") + ", enabled " + Status(brick, id, "enabled"));
        }
    }
}
