using System;
using System.Runtime.Serialization;
using FendaVia.Em2s.Entities;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Base class of every entity of the system: an identity, naming fields, a parent and the services of the
    /// program that loaded it.
    /// </summary>
    [DataContract(Name = "EntityBase", Namespace = Constants.Core10Namespace)]
    public abstract class EntityBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBase"/> class with a new identifier.
        /// </summary>
        protected EntityBase()
        {
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBase"/> class with a new identifier and a name.
        /// </summary>
        /// <param name="name">Name of the entity.</param>
        protected EntityBase(string name)
            : this()
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the identifier of the entity.
        /// </summary>
        [DataMember]
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets or sets the name of the entity.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the mnemonic of the entity.
        /// </summary>
        [DataMember]
        public string Mnemonic { get; set; }

        /// <summary>
        /// Gets or sets the description of the entity.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the parent entity.
        /// </summary>
        public EntityBase Parent { get; set; }

        /// <summary>
        /// Gets or sets the services of the program that loaded the entity.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Saves the entity: runs what the entity does when it is saved.
        /// </summary>
        /// <param name="context">The saving context.</param>
        public void Save(IEntitySavingContext context)
        {
            ValidationHelper.IsNotNull(context, nameof(context));

            this.OnSave(context);
        }

        /// <summary>
        /// Called when the entity is saved.
        /// </summary>
        /// <param name="context">The saving context.</param>
        protected virtual void OnSave(IEntitySavingContext context)
        {
        }
    }
}
