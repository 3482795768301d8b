namespace JALDALIX.Duel
{
    /// <summary>
    /// Marker type with no members; receivers dispatch on the concrete message class.
    /// </summary>
    public interface IMessage
    {
    }
}
