/*
 * Runs the commands that talk to the server against the fixture's running instance, with a new
 * working folder holding the example for each test. The constructor sets the credentials the
 * server's login accepts through AiCms__UserName and AiCms__Password. Dispose clears them so later
 * tests see none. xUnit shares one fixture across the class, so templates, posts, ids and stored
 * media on the server carry over from one test to the next.
 */
namespace TemplateStarter.Tests;

public sealed class RemoteTests : IClassFixture<AiCmsServerFixture>, IDisposable
{
    private readonly AiCmsServerFixture _server;
    private readonly CommandRunner _runner = new CommandRunner().WithExample();

    public RemoteTests(AiCmsServerFixture server)
    {
        _server = server;
        Environment.SetEnvironmentVariable("AiCms__UserName", "admin");
        Environment.SetEnvironmentVariable("AiCms__Password", "admin-password");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("AiCms__UserName", null);
        Environment.SetEnvironmentVariable("AiCms__Password", null);
        _runner.Dispose();
    }

    [Fact]
    public async Task PublishPutsTheTemplateItsAssetAndItsPagesOnTheServer()
    {
        var (exitCode, output) = await _runner.RunAsync("publish", "demo");
        // remote-list runs after publish so that the template just created appears in its output.
        var (_, remoteList) = await _runner.RunAsync("remote-list");

        Assert.Equal(0, exitCode);
        // Post ids are matched loosely because the server takes them from one counter shared with
        // templates and media, so they depend on what earlier tests created.
        Assert.Matches(@"Page index: post \d+, category 1\r?\n", output);
        Assert.Matches(@"Page about: post \d+, category 2\r?\n", output);
        Assert.Matches(@"Asset logo.svg: http://127.0.0.1:\d+/media/\d+/logo.svg", output);
        var stored = Assert.Single(Directory.GetFiles(_server.MediaPath, "logo.svg", SearchOption.AllDirectories));
        // The stored file must match the template's own asset byte for byte.
        Assert.Equal(File.ReadAllBytes(_runner.TemplateFile("assets/logo.svg")), File.ReadAllBytes(stored));
        // remote-list prints tab-separated fields, here the template's name and version.
        Assert.Contains("\tDemo Site\t1.0.0\t", remoteList);
    }

    [Fact]
    public async Task UploadOneFileWithOptionsOrSeveralAtOnce()
    {
        // A single file goes through the one-file upload, with the --dir and --description
        // options.
        var (oneExitCode, one) = await _runner.RunAsync("upload", _runner.TemplateFile("assets/logo.svg"), "--dir", "images", "--description", "Logo");
        // Two files go through the batch upload. The order of the printed lines follows the order
        // of the arguments.
        var (batchExitCode, batch) = await _runner.RunAsync("upload", _runner.TemplateFile("template.json"), _runner.TemplateFile("pages/index.sbn"));
        // The missing file is skipped with a warning, so fewer files are uploaded than named and
        // the exit code is 1.
        var (partExitCode, part) = await _runner.RunAsync("upload", _runner.TemplateFile("template.json"), _runner.TemplateFile("nosuch.svg"));

        Assert.Equal(0, oneExitCode);
        Assert.Matches(@"logo.svg: http://127.0.0.1:\d+/media/\d+/logo.svg", one);
        Assert.Equal(0, batchExitCode);
        Assert.Matches(@"template.json: http://\S+/template.json\r?\nindex.sbn: http://\S+/index.sbn", batch);
        Assert.Equal(1, partExitCode);
        Assert.Contains("Warning: File not found", part);
    }

    [Fact]
    public async Task CategoriesPrintsChildrenUnderTheirParent()
    {
        var (exitCode, output) = await _runner.RunAsync("categories");

        Assert.Equal(0, exitCode);
        // A child is printed two spaces in under its parent. Siblings follow the server's
        // displayOrder, so About and its child Team come before News.
        Assert.Matches(@"About \(/about\)\r?\n  Team \(/about/team\)\r?\nNews", output);
    }

    [Fact]
    public async Task RefusedLoginOrMissingUserNameFails()
    {
        // A wrong password is refused by the server with its message. Then, with no user name at
        // all, the error names the missing AiCms:UserName setting.
        Environment.SetEnvironmentVariable("AiCms__Password", "wrong");
        var (refusedExitCode, refused) = await _runner.RunAsync("remote-list");
        Environment.SetEnvironmentVariable("AiCms__UserName", null);
        var (missingExitCode, missing) = await _runner.RunAsync("remote-list");

        Assert.Equal(1, refusedExitCode);
        Assert.Contains("Error: Login failed: Invalid user name or password", refused);
        Assert.Equal(1, missingExitCode);
        Assert.Contains("Error: AiCms:UserName not configured", missing);
    }
}
