namespace JALDALIX
{
    
    public enum CardPlace
    {
        Deck,
        Field,
        GY,
        Hand,
    }

    /// <summary>
    /// Class hệ
    /// </summary>
    public enum Element
    {
        /// <summary>
        /// None = -1 keeps Kim at 0 and gives an explicit "no element" value outside the normal
        /// range.
        /// </summary>
        None = -1,
        Kim, // huyết giảm 1 lần lượng sát thương gây ra
        Moc, // nhận sát thương từ thuộc Hỏa 25%
        Thuy, // nhận sát thương từ thuộc Thổ 25%
        Hoa, // nhận sát thương từ thuộc Kim 25%
        Tho, // nhận sát thương từ thuộc Thủy 25%
    }

    /// <summary>
    /// Class tộc
    /// </summary>
    public enum Clan
    {
        /// <summary>
        /// Same -1 rule as Element; Fairy starts at 0.
        /// </summary>
        None = -1,
        Fairy, // sát thương chuyển từ thiên tế => thương tích tướng tăng 2 lần
        Dragon, // sát thương chuyển từ thiên tế => thương tích tướng tăng 3 lần
        Human, // sát thương chuyển từ thiên tế => thương tích tướng giảm 2 lần
        Evil, // sát thương chuyển từ thiên tế => thương tích tướng giảm 3 lần
    }

    /// <summary>
    /// Data bài
    /// </summary>
    public interface ICardData
    {
        string Id { get; }
        string Name { get; }
    }

    /// <summary>
    /// Data tướng
    /// </summary>
    public interface IHeroCardData : ICardData
    {
        /// <summary>
        /// Inside this namespace this is JALDALIX.Element, not Cards.Element.
        /// </summary>
        Element Element { get; }
        /// <summary>
        /// An array, so a hero can belong to several clans, or to none if it is empty.
        /// </summary>
        Clan[] Clans { get; }
        short Level { get; }
        string MainSkill { get; }
        string SubSkill { get; }
        string UltimateSkill { get; }
    }

    /// <summary>
    /// Data bùa
    /// </summary>
    public interface ISpellCardData : ICardData
    {
        SpellCardType Type { get; }
        string Effect { get; }
    }

    /// <summary>
    /// Data bài số
    /// </summary>
    public interface INumberCardData : ICardData
    {
        short Value { get; }
        /// <summary>
        /// A single clan, unlike a hero's array.
        /// </summary>
        Clan Clan { get; }
        NumberCardType Type { get; }
    }

    public enum NumberCardType
    {
        Common, // Bài thường
        Tribute,
        Life,
        Rebirth
    }

    /// <summary>
    /// Loại bùa
    /// </summary>
    public enum SpellCardType
    {
        Quick, // dính là chết ( tẩu hỏa )
        Setup, // kẹt - mãn hoàn dược
        Infi, // khả năng sử dụng không giới hạn ( 1 lần và trong combat phase )
        Counter, // bắt buộc dùng cây bài này để giải khi kẻ địch dùng thần kỹ / Bùa hủy diệt
    }

    /// <summary>
    /// Unqualified Phase inside JALDALIX resolves to this enum, not the global one with SpellCard
    /// and Effect.
    /// </summary>
    public enum Phase
    {
        Draw,
        PreCombat,
        NumberCard,
        EffectCard,
        CombatCalculation,
        Setup,
    }
}
