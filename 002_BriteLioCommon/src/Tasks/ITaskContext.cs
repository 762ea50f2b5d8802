namespace BriteLio.Common.Tasks;

/// <summary>
/// Extra context handed to a task; it has no members of its own.
/// </summary>
public interface ITaskContext
{
}
