namespace Microsoft.AppEx.Sports.Schemas
{
    /// <summary>
    /// Marks a type as a sports schema.
    /// </summary>
    public interface IBaseSchema
    {
    }
}
