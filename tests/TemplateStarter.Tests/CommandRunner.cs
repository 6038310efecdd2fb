/*
 * Gives each test a new temporary working folder as the current directory, then runs the program
 * in-process and returns its exit code and printed output. WithExample copies the example
 * templates under templates/ there. TemplateFile and OutputFile point into the demo template and
 * its rendered output. Dispose returns to the previous directory and deletes the folder.
 */
using TemplateStarter;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TemplateStarter.Tests;

// Runs the program's commands through EntryPoint.RunAsync in a working folder, capturing what they print.
// The tests share the process's current directory and console, so they run one at a time.
public sealed class CommandRunner : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the directory from before
    /// the switch, and Dispose can go back to it.
    /// </summary>
    private readonly string _previousDirectory = Directory.GetCurrentDirectory();

    public string WorkDirectory { get; } = Directory.CreateTempSubdirectory("templatestarter-").FullName;

    public CommandRunner()
    {
        Directory.SetCurrentDirectory(WorkDirectory);
    }

    // The README's example templates, copied into the working folder
    public CommandRunner WithExample()
    {
        var example = Path.Combine(RepositoryRoot, "example", "templates");
        foreach (var file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
        {
            // Keeps the layout relative to example/templates, so
            // example/templates/demo/assets/logo.svg becomes
            // <work>/templates/demo/assets/logo.svg.
            var target = Path.Combine(WorkDirectory, "templates", Path.GetRelativePath(example, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }

        return this;
    }

    public string TemplateFile(string relativePath) => Path.Combine(WorkDirectory, "templates", "demo", relativePath);

    public string OutputFile(string fileName) => Path.Combine(WorkDirectory, "templates_outputs", "demo", fileName);

    public static string RepositoryRoot { get; } = FindRepositoryRoot();

    private static string FindRepositoryRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test binaries' folder to the one holding TemplateStarter.slnx. If the
        // root is reached without finding it, Parent turns null and the loop throws.
        while (!File.Exists(Path.Combine(directory.FullName, "TemplateStarter.slnx")))
        {
            directory = directory.Parent!;
        }

        return directory.FullName;
    }

    public async Task<(int ExitCode, string Output)> RunAsync(params string[] args)
    {
        var previousOut = Console.Out;
        var output = new StringWriter();
        // Only standard output is swapped, so anything written to Console.Error is not in the
        // returned text.
        Console.SetOut(output);
        try
        {
            var exitCode = await EntryPoint.RunAsync(args);
            return (exitCode, output.ToString());
        }
        finally
        {
            // Restored in finally, so a command that throws does not leave the console redirected
            // for later tests.
            Console.SetOut(previousOut);
        }
    }

    public void Dispose()
    {
        // Leaves the folder before deleting it, because Windows will not remove a process's
        // current directory.
        Directory.SetCurrentDirectory(_previousDirectory);
        Directory.Delete(WorkDirectory, recursive: true);
    }
}
