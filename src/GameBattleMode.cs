/*
 * An empty class with a constructor that does nothing.
 */
using UnityEngine;

public class GameBattleMode
{
    public GameBattleMode()
    {
    }
}
