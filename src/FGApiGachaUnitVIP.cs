/*
 * Like FGApiGachaUnit, but the result comes first, plus vpoint_gacha and vpoint_retake integers.
 */
using System.Collections.Generic;

public delegate void FGApiGachaUnitVIP(ApiHttpResult result, List<UserCharacter> unitList, int vpoint_gacha, int vpoint_retake);
