namespace Microsoft.AppEx.Sports.Schemas.Controls
{
    /// <summary>
    /// Marks a schema that a list control shows.
    /// </summary>
    public interface IViewControlSchema
    {
    }
}
