/*
 * Runs the server project as a child process, once for each test class that uses it. It waits
 * until the server answers HTTP, then gives its address to the program through the AiCms__BaseUrl
 * environment variable, which .NET configuration reads as AiCms:BaseUrl. Uploaded media go to a
 * new temporary folder passed as --MediaPath, so tests can inspect the stored bytes. Dispose
 * clears the variable, stops the process and deletes that folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace TemplateStarter.Tests;

// Starts the stand-in AiCms server of stubs/AiCmsServer on a free loopback port and points the program at it
public sealed class AiCmsServerFixture : IDisposable
{
    private readonly Process _server;

    public string MediaPath { get; } = Directory.CreateTempSubdirectory("aicms-media-").FullName;

    public AiCmsServerFixture()
    {
        // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so the
        // server can bind that port itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var baseUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();

        var project = Path.Combine(CommandRunner.RepositoryRoot, "stubs", "AiCmsServer");
        // dotnet run builds the project before it starts, which is why the wait below allows up to
        // three minutes. The arguments after -- go to the server: --urls sets its address and
        // --MediaPath overrides its MediaPath setting.
        _server = Process.Start(new ProcessStartInfo("dotnet", ["run", "--project", project, "--", "--urls", baseUrl, "--MediaPath", MediaPath])
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true
        })!;
        // Redirected output has to be read, or the child can block once a pipe buffer fills. These
        // empty handlers read it and throw it away.
        _server.OutputDataReceived += (_, _) => { };
        _server.ErrorDataReceived += (_, _) => { };
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();

        using var client = new HttpClient();
        var deadline = DateTime.UtcNow.AddMinutes(3);
        // Any HTTP response, even a 404 for the unmapped root path, means the server is listening.
        // Connection errors are retried every half second until the deadline passes or the process
        // exits, and after that the exception escapes and construction fails.
        while (true)
        {
            try
            {
                client.GetAsync(baseUrl).GetAwaiter().GetResult();
                break;
            }
            catch (HttpRequestException) when (DateTime.UtcNow < deadline && !_server.HasExited)
            {
                Thread.Sleep(500);
            }
        }

        Environment.SetEnvironmentVariable("AiCms__BaseUrl", baseUrl);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("AiCms__BaseUrl", null);
        // Killing the whole process tree also stops the server process that dotnet run started
        // beneath it.
        _server.Kill(entireProcessTree: true);
        _server.WaitForExit();
        Directory.Delete(MediaPath, recursive: true);
    }
}
