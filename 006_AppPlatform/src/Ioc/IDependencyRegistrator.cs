namespace App.Platform.Ioc
{
    /// <summary>
    /// Registers its services into a container.
    /// </summary>
    public interface IDependencyRegistrator
    {
        void RegisterTypes(IDependencyContainer c);
    }
}
