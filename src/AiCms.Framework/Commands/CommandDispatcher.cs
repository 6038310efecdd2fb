using Microsoft.Extensions.DependencyInjection;

namespace AiCms.Framework.Commands;

// A command's handler, registered under the command's name
public interface ICommandHandler
{
    Task<int> HandleAsync(CommandOptions options);
}

public class CommandDispatcher
{
    private readonly IServiceProvider _serviceProvider;

    public CommandDispatcher(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    // Runs the command's handler and returns its exit code: 0 on success, 1 on failure
    public Task<int> DispatchAsync(CommandOptions options)
    {
        return _serviceProvider.GetRequiredKeyedService<ICommandHandler>(options.Command).HandleAsync(options);
    }
}
