using System;
using System.Collections;
using System.Collections.Generic;
using MTD.Business;

namespace MTD.Services
{
    public interface IUserService
    {
        #region PreloadHandle
        void CommitUnitOfWork();

        void CommitDatabase();

        void ResetConnection();

        IEnumerator PreloadAsync();

        void AppUpdateHandle(IList<int> previousVersion, ref long refundCoin, ref long refundGem);
        #endregion
        #region Action
        void UpdateGameProgress(float time);
        void ResumeUpdateGameTime(DateTime signOut, DateTime now, bool fromPause);

        UserStats UserStats { get; }

        void MarkUsedCheat();

        void EnableGameSpeed();

        void UpdateEnemyKillCount(int count);
            
        void TapjoyTrackEvent(string tapjoyEvent, int value = 1, int value2 = 0, string type = "");

        void LogBundle(int storeProductId);
        void EnableSellerBundleShow();
        
        #endregion

        #region User
        UserData UserData { get; }

        bool CheckFirstLaunch();

        void InitUserData();

        void UpdateSignOutTime();

        bool CanSpendCurrency(string currencyType, long amount);
        void SpendCurrency(string currencyType, long amount);
        void EarnCurrency(string currencyType, long amount);

        bool CanSpendCoin(long amount);
        void SpendCoin(long amount);
        void EarnCoin(long amount);

        bool CanSpendGem(long amount);
        void SpendGem(long amount);
        void EarnGem(long amount);

        bool CanSpendOrb(long amount);
        void SpendOrb(long amount);
        void EarnOrb(long amount);

        bool CanSpendPowerStone(long amount);
        void SpendPowerStone(long amount);
        void EarnPowerStone(long amount);

        void LoseWave();

        void Retry(int retryWave, bool waveBonus = false);

        void RefreshFreeRetryCooldown();

        void UpdateGameAction(string actionType);

        void UpdateFBShare(int count);

        bool CanShareFBPost();

        void UpdateFBLogin();

        bool CanShowFBLoginInWhatsnew();

        void IncrementInviteCount();

        void RestoreEnergy();

        void UseEnergy();
        #endregion

        #region GeneralConfig
        float GetGeneralConfig(string key);

        int GetPowerStoneMaxLevel();

        long GetPowerStoneInitCost();

        long GetPowerStoneIncrementCost();

        int GetRemoveTowerCount(bool firstWave);

        float GetSlotDamageRatio(string key);
        #endregion

        #region Achievement
        List<Achievement> AchievementList { get; }

        Achievement GetAchievement(int achievementId);

        List<UserAchievement> UserAchievementList { get; }

        void InitUserAchievement();
        
        void UpdateAchievementAmount(string achievementType, long amount = 1L);

        bool CanCollectUserAchievementReward(UserAchievement userAchievement);

        void CollectUserAchievementReward(UserAchievement userAchievement);
        
        void UpdateHasAchievementReward();
        #endregion

        #region PlayerSkill
        
        List<PlayerSkill> PlayerSkillList { get; }

        PlayerSkill GetPlayerSkill(int playerSkillId);

        List<PlayerSkillUpgrade> PlayerSkillUpgradeList { get; }

        PlayerSkillUpgrade GetPlayerSkillUpgrade(int skillId, int level);

        List<UserPlayerSkill> UserPlayerSkillList { get; }

        UserPlayerSkill GetUserPlayerSkill(int playerSkillId);

        Dictionary<int, long> FinalAttackDamageDictionary { get; }
        Dictionary<int, long> IceFinalAttackDamageDictionary { get; }

        void InitUserPlayerSkill();

        UserPlayerSkill GetNextWaveUnlockPlayerSkill();

        void UpgradeUserPlayerSkill(UserPlayerSkill userPlayerSkill);

        void UpgradeUserPlayerSkill(UserPlayerSkill userPlayerSkill, bool needSpend);

        void UseUserPlayerSkillByCurrency(UserPlayerSkill userPlayerSkill);

        void ActivatePlayerSkill(UserPlayerSkill userPlayerSkill, int referenceId = 0);

        void SelectUserPlayerSkill(UserPlayerSkill userPlayerSkill);

