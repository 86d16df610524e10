using System;
using System.Collections.Generic;

namespace FendaVia.Em2s.Execution
{
    /// <summary>
    /// The context in which the program runs connectors; handed in by the program.
    /// </summary>
    public interface IExecutionContext : IServiceProvider
    {
        /// <summary>
        /// Gets the services of the program.
        /// </summary>
        IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// Gets the time service.
        /// </summary>
        ITimeService TimeService { get; }

        /// <summary>
        /// Gets the store of the entities.
        /// </summary>
        IEntityStore EntityStore { get; }

        /// <summary>
        /// Gets the running application.
        /// </summary>
        IExecutionApplication Application { get; }

        /// <summary>
        /// Gets the repository of the execution state of entities.
        /// </summary>
        IExecutionRepository ExecutionRepository { get; }
    }

    /// <summary>
    /// The clock and the local time of the program.
    /// </summary>
    public interface ITimeService
    {
        /// <summary>
        /// Converts a UTC time to the local time of the program.
        /// </summary>
        DateTime ConvertTimeToLocal(DateTime utcTime);

        /// <summary>
        /// Gets the current UTC time without its fraction of a second.
        /// </summary>
        DateTime GetCurrentUtcTimeInSeconds();
    }

    /// <summary>
    /// Keeps the execution state of entities: their properties marked <see cref="ExecutionPersistableAttribute"/>.
    /// </summary>
    public interface IExecutionRepository
    {
        /// <summary>
        /// Loads the stored execution state into <paramref name="entity"/>.
        /// </summary>
        void Fill(EntityBase entity);

        /// <summary>
        /// Stores the execution state of <paramref name="entity"/>.
        /// </summary>
        void Save(EntityBase entity);
    }

    /// <summary>
    /// The entities loaded by the program.
    /// </summary>
    public interface IEntityStore
    {
        /// <summary>
        /// Gets every entity of type <typeparamref name="T"/>.
        /// </summary>
        IEnumerable<T> GetAll<T>()
            where T : EntityBase;
    }

    /// <summary>
    /// The running application of the program.
    /// </summary>
    public interface IExecutionApplication
    {
    }

    /// <summary>
    /// The context of an acquisition.
    /// </summary>
    public interface IAcquisitionContextBase
    {
        /// <summary>
        /// Gets the store of the entities.
        /// </summary>
        IEntityStore EntityStore { get; }

        /// <summary>
        /// Gets the running application.
        /// </summary>
        IExecutionApplication Application { get; }

        /// <summary>
        /// Gets the time service.
        /// </summary>
        ITimeService TimeService { get; }

        /// <summary>
        /// Gets the repository of the execution state of entities.
        /// </summary>
        IExecutionRepository ExecutionRepository { get; }

        /// <summary>
        /// Gets the progress of the acquisition.
        /// </summary>
        IProgress Progress { get; }

        /// <summary>
        /// Reports a warning; without arguments the message is kept as it is.
        /// </summary>
        void ReportWarning(string message, params object[] args);

        /// <summary>
        /// Reports an error; without arguments the message is kept as it is.
        /// </summary>
        void ReportError(string message, params object[] args);
    }

    /// <summary>
    /// Marks a property that belongs to the execution state of an entity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExecutionPersistableAttribute : Attribute
    {
    }
}
