namespace Encore.DataContainers
{
    /// <summary>
    /// The outcome of a data-tier write that can be refused.
    /// </summary>
    public enum DBOperationStatus
    {
        Success,
        /// <summary>Another record of the same company already has the name.</summary>
        DuplicateName,
        /// <summary>No record matched.</summary>
        NotFound
    }
}
