/// <summary>
/// Card data subtype for heroes that adds no fields or behaviour.
/// </summary>
public class HeroCardData : Cards.CardData
{
    public HeroCardData()
    {

    }
}
