namespace ACM.Persistance.Entities
{
    /// <summary>
    /// An unsent report: its JSON, keyed by Id in the order it was queued.
    /// </summary>
    public class RequestEntity
    {
        public long Id { get; set; }
        public string Json { get; set; }
    }
}