        void UpdatePlayerSkill(UserPlayerSkill userPlayerSkill);

        bool CanUpgradeUnlockedPlayerSkill();

        void UpdatePlayerSkillInfo(UserPlayerSkill userPlayerSkill, int levelOffset);

        List<UserPlayerSkill> GetRandomMasterUserPlayerSkill(int numOfSkill);
        #endregion

        #region TowerSlot
        List<TowerSlot> TowerSlotList { get; }

        TowerSlot GetTowerSlot(int slot);

        List<UserTowerSlot> UserTowerSlotList { get; }

        UserTowerSlot GetUserTowerSlot(int slot);

        UserTowerSlot GetUserTowerSlot(UserTower userTower);

        void InitUserTowerSlot();
        #endregion

        #region Tower
        Dictionary<int, Tower> TowerDict { get; }

        Tower GetTower(int towerId);

        List<TowerUpgrade> TowerUpgradeList { get; }

        TowerUpgrade GetTowerUpgrade(string growType, int level);

        Dictionary<int, TowerSkill> TowerSkillDict { get; }

        TowerSkill GetTowerSkill(UserTower userTower);

        List<TowerGachaLevel> TowerGachaLevelList { get; }

        TowerGachaLevel GetTowerGachaLevel(UserTower userTower, int gachaLevel);

        float GetTowerGachaLevelMultiplier(UserTower userTower);
        #endregion

        #region UserTower
        ObservableDictionary<int, UserTower> UserTowerDict { get; }

        Dictionary<int, UserTowerGroup> UserTowerGroupDictionary { get; }

        void InitUserTower();

        UserTower GetUserTower(int towerId);
        
        void UpgradeTower(UserTower userTower);

        void UpdateTowerUpgradeInfo(UserTower userTower, int level);

        void UpdateTowerGachaLevelInfo(UserTower userTower, int gachaLevel);

        bool CanAssignUserTower();

        void AssignTower(UserTowerGroup userTowerGroup, UserTowerSlot userTowerSlot);

        bool CanUpgradeAssignedTower();

        void RemoveTower(UserTowerSlot userTowerSlot);

        void RemoveAllTower();

        long GetUserTowerAttack(UserTowerSlot userTowerSlot, string element);

        float GetTowerBuffSpeedBuff(UserTowerSlot userTowerSlot);

        float GetUserTowerSpeed(UserTowerSlot userTowerSlot);

        float GetUserTowerSkillSpeed(UserTowerSlot userTowerSlot);

        bool IsCritical(UserTowerSlot userTowerSlot);

        void AddToBuffTowerList(UserTowerGroup buffTower, List<UserTowerSlot> userTowerSlotList);
        void RemoveFromBuffTowerList(UserTowerGroup buffTower);
        #endregion

        #region TowerGachaSequence
        List<TowerGachaSequence> TowerGachaSequenceList { get; }

        TowerGachaSequence GetTowerGachaSequence(int sequence);

        List<GachaInfo> GachaTowerPiece(string currencyType, long currencyAmount, string rarity = "Common", int specificTowerId = 0);

        void GachaTowerCompensation(string rarity, ref string currencyType, ref long currencyAmount);
        #endregion

        #region UserTowerGroup
        long GetUpgradePowerStoneCost(UserTower ut);

        bool TowerHaveNextLevel(UserTowerGroup utg);

        long GetUserTowerBaseAttack(UserTower ut);

        void AutoAssignAllTowerSlot();

        UserTowerGroup GetUserTowerGroupByTowerId(int towerId);

        UserTowerGroup GetPrevUserTowerGroup(UserTowerGroup utg);

        UserTowerGroup GetNextUserTowerGroup(UserTowerGroup utg);

        void ReadTower(UserTowerGroup utg);

        List<int> HasEvolutionTowerGroupIdList { get; }
        #endregion

        #region  UserTowerGroup - Evo 2
        UserTowerGroup GetUserTowerGroup(int groupId);

        bool CanEvolve(UserTowerGroup utg);

        bool EvolutionTowerGroup(UserTowerGroup utg);
        #endregion

        #region UserTowerGroup - TowerMaster
        List<UserTowerGroup> GetRandomUserTowerGroup(int numOfTower, List<int> banList);

