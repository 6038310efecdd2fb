/*
 * An empty InlineData gives params an empty array, so both a missing command and an unknown one
 * must exit with 1 and print the usage line.
 */
namespace TemplateStarter.Tests;

public class CommandLineTests
{
    [Theory]
    [InlineData]
    [InlineData("nosuch")]
    public async Task UnknownOrMissingCommandShowsUsage(params string[] args)
    {
        using var runner = new CommandRunner();

        var (exitCode, output) = await runner.RunAsync(args);

        Assert.Equal(1, exitCode);
        Assert.Contains("Usage: TemplateStarter <command>", output);
    }
}
