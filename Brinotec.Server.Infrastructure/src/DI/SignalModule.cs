/*
 * Registers one shared SignalNotifier as the ISignalNotifier implementation.
 */
using Brinotec.Infrastructure.Signal;
using Ninject.Modules;

namespace Brinotec.Infrastructure.DI
{
  public class SignalModule : NinjectModule
  {
    public override void Load()
    {
      Bind<ISignalNotifier>().To<SignalNotifier>().InSingletonScope();
    }
  }
}
