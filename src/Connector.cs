/*
 * Connector entities keep a reference to an execution fault time series and expose a status that
 * is read and written through IConnectorStatusService. On save, if the reference has no id yet, a
 * SystemTimeSeries is created with the None standard quantity, a NoneDataConnectorSource and this
 * connector as parent, and is then added to the repository. Status reads and writes pass through
 * the status field as a cache. The first read fetches the value synchronously from the service in
 * a new dependency injection scope. A write calls the service only when the new value differs from
 * the cached one.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents a Connector.
    /// </summary>
    [DataContract(Name = "Connector", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
    public abstract class Connector : EntityBase
    {
        /// <summary>
        /// Represents the execution fault time series.
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.ExecutionFaultTimeSeries))]
        [DataMember(Name = "ExecutionFaultTimeSeries")]
        [ConfigurationPersistable]
        private EntityReference<SystemTimeSeries> ExecutionFaultTimeSeriesReference { get; set; } = new(false);

        /// <summary>
        /// Cached status, where null means not fetched yet; derived or same-assembly code that
        /// assigns it changes what Status returns without calling the service.
        /// </summary>
        protected internal ConnectorStatus? status;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Connector"/> class.
        /// </summary>
        protected Connector()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Connector"/> class.
        /// </summary>
        /// <param name="name"></param>
        protected Connector(string name) : base(name)
        {
        }
        
        /// <summary>
        /// Gets the connector status.
        /// </summary>
        public ConnectorStatus Status
        {
            get => GetConnectorStatus();
            protected set
            {
                // Values outside the ConnectorStatus enum are rejected before any service call or
                // cache change.
                ValidationHelper.IsDefined(value, nameof(value));
                SetConnectorStatus(value);
            }
        }

        /// <summary>
        /// Gets or sets the scheduler configuration.
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.Scheduler))]
        [DataMember]
        [ConfigurationPersistable]
        public SchedulerConfiguration? Scheduler { get; set; }

        /// <summary>
        /// Gets or sets connector fault alarm configuration.
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.ConnectorFaultAlarms))]
        [DataMember]
        [ConfigurationPersistable]
        public ConnectorFaultAlarms? ConnectorFaultAlarms { get; set; }

        /// <summary>
        /// Gets the execution fault time series.
        /// </summary>
        public SystemTimeSeries ExecutionFaultTimeSeries
        {
            get => this.ExecutionFaultTimeSeriesReference.Instance!;
            set => this.ExecutionFaultTimeSeriesReference.Instance = value;
        }

        /// <inheritdoc />
        protected override void OnSave(IEntitySavingContext context)
        {
            base.OnSave(context);
            // The series is created only while the reference id is null, so every save after the
            // first one that sets the id skips creation.
            if (this.ExecutionFaultTimeSeriesReference.Id != null) return;

            var standardQuantity = context.GetService<IStandardQuantityService>().GetStandardQuantity(SystemQuantities.None);
            var executionFaultTimeSeries = new SystemTimeSeries
            {
                Name = (string)LocalizableString.FromResource(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.ExecutionFaultTimeSeries)),
                Quantity = standardQuantity,
                Source = new NoneDataConnectorSource(),
                Parent = this
            };

            // The id is set on the reference before the series is added to the repository, so the
            // next OnSave returns early.
            this.ExecutionFaultTimeSeriesReference.Id = executionFaultTimeSeries.Id;
            context.Repository.Add(executionFaultTimeSeries);
        }

        private ConnectorStatus GetConnectorStatus()
        {
            // Because of ??=, the service is queried only while the cache is null; later reads
            // return the cached value and do not see changes made elsewhere. The caller's thread
            // blocks until the asynchronous lookup completes.
            var value = this.status ??= AsyncHelper.RunSynchronously(
                async () =>
                {
                    // A fresh scope is created for each call, and scoped services are disposed
                    // when it ends.
                    using var scope = ServiceProvider.GetService<IServiceProvider>().CreateScope();
                    return await ServiceProviderServiceExtensions.GetService<IConnectorStatusService>(scope.ServiceProvider).GetConnectorStatusAsync(this);
                });
            
            return value;
        }
        
        private void SetConnectorStatus(ConnectorStatus status)
        {
            // When the cache is null, the comparison with a defined value is false, so the first
            // write always reaches the service.
            if (this.status == status) return;
            AsyncHelper.RunSynchronously(
                async () =>
                {
                    using var scope = ServiceProvider.GetService<IServiceProvider>().CreateScope();
                    await ServiceProviderServiceExtensions.GetService<IConnectorStatusService>(scope.ServiceProvider).SetConnectorStatusAsync(this, status);
                });
            // The cache is updated only after the service call completes; if that call throws, the
            // cached value stays as it was.
            this.status = status;
        }
    }
}
