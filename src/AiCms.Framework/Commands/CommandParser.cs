/*
 * Parses the command line against a fixed table of known commands, and the same table drives the
 * usage text. Parse returns null for no words, an unknown command, or too few positional
 * arguments.
 */
namespace AiCms.Framework.Commands;

public static class CommandParser
{
    // Name, arguments, how many arguments it needs, description
    private static readonly (string Name, string Arguments, int RequiredArguments, string Description)[] Commands =
    [
        ("list", "", 0, "List the templates in templates/"),
        ("validate", "<templateId>", 1, "Validate a template's data against its JSON schemas"),
        ("render", "<templateId>", 1, "Render every page of a template to templates_outputs/<templateId>/"),
        ("publish", "<templateId>", 1, "Publish a template, its assets and its pages to the AiCms server"),
        ("upload", "<file> [--dir <path>] [--description <text>] | <file> <file>...", 1, "Upload media files to the AiCms server"),
        ("categories", "", 0, "Show the AiCms server's category tree"),
        ("remote-list", "", 0, "List the templates on the AiCms server"),
    ];

    public static CommandOptions? Parse(string[] args)
    {
        if (args.Length == 0)
        {
            return null;
        }

        // Matching is case-insensitive. With no match, FirstOrDefault gives the default tuple,
        // whose Name is null.
        var command = Commands.FirstOrDefault(c => c.Name.Equals(args[0], StringComparison.OrdinalIgnoreCase));
        if (command.Name == null)
        {
            return null;
        }

        var options = new CommandOptions { Command = command.Name };
        for (var i = 1; i < args.Length; i++)
        {
            // A word starting with -- takes the next word as its value, keyed without the dashes;
            // e.g. upload a.png --dir img gives Arguments [a.png] and Options dir=img. A final --
            // word with nothing after it stays a plain argument, and a repeated option keeps its
            // last value.
            if (args[i].StartsWith("--") && i + 1 < args.Length)
            {
                options.Options[args[i][2..]] = args[++i];
            }
            else
            {
                options.Arguments.Add(args[i]);
            }
        }

        return options.Arguments.Count < command.RequiredArguments ? null : options;
    }

    public static void ShowUsage()
    {
        Console.WriteLine("Usage: TemplateStarter <command> [arguments]");
        Console.WriteLine("Run it from a folder that holds templates/.");
        Console.WriteLine();
        Console.WriteLine("Commands:");
        foreach (var command in Commands)
        {
            // TrimEnd drops the trailing space left when a command's Arguments text is empty.
            Console.WriteLine($"  {command.Name} {command.Arguments}".TrimEnd());
            Console.WriteLine($"      {command.Description}");
        }
    }
}
