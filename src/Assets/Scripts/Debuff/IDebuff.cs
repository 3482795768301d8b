/// <summary>
/// Contract with a single FreeFromDebuff method that returns a bool.
/// </summary>
public interface IDebuff {
    bool FreeFromDebuff();
}