        void UpgradeTowerMaster(UserTower userTower);

        bool TowerMasterHaveNextLevel(UserTowerGroup utg);

        int GetOwnedTowerCount();

        int GetTotalTowerCount();
        #endregion

        #region Enemy
        Dictionary<int, Enemy> EnemyDict { get; }

        Enemy GetEnemy(int enemyId);
        #endregion

        #region UserEnemy
        ObservableDictionary<int, UserEnemy> UserEnemyDict { get; }

        UserEnemy GetUserEnemy(int enemyId);

        void InitUserEnemy();

        UserEnemy GetPrevEnemy(UserEnemy userEnemy);

        UserEnemy GetNextEnemy(UserEnemy userEnemy);

        void UnlockUserEnemy(UserEnemy userEnemy);

        void ReadUserEnemy(UserEnemy userEnemy);
        #endregion

        #region EnemySkill
        List<EnemySkill> EnemySkillList { get; }

        IEnumerable<EnemySkill> GetEnemySkill(int enemyId);

        bool IsTargetEnemySkill(string enemySkillType);
        #endregion

        #region WaveConfig
        List<WaveConfig> WaveConfigList { get; }

        WaveConfig GetWaveConfig(int wave, int mapId);
        #endregion

        #region RetryConfig
        List<RetryConfig> RetryConfigList { get; }

        RetryConfig GetCurrentRetryConfig();
        #endregion

        #region EnemyWave
        List<EnemyWave> GetEnemyWaveList(string enemyType);

        List<EnemyWave> GetEnemyWaveList(string enemyType, int mapId, int wave);

        EnemyWave GetEnemyWave(string enemyType, int mapId, int wave, int enemyId);

        List<EnemyWave> GetSummonEnemyWaveList(EnemyWave summonerEnemyWave);

        void UpdateHeroEnemyCollectCount(EnemyWave enemyWave);
        void UpdateSpecialEnemyCollectCount(EnemyWave enemyWave);

        void EnemyEarnCoin(EnemyWave enemyWave);
        int GetEnemyEarnOrb(EnemyWave enemyWave);
        int GetEnemyEarnGem(EnemyWave enemyWave);
        int GetEnemyEarnPowerStone(EnemyWave enemyWave);

        int GetEnemyEarnEvoGem(EnemyWave enemyWave);
        #endregion

        #region UserWave
        List<UserWave> UserWaveList { get; }

        UserWave GetUserWave(int mapId, int wave);

        void InitUserWave();

        void CompleteWave();

        long GetClearWaveEarnOrb();
        void SelectMap(int mapId);

        void SubmitLeaderboardScore();
        #endregion

        #region WaveEvent
        WavePowerups GetWavePowerups(int mapId, int wave);
        #endregion

        #region Map
        List<Map> MapList { get; }

        Map GetMap(int mapId);

        List<Map> GetUnlockedMapList();

        List<int> AllMapGroupId { get; }

        List<UserMap> UserMapList { get; }

        UserMap GetUserMap(int mapId);

        void InitUserMap();

        void CheckUpdateWaveRecord();

        MapGroup GetMapGroup(int groupId);

        bool CanPowerStoneShow();

        string GetRank(string mapLevel, long damage);

        long GetRankReward(string mapLevel, long damage);
        #endregion

        #region ZMastery
        string CurrentMapType { get; }

        void SetSelectedMasterChallengeUserTower(UserTowerGroup utg);

        UserTowerGroup SelectedMasterChallengeUserTower { get; }

        void StartMasterWaveWithSelection();

        #endregion

        #region Obstacle
        List<Obstacle> ObstacleList { get; }

        Obstacle GetObstacle(int slot);
        #endregion

        #region UserObstacle
        List<UserObstacle> UserObstacleList { get; }

        UserObstacle GetUserObstacle(int slot);

        void InitUserObstacle();

        void SetUserObstacleHealth(UserObstacle userObstacle, int health);

        void RemoveUserObstacle(UserObstacle userObstacle);

        void RestoreObstacle();
        #endregion

        #region Bonus
        float UserBonusDamage { get; }
        
        float UserBonusEarnCoin { get; set; }

