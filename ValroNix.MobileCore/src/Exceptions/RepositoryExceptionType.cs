namespace ValroNix.MobileCore.Exceptions
{
    /// <summary>
    /// The kind of failure a RepositoryException reports.
    /// </summary>
    public enum RepositoryExceptionType
    {
        InvalidIdentifier
    }
}
