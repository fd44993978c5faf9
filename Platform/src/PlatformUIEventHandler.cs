namespace Platform
{
    /// <summary>
    /// Handler for platform UI events.
    /// </summary>
    /// <param name="eventName">The name of the event.</param>
    /// <param name="value">The event value to fire.</param>
    public delegate void PlatformUIEventHandler(string eventName, PlatformUIEvent value);
}
