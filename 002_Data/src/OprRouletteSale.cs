/*
 * Carries a roulette sale's prices and its pending reset times. GetPrice picks the multiple-play
 * or single-play price from the flag.
 */
using System.Collections.Generic;

public class OprRouletteSale
{
    public int id;
    public int singlePlayPrice;
    public int multiplePlayPrice;
    public int multiplePlayCount;
    public List<GameTime> resetAts;
    public GameTime? lastResetedAt; // NOTE: APIより初回リセット時間取得後は　lastResetedAt + resetAts >= 次回のリセット時間 になる

    public int GetPrice(bool isMultiple)
    {
        return isMultiple ? multiplePlayPrice : singlePlayPrice;
    }
}
