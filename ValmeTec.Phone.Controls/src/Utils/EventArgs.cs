/*
 * Carries one value of any type as an event's data, set once when constructed.
 */
namespace ValmeTec.Phone.Controls.Utils
{
    /// <summary>An event's data.</summary>
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T data)
        {
            this.Data = data;
        }

        public T Data { get; private set; }
    }
}
