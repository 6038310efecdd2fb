/*
 * Checks template data validation through the validate and render commands, and also by calling
 * JsonSchemaDataValidator directly. Data is named by keys such as page:index, component:hero and
 * navigation-settings; the last one holds the Navigation layout component's data. Each test edits
 * its own copy of the example first, so a test sees only its own changes.
 */
using AiCms.Framework.Services;
using AiCms.Templates.Validation;
using Microsoft.Extensions.Logging.Abstractions;

namespace TemplateStarter.Tests;

public class ValidationTests
{
    [Fact]
    public async Task TheExamplePassesValidation()
    {
        using var runner = new CommandRunner().WithExample();

        var (exitCode, output) = await runner.RunAsync("validate", "demo");

        Assert.Equal(0, exitCode);
        Assert.Contains("Failed: 0", output);
        // The report lists every data key it checked, and page:index is one of them.
        Assert.Contains("Data: page:index", output);
    }

    [Fact]
    public async Task SchemasThatShareAnIdAreEachCheckedAgainstTheirOwnData()
    {
        using var runner = new CommandRunner().WithExample();
        // Both page schemas get the same $id. Validation must still apply each page's own schema,
        // so about's required heading is checked against about's data only, and nothing fails.
        const string id = "\"$id\": \"https://demo.example/page.schema.json\", ";
        var indexSchema = runner.TemplateFile("pages/index.schema.json");
        // Insert(1, …) places the $id just after the opening brace, which assumes the file begins
        // with it.
        File.WriteAllText(indexSchema, File.ReadAllText(indexSchema).Insert(1, id));
        File.WriteAllText(runner.TemplateFile("pages/about.schema.json"), "{ " + id + "\"required\": [ \"heading\" ] }");

        var (exitCode, report) = await runner.RunAsync("validate", "demo");

        Assert.Equal(0, exitCode);
        Assert.Contains("Failed: 0", report);
    }

    [Fact]
    public async Task DataThatBreaksItsSchemaFailsValidateAndStopsRender()
    {
        using var runner = new CommandRunner().WithExample();
        var dataFile = runner.TemplateFile("pages/index.data.json");
        // Replacing the string "What is here" with the number 42 breaks the type expected at
        // $.intro.heading.
        File.WriteAllText(dataFile, File.ReadAllText(dataFile).Replace("\"What is here\"", "42"));

        var (validateExitCode, report) = await runner.RunAsync("validate", "demo");
        var (renderExitCode, renderOutput) = await runner.RunAsync("render", "demo");

        Assert.Equal(1, validateExitCode);
        Assert.Contains("Data: page:index", report);
        Assert.Contains("Path: $.intro.heading", report);
        Assert.Equal(1, renderExitCode);
        // render validates first and stops with a summary line for each failing key.
        Assert.Contains("  - page:index: 1 error(s)", renderOutput);
        // Directory.GetFiles throws when the folder is missing, so this also requires render to
        // have created templates_outputs while writing no file into it.
        Assert.Empty(Directory.GetFiles(Path.Combine(runner.WorkDirectory, "templates_outputs"), "*", SearchOption.AllDirectories));
    }

    [Fact]
    public async Task MissingSchemaIsSkippedOnlyWhenTheOptionsAllowIt()
    {
        using var runner = new CommandRunner().WithExample();
        // Built by hand with a logger that discards output. It depends on the current directory
        // being the runner's working folder, where the copied templates are.
        var validator = new JsonSchemaDataValidator(new TemplateThemeService(NullLogger<TemplateThemeService>.Instance));

        // hero has no schema. By default that gives a valid result flagged SchemaNotFound.
        var skipped = await validator.ValidateAsync("demo", "component:hero");
        // With SkipIfSchemaNotFound turned off, the missing schema is instead one error naming
        // hero.schema.json.
        var strict = await validator.ValidateAsync("demo", "component:hero", new ValidationOptions { SkipIfSchemaNotFound = false });

        Assert.True(skipped.SchemaNotFound);
        Assert.True(skipped.IsValid);
        Assert.False(strict.IsValid);
        Assert.Contains("hero.schema.json", Assert.Single(strict.Errors).Message);
    }

    [Fact]
    public async Task MissingDataIsValidatedAsEmptyAndMaxErrorsCapsTheErrorsKept()
    {
        using var runner = new CommandRunner().WithExample();
        var dataFile = runner.TemplateFile("components/layout/Navigation.data.json");
        var validator = new JsonSchemaDataValidator(new TemplateThemeService(NullLogger<TemplateThemeService>.Instance));

        // With the data file deleted, the data is validated as empty, so the only error concerns
        // the required brand.
        File.Delete(dataFile);
        var missing = await validator.ValidateAsync("demo", "navigation-settings");
        // brand as a number and links as a string give two errors, at $.brand and $.links.
        File.WriteAllText(dataFile, """{ "brand": 1, "links": "none" }""");
        var all = await validator.ValidateAsync("demo", "navigation-settings");
        // MaxErrors of 1 keeps only one of those two errors.
        var capped = await validator.ValidateAsync("demo", "navigation-settings", new ValidationOptions { MaxErrors = 1 });

        Assert.False(missing.IsValid);
        Assert.Contains("brand", Assert.Single(missing.Errors).Message);
        // Order() sorts the paths because the order in which errors are reported is not relied on.
        Assert.Equal(["$.brand", "$.links"], all.Errors.Select(error => error.Path).Order());
        Assert.Single(capped.Errors);
    }
}
