namespace Elrizo.Legends.Utils
{
    /// <summary>
    /// A box for a value that a coroutine or callback fills in and its caller reads once the
    /// work is done, as coroutines cannot return values or take out parameters.
    /// </summary>
    public class DataHolder<T>
    {
        public T data;
    }
}
