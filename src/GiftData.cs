/*
 * Holds one gift entry, with its category and content. GiftName turns these into display text
 * through a static table that maps each category to a case number, falling back to a contract name
 * when no case returns. GiftIcon passes both fields to ExMasterData.
 */
using System.Collections.Generic;

public class GiftData
{
    public string openkey;
    public string category;
    public string content;

    public GiftData()
    {
    }

    /// <summary>
    /// The table is built on the first GiftName call and shared by every instance. "PSoulstone" and
    /// "Soulstone" map to the same case.
    /// </summary>
    static Dictionary<string, int> caseGiftName;
    public string GiftName()
    {
        ExMasterData data;
        // The switch has only a default branch, so every category goes through the table lookup
        // below.
        switch (category)
        {
            default:
                if (caseGiftName == null)
                {
                    caseGiftName = new Dictionary<string, int>()
                    {
                        { "PSoulstone", 0},
                        { "Soulstone", 0},
                        { "Amulet", 1},
                        { "Job", 2},
                        { "FoD", 3},
                        { "DriedLeaf", 4},
                        { "FreeCost", 5},
                        { "FreeChestPoss", 6},
                        { "FreeCostPoss", 7},
                        { "RebirthPoss", 8},
                        { "FreeLab", 9},
                        { "BargainNum", 10},
                        { "GoldShard", 11},
                        { "SeasonPoint", 12},
                        { "CharaCap", 13},
                        { "PartsCap", 14},
                        { "Food", 15},
                    };
                }

                int val;
                // A null category, an unknown category, and case 15 all fall through to the
                // contract name looked up by content.
                if (category != null && caseGiftName.TryGetValue(category, out val))
                {
                    switch (val)
                    {
                        case 0: return L.S("WORD_NUMED_SOULSTONES", content);
                        case 1:
                            data = Masters.GetByID(content);
                            return L.S("WORD_AMULET") + " " + data.DispName;
                        case 2:
                            data = Masters.GetByID(content);
                            return L.S("WORD_JOB") + " " + data.DispName;
                        case 3: return content + L.S("WORD_FOD");
                        case 4: return content + L.S("WORD_DRIEDLEAF");
                        case 5: return content + L.S("WORD_FREE_COST");
                        case 6: return content + L.S("WORD_CONSUMABLE_FREE_CHEST");
                        case 7: return content + L.S("WORD_CONSUMABLE_FREE_COST");
                        case 8: return content + L.S("WORD_CONSUMABLE_REBIRTH");
                        case 9: return L.S("WORD_FREE_LAB");
                        // The content must parse as an integer, and the result shows three times
                        // that value. For example, "2" shows "+6", while a non-number throws
                        // FormatException.
                        case 10: return L.S("WORD_BARGAIN_NUM") + " +" + (int.Parse(content) * 3);
                        case 11: return content + L.S("WORD_GOLD_SHARD");
                        case 12: return content + L.S("WORD_EVENT_POINT");
                        case 13: return L.S("WORD_CHARA_CAP") + " +" + content;
                        case 14: return L.S("WORD_PARTS_CAP") + " +" + content;
                        case 15:
                        default:
                            break;
                    }
                }

                data = Masters.GetByID(content);
                return L.S("WORD_CONTRACT") + " " + data.DispName;
        }
    }
    /// <summary>
    /// The category and content are passed unchanged to ExMasterData.GetRewardIconImage.
    /// </summary>
    public string GiftIcon()
    {
        return ExMasterData.GetRewardIconImage(category, content);
    }
}
