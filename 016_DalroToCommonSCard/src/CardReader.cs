/*
 * Contract for one named reader: Init starts it, Status and StatusDescription report what it
 * holds, GetCard hands out a card, and observers receive its changes.
 */
namespace DalroTo.Common.SCard
{
    public enum ReaderStatus
    {
        Unknown = 0,
        CardPresent = 1,
        CardReady = 2,
        Fault = -1,
        Empty = 3
    }

    public interface IReader : System.IDisposable
    {
        string Name { get; }
        string StatusDescription { get; }

        void Init();

        ICard GetCard();

        ReaderStatus Status { get; }

        void Register(IReaderObserver observer);
    }
}
