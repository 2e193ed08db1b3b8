/*
 * Runs the configuration services end to end through Program.Host and Program.Start, then checks
 * the CNFS label with Program.Cnfs and the Status flags with Program.Status. Each test loads the
 * models anew through Host, so values changed in one test's brick don't reach another. The
 * configuration mode is switched by writing the device attribute directly.
 */
using System;
using System.IO;
using ActiveConfigurationSelection;
using ATV32ParametersManager;
using DD.SysDev.Device;
using Xunit;

// Runs the services as the example host joins them (Program.Host, Program.Start).
public class ConfServiceTests
{
    /// <summary>
    /// Writes through the brick's port, which is the same object registered in the kernel, so
    /// ConfigurationTools.SetEnabledStates reads the new mode.
    /// </summary>
    private static void SetConfMode(DeviceBrick brick, String mode) =>
        brick.ParametersManager.GetAttribute(Conf1Service._ConfModeParameterManagerPath).ChangeFrom(brick, mode);

    /// <summary>
    /// Each service is expected to select the label one below its number: configuration 2 gives
    /// CNF1 and configuration 3 gives CNF2.
    /// </summary>
    [Theory]
    [InlineData(Conf2Service._ServiceId, "CNF1")]
    [InlineData(Conf3Service._ServiceId, "CNF2")]
    public void ServiceSelectsItsConfiguration(String serviceId, String expected)
    {
        var brick = Program.Host(null);
        Program.Start(serviceId, brick);
        Assert.Equal(expected, Program.Cnfs(brick));
    }

    [Fact]
    public void Conf1SelectsCnf0AndIsTheCheckedOne()
    {
        var brick = Program.Host(null);
        // Conf3Service runs first, so CNFS already differs from CNF0 and Conf1Service must move it
        // back and be the only checked configuration.
        Program.Start(Conf3Service._ServiceId, brick);
        Program.Start(Conf1Service._ServiceId, brick);
        Assert.Equal("CNF0", Program.Cnfs(brick));
        Assert.Equal("True", Program.Status(brick, Conf1Service._ServiceId, "checked"));
        Assert.Equal("False", Program.Status(brick, Conf2Service._ServiceId, "checked"));
        Assert.Equal("False", Program.Status(brick, Conf3Service._ServiceId, "checked"));
    }

    [Theory]
    [InlineData(Conf2Service._ServiceId)]
    [InlineData(Conf3Service._ServiceId)]
    public void SingleModeFallsBackToCnf0AndDisablesConfigurations2And3(String serviceId)
    {
        var brick = Program.Host(null);
        // Starts from CNF2 in the loaded mode, then switches to SINGLE before the service runs;
        // CNF0 and disabled configurations 2 and 3 are expected.
        Program.Start(Conf3Service._ServiceId, brick);
        SetConfMode(brick, "SINGLE");
        Program.Start(serviceId, brick);
        Assert.Equal("CNF0", Program.Cnfs(brick));
        Assert.Equal("True", Program.Status(brick, Conf1Service._ServiceId, "enabled"));
        Assert.Equal("False", Program.Status(brick, Conf2Service._ServiceId, "enabled"));
        Assert.Equal("False", Program.Status(brick, Conf3Service._ServiceId, "enabled"));
    }

    [Fact]
    public void SetEnabledStatesFollowsTheConfigurationMode()
    {
        var brick = Program.Host(null);
        // Calls SetEnabledStates directly, without Execute, and flips the mode both ways to check
        // that the flags follow each change.
        var service = new Conf1Service(brick);
        SetConfMode(brick, "SINGLE");
        service.SetEnabledStates();
        Assert.Equal("False", Program.Status(brick, Conf2Service._ServiceId, "enabled"));
        SetConfMode(brick, "MULTIPLE");
        service.SetEnabledStates();
        Assert.Equal("True", Program.Status(brick, Conf2Service._ServiceId, "enabled"));
        Assert.Equal("True", Program.Status(brick, Conf3Service._ServiceId, "enabled"));
    }

    [Fact]
    public void WithoutCnfsTheServiceChangesNothing()
    {
        // A temporary copy of the device model sets SINGLE mode and renames the CNFS id, so that
        // element is no longer found; configuration 2 is then expected to stay enabled despite
        // SINGLE.
        var model = Path.GetTempFileName();
        File.WriteAllText(model, File.ReadAllText(Program.DEVICE_MODEL_FILE)
            .Replace("MULTIPLE", "SINGLE").Replace("\"CNFS\"", "\"CNFX\""));
        var brick = Program.Host(model);
        Program.Start(Conf2Service._ServiceId, brick);
        Assert.Equal("True", Program.Status(brick, Conf2Service._ServiceId, "enabled"));
    }

    [Fact]
    public void WithoutKernelTheServiceStillSelectsItsConfiguration()
    {
        // The brick has no kernel. Cnfs reads only through brick.ParametersManager, so the check
        // itself needs no kernel either.
        var brick = new DeviceBrick(null, new ATV32ParametersManagerPort(Program.DEVICE_MODEL_FILE));
        Program.Start(Conf2Service._ServiceId, brick);
        Assert.Equal("CNF1", Program.Cnfs(brick));
    }
}
