namespace Marea.FileProtocol
{
    /// <summary>
    /// Due to the Marea reliable transport precedence with negative acknowledgments (NACKs), it is conceievable
    /// that a FileConsumer fails to complete. By setting a reason while cancelling, a publisher can better handle
    /// the situation, infact, the publisher can even choose not to do anything at all.
    /// </summary>

    public enum CancelReason : byte
    {
        /// <summary>
        /// No cancel reason.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// The consumer couldn't write the file into memory because it lacked disk space.
        /// </summary>
        INSUFFICIENT_DISK_SPACE = 1,
        /// <summary>
        /// The consumer didn't have sufficient memory to buffer the file download.
        /// </summary>
        INSUFFICIENT_MEMORY = 2,
        /// <summary>
        /// There was a glitch in the system, say, a Marea internal assertion failure.
        /// </summary>
        SYSTEM_ERROR = 3,
        /// <summary>
        /// A transfer with the same name has already been started.
        /// </summary>
        ALREADY_EXISTS = 4,
        /// <summary>
        /// No file consumers are interested in this transfer.
        /// </summary>
        NO_INTEREST = 5,
        /// <summary>
        /// The byte values travel in Quit messages, so existing numbers must not be changed.
        /// </summary>
        APPLICATION_ERROR = 6,
        /// <summary>
        /// Marea has tried to retransmit the file inumerous times and none of the consumers has sucessfuly gotten it.
        /// </summary>
        TRANSFER_TIMEOUT = 7,
        TOO_MANY_ERRORS = 8,
        /// <summary>
        /// The publisher ended the transfer.
        /// </summary>
        TransferCancelation = 9
    }
}
