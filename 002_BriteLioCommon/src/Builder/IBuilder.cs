/*
 * Contract for objects that produce a T through Build; it is covariant in T.
 */
namespace BriteLio.Common.Builder;

public interface IBuilder<out T>
{
    T Build();
}
