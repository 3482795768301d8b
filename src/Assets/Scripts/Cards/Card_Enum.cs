namespace Cards {
    /// <summary>
    /// Num is a member like the others, so a switch over CardType must handle it too.
    /// </summary>
    public enum CardType {
        Champion,
        Spell,
        Num
    }

    public enum Element {
        Fire,
        Water,
        Wood,
        Tree,
        Rock,
    }

    public enum SpellType {
        Burst, // lựa chọn
        Quick, // dính là chết ( tẩu hỏa )
        Special,
        Slow, //kẹt - mãn hoàn dược
        Continuous
    }
    /// <summary>
    /// Order differs from JALDALIX.Clan (Fairy first there), so casting between them by integer
    /// value gives the wrong member.
    /// </summary>
    public enum Trait {
        Dragon, // sát thương chuyển từ thiên tế => thương tích tướng tăng 3 lần
        Human, // sát thương chuyển từ thiên tế => thương tích tướng giảm 2 lần
        Demon, // sát thương chuyển từ thiên tế => thương tích tướng giảm 3 lần
        Fairy, // sát thương chuyển từ thiên tế => thương tích tướng tăng 2 lần

    }
    public enum TypeOfCard
    {
        Num,
        Spell,
        Hero
    }
}
