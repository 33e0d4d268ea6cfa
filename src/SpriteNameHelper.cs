/*
 * Maps element, job, grade, stage rank and cube element enums to sprite, texture and effect
 * resource names. Most methods are switches whose default branch returns the fire, striker, C, N
 * or special name, so an unlisted or undefined enum value still yields a name instead of throwing.
 * Grade-based names are built from the lowercased enum member name, so renaming a CharacterGrade
 * or CharacterGradeEX member changes the name produced.
 */
using System;
using System.Text;

public class SpriteNameHelper
{
    /// <summary>
    /// Builds an element prefix followed by a job suffix, e.g. WATER with CASTER gives "s_w_caster"
    /// and TREE with LANCER gives "s_wi_ranser".
    /// </summary>
    public static string GetElementJobName(CharacterElement element, CharacterJob job)
    {
        var id = new StringBuilder();
        switch (element)
        {
        case CharacterElement.WATER: id.Append("s_w"); break;
        // TREE gets "s_wi", which differs from WATER's "s_w" by the extra letter.
        case CharacterElement.TREE: id.Append("s_wi"); break;
        case CharacterElement.LIGHT: id.Append("s_l"); break;
        case CharacterElement.DARK: id.Append("s_d"); break;
        // FIRE shares the default branch, so any other element value also gets the fire prefix.
        case CharacterElement.FIRE: default: id.Append("s_f"); break;
        }

        switch (job)
        {
        case CharacterJob.CASTER: id.Append("_caster"); break;
        case CharacterJob.RANGER: id.Append("_rainzer"); break;
        case CharacterJob.FIGHTER: id.Append("_fighter"); break;
        case CharacterJob.LANCER: id.Append("_ranser"); break;
        // STRIKER shares the default branch, so an unlisted job gets "_striker".
        case CharacterJob.STRIKER: default: id.Append("_striker"); break;
        }
        return id.ToString();
    }

    public static string GetElementName(CharacterElement element)
    {
        switch (element)
        {
        case CharacterElement.WATER: return "s_water";
        // TREE returns "s_wind" here, as written.
        case CharacterElement.TREE: return "s_wind";
        case CharacterElement.LIGHT: return "s_light";
        case CharacterElement.DARK: return "s_dark";
        case CharacterElement.FIRE: default: return "s_fire";
        }
    }

    public static string GetBossGradeName(CharacterGrade grade)
    {
        // A grade named SSR gives "boss-rank_ssr".
        return string.Format("boss-rank_{0}", grade.ToString().ToLower());
    }

    /// <summary>
    /// Grade R gives "rank_r_small"; GetGradeNameBig below gives "rank_r" without the suffix.
    /// </summary>
    public static string GetGradeName(CharacterGrade grade)
    {
        return string.Format("rank_{0}_small", grade.ToString().ToLower());
    }

    public static string GetGradeNameBig(CharacterGrade grade)
    {
        return string.Format("rank_{0}", grade.ToString().ToLower());
    }

    /// <summary>
    /// Same pattern as GetGradeName and GetGradeNameBig, but over the CharacterGradeEX enum.
    /// </summary>
    public static string GetGradeNameEX(CharacterGradeEX grade_ex)
    {
        return string.Format("rank_{0}_small", grade_ex.ToString().ToLower());
    }

    public static string GetGradeNameBigEX(CharacterGradeEX grade_ex)
    {
        return string.Format("rank_{0}", grade_ex.ToString().ToLower());
    }

    /// <summary>
    /// Grade SR gives "slot_frame_sr".
    /// </summary>
    public static string GetSlotFlameName(CharacterGrade grade)
    {
        return string.Format("slot_frame_{0}", grade.ToString().ToLower());
    }

    public static string GetSlotBgName(CharacterElement element)
    {
        switch (element)
        {
        case CharacterElement.WATER: return "slot_bg_w";
        // TREE uses the "wi" suffix, matching the prefix in GetElementJobName.
        case CharacterElement.TREE: return "slot_bg_wi";
        case CharacterElement.LIGHT: return "slot_bg_l";
        case CharacterElement.DARK: return "slot_bg_d";
        case CharacterElement.FIRE: default: return "slot_bg_f";
        }
    }

    /// <summary>
    /// Effect names use "tree" for TREE and "glow" for LIGHT, unlike the sprite names above.
    /// </summary>
    public static string GetUnitBarrierName(CharacterElement element)
    {
        switch (element)
        {
        case CharacterElement.WATER: return "ef_attribute_water";
        case CharacterElement.TREE: return "ef_attribute_tree";
        case CharacterElement.LIGHT: return "ef_attribute_glow";
        case CharacterElement.DARK: return "ef_attribute_dark";
        case CharacterElement.FIRE: default: return "ef_attribute_fire";
        }
    }

    public static string GetUnitAreaPositionName(CharacterElement element)
    {
        switch (element)
        {
        case CharacterElement.WATER: return "ef_area_position_water";
        case CharacterElement.TREE: return "ef_area_position_tree";
        case CharacterElement.LIGHT: return "ef_area_position_glow";
        case CharacterElement.DARK: return "ef_area_position_dark";
        case CharacterElement.FIRE: default: return "ef_area_position_fire";
        }
    }

