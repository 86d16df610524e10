using System;
using System.Runtime.Serialization;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Reference from one entity to another, by identifier and, once resolved, by instance.
    /// </summary>
    /// <typeparam name="T">Type of the referenced entity.</typeparam>
    /// <remarks>Its data contract holds the identifier alone.</remarks>
    [DataContract(Namespace = Constants.Core10Namespace)]
    public sealed class EntityReference<T>
        where T : EntityBase
    {
        private T instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityReference{T}"/> class that is not required.
        /// </summary>
        public EntityReference()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityReference{T}"/> class.
        /// </summary>
        /// <param name="isRequired">Whether the configuration must set the reference.</param>
        public EntityReference(bool isRequired)
        {
            this.IsRequired = isRequired;
        }

        /// <summary>
        /// Gets whether the configuration must set the reference.
        /// </summary>
        public bool IsRequired { get; }

        /// <summary>
        /// Gets or sets the referenced instance; setting it sets <see cref="Id"/> to the instance identifier.
        /// </summary>
        public T Instance
        {
            get => this.instance;
            set
            {
                this.instance = value;
                this.Id = value?.Id;
            }
        }

        /// <summary>
        /// Gets or sets the identifier of the referenced entity.
        /// </summary>
        [DataMember]
        public Guid? Id { get; set; }
    }
}
