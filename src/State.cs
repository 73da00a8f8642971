namespace AlviVan
{
    /// <summary>
    /// State that a UserItem shows in its light.
    /// </summary>
    public enum State
    {
        None,
        Pass,
        Error,
        Warn
    }
}
