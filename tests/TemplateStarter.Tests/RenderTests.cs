/*
 * Renders the example's demo template in a temporary folder and checks the HTML written under
 * templates_outputs/demo. It covers the layout, head metadata, navigation, footer and page body
 * together, a page that fails to parse, url helpers given an empty path, an unknown template and
 * the list command.
 */
namespace TemplateStarter.Tests;

public class RenderTests
{
    [Fact]
    public async Task RenderWritesEveryPageWithLayoutHeadAndComponents()
    {
        using var runner = new CommandRunner().WithExample();

        // The render command prints the names of the files it writes.
        var (exitCode, output) = await runner.RunAsync("render", "demo");

        Assert.Equal(0, exitCode);
        Assert.Contains("index.html", output);
        var index = File.ReadAllText(runner.OutputFile("index.html"));
        Assert.Contains("<html lang=\"en\">", index);
        Assert.Contains("<body class=\"demo-site\">", index);
        Assert.Contains("<title>Demo Site - Home</title>", index);
        Assert.Contains("<meta content=\"Demo Site - Home\" property=\"og:title\">", index);
        Assert.Contains("<meta content=\"@aicms_demo\" name=\"twitter:site\">", index);
        Assert.Contains("<a href=\"/about.html\">About</a>", index);
        Assert.Contains("<h1>Welcome to the demo site</h1>", index);
        // The footer shows the current year, so the expected text is built from DateTime.Now.
        Assert.Contains($"&copy; {DateTime.Now.Year} Demo Site", index);
        Assert.Contains("<title>Demo Site - About</title>", File.ReadAllText(runner.OutputFile("about.html")));
    }

    [Fact]
    public async Task PageThatDoesNotParseGetsTheErrorPageAndTheOthersAreStillWritten()
    {
        using var runner = new CommandRunner().WithExample();
        File.WriteAllText(runner.TemplateFile("pages/about.sbn"), "<p>fine</p>\n{{ if }\n");

        var (exitCode, output) = await runner.RunAsync("render", "demo");

        // The run exits with 1, yet every page is still written. The failing page gets an error
        // page naming it and listing the parse errors.
        Assert.Equal(1, exitCode);
        Assert.Contains("Line 2, Column 7", output);
        var about = File.ReadAllText(runner.OutputFile("about.html"));
        Assert.Contains("<title>Page Render Error</title>", about);
        Assert.Contains("<code>about</code>", about);
        Assert.Contains("<li>Line 2, Column 7", about);
        Assert.True(File.Exists(runner.OutputFile("index.html")));
    }

    [Fact]
    public async Task UrlHelpersTakeAnEmptyPathAsTheHomePage()
    {
        using var runner = new CommandRunner().WithExample();
        // Three links: an empty path, a path that is only a query, and url_page given only a
        // fragment.
        File.WriteAllText(runner.TemplateFile("pages/about.sbn"), "<a href=\"{{ url '' false }}\">a</a><a href=\"{{ url '?q=1' false }}\">b</a><a href=\"{{ url_page '#team' }}\">c</a>");

        var (exitCode, _) = await runner.RunAsync("render", "demo");

        Assert.Equal(0, exitCode);
        // Each resolves against the home page: '' becomes "/", '?q=1' becomes "/?q=1" and '#team'
        // becomes "/index.html#team".
        Assert.Contains("<a href=\"/\">a</a><a href=\"/?q=1\">b</a><a href=\"/index.html#team\">c</a>", File.ReadAllText(runner.OutputFile("about.html")));
    }

    [Fact]
    public async Task UnknownTemplateFails()
    {
        using var runner = new CommandRunner().WithExample();

        var (exitCode, output) = await runner.RunAsync("render", "nosuch");

        Assert.Equal(1, exitCode);
        // An id with no template folder prints the not-found message and exits with 1.
        Assert.Contains("Template 'nosuch' not found", output);
    }

    [Fact]
    public async Task ListShowsTheTemplates()
    {
        using var runner = new CommandRunner().WithExample();

        var (exitCode, output) = await runner.RunAsync("list");

        Assert.Equal(0, exitCode);
        // list prints the id, name, version and description of each template, separated by tabs.
        Assert.Contains("demo\tDemo Site\t1.0.0\tA small site that shows each part of a template", output);
    }
}
