using TemplateStarter;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TemplateStarter.Tests;

// Runs the program's commands through EntryPoint.RunAsync in a working folder, capturing what they print.
// The tests share the process's current directory and console, so they run one at a time.
public sealed class CommandRunner : IDisposable
{
    private readonly string _previousDirectory = Directory.GetCurrentDirectory();

    public string WorkDirectory { get; } = Directory.CreateTempSubdirectory("templatestarter-").FullName;

    public CommandRunner()
    {
        Directory.SetCurrentDirectory(WorkDirectory);
    }

    public async Task<(int ExitCode, string Output)> RunAsync(params string[] args)
    {
        var previousOut = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            var exitCode = await EntryPoint.RunAsync(args);
            return (exitCode, output.ToString());
        }
        finally
        {
            Console.SetOut(previousOut);
        }
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_previousDirectory);
        Directory.Delete(WorkDirectory, recursive: true);
    }
}
