namespace KVLib.KeyValues
{
    /// <summary>
    /// Reads KeyValues text into trees of KeyValue nodes.
    /// </summary>
    public interface IKVParser
    {
        /// <summary>
        /// The first root node of the text.
        /// </summary>
        KeyValue Parse(string text);

        /// <summary>
        /// Every root node of the text, in order.
        /// </summary>
        KeyValue[] ParseAll(string text);
    }
}