    public static string GetUnitAuraEffectName(CharacterElement element, CharacterGrade grade)
    {
        // Compares the enums' underlying values, so SSR and any grade declared with a higher value
        // get the "_b" aura, and every lower grade gets "_a".
        if (grade >= CharacterGrade.SSR)
        {
            switch (element)
            {
            case CharacterElement.WATER: return "UI/ef_illust_aura_water_b";
            case CharacterElement.TREE: return "UI/ef_illust_aura_tree_b";
            case CharacterElement.LIGHT: return "UI/ef_illust_aura_glow_b";
            case CharacterElement.DARK: return "UI/ef_illust_aura_dark_b";
            case CharacterElement.FIRE: default: return "UI/ef_illust_aura_fire_b";
            }
        }
        else
        {
            switch (element)
            {
            case CharacterElement.WATER: return "UI/ef_illust_aura_water_a";
            case CharacterElement.TREE: return "UI/ef_illust_aura_tree_a";
            case CharacterElement.LIGHT: return "UI/ef_illust_aura_glow_a";
            case CharacterElement.DARK: return "UI/ef_illust_aura_dark_a";
            case CharacterElement.FIRE: default: return "UI/ef_illust_aura_fire_a";
            }
        }
    }

    public static string GetStageRankName(StageRank rank)
    {
        // S, A and B are mapped explicitly; C and any other value give "rank_c".
        switch (rank)
        {
        case StageRank.S: return "rank_s";
        case StageRank.A: return "rank_a";
        case StageRank.B: return "rank_b";
        case StageRank.C: default: return "rank_c";
        }
    }

    public static string GetStageRankNameSmall(StageRank rank)
    {
        switch (rank)
        {
        case StageRank.S: return "rank_s_small";
        case StageRank.A: return "rank_a_small";
        case StageRank.B: return "rank_b_small";
        case StageRank.C: default: return "rank_c_small";
        }
    }

    /// <summary>
    /// Cube names use "wood" for TREE; any CubeElement besides these five, including an undefined
    /// value, gets the special icon.
    /// </summary>
    public static string GetCubeIconName(CubeElement element)
    {
        switch (element)
        {
        case CubeElement.FIRE: return "cube_fire";
        case CubeElement.WATER: return "cube_water";
        case CubeElement.TREE: return "cube_wood";
        case CubeElement.LIGHT: return "cube_light";
        case CubeElement.DARK: return "cube_dark";
        default: return "cube_special";
        }
    }

    /// <summary>
    /// Same mapping as GetCubeIconName with the small-icon prefix.
    /// </summary>
    public static string GetCubeIconNameSmall(CubeElement element)
    {
        switch (element)
        {
        case CubeElement.FIRE: return "icon_cube_small_fire";
        case CubeElement.WATER: return "icon_cube_small_water";
        case CubeElement.TREE: return "icon_cube_small_wood";
        case CubeElement.LIGHT: return "icon_cube_small_light";
        case CubeElement.DARK: return "icon_cube_small_dark";
        default: return "icon_cube_small_special";
        }
    }

    public static string GetCubeIllustName(CharacterGrade grade)
    {
        // Only SSR, SR, R and N are listed; any other grade falls back to "cube_n".
        switch (grade)
        {
        case CharacterGrade.SSR: return "cube_ssr";
        case CharacterGrade.SR: return "cube_sr";
        case CharacterGrade.R: return "cube_r";
        case CharacterGrade.N: default: return "cube_n";
        }
    }

    /// <summary>
    /// Joins the element word with the lowercased grade, e.g. WATER and SR give
    /// "cube_piece_water_sr"; an unlisted element gives the special piece name.
    /// </summary>
    public static string GetCubePieceIconName(CubeElement element, CharacterGrade grade)
    {
        switch (element)
        {
        case CubeElement.FIRE: return string.Format("cube_piece_fire_{0}", grade.ToString().ToLower());
        case CubeElement.WATER: return string.Format("cube_piece_water_{0}", grade.ToString().ToLower());
        case CubeElement.TREE: return string.Format("cube_piece_wood_{0}", grade.ToString().ToLower());
        case CubeElement.LIGHT: return string.Format("cube_piece_light_{0}", grade.ToString().ToLower());
        case CubeElement.DARK: return string.Format("cube_piece_dark_{0}", grade.ToString().ToLower());
        default: return string.Format("cube_piece_special_{0}", grade.ToString().ToLower());
        }
    }

    public static string GetEmblemTextureName(int teamIndex)
    {
        // The "0000" format pads to at least four digits: 7 gives "emblem_0007", 12345 stays
        // "emblem_12345", and -5 gives "emblem_-0005".
        return string.Format("emblem_{0:0000}", teamIndex);
    }

    public static string GetUnitTagNameSingle(CharacterGrade grade)
    {
        return string.Format("icon_unit_{0}", grade.ToString().ToLower());
    }

    /// <summary>
    /// Takes the min name then the max name, e.g. R and SSR give "icon_unit_r_ssr"; the two are
    /// used in the order passed.
    /// </summary>
    public static string GetUnitTagNameRange(CharacterGrade min, CharacterGrade max)
    {
        return string.Format("icon_unit_{0}_{1}", min.ToString().ToLower(), max.ToString().ToLower());
    }

    public static string GetUnitTagNameSingleBig(CharacterGrade grade)
    {
        // The big variants insert "big_" after "icon_unit_", e.g. SR gives "icon_unit_big_sr".
        return string.Format("icon_unit_big_{0}", grade.ToString().ToLower());
    }

    public static string GetUnitTagNameRangeBig(CharacterGrade min, CharacterGrade max)
    {
        return string.Format("icon_unit_big_{0}_{1}", min.ToString().ToLower(), max.ToString().ToLower());
    }
}
