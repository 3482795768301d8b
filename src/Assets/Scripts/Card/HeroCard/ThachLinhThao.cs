/*
 * Abstract hero card whose PerformEffect only writes a debug log line.
 */
using System.Threading.Tasks;

public abstract class ThachLinhThao : HeroCard
{
    public override async Task PerformEffect()
    {
        UnityEngine.Debug.Log("s");
    }
}
