namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Marks a property as an association to another mocked model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class AssociationAttribute : Attribute
    {
    }
}
