/// <summary>
/// A named phase requirement whose name and completion flag are set only by the constructor.
/// </summary>
[System.Serializable]
public class PhaseRequirement
{
    public string Name { get; private set; }
    public bool IsCompleted { get; private set; }

    public PhaseRequirement(string name, bool isCompleted)
    {
        this.Name = name;
        this.IsCompleted = isCompleted;
    }
}
