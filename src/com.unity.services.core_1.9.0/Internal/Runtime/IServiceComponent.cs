namespace Unity.Services.Core.Internal
{
    /// <summary>
    /// Marks a component that services share through the <see cref="CoreRegistry"/>.
    /// </summary>
    internal interface IServiceComponent
    {
    }
}
