/*
 * Game data holding a list of arena action entries and an onWaveBegin list of game actions.
 */
using System.Collections.Generic;

public class WavesData : GameData
{
    public List<ArenaActionData> arenaActions;
    public List<GameAction> onWaveBegin = new List<GameAction>();
}
