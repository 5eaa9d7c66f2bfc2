namespace Evvezo.ACM
{
    /// <summary>
    /// Receives each event that the provider sends, by name and JSON record.
    /// </summary>
    public delegate void TestEvent(string eventName, string json);
}
