/*
 * Server contract that accepts every IMessage through a single Receive method.
 */
namespace JALDALIX.Duel {
    public interface IServer {
        void Receive(IMessage message);
    }
}
