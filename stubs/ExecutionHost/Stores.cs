// Stand-in for the program outside the library: its entity store, execution repository, connector status service,
// alarm service and standard quantities, kept in memory.
using System.Collections.Concurrent;
using System.Reflection;
using FendaVia.Em2s.Alarms;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s.ExecutionHost;

/// <summary>
/// The loaded entities; saving adds to them.
/// </summary>
public sealed class EntityStore : IEntityStore, IEntityRepository
{
    private readonly List<EntityBase> entities = [];

    /// <inheritdoc />
    public void Add(EntityBase entity)
    {
        lock (this.entities)
        {
            this.entities.Add(entity);
        }
    }

    /// <inheritdoc />
    public IEnumerable<T> GetAll<T>()
        where T : EntityBase
    {
        lock (this.entities)
        {
            return this.entities.OfType<T>().ToList();
        }
    }
}

/// <summary>
/// Keeps the properties marked <see cref="ExecutionPersistableAttribute"/> of each entity, by entity id.
/// </summary>
public sealed class ExecutionRepository : IExecutionRepository
{
    private readonly ConcurrentDictionary<Guid, Dictionary<PropertyInfo, object?>> states = new();

    /// <inheritdoc />
    public void Save(EntityBase entity) => this.states[entity.Id] = GetPersistableProperties(entity.GetType()).ToDictionary(property => property, property => property.GetValue(entity));

    /// <inheritdoc />
    public void Fill(EntityBase entity)
    {
        if (this.states.TryGetValue(entity.Id, out var state))
        {
            foreach (var (property, value) in state)
            {
                property.SetValue(entity, value);
            }
        }
    }

    // Each type of the hierarchy is read on its own, so that private setters are found on the type that declares them.
    private static IEnumerable<PropertyInfo> GetPersistableProperties(Type? type)
    {
        for (; type != null; type = type.BaseType)
        {
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (property.IsDefined(typeof(ExecutionPersistableAttribute)))
                {
                    yield return property;
                }
            }
        }
    }
}

/// <summary>
/// The status of each connector, by connector id; unknown until one is set.
/// </summary>
public sealed class ConnectorStatusService : IConnectorStatusService
{
    private readonly ConcurrentDictionary<Guid, ConnectorStatus> statuses = new();

    /// <inheritdoc />
    public Task<ConnectorStatus> GetConnectorStatusAsync(Guid connectorId) => Task.FromResult(this.statuses.GetValueOrDefault(connectorId, ConnectorStatus.Unknown));

    /// <inheritdoc />
    public Task SetConnectorStatusAsync(Guid connectorId, ConnectorStatus status)
    {
        this.statuses[connectorId] = status;
        return Task.CompletedTask;
    }
}

/// <summary>
/// Keeps the raised alarms until they are deleted.
/// </summary>
public sealed class AlarmManager : IAlarmManager
{
    private readonly List<(Alarm Alarm, DateTime Time)> raised = [];

    /// <summary>
    /// Gets the raised alarms that are not deleted, with the time each was raised.
    /// </summary>
    public IReadOnlyList<(Alarm Alarm, DateTime Time)> Raised
    {
        get
        {
            lock (this.raised)
            {
                return this.raised.ToList();
            }
        }
    }

    /// <inheritdoc />
    public void Raise(Alarm alarm, DateTime time)
    {
        lock (this.raised)
        {
            this.raised.Add((alarm, time));
        }
    }

    /// <inheritdoc />
    public void Delete(DeleteAlarmSampleCriteria criteria)
    {
        lock (this.raised)
        {
            this.raised.RemoveAll(sample => criteria.Alarms.Contains(sample.Alarm));
        }
    }
}

/// <summary>
/// The standard quantities, one instance each.
/// </summary>
public sealed class StandardQuantityService : IStandardQuantityService
{
    private readonly ConcurrentDictionary<SystemQuantities, Quantity> quantities = new();

    /// <inheritdoc />
    public Quantity GetStandardQuantity(SystemQuantities quantity) => this.quantities.GetOrAdd(quantity, key => new Quantity { Name = key.ToString() });
}
