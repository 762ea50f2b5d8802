/*
 * Resolves T from the service provider on every Create. Release only clears its own parameter and
 * leaves the passed instance to the container.
 */
using System;

namespace BriteLio.Config.Data.Manager.AutoAddPrinter;

public class Factory<T> : IFactory<T>
{
    private IServiceProvider _sp;

    public Factory(IServiceProvider sp)
    {
        _sp = sp;
    }

    public T Create()
    {
        return (T)_sp.GetService(typeof(T))!;
    }

    public void Release(T manager)
    {
        manager = default!;
    }
}
