
/*
 * String constants for the stages of play, from waiting to start through active or lost waves to
 * finishing the map, kept as plain strings rather than an enum.
 */
using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
// 游戏进程枚举

public class GameActionType
{
	public const string WaitForStart = "WaitForStart";
	public const string WaitForNpc = "WaitForNpc";
	public const string WaveActive = "WaveActive";
	public const string WaveLose = "WaveLose";
	public const string TowerSetup = "TowerSetup";
	public const string FinishMap = "FinishMap";
	public const string WaitForSelection = "WaitForSelection";
}

}
