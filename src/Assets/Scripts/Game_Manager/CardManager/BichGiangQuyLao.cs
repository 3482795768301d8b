/*
 * Hero card with no effect of its own: PerformEffect does nothing, and Die only runs the base
 * death handling.
 */
using System.Threading.Tasks;

public class BichGiangQuyLao : HeroCard
{
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
    }

    public override void GetTargeted(Card source)
    {
    }

    public override async Task Die()
    {
        await base.Die();
    }
}
