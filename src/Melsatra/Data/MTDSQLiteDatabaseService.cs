/*
 * Upgrades the local SQLite database in two stages. First, one transaction creates the table for
 * each user model. Then it runs data migrations chosen by the three-part previous version. Any
 * exception in either stage is logged and followed by a rollback.
 */
using System;
using System.Collections.Generic;
using SQLite4Unity3d;
using MTD.Models;
using MTD.Models.DB;
using Melsatra;
using UnityEngine;
using Melsatra.Data;


namespace Melsatra.Data
{
	public class MTDSQLiteDatabaseService: SQLiteDatabaseService
	{
		public MTDSQLiteDatabaseService()
		{

		}

		public override void Upgrade (IList<int> previousVersion)
		{
			Connection.BeginTransaction ();

			try
			{
				Connection.CreateTable<UserAchievement> ();
				Connection.CreateTable<UserBonus> ();
				Connection.CreateTable<UserData> ();
				Connection.CreateTable<UserEnemy>();
				Connection.CreateTable<UserMap>();
				Connection.CreateTable<UserObstacle>();
				Connection.CreateTable<UserPlayerSkill>();
				Connection.CreateTable<UserStats>();
				Connection.CreateTable<UserStoreProductBundle>();
				Connection.CreateTable<UserTower>();
				Connection.CreateTable<UserTowerSlot>();
				Connection.CreateTable<UserTutorial>();
				Connection.CreateTable<UserWave>();
				Connection.CreateTable<UserEvent>();
				Connection.CreateTable<UserFriendInvite>();
				Connection.CreateTable<UserTowerGroup>();

				Connection.Commit ();




				// Migrations run only for a three-part version, and at most one applies. For
				// example, 1.12.x resets energy to the configured maximum, while 1.13.0 to 1.13.4
				// copy evolution stones into the new column.
				if (previousVersion.Count == 3)
				{
					if (previousVersion [0] == 1 && previousVersion [1] < 13)
					{
						Connection.BeginTransaction ();
						Connection.Execute ("UPDATE user_data SET user_energy = (SELECT value FROM general_config WHERE key = 'MaximumEnergyCount');");
						Connection.Commit ();
					}

					if (previousVersion [0] == 1 && previousVersion [1] == 13 && previousVersion [2] < 5)
					{
						Connection.BeginTransaction ();
						Connection.Execute ("UPDATE user_data SET user_evolution_stone_new = user_evolution_stone;");
						// When the stats record flags cheat use and the stone count is above
						// 200000, the new column is capped, so 350000 becomes 200000.
						Connection.Execute ("UPDATE user_data SET user_evolution_stone_new = 200000 WHERE (SELECT used_cheat FROM user_stats) AND (SELECT user_evolution_stone FROM user_data) > 200000;");
						Connection.Commit ();
					}
				}
			} 
			catch (Exception e)
			{
				Debug.LogError ("Database Upgrade error: " + e.Message);
				// Tables created before the first Commit stay committed, so this rollback only
				// reaches the transaction still open when the error was thrown.
				Connection.Rollback ();
			}
		}
	}
}
