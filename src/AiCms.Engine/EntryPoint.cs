/*
 * Turns command-line arguments into an exit code. Parsed options go to a CommandDispatcher
 * resolved from a freshly configured service container, and its result is returned. Arguments that
 * cannot be parsed print usage and return 1 before any services are built. An exception from
 * dispatch is printed with its stack trace and also yields 1.
 */
using AiCms.Framework.Commands;
using AiCms.Framework.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace TemplateStarter
{
    public static class EntryPoint
    {
        public static async Task<int> RunAsync(string[] args)
        {
            // Parse command line arguments
            var options = CommandParser.Parse(args);
            if (options == null)
            {
                CommandParser.ShowUsage();
                return 1;
            }

            // Setup service collection
            var services = new ServiceCollection();
            services.ConfigureServices();

            // Build service provider
            var serviceProvider = services.BuildServiceProvider();

            try
            {
                // Dispatch the command
                var dispatcher = serviceProvider.GetRequiredService<CommandDispatcher>();
                return await dispatcher.DispatchAsync(options);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error: {ex.Message}");
                Console.WriteLine(ex.StackTrace);
                return 1;
            }
            finally
            {
                // This runs after both success and failure, so services created during dispatch
                // are released either way.
                if (serviceProvider is IAsyncDisposable asyncDisposable)
                {
                    await asyncDisposable.DisposeAsync();
                }
            }
        }
    }
}
