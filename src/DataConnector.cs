using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using FendaVia.Em2s.Alarms;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Observability;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents a data connector.
    /// </summary>
    [DataContract(Name = "DataConnector", Namespace = Constants.Core10Namespace)]
    public abstract class DataConnector : Connector
    {
        private const double ConnectorFailedDataSampleValue = 1;
        private const double ConnectorSucceedDataSampleValue = 0;
        /// <summary>
        /// Guards only the acquisitionInProgress check-and-set in Acquire.
        /// </summary>
        private object acquisitionLock;
        [Obsolete("Use lastAcquisitionTime field which represents the system last acquisition time")]
        private DateTime? lastAcquisitionEndTime;

        private DateTime? lastAcquisitionTime;

        private bool acquisitionInProgress;

        private DataConnectorFirstAcquisitionStrategyBase firstAcquisitionStrategy;

        /// <summary>
        /// How much time, in the past, to go when acquiring data for already existing data sample. This allows to extend
        /// acquisition interval and repeat data acquisition for already existing data samples.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.ReacquisitionWindow))]
        [PositiveTimeSpan]
        public TimeSpan ReacquisitionWindow { get; set; } = new TimeSpan(0, 0, 0);

        /// <summary>
        /// How much time, in the future, to go when acquiring data. This allows to extend acquisition interval and acquire
        /// yet non existing data (which typically does not exist because of delay between the time when data was collected
        /// and the time when it is available from the data source system).
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.PredictiveAcquisitionWindow))]
        [PositiveTimeSpan]
        public TimeSpan PredictiveAcquisitionWindow { get; set; } = new TimeSpan(0, 0, 0);

        /// <summary>
        /// Initializes a new instance of <see cref="DataConnector"/> class.
        /// </summary>
        protected DataConnector()
        {
            this.SystemTimeZoneReference = new EntityReference<SystemTimeZone>();
            this.acquisitionLock = new object();
            // Only the parameterless constructor applies the configured default warning period.
            // The named constructor leaves it at zero.
            this.WarningPeriodMissingData = ConnectorsSection.Current.GlobalDataConnectorsSettings.DefaultWarningPeriodMissingData;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DataConnector"/> class with <paramref name="name"/> as its name.
        /// </summary>
        /// <param name="name">Name of the data connector.</param>
        [Obsolete("Use the parameterless constructor and set the name to the Name property")]
        protected DataConnector(string name)
            : base(name)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(name, nameof(name));

            this.SystemTimeZoneReference = new EntityReference<SystemTimeZone>();
            this.acquisitionLock = new object();
        }

        /// <summary>
        /// Gets or sets the time offset (in terms of <see cref="TimeSpan"/>) to apply on all data samples when acquiring.
        /// Thus, gives the difference between data source system time and system time used by the application instance.
        /// This time offset is added to acquired data sample times to convert them to the system time used by the application
        /// instance. This is useful when data source system does not match the geographical location of the system time used
        /// by application instance (for example to quote the US whereas the application instance has a system time set to be
        /// in Europe).
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.TimeOffset))]
        public TimeSpan TimeOffset { get; set; }

        /// <summary>
        /// Gets or sets how long to wait before raising a missing data warning.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [ConfigurationPersistable]
        [Range(typeof(TimeSpan), "00:00:00", "999999.23:59:59")]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.DataConnectorWarningPeriodMissingData))]
        public TimeSpan WarningPeriodMissingData { get; set; }

        /// <summary>
        /// Gets or sets how long to wait before raising a missing data error.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [ConfigurationPersistable]
        [Range(typeof(TimeSpan), "00:00:00", "999999.23:59:59")]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.DataConnectorErrorPeriodMissingData))]
        public TimeSpan ErrorPeriodMissingData { get; set; }

        /// <summary>
        /// Gets or sets the strategy to adopt for data acquisition at the very first acquisition.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.DataConnectorFirstAcquisitionStrategy))]
        [Required]
        public DataConnectorFirstAcquisitionStrategyBase FirstAcquisitionStrategy
        {
            // The strategy is resolved lazily from options and cached. If no service provider is
            // available, it stays null and is looked up again on the next read.
            get => this.firstAcquisitionStrategy ??= this.ServiceProvider?.GetService<IOptions<FirstAcquisitionDataConnectorOptions>>()?.Value?.GetFirstAcquisitionStrategy();
            set => this.firstAcquisitionStrategy = value;
        }

        /// <summary>
        /// Gets the last execution end time. Unlike <see cref="AcquisitionEndTime"/> property, this is the actual
        /// time when the last execution ended for real. Thus, it does not reflect the time of the data samples acquired.
        /// This time is always expressed in UTC.
        /// </summary>
        [ExecutionPersistable]
        [Obsolete("Use LastAcquisitionTime property which represents the system last acquisition time")]
        public DateTime? LastAcquisitionEndTime
        {
            get => this.lastAcquisitionEndTime;
            private set
            {
                ValidationHelper.IsUtcDateTime(value, nameof(value));
                ValidationHelper.HasNoMillisecond(value, nameof(value));

                this.lastAcquisitionEndTime = value;
            }
        }

        /// <summary>
        /// Gets the local time of the last acquisition time of the connector. This property is not updated if
        /// <see cref="DataConnectorAcquisitionOptions.UpdateLastAcquisitionTime"/> is false. This time is always expressed in UTC.
        /// </summary>
        [ExecutionPersistable]
        public DateTime? LastAcquisitionTime
        {
            get => this.lastAcquisitionTime;
            private set
            {
                ValidationHelper.IsUtcDateTime(value, nameof(value));
                ValidationHelper.HasNoMillisecond(value, nameof(value));

                this.lastAcquisitionTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the site system time zone.
        /// </summary>
        public SystemTimeZone SystemTimeZone
        {
            get => this.SystemTimeZoneReference.Instance;
            set => this.SystemTimeZoneReference.Instance = value;
        }

        /// <summary>
        /// Gets or sets the <see cref="EntityReference{SystemTimeZone}"/> that points to the reference level.
        /// </summary>
        [DataMember(Name = nameof(SystemTimeZone))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.DataConnectorSystemTimeZoneReference))]
        private EntityReference<SystemTimeZone> SystemTimeZoneReference { get; set; }

        /// <summary>
        /// Gets whether this data connector support to propagate samples tags from/to another connector.
        /// To propagate samples tags from/to another connector, both connectors must support it.
        /// </summary>
        public virtual bool PropagateSamplesTags => false;

        /// <summary>
        /// Gets whether this data connector support to propagate samples status from/to another connector.
        /// To propagate samples status from/to another connector, both connectors must support it.
        /// </summary>
        public virtual bool PropagateSamplesStatus => false;

        /// <summary>
        /// Gets whether this data connector support to propagate samples quality from/to another connector.
        /// To propagate samples quality from/to another connector, both connectors must support it.
        /// </summary>
        public virtual bool PropagateSamplesQuality => false;

        /// <summary>
        /// Gets whether this data connector support to propagate samples updated time from/to another connector.
        /// To propagate samples updated time from/to another connector, both connectors must support it.
        /// </summary>
        public virtual bool PropagateSamplesUpdatedTime => false;

        /// <summary>
        /// Gets whether this data connector support to propagate samples is-ignored flag from/to another connector.
        /// To propagate samples is-ignored flag from/to another connector, both connectors must support it.
        /// </summary>
        public virtual bool PropagateSamplesIsIgnored => false;

        /// <summary>
        /// Gets the <see cref="TraceSource"/> to use to log entries related to the data connector.
        /// </summary>
        protected virtual TraceSource TraceSource => ExecutionApplicationTrace.Source;

        /// <summary>
        /// Gets whether the data connector allows to acquire data outside of the acquisition interval.
        /// </summary>
        /// <remarks>
        /// An implementation of a data connector may override this property to be able to acquire data samples
        /// that are out of the acquisition interval.
        /// </remarks>
        protected virtual bool AllowsDataAcquisitionOutsideInterval => false;

        /// <summary>
        /// Gets or sets the time when acquisition has started the first time and data acquisition prior to this time will be
        /// skipped. This time must represent the first instant to be acquired and be expressed in UTC.
        /// </summary>
        [ConfigurationPersistable]
        [Obsolete("Use the FirstAcquisitionStrategy property instead")]
        private DateTime? FirstAcquisitionStartTime
        {
            // Kept only so persisted configurations still load. Reading always yields null, and
            // writing a value moves it into an absolute first-acquisition strategy, reusing the
            // existing one if it is already absolute.
            get => default;
            set
            {
                ValidationHelper.IsUtcDateTime(value, nameof(value));
                ValidationHelper.HasNoMillisecond(value, nameof(value));

                if (value.HasValue)
                {
                    var strategy = this.FirstAcquisitionStrategy as AbsoluteDataConnectorFirstAcquisitionStrategy ?? new AbsoluteDataConnectorFirstAcquisitionStrategy();
                    strategy.StartTime = value.Value;
                    this.FirstAcquisitionStrategy = strategy;
                }
            }
        }

        /// <summary>
        /// Convert the <paramref name="localTime"/> to represent the same instant but expressed in UTC.
        /// </summary>
        /// <param name="localTime">Local time to be converted.</param>
        /// <returns>Local time converted to represent the same instant but expressed in UTC.</returns>
        [Obsolete("Use the Acquire() method instead which automatically manage the time zone convertion of acquired data samples")]
        public DateTime? ConvertTimeToUtc(DateTime localTime)
        {
            if (this.SystemTimeZone != null)
            {
                return this.SystemTimeZone.ConvertTimeToUtc(localTime);
            }

            return new DateTime(localTime.Ticks, DateTimeKind.Utc);
        }

        /// <summary>
        /// Set the last execution end time.
        /// </summary>
        /// <param name="lastAcquisitionEndTime">Last execution end time to set.</param>
        [Obsolete("Use the Acquire() method instead which automatically manage the LastAcquisitionEndTime property")]
        public void SetLastAcquisitionEndTime(DateTime? lastAcquisitionEndTime)
        {
            ValidationHelper.IsUtcDateTime(lastAcquisitionEndTime, nameof(lastAcquisitionEndTime));
            ValidationHelper.HasNoMillisecond(lastAcquisitionEndTime, nameof(lastAcquisitionEndTime));

            this.LastAcquisitionEndTime = lastAcquisitionEndTime;
        }

        /// <summary>
        /// Performs data acquisition.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <param name="options">Contains various acquisition options.</param>
        /// <returns>The result of the acquisition.</returns>
        public virtual DataConnectorAcquisitionResults Acquire(IExecutionContext executionContext, DataConnectorAcquisitionOptions options)
        {
            ValidationHelper.IsNotNull(executionContext, nameof(executionContext));
            ValidationHelper.IsNotNull(options, nameof(options));

            // Every source passed in must belong to this instance by reference. A source bound to
            // an equal but separately loaded connector is rejected.
            ContractReboot.Requires<ArgumentException>(Contract.ForAll(options.TimeSeriesSources, timeSeriesSource => ReferenceEquals(timeSeriesSource.Source.DataConnector, this)));

            // Only the flag check and set are locked, not the whole acquisition. A concurrent call
            // fails immediately instead of waiting. The flag is cleared in AcquireInternalAsync.
            lock (LazyInitializer.EnsureInitialized(ref this.acquisitionLock))
            {
                if (this.acquisitionInProgress)
                {
                    throw new InvalidOperationException(StringHelper.FormatCurrentCulture(ConnectorsResources.DataConnectorAcquisitionInProgress, this.Name));
                }

                this.acquisitionInProgress = true;
            }

            // The acquisition is run synchronously because Acquire keeps a synchronous signature.
            return AsyncHelper.RunSynchronously(async () => await this.AcquireInternalAsync(executionContext, options));
        }

        /// <summary>
        /// Runs the whole acquisition for one call. The in-progress flag set by Acquire is cleared
        /// in the finally block, so it is reset on success, cancellation and failure alike.
        /// </summary>
        private async Task<DataConnectorAcquisitionResults> AcquireInternalAsync(IExecutionContext executionContext, DataConnectorAcquisitionOptions options)
        {
            IReadOnlyList<DataConnectorAcquiredDataSamples> acquiredDataSamples;
            DataConnectorAcquisitionContext context;
            IReadOnlyList<DataSample>[] dataSamples;

            var dataConnectorInstrumentation = executionContext.GetService<DataConnectorInstrumentation>();


            using var scope = executionContext.ServiceProvider.CreateScope();
            var connectorStatusService = scope.ServiceProvider.GetService<IConnectorStatusService>();

            try
            {
                var timeService = executionContext.TimeService;

                if (options.StartTime.HasValue)
                {
                    this.TraceSource.TraceInformation(ConnectorsResources.DataConnectorStartAcquisition, this.Name, options.StartTime.Value, options.EndTime);
                    options.Progress.Report(StringHelper.FormatCurrentCulture(ConnectorsUIResources.DataConnectorStartAcquisition, this.Name, timeService.ConvertTimeToLocal(options.StartTime.Value).ToString("g", CultureInfo.CurrentCulture), timeService.ConvertTimeToLocal(options.EndTime).ToString("g", CultureInfo.CurrentCulture)));
                }
                else
                {
                    this.TraceSource.TraceInformation(ConnectorsResources.DataConnectorStartAcquisitionUntil, this.Name, options.EndTime);
                    options.Progress.Report(StringHelper.FormatCurrentCulture(ConnectorsUIResources.DataConnectorStartAcquisitionUntil, this.Name, timeService.ConvertTimeToLocal(options.EndTime).ToString("g", CultureInfo.CurrentCulture)));
                }

                var indentedProgress = new IndentedProgress(options.Progress);
                context = this.CreateContext(executionContext, options, indentedProgress);
                // If no source has an acquisition interval, the method returns before any status
                // is set. The connector status and the fault time series stay untouched in that
                // case.
                if (!context.Sources.Any())
                {
                    return new DataConnectorAcquisitionResults(Array.Empty<DataConnectorAcquiredTimeSeries>(), Array.Empty<DataConnectorFaultedTimeSeries>());
                }
                // InProgress is reported before OnAcquire runs.
                // SaveExecutionFaultTimeSeriesDataSampleAsync skips InProgress, so no fault sample
                // is written at this point.
                await SetAcquisitionStatusAsync(dataConnectorInstrumentation, connectorStatusService, ConnectorStatus.InProgress);

                var stopwatch = Stopwatch.StartNew();

                acquiredDataSamples = this.OnAcquire(context);
                
                dataConnectorInstrumentation.SetTotalAcquiredDataSamplesCount(this, acquiredDataSamples.Sum(e => e.Count));

                dataSamples = new IReadOnlyList<DataSample>[acquiredDataSamples.Count];
                
                // Series are deleted and saved in parallel. Each index writes only its own slot of
                // dataSamples, so the slots need no locking. A failure is recorded against its own
                // series and leaves that slot null, and the other series continue.
                ParallelHelper.For(0, acquiredDataSamples.Count, ParallelHelper.GetDefaultOptions(options.CancellationToken), i =>
                {
                    try
                    {
                        // Existing samples are deleted only when the connector returned something
                        // for the series. An empty result never wipes stored data.
                        if (options.DeletePreviousDataSamples && acquiredDataSamples[i].Any())
                        {
                            var source = context.Sources.Single(s => ReferenceEquals(s.TimeSeries, acquiredDataSamples[i].TimeSeries));
                            // Deletion uses the same offset-shifted interval that SaveDataSamples
                            // filters against. Removed samples are therefore exactly the range
                            // that can be replaced.
                            var shiftedInterval = this.GetShiftedAcquisitionInterval(source);
                            var dataSamplesDeletionCriteria = new DataSamplesDeletionCriteria(shiftedInterval.Start, shiftedInterval.End);
                            acquiredDataSamples[i].TimeSeries.Source.TimeSeries.DeleteDataSamples(dataSamplesDeletionCriteria);
                        }

                        dataSamples[i] = this.SaveDataSamples(acquiredDataSamples[i], context);
                    }
                    catch (Exception e)
                    {
                        context.ReportError(acquiredDataSamples[i].TimeSeries, e);
                    }
                });

                var acquiredTimeSeries = new List<DataConnectorAcquiredTimeSeries>();

                for (var i = 0; i < acquiredDataSamples.Count; i++)
                {
                    // A null slot means that series failed to save, and an empty slot means
                    // nothing was kept. Neither counts as acquired, and neither would have a Min
                    // or Max time.
                    if (dataSamples[i] != null && dataSamples[i].Any())
                    {
                        acquiredTimeSeries.Add(new DataConnectorAcquiredTimeSeries(acquiredDataSamples[i].TimeSeries, dataSamples[i].Count, dataSamples[i].Min(ds => ds.Time), dataSamples[i].Max(ds => ds.Time)));
                    }
                }

                var results = new DataConnectorAcquisitionResults(acquiredTimeSeries, context.Exceptions);
                
                this.InstrumentAcquiredTimeSeries(dataConnectorInstrumentation, results);

                // A connector that has never recorded an acquisition time has not yet been loaded
                // from the execution repository. It is filled once before any field is written, so
                // the later Save starts from stored state instead of a blank instance.
                var updateConnectorInDatabase = this.lastAcquisitionTime.HasValue || this.lastAcquisitionEndTime.HasValue;
                var connectorHasChanged = false;

                if (results.DataSampleCount > 0)
                {
                    // Fill is done at most once per acquisition. The flag is set here so the
                    // UpdateLastAcquisitionTime branch below does not fill the connector a second
                    // time.
                    if (!updateConnectorInDatabase)
                    {
                        context.ExecutionRepository.Fill(this);

                        updateConnectorInDatabase = true;
                    }

                    // This is only set when at least one sample was saved, so an empty acquisition
                    // leaves the previous end time unchanged.
                    this.LastAcquisitionEndTime = options.EndTime;

                    connectorHasChanged = true;
                }

                if (options.UpdateLastAcquisitionTime)
                {
                    if (!updateConnectorInDatabase)
                    {
                        context.ExecutionRepository.Fill(this);
                    }

                    // This uses the current clock, truncated to seconds, rather than
                    // options.EndTime. The truncation is needed because the setter rejects values
                    // that carry milliseconds.
                    this.LastAcquisitionTime = executionContext.TimeService.GetCurrentUtcTimeInSeconds();

                    connectorHasChanged = true;
                }

                // The repository is written only when a time field above actually changed. An
                // acquisition with no samples and no UpdateLastAcquisitionTime does not touch
                // storage.
                if (connectorHasChanged)
                {
                    context.ExecutionRepository.Save(this);
                }

                stopwatch.Stop();
                
                dataConnectorInstrumentation.SetAcquisitionDuration(this, stopwatch.ElapsedMilliseconds);

                if (context.Warnings.Count > 0)
                {
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.AppendLine(StringHelper.FormatCurrentCulture(ConnectorsResources.DataConnectorAcquisitionHasWarnings, this.Name, this.Id, this.Mnemonic));

                    for (int i = 0; i < context.Warnings.Count; i++)
                    {
                        errorMessage.AppendLine(ConnectorsResources.DataConnectorAcquisitionWarningErrorList, context.Warnings[i]);
                    }

                    this.TraceSource.TraceWarning(errorMessage.ToString());
                }
                
                if (context.Exceptions.Count > 0 || context.Errors.Count > 0)
                {
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.AppendLine(StringHelper.FormatCurrentCulture(ConnectorsResources.DataConnectorAcquisitionHasErrors, this.Name, this.Id, this.Mnemonic));
                    
                    foreach (string error in context.Errors)
                    {
                        errorMessage.AppendLine(ConnectorsResources.DataConnectorAcquisitionWarningErrorList, error);
                    }

                    foreach (DataConnectorFaultedTimeSeries faultedTimeSeries in context.Exceptions)
                    {
                        errorMessage.AppendLine(ConnectorsResources.DataConnectorAcquisitionWarningErrorList, StringHelper.FormatCurrentCulture(ConnectorsResources.DataConnectorAcquisitionFaultedTimeSeriesErrors, faultedTimeSeries.TimeSeries.Name, faultedTimeSeries.TimeSeries.Id, faultedTimeSeries.TimeSeries.Mnemonic, faultedTimeSeries.Exception.ToString()));
                    }
                    
                    this.TraceSource.TraceError(errorMessage.ToString());
                }

                // Errors alone, with no warnings or faulted series, still produce Succeeded. Only
                // warnings or per-series exceptions downgrade the status to Warning.
                if (context.Warnings.Count > 0 || context.Exceptions.Count > 0)
                {
                    await SetAcquisitionStatusAsync(dataConnectorInstrumentation, connectorStatusService, ConnectorStatus.Warning);
                }
                else
                {
                    await SetAcquisitionStatusAsync(dataConnectorInstrumentation, connectorStatusService, ConnectorStatus.Succeeded);
                }

                this.TraceSource.TraceInformation(ConnectorsResources.DataConnectorEndAcquisition, this.Name, stopwatch.ElapsedMilliseconds, results.DataSampleCount, results.AcquiredTimeSeries.Count, results.FaultedTimeSeries.Count);

                if (results.DataSampleCount > 0)
                {
                    this.TraceSource.TraceInformation(ConnectorsResources.DataConnectorEndAcquisitionDetails, this.Name, results.AcquiredTimeSeries.Count, context.Sources.Count, results.DataSampleCount, results.AcquiredTimeSeries.Min(e => e.FirstDataSampleTime), results.AcquiredTimeSeries.Max(z => z.LastDataSampleTime), stopwatch.ElapsedMilliseconds, this.Id, this.Mnemonic);
                    options.Progress.Report(StringHelper.FormatCurrentCulture(ConnectorsUIResources.DataConnectorEndAcquisition, this.Name, results.AcquiredTimeSeries.Count, context.Sources.Count, results.DataSampleCount, timeService.ConvertTimeToLocal(results.AcquiredTimeSeries.Min(e => e.FirstDataSampleTime)).ToString("g", CultureInfo.CurrentCulture), timeService.ConvertTimeToLocal(results.AcquiredTimeSeries.Max(z => z.LastDataSampleTime)).ToString("g", CultureInfo.CurrentCulture), stopwatch.ElapsedMilliseconds));
                }
                else
                {
                    options.Progress.Report(StringHelper.FormatCurrentCulture(ConnectorsUIResources.DataConnectorEndAcquisitionEmptyResults, this.Name, results.AcquiredTimeSeries.Count, context.Sources.Count, results.DataSampleCount, stopwatch.ElapsedMilliseconds));
                }

                return results;
            }
            catch (OperationCanceledException)
            {
                await SetAcquisitionStatusAsync(dataConnectorInstrumentation, connectorStatusService, ConnectorStatus.Unknown);
                this.TraceSource.TraceWarning(ConnectorsResources.DataConnectorAcquisitionCanceled, this.Name);

                throw;
            }
            catch
            {
                await SetAcquisitionStatusAsync(dataConnectorInstrumentation, connectorStatusService, ConnectorStatus.Failed);
                this.TraceSource.TraceError(ConnectorsResources.DataConnectorAcquisitionFailed, this.Name);
                options.Progress.Report(StringHelper.FormatCurrentCulture(ConnectorsUIResources.DataConnectorAcquisitionFailed, this.Name));
                    
                throw;
            }
            finally
            {
                this.acquisitionInProgress = false;
            }
        }

        /// <summary>
        /// Gets the time series sources linked to this data connector.
        /// </summary>
        /// <param name="entityStore">The <see cref="IEntityStore"/> from which to retrieve <see cref="TimeSeriesBase"/> entities.</param>
        public virtual IReadOnlyList<IDataConnectorTimeSeriesSource> GetTimeSeriesSources(IEntityStore entityStore)
        {
            ValidationHelper.IsNotNull(entityStore, nameof(entityStore));

            return entityStore.GetAll<TimeSeriesBase>().Select(ts => ts.Source).
                OfType<IDataConnectorTimeSeriesSource>().
                Where(s => s.DataConnector?.Id == this.Id).
                ToList();
        }

        /// <summary>
        /// Acquires the time series.
        /// </summary>
        /// <param name="context">Acquisition context to use.</param>
        /// <returns>An enumerable on actual data connector acquisition by timeseries.</returns>
        protected virtual IReadOnlyList<DataConnectorAcquiredDataSamples> OnAcquire(IDataConnectorAcquisitionContext context)
        {
            ValidationHelper.IsNotNull(context, nameof(context));

            throw new NotImplementedException(ConnectorsResources.DataConnectorOnAcquireMethodNotImplemented);
        }

        /// <summary>
        /// Only double series are transformed, and other value types pass through unchanged.
        /// Missing samples keep their value. Order is unit conversion, then scale, then offset.
        /// Example: 2 kW becomes 2000 W, and with scale 0.5 and offset 10 the result is 1010.
        /// </summary>
        private static void ChangeScale(TimeSeriesBase timeSeries, IDataConnectorTimeSeriesSource source, IList<DataSample> dataSamples, bool propagateUpdatedTime)
        {
            if (timeSeries is TimeSeriesBase<double>)
            {
                // Unit conversion is used only when both the source unit and the series quantity
                // unit are known. Otherwise only scale and offset are applied.
                if (source.DataUnit != null && timeSeries.Quantity != null && timeSeries.Quantity.Unit != null)
                {
                    for (int i = 0; i < dataSamples.Count; i++)
                    {
                        var dataSample = (DataSample<double>)dataSamples[i];
                        if (!dataSample.IsMissing)
                        {
                            var builder = dataSample.Create().WithValue(source.DataUnit.ConvertTo(dataSample.Value, source.TimeSeries.Quantity.Unit) * source.DataScale + source.DataOffset);
                            if (propagateUpdatedTime)
                            {
                                // A new builder does not carry the original updated time. It is
                                // copied only when the connector propagates it, which matches the
                                // propagation flags used in SaveDataSamples.
                                builder.WithUpdatedTime(dataSample.UpdatedTime);
                            }
                            dataSamples[i] = builder;
                        }
                    }

                    return;
                }

                for (int i = 0; i < dataSamples.Count; i++)
                {
                    var dataSample = (DataSample<double>)dataSamples[i];
                    if (!dataSample.IsMissing)
                    {
                        var builder = dataSample.Create().WithValue(dataSample.Value * source.DataScale + source.DataOffset);
                        if (propagateUpdatedTime)
                        {
                            builder.WithUpdatedTime(dataSample.UpdatedTime);
                        }
                        dataSamples[i] = builder;
                    }
                }
            }
        }

        private IReadOnlyList<DataSample> SaveDataSamples(DataConnectorAcquiredDataSamples acquiredDataSamples, DataConnectorAcquisitionContext context)
        {
            var result = new List<DataSample>();
            int dataSampleOutsideAcquisitionWindow = 0;

            var source = context.Sources.Single(s => ReferenceEquals(s.Source, acquiredDataSamples.Source));

            var acquisitionOffset = this.GetAcquisitionOffset(source);
            var shiftedInterval = this.GetShiftedAcquisitionInterval(source);

            foreach (var dataSample in acquiredDataSamples)
            {
                // Sample times are local to SystemTimeZone. A null result means the time cannot be
                // converted, for example one that does not exist in that zone, so the sample is
                // skipped with a warning instead of failing the series.
                var dataSampleTime = this.ConvertToUtc(dataSample.Time);

                if (!dataSampleTime.HasValue)
                {
                    context.ReportWarning(ConnectorsResources.AcquiredDataSampleInvalidDateTime, DateTimeHelper.ToStringIso8601Format(dataSample.Time));
                    continue;
                }

                // The offset is added after the UTC conversion. This mirrors the subtraction done
                // in CreateContext when the source window was built.
                dataSampleTime = dataSampleTime.Value.Add(acquisitionOffset);
                var resultSample = dataSample.ConvertToDataSample(dataSampleTime.Value, this.PropagateSamplesStatus, this.PropagateSamplesQuality, this.PropagateSamplesTags, this.PropagateSamplesUpdatedTime, this.PropagateSamplesIsIgnored);
                if (this.AllowsDataAcquisitionOutsideInterval)
                {
                    result.Add(resultSample);
                }
                else if (resultSample.Time < shiftedInterval.Start || resultSample.Time > shiftedInterval.End)
                {
                    dataSampleOutsideAcquisitionWindow++;
                }
                else
                {
                    result.Add(resultSample);
                }
            }

            if (dataSampleOutsideAcquisitionWindow > 0)
            {
                this.TraceSource.TraceWarning(ConnectorsResources.DataSamplesOutsideOfAcquisitionInterval, dataSampleOutsideAcquisitionWindow, source.TimeSeries.Name, source.TimeSeries.Id, source.TimeSeries.Mnemonic, this.Id, this.Name, source.StartTime, source.EndTime);
            }

            // Scaling runs after filtering, so only kept samples are converted. It rewrites the
            // entries of result in place, and that same list is both saved and returned.
            ChangeScale(acquiredDataSamples.TimeSeries, acquiredDataSamples.Source, result, this.PropagateSamplesUpdatedTime);

            acquiredDataSamples.TimeSeries.Source.SaveDataSamplesInternal(result);

            return result;
        }

        /// <summary>
        /// Without a SystemTimeZone the time is treated as already UTC: only its Kind is changed,
        /// and the ticks stay the same.
        /// </summary>
        private DateTime? ConvertToUtc(DateTime dateTime)
        {
            if (this.SystemTimeZone != null)
            {
                return this.SystemTimeZone.ConvertTimeToUtc(dateTime);
            }

            return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
        }

        private DataConnectorAcquisitionContext CreateContext(IExecutionContext executionContext, DataConnectorAcquisitionOptions options, IProgress progress)
        {
            if (options.TimeSeriesSources.Count == 0)
            {
                this.TraceSource.TraceWarning(ConnectorsResources.DataConnectorNoSourcesInOption, this.Name, this.Id);
                return new DataConnectorAcquisitionContext(executionContext, options, Array.Empty<DataConnectorAcquisitionContextTimeSeries>(), this.TraceSource, progress);
            }
            var actiivatedSources = options.TimeSeriesSources.Where(t => !t.TimeSeries.IsDisabled).ToList();
            if(!actiivatedSources.Any())
            {
                this.TraceSource.TraceWarning(ConnectorsResources.DataConnectorNoActivedSources, this.Name, this.Id);
                return new DataConnectorAcquisitionContext(executionContext, options, Array.Empty<DataConnectorAcquisitionContextTimeSeries>(), this.TraceSource, progress);
            }

            var timeSeriesAcquisitionContext = new List<DataConnectorAcquisitionContextTimeSeries>();
            
            foreach (var source in actiivatedSources)
            {
                // Per-source TimeOffset wins over the connector TimeOffset. The same rule is used
                // in GetAcquisitionOffset when samples are saved.
                var acquisitionOffset = this.GetAcquisitionOffset(source.Source);
                // If options give no start time, the source derives one from the end time, for
                // example from the first-acquisition strategy.
                var sourceStartTime = source.StartTime ?? source.Source.GetAcquisitionStartTime(source.EndTime);

                // We subtract the offset from the times as acquisition takes place considering the actual source time system (as
                // opposed to the local time system used by the system time).
                sourceStartTime.TrySubtract(acquisitionOffset, out sourceStartTime);
                // Example: with a +2h offset and a system-time window of 10:00–12:00, the source
                // system is queried for 08:00–10:00. Samples are shifted back by +2h when saved.
                // TrySubtract leaves the value unchanged if the subtraction would fall outside the
                // DateTime range.
                source.EndTime.TrySubtract(acquisitionOffset, out DateTime sourceEndTime);

                // Acquisition may not take place if there is no acquisition interval because data connector start
                // time may have been set after options end time (e.g. data connector only has local start time and
                // no absolute start time).
                if (sourceStartTime > sourceEndTime)
                {
                    continue;
                }

                // The extension is applied only after the empty-interval check. A window that is
                // empty before extension is still skipped, even if reacquisition would make it
                // non-empty.
                if (options.ExtendAcquisitionWindow)
                {
                    sourceStartTime.TrySubtract(this.ReacquisitionWindow, out sourceStartTime);
                    // Example: a 1h ReacquisitionWindow and a 30min PredictiveAcquisitionWindow
                    // turn 08:00–10:00 into 07:00–10:30.
                    sourceEndTime.TryAdd(this.PredictiveAcquisitionWindow, out sourceEndTime);
                }

                timeSeriesAcquisitionContext.Add(new DataConnectorAcquisitionContextTimeSeries(source.TimeSeries, sourceStartTime, sourceEndTime));
            }

            if (!timeSeriesAcquisitionContext.Any())
            {
                this.TraceSource.TraceWarning(ConnectorsResources.DataConnectorNoSourcesToAcquire, this.Name, this.Id, options.EndTime);
            }

            return new DataConnectorAcquisitionContext(executionContext, options, timeSeriesAcquisitionContext, this.TraceSource, progress);
        }

        /// <summary>
        /// Converts a context window, which is expressed in source-system time, back to system time
        /// by adding the offset again. This is the interval that samples are kept in and deleted
        /// from.
        /// </summary>
        private FiniteIntervalTime GetShiftedAcquisitionInterval(DataConnectorAcquisitionContextTimeSeries acquisitionContext)
        {
            var acquisitionOffset = this.GetAcquisitionOffset(acquisitionContext);

            return new FiniteIntervalTime(acquisitionContext.StartTime.Add(acquisitionOffset), acquisitionContext.EndTime.Add(acquisitionOffset));
        }

        private TimeSpan GetAcquisitionOffset(DataConnectorAcquisitionContextTimeSeries acquisitionContext)
        {
            return this.GetAcquisitionOffset(acquisitionContext.Source);
        }

        private TimeSpan GetAcquisitionOffset(IDataConnectorTimeSeriesSource acquisitionSource)
        {
            return acquisitionSource.TimeOffset ?? this.TimeOffset;
        }

        private void InstrumentAcquiredTimeSeries(DataConnectorInstrumentation dataConnectorInstrumentation, DataConnectorAcquisitionResults results)
        {
            dataConnectorInstrumentation.SetAcquiredTimeSeriesCount(this, results.AcquiredTimeSeries.Count);
            dataConnectorInstrumentation.SetFaultedTimeSeriesCount(this, results.FaultedTimeSeries.Count);
        }
        
        /// <summary>
        /// Updates the <see cref="Connector.status"/> field and emits an OTEL metric with the updated <see cref="ConnectorStatus"/> value.
        /// </summary>
        /// <param name="dataConnectorInstrumentation">Instrumentation Service.</param>
        /// <param name="connectorStatusRepository">Connector Status Repository.</param>
        /// <param name="acquisitionStatus">Status value to use for the updates.</param>
        private async Task SetAcquisitionStatusAsync(DataConnectorInstrumentation dataConnectorInstrumentation, IConnectorStatusService connectorStatusRepository, ConnectorStatus acquisitionStatus)
        {
            await connectorStatusRepository.SetConnectorStatusAsync(this, acquisitionStatus);
            dataConnectorInstrumentation.SetDataConnectorStatus(this, acquisitionStatus);
            this.status = acquisitionStatus;
            await SaveExecutionFaultTimeSeriesDataSampleAsync(acquisitionStatus);
        }

        /// <summary>
        /// Saves the connector status to the ExecutionFaultTimeSeries.
        /// </summary>
        /// <param name="acquisitionStatus">The connector status</param>
        private async Task SaveExecutionFaultTimeSeriesDataSampleAsync(ConnectorStatus acquisitionStatus)
        {
            // One sample per final status is written, with 0 for Succeeded or Warning and 1 for
            // anything else. That is why InProgress is skipped here: it is not a final status.
            if (ExecutionFaultTimeSeries is null || acquisitionStatus == ConnectorStatus.InProgress)
                return;
            DateTime time = DateTimeHelper.RoundToSeconds(DateTime.UtcNow);
            double value = IsConnectorPartiallySucceed(acquisitionStatus) ? ConnectorSucceedDataSampleValue : ConnectorFailedDataSampleValue;

            var dataSample = new DataSampleBuilder<double>(time, value).Build();
            await ExecutionFaultTimeSeries.SaveDataSamplesAsync(new List<DataSample<double>> { dataSample });

            if (this.ConnectorFaultAlarms?.EnableAlarmGeneration == true)
                await RaiseFaultAlarmAsync();
        }

        /// <summary>
        /// Clears the alarm if any success sample exists within the last AlarmGenerationDelay.
        /// Otherwise it raises the alarm if the sample at the start of that window is a failure.
        /// Example: with a 15min delay, the alarm is raised only when every status recorded in the
        /// last 15 minutes failed and a failure was already in place 15 minutes ago.
        /// </summary>
        private async Task RaiseFaultAlarmAsync()
        {
            DateTime time = DateTimeHelper.RoundToSeconds(DateTime.UtcNow);
            // dueTime is the start of the look-back window. A zero delay makes the window a single
            // instant at the current second.
            DateTime dueTime = time.Subtract(this.ConnectorFaultAlarms.AlarmGenerationDelay);

            DataSample<double> lastStatusDataSample = await this.ExecutionFaultTimeSeries.GetDataSampleAsync(new InstantTimeSeriesQuery(dueTime));

            var alarmManagerOptions = this.ServiceProvider.GetService<IOptions<AlarmManagerOptions>>();
            var alarmManager = this.ServiceProvider.GetService<IAlarmManager>();
            var alarm = alarmManagerOptions.Value.Alarms.FirstOrDefault(x => x.Id == this.ConnectorFaultAlarms.Id);
            var dataSamplesOverTime = await this.ExecutionFaultTimeSeries.GetDataSamplesAsync(new IntervalTimeSeriesQuery(dueTime, time));

            if (dataSamplesOverTime.Any(x => !x.IsMissing && x.Value == ConnectorSucceedDataSampleValue))
            {
                if (alarm != null)
                {
                    DeleteAlarmSampleCriteria deleteAlarmSampleCriteria = new DeleteAlarmSampleCriteria();
                    deleteAlarmSampleCriteria.Alarms.Add(alarm);
                    alarmManager.Delete(deleteAlarmSampleCriteria);
                }
                return;
            }

            // If there is no sample at dueTime, the alarm is never raised, so a connector must
            // have been failing for at least the full delay before it alarms.
            if (lastStatusDataSample?.Value == ConnectorFailedDataSampleValue)
            {
                // The alarm definition is created on first use and added to the shared options
                // list. Later calls find it by Id instead of creating a duplicate.
                if (alarm == null)
                {
                    alarm = Alarms.Alarm.Create(
                        id: this.ConnectorFaultAlarms.Id,
                        referential: LocalizableString.FromString("Em2s.Core.Connectors"),
                        name: LocalizableString.FromString(this.ConnectorFaultAlarms.Name),
                        alarmLevel: this.ConnectorFaultAlarms.AlarmLevel,
                        description: LocalizableString.FromString(this.ConnectorFaultAlarms.Description));

                    alarmManagerOptions.Value.Alarms.Add(alarm);
                }

                alarmManager = this.ServiceProvider.GetService<IAlarmManager>();

                alarmManager.Raise(alarm, DateTimeHelper.RoundToSeconds(DateTime.UtcNow));
            }
        }

        private bool IsConnectorPartiallySucceed(ConnectorStatus acquisitionStatus)
        {
            return acquisitionStatus == ConnectorStatus.Succeeded || acquisitionStatus == ConnectorStatus.Warning;
        }
    }
}
