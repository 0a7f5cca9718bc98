/*
 * Adds string keys for tower, double-speed, power-stone and evo_gem rewards to the mail reward
 * types.
 */
namespace MTD.Services
{
	public class MtdMailRewardType : Melsatra.MailService.MailRewardType
	{
		public const string RewardTower = "tower";
		public const string RewardDoubleSpeed = "double_speed";
		public const string RewardPowerStone = "power_stone";
		public const string RewardEvoGem = "evo_gem";
	}
}
