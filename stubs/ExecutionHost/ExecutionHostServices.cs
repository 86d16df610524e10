// Stand-in for the program outside the library: registers its services the way the program does.
using FendaVia.Em2s.Alarms;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using Lordetro.Em2s.Application.Observability;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.ExecutionHost;

/// <summary>
/// Registers the in-memory stand-ins of the program with the services that the library reads.
/// </summary>
public static class ExecutionHostServices
{
    /// <summary>
    /// Adds the execution context, its stores, the status and alarm services, the metrics and the options.
    /// </summary>
    /// <param name="services">The services of the program.</param>
    /// <param name="localTimeZone">The local time zone of the program.</param>
    /// <param name="firstAcquisition">Sets the first-acquisition options, as the program's settings do.</param>
    public static IServiceCollection AddExecutionHost(this IServiceCollection services, TimeZoneInfo localTimeZone, Action<FirstAcquisitionDataConnectorOptions>? firstAcquisition = null)
    {
        services.AddMetrics();
        services.AddSingleton<DataConnectorInstrumentation>();
        services.AddOptions<FirstAcquisitionDataConnectorOptions>().Configure(options => firstAcquisition?.Invoke(options));
        services.AddOptions<AlarmManagerOptions>();
        services.AddSingleton<ITimeService>(new TimeService(localTimeZone));
        services.AddSingleton<EntityStore>();
        services.AddSingleton<IEntityStore>(provider => provider.GetRequiredService<EntityStore>());
        services.AddSingleton<IEntityRepository>(provider => provider.GetRequiredService<EntityStore>());
        services.AddSingleton<IExecutionRepository, ExecutionRepository>();
        services.AddSingleton<IConnectorStatusService, ConnectorStatusService>();
        services.AddSingleton<AlarmManager>();
        services.AddSingleton<IAlarmManager>(provider => provider.GetRequiredService<AlarmManager>());
        services.AddSingleton<IStandardQuantityService, StandardQuantityService>();
        services.AddSingleton<IExecutionContext, ExecutionContext>();
        services.AddSingleton<IEntitySavingContext, EntitySavingContext>();
        return services;
    }
}
