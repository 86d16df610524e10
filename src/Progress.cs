namespace FendaVia.Em2s
{
    /// <summary>
    /// Receives progress messages.
    /// </summary>
    public interface IProgress
    {
        /// <summary>
        /// Reports a progress message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Report(string message);
    }

    /// <summary>
    /// Progress that reports nowhere.
    /// </summary>
    public sealed class Progress : IProgress
    {
        private Progress()
        {
        }

        /// <summary>
        /// Gets the progress that reports nowhere.
        /// </summary>
        public static IProgress None { get; } = new Progress();

        /// <inheritdoc />
        public void Report(string message)
        {
        }
    }

    /// <summary>
    /// Progress that reports each message to its parent, indented one level.
    /// </summary>
    public sealed class IndentedProgress : IProgress
    {
        private const string Indentation = "    ";
        private readonly IProgress parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndentedProgress"/> class.
        /// </summary>
        /// <param name="parent">The progress that receives the indented messages.</param>
        public IndentedProgress(IProgress parent)
        {
            ValidationHelper.IsNotNull(parent, nameof(parent));

            this.parent = parent;
        }

        /// <inheritdoc />
        public void Report(string message) => this.parent.Report(Indentation + message);
    }
}
