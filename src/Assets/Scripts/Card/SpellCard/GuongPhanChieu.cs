/*
 * Spell card with no play condition. Its effect runs only the shared base effect, after the
 * CanPerform check.
 */
using System.Threading.Tasks;

public class GuongPhanChieu : SpellCard
{
    public override bool PassCondition()
    {
        return true;
    }

    public override async Task PerformEffect()
    {
        if(!CanPerform()) return;
        
        await base.PerformEffect();
    }
}
