namespace Brimeto.ID
{
    /// <summary>
    /// A key/value store that outlives the process, such as a file or the user's settings.
    /// </summary>
    public interface IPersistantStorage
    {
        void SetItem(string key, string value);
        string GetItem(string key);
        void RemoveItem(string key);
    }
}