        List<UserBonus> UserBonusList { get; }

        UserBonus GetUserBonus(string bonusType);

        void InitUserBonus();

        void AddUserBonus(Bonus bonus);

        void RemoveUserBonus(UserBonus userBonus);

        float GetUserBonusAmount(string bonusType);
        #endregion

        #region UserBonusman
        UserBonusman UserBonusman { get; }

        bool UpdateBonusmanAction(string actionType, bool noAds = false, bool leaveAndWaveActive = true);

        void RejectUserBonusman();

        void WatchAdsUserBonusman();
        #endregion

        #region UserSalesman
        UserSalesman UserSalesman { get; }

        bool UpdateSalesmanAction(string actionType);
        #endregion

        #region StoreProduct
        List<StoreProduct> StoreProductList { get; }

        StoreProduct GetStoreProduct(int storeProductId);

        StoreProduct GetStoreProductBySku(string sku);
        #endregion

        #region StoreProductBundle
        List<StoreProductBundle> StoreProductBundleList { get; }

        StoreProductBundle GetStoreProductBundle(int storeProductId);
        #endregion

        #region UserStoreProductBundle
        List<UserStoreProductBundle> UserStoreProductBundleList { get; }

        void InitUserStoreProductBundle();

        UserStoreProductBundle GetAvailableUserStoreProductBundle();

        UserStoreProductBundle GetUserStoreProductBundle(int storeProductId);

        void EarnUserStoreProductBundle(StoreProduct storeProduct);
        void EarnUserStoreProductSellerBundle(StoreProduct storeProduct);
        #endregion

        #region UserStoreProductPackageBundle
        void EarnStoreProductPackageBundle(StoreProduct storeProduct);
        #endregion
        
        #region UserSellerBundle

        bool IsShowSellerBundle();
        StoreProduct GetSellerStoreProduct();

        #endregion

        #region UserStoreProductBundle - Old
        UserStoreProductBundle GetAvailableUserStoreProductBundleOld();
        #endregion

        #region UserTutorial
        Dictionary<string, UserTutorial> UserTutorialDict { get; }

        UserTutorial GetUserTutorial(string tutorialName);

        void InitUserTutorial();

        bool CheckStartTutorial(string tutorialName);

        void CheckFinishTutorial(string tutorialName);
        void CheckFinishUpgradeSkillTutorial();

        bool IsTutorialStarted(string tutorialName);

        bool IsTutorialFinished(string tutorialName = "Wave3LikeBubble");
        #endregion

        #region Language
        string CurrentLanguage { get; }

        void InitLanguage();

        void SetLanguage(string language);

        string GetTowerText(string towerTextType, int towerId);

        string GetEnemyText(string enemyTextType, int enemyId = 0);
        
        string GetUIText(string uiTextName);

        string GetOtherText(string otherTextType, int referenceId);

        string GetRandomScheduleNotification();
        #endregion

        #region PixelEvent
        UserEvent GetUserEvent(int eventId);
        #endregion

        #region UltraEvent
        UltraEnemyRate GetUltraEnemyRate(int rateType, int mapId);

        UserEvent GetCanSummonEventTower();

        void UpdateUltraStoneAndCaught(UserEvent ue, int stone, int caught);
        void UpdateUltraStoneAndCaught(int eventId, int stone, int caught);
        #endregion

        #region UserFriendInvite
        UserFriendInvite GetUserFriendInvite(int inviteAmount);

        void ChangeInviteToClaimState(UserFriendInvite ufi);

        bool IsFinishInvite();
        #endregion

#if CHEAT
        bool CheatForceBonusman { get; }

        void ToggleForceBonusmanNextWave();

        bool CheatForceSalesman { get; }

        void ToggleForceSalesmanNextWave();

        bool CheatForceSalemanBundle { get; }

        void ToggleForceSalesmanBundleNextWave();

        bool CheatForceKnomes { get; }

        void ToggleForceKnomesNextWave();

        int CheatWaveIncrement { get; }

        void ToggleCheatWaveIncrement();

        bool CheatBuyIAP { get; }

        void ToggleCheatBuyIAP();

        void CheatNextStarterBundle();

        bool ResetMapAtStart();
#endif

    }
}
