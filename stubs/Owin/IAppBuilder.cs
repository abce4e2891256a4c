// Stand-in for Owin's IAppBuilder (the Owin package is not served; no OWIN pipeline runs in this host).
namespace Owin
{
    /// <summary>The application builder an OWIN startup class configures.</summary>
    public interface IAppBuilder
    {
    }
}
