namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents the current status of a data connector.
    /// </summary>
    public enum ConnectorStatus
    {
        /// <summary>
        /// The status of the connector is unknown.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(ConnectorsUIResources), "ConnectorStatusUnknown")]
        Unknown = 0,
        /// <summary>
        /// The connector is currently in progress.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(ConnectorsUIResources), "ConnectorStatusInProgress")]
        InProgress = 1,
        /// <summary>
        /// The connector has successfully completed its task.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(ConnectorsUIResources), "ConnectorStatusSucceeded")]
        Succeeded = 2,
        /// <summary>
        /// The connector has failed to complete its task.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(ConnectorsUIResources), "ConnectorStatusFailed")]
        Failed = 3,
        /// <summary>
        /// The connector has completed its task with warnings.
        /// </summary>
        [LocalizableEnumMemberDisplayName(typeof(ConnectorsUIResources), "ConnectorStatusWarning")]
        Warning = 4,
    }
}
