namespace AiCms.Framework.Commands;

// A parsed command line: the command, its arguments and its --name value options
public class CommandOptions
{
    public string Command { get; init; } = string.Empty;
    public List<string> Arguments { get; } = new();
    public Dictionary<string, string> Options { get; } = new(StringComparer.OrdinalIgnoreCase);
}
