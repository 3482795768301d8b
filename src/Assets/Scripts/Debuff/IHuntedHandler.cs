/// <summary>
/// Contract pairing a settable huntMarkCount with a GetHunted action.
/// </summary>
public interface IHuntedHandler
{
    int huntMarkCount { get; set; }

    void GetHunted();
}
