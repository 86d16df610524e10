using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace FendaVia.Em2s.Execution
{
    /// <summary>
    /// Represents the base context for acquisition operations, providing access to essential services and state
    /// required during acquisition tasks.
    /// </summary>
    /// <remarks>AcquisitionContextBase encapsulates cancellation, progress reporting, and access to execution
    /// infrastructure such as the entity store and application services. It is designed to be used by connectors and related
    /// components that require coordinated access to acquisition resources. Warnings and errors are collected under a lock.
    /// Derived types may expose additional context-specific properties or methods.</remarks>
    public abstract class AcquisitionContextBase : IAcquisitionContextBase, IServiceProvider
    {
        readonly IExecutionContext executionContext;
        readonly CancellationToken cancellationToken;
        readonly IProgress progress;
        readonly IList<string> warnings;
        readonly ReadOnlyCollection<string> warningsCollection;
        readonly IList<string> errors;
        readonly ReadOnlyCollection<string> errorsCollection;

        /// <summary>
        /// Initializes a new instance of the AcquisitionContextBase class.
        /// </summary>
        /// <param name="executionContext">The execution context that provides the environment for acquisition operations.</param>
        /// <param name="options">The options that control the behavior of the acquisition process.</param>
        /// <param name="progress">An object used to report progress during the acquisition operation.</param>
        internal AcquisitionContextBase(
            IExecutionContext executionContext,
            AcquisitionOptionsBase options,
            IProgress progress)
        {
            // Unlike the protected constructor, this one takes progress separately from
            // options.Progress, and it must be non-null.
            ValidationHelper.IsNotNull(executionContext, nameof(executionContext));
            ValidationHelper.IsNotNull(options, nameof(options));
            ValidationHelper.IsNotNull(progress, nameof(progress));

            this.executionContext = executionContext;
            // The token is read once here, so later changes to the options do not reach this
            // context.
            cancellationToken = options.CancellationToken;
            this.progress = progress;
            warnings = new List<string>();
            // ReadOnlyCollection wraps the list rather than copying it, so Warnings reflects every
            // message added after construction.
            warningsCollection = new ReadOnlyCollection<string>(warnings);
            errors = new List<string>();
            // Same wrapper as for warnings, so Errors stays current without being rebuilt.
            errorsCollection = new ReadOnlyCollection<string>(errors);
        }

        /// <summary>
        /// Initializes a new instance of the AcquisitionContextBase class.
        /// </summary>
        /// <param name="executionContext">The execution context that provides environment and state for the acquisition operation. Cannot be null.</param>
        /// <param name="options">The options that control the behavior of the acquisition process. Cannot be null.</param>
        protected AcquisitionContextBase(IExecutionContext executionContext, AcquisitionOptionsBase options)
            : this(executionContext, options, options.Progress)
        {
            ValidationHelper.IsNotNull(executionContext, nameof(executionContext));
            ValidationHelper.IsNotNull(options, nameof(options));
        }

        /// <summary>
        /// Gets the execution context associated with the current acquisition process.
        /// </summary>
        public IExecutionContext ExecutionContext { get { return executionContext; } }

        /// <summary>
        /// Gets the cancellation token associated with the current context.
        /// </summary>
        public CancellationToken CancellationToken { get { return cancellationToken; } }

        /// <inheritdoc/>
        public IEntityStore EntityStore { get { return executionContext.EntityStore; } }

        /// <inheritdoc/>
        public IExecutionApplication Application { get { return executionContext.Application; } }

        /// <inheritdoc/>
        public ITimeService TimeService => executionContext.TimeService;

        /// <inheritdoc/>
        public IExecutionRepository ExecutionRepository => executionContext.ExecutionRepository;

        /// <inheritdoc/>
        public IProgress Progress => progress;

        /// <summary>
        /// Gets a read-only collection of warning messages generated during the execution.
        /// </summary>
        protected ReadOnlyCollection<string> Warnings { get { return warningsCollection; } }

        /// <summary>
        /// Gets a read-only collection of error messages encountered during execution.
        /// </summary>
        protected ReadOnlyCollection<string> Errors { get { return errorsCollection; } }

        /// <inheritdoc/>
        public object GetService(Type serviceType) => ((IServiceProvider)executionContext).GetService(serviceType);

        /// <inheritdoc/>
        public void ReportWarning(string message, params object[] args)
        {
            // A caller passing null explicitly for the params array is rejected before the message
            // is checked.
            ValidationHelper.IsNotNull(args, nameof(args));
            ValidationHelper.IsNotNullOrWhiteSpace(message, nameof(message));
            // List is not thread-safe, so concurrent reports are serialized on the list itself.
            lock (warnings)
            {
                // Without arguments the message is stored verbatim, so braces such as "{0}" are
                // not parsed as format items.
                if (args.Length > 0)
                {
                    // Formatting uses the current culture, so a value like 1.5 may be stored as
                    // "1,5".
                    warnings.Add(StringHelper.FormatCurrentCulture(message, args));
                }
                else
                {
                    warnings.Add(message);
                }
            }
        }

        /// <inheritdoc/>
        public void ReportError(string message, params object[] args)
        {
            ValidationHelper.IsNotNull(args, nameof(args));
            ValidationHelper.IsNotNullOrWhiteSpace(message, nameof(message));
            // Errors use their own lock, so a warning and an error can be recorded at the same
            // time.
            lock (errors)
            {
                if (args.Length > 0)
                {
                    errors.Add(StringHelper.FormatCurrentCulture(message, args));
                }
                else
                {
                    errors.Add(message);
                }
            }
        }
    }
}
