/*
 * Holds one string constant per event kind: object appear and disappear, bot add and remove,
 * deaths by kind, player low blood, score and money updates, and game flow states from ready
 * through restart and match. They are static readonly rather than const, so readers get the value
 * at run time and cannot use them as switch case labels.
 */
using UnityEngine;

public static class MessageTypes {

	public readonly static string ObjAppear = "OBJ_APPEAR";
	public readonly static string ObjDisappear = "OBJ_DISAPPEAR";

	public readonly static string BotAdd = "BOT_ADD";
	public readonly static string BotRemove = "BOT_REMOVE";

	public readonly static string TowerDie = "TOWER_DIE";
	public readonly static string AgentDie = "AGENT_DIE";
	public readonly static string SoldierDie = "SOLDIER_DIE";
	public readonly static string MonsterDie = "MONSTER_DIE";
	public readonly static string PlayerDie = "PLAYER_DIE";

	public readonly static string PlayerLowBlood = "PLAYER_LOWBLOOD";

	public readonly static string PlayerUpdateScore = "PLAYER_UPDATE_SCORE";
	public readonly static string PlayerUpdateMoney = "PLAYER_UPDATE_MONEY";

	public readonly static string GameStart = "GAME_START";
	public readonly static string GameReady = "GAME_READY";
	public readonly static string GameOver = "GAME_OVER";
	public readonly static string GamePause = "GAME_PAUSE";
	public readonly static string GameResume = "GAME_RESUME";
	public readonly static string GameRestart = "GAME_RESTART";
	public readonly static string GameMatch = "GAME_MATCH";
}
