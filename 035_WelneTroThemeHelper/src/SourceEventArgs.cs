namespace WelneTro.Theme.Helper
{
    using System;

    /// <summary>
    /// Event data that carries the object the event is about.
    /// </summary>
    public class SourceEventArgs<TSource> : EventArgs
    {
        public SourceEventArgs(TSource source)
        {
            Source = source;
        }

        public TSource Source { get; private set; }
    }

    /// <summary>
    /// Event data that carries its source and a value.
    /// </summary>
    public class DataEventArgs<TSource, TData> : SourceEventArgs<TSource>
    {
        public DataEventArgs(TSource source, TData data)
            : base(source)
        {
            Data = data;
        }

        public TData Data { get; private set; }
    }
}
