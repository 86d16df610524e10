// Stand-in for the program outside the library: the execution context it hands to connectors.
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.ExecutionHost;

/// <summary>
/// The execution context, over the services of the program.
/// </summary>
public sealed class ExecutionContext(IServiceProvider serviceProvider) : IExecutionContext
{
    /// <inheritdoc />
    public IServiceProvider ServiceProvider => serviceProvider;

    /// <inheritdoc />
    public ITimeService TimeService => serviceProvider.GetRequiredService<ITimeService>();

    /// <inheritdoc />
    public IEntityStore EntityStore => serviceProvider.GetRequiredService<IEntityStore>();

    /// <inheritdoc />
    public IExecutionApplication Application => serviceProvider.GetService<IExecutionApplication>()!;

    /// <inheritdoc />
    public IExecutionRepository ExecutionRepository => serviceProvider.GetRequiredService<IExecutionRepository>();

    /// <inheritdoc />
    public object? GetService(Type serviceType) => serviceProvider.GetService(serviceType);
}

/// <summary>
/// The saving context, over the services of the program; new entities go to the entity store.
/// </summary>
public sealed class EntitySavingContext(IServiceProvider serviceProvider) : IEntitySavingContext
{
    /// <inheritdoc />
    public IEntityRepository Repository => serviceProvider.GetRequiredService<IEntityRepository>();

    /// <inheritdoc />
    public object? GetService(Type serviceType) => serviceProvider.GetService(serviceType);
}

/// <summary>
/// The clock of the machine and the local time zone of the program.
/// </summary>
public sealed class TimeService(TimeZoneInfo localTimeZone) : ITimeService
{
    /// <inheritdoc />
    public DateTime ConvertTimeToLocal(DateTime utcTime) => TimeZoneInfo.ConvertTimeFromUtc(utcTime, localTimeZone);

    /// <inheritdoc />
    public DateTime GetCurrentUtcTimeInSeconds() => DateTimeHelper.UtcNowInSeconds;
}
