/*
 * Callback receiving a list of UserCharacter items and an ApiHttpResult.
 */
using System.Collections.Generic;

public delegate void FGApiGachaUnit(List<UserCharacter> unitList, ApiHttpResult result);
