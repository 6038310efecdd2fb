/*
 * Registers what the command-line program needs in the dependency-injection container:
 * configuration, logging, the template, render and validation services, an HTTP client for the
 * AiCms server, and one keyed handler per command. The keys must equal the names CommandParser
 * returns, because CommandDispatcher resolves a handler by exactly that key.
 */
using AiCms.Framework.Commands;
using AiCms.Framework.Services;
using AiCms.ScribanService.Abstractions;
using AiCms.ScribanService.Engine;
using AiCms.ScribanService.Factories;
using AiCms.Templates.Validation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace AiCms.Framework.Infrastructure;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection ConfigureServices(this IServiceCollection services)
    {
        // appsettings.json beside the program, then environment variables (AiCms__BaseUrl, ...)
        var configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .AddEnvironmentVariables()
            .Build();
        services.AddSingleton<IConfiguration>(configuration);

        // Logs go to standard error, so that standard output holds the command's results
        services.AddLogging(builder => builder
            .AddConfiguration(configuration.GetSection("Logging"))
            .AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace));

        services.AddSingleton<ITemplateThemeService, TemplateThemeService>();
        services.AddSingleton<ITemplateContextFactory, TemplateContextFactory>();
        services.AddSingleton<ITemplateRenderEngine, TemplateRenderEngine>();
        services.AddSingleton<IDataValidator, JsonSchemaDataValidator>();
        services.AddSingleton<ValidationService>();
        // This lambda runs whenever a client is created, so a missing AiCms:BaseUrl makes new Uri
        // throw at that point, not at registration. Commands that never resolve the API client run
        // without it.
        services.AddHttpClient<IAiCmsApiClient, AiCmsApiClient>(client =>
            client.BaseAddress = new Uri(configuration["AiCms:BaseUrl"]!));

        services.AddSingleton<CommandDispatcher>();
        // Handlers are transient, so each dispatch gets a new instance.
        services.AddKeyedTransient<ICommandHandler, ListCommandHandler>("list");
        services.AddKeyedTransient<ICommandHandler, ValidateCommandHandler>("validate");
        services.AddKeyedTransient<ICommandHandler, RenderCommandHandler>("render");
        services.AddKeyedTransient<ICommandHandler, PublishCommandHandler>("publish");
        services.AddKeyedTransient<ICommandHandler, UploadCommandHandler>("upload");
        services.AddKeyedTransient<ICommandHandler, CategoriesCommandHandler>("categories");
        services.AddKeyedTransient<ICommandHandler, RemoteListCommandHandler>("remote-list");

        return services;
    }
}
