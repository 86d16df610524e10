using System;

namespace FendaVia.Em2s.Entities
{
    /// <summary>
    /// The context in which the program saves entities; handed in by the program.
    /// </summary>
    public interface IEntitySavingContext : IServiceProvider
    {
        /// <summary>
        /// Gets the repository that receives new entities.
        /// </summary>
        IEntityRepository Repository { get; }
    }

    /// <summary>
    /// Receives the entities to save.
    /// </summary>
    public interface IEntityRepository
    {
        /// <summary>
        /// Adds <paramref name="entity"/> to the entities to save.
        /// </summary>
        void Add(EntityBase entity);
    }
}
