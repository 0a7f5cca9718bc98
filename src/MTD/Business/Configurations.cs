/*
 * Holds configuration records as plain data classes, the string constants that name their allowed
 * values, and a few helpers that derive values from those records. Type-like fields such as
 * MapType, TowerType or PlayerSkillType are plain strings, and the helpers compare them with the
 * constants by exact, case-sensitive equality. CurrencyIcon.GetIconName is the exception: it
 * lowercases both sides before comparing. TowerGroup gathers the Tower records of one group by
 * evolution level and takes its group-wide attributes from the level-one tower.
 * PropertyChangedExtensions supplies the change-notification helper that the User classes call
 * from their setters.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace MTD.Business
{
    #region Class: GeneralConfig
    /// <summary>
    /// String names of general settings, grouped by topic; each constant's value is spelled exactly
    /// like its name.
    /// </summary>
    public class GeneralConfigKey
    {
        public const string DuplicateCoinCommon = "DuplicateCoinCommon";
        public const string DuplicateCoinRare = "DuplicateCoinRare";
        public const string DuplicateCoinEpic = "DuplicateCoinEpic";
        public const string DuplicateCoinLegendary = "DuplicateCoinLegendary";

        public const string GachaOrb = "GachaOrb";
        public const string GachaGem = "GachaGem";

        public const string RetryBonusWaveCount = "RetryBonusWaveCount";
        public const string RetryBonusAmount = "RetryBonusAmount";
        public const string DefenceUpperBound = "DefenceUpperBound";
        public const string OrbGachaUniqueCount = "OrbGachaUniqueCount";
        public const string GemGachaUniqueCount = "GemGachaUniqueCount";
        public const string OrbGachaRareUnlockWave = "OrbGachaRareUnlockWave";
        public const string FreeRetryCooldown = "FreeRetryCooldown";

        public const string PowerStoneMultiplier = "PowerStoneMultiplier";
        public const string PowerStoneInitialCost = "PowerStoneInitialCost";
        public const string PowerStoneIncrementalCost = "PowerStoneIncrementalCost";
        public const string PowerStoneMaxLevel = "PowerStoneMaxLevel";
        public const string RemoveTowerMin = "RemoveTowerMin";
        public const string RemoveTowerMax = "RemoveTowerMax";
        public const string RemoveTowerAdvMin = "RemoveTowerAdvMin";
        public const string RemoveTowerAdvMax = "RemoveTowerAdvMax";

        public const string SlotsDamageMultiplierBad = "SlotsDamageMultiplierBad";
        public const string SlotsDamageMultiplierSame = "SlotsDamageMultiplierSame";
        public const string SlotsDamageMultiplierGood = "SlotsDamageMultiplierGood";

        public const string MaximumEnergyCount = "MaximumEnergyCount";
        public const string EnergyRefillTime = "EnergyRefillTime";
        public const string EnergyRefillGem = "EnergyRefillGem";
    }
    #endregion
    #region Class: CurrencyType
    /// <summary>
    /// Currency names; every value matches its constant name except UltraStone, whose value is
    /// "Stone", so comparisons against stored text must use the value, not the name.
    /// </summary>
    public class CurrencyType
    {
        public const string Coin = "Coin";
        public const string Gem = "Gem";
        public const string Orb = "Orb";
        public const string UltraStone = "Stone";
        public const string PowerStone = "PowerStone";
        public const string EvoGem = "EvoGem";
        public const string MasterCoin = "MasterCoin";
    }
    #endregion
    #region Class: CurrencyIcon
    /// <summary>
    /// Sprite names for currency icons; GetIconName picks one from a currency string.
    /// </summary>
    public class CurrencyIcon
    {
        public const string IconCoin = "icon_coin";
        public const string IconGem = "icon_gem";
        public const string IconOrb = "icon_orb";
        public const string IconPowerStone = "icon_power";
        public const string IconEvoGem = "icon_rainbowgem";
        public const string IconMasterCoin = "icon_mastercoin";
        /// <summary>
        /// Maps a currency string to its icon sprite by case-insensitive match, so "gem", "Gem" and
        /// "GEM" all give IconGem. Any string with no branch falls back to the coin icon, including
        /// CurrencyType.UltraStone ("Stone"), which has no icon of its own here. A null currency
        /// throws a NullReferenceException at the ToLower call.
        /// </summary>
        public static string GetIconName(string currency)
        {
            // Lowercasing the input here and each constant below is what makes the comparisons
            // ignore case.
            currency = currency.ToLower();

            if (currency == CurrencyType.Coin.ToLower()) return CurrencyIcon.IconCoin;
            if (currency == CurrencyType.Gem.ToLower()) return CurrencyIcon.IconGem;
            if (currency == CurrencyType.Orb.ToLower()) return CurrencyIcon.IconOrb;
            if (currency == CurrencyType.PowerStone.ToLower()) return CurrencyIcon.IconPowerStone;
            if (currency == CurrencyType.EvoGem.ToLower()) return CurrencyIcon.IconEvoGem;
            if (currency == CurrencyType.MasterCoin.ToLower()) return CurrencyIcon.IconMasterCoin;

            // Fallback for unmatched input, so the method never returns null.
            return CurrencyIcon.IconCoin;
        }
    }
    #endregion
    #region Class: InitialConfig
    /// <summary>
    /// Starting amounts of the three basic currencies; each is 0 when unset.
    /// </summary>
    public class InitialConfig
    {
        public InitialConfig()
        {
        }

        public int InitialCoin { get; set; }
        public int InitialGem { get; set; }
        public int InitialOrb { get; set; }
    }
    #endregion
    #region Class: Map
    /// <summary>
    /// A map's settings; MapType, MapLevel and UnlockType hold values from the MapType, MapLevel
    /// and MapUnlockType constants.
    /// </summary>
    public class Map
    {
        public Map()
        {
        }

        public int MapId { get; set; }
        public int UnlockMapId { get; set; }
        public int BossEnemyId { get; set; }
        public int RewardTowerId { get; set; }
        public string MapImage { get; set; }
        public int MapGroupId { get; set; }
        public string MapLevel { get; set; }
        public string MapType { get; set; }
        public int Order { get; set; }
        public string UnlockType { get; set; }

        /// <summary>
        /// True only for MasterChallenge and Element maps; Normal, Insane, null or any other text
        /// gives false. The match is exact and case-sensitive, so "element" also gives false.
        /// </summary>
        public bool NeedEnergy
        {
            get
            {
                return this.MapType == Business.MapType.MasterChallenge || this.MapType == Business.MapType.Element;
            }
        }
    }
    /// <summary>
    /// Values of Map.MapType; NeedEnergy checks for Element and MasterChallenge only.
    /// </summary>
    public class MapType
    {
        public const string Normal = "Normal";
        public const string Insane = "Insane";
        public const string Element = "Element";
        public const string MasterChallenge = "MasterChallenge";
    }
    /// <summary>
    /// The two levels MapGroup.AssignMapId accepts; any other text is ignored there.
    /// </summary>
    public class MapLevel
    {
        public const string Normal = "Normal";
        public const string Hard = "Hard";
    }
    public class MapUnlockType
    {
        public const string None = "None";
        public const string Map = "Map";
        public const string TowerCount = "TowerCount";
    }
    #endregion
    #region Class: MapGroup
    /// <summary>
    /// Pairs the Normal and Hard map ids that share one group id and map type.
    /// </summary>
    public class MapGroup
    {
        /// <summary>
        /// Only the group id and map type are set here; both map ids stay 0 until AssignMapId fills
        /// them.
        /// </summary>
        public MapGroup(int mgid, string mapType)
        {
            this.MapGroupId = mgid;
            this.MapType = mapType;
        }
        public int MapGroupId { get; private set; }
        public string MapType { get; private set; }
        public int NormalMapId { get; private set; }
        public int HardMapId { get; private set; }

        /// <summary>
        /// Stores mapId in the slot for mapLevel. A later call with the same level overwrites it,
        /// and a level other than exactly "Normal" or "Hard" is ignored with no error.
        /// </summary>
        public void AssignMapId(int mapId, string mapLevel)
        {
            if (mapLevel == MapLevel.Normal)
            {
                this.NormalMapId = mapId;
            }
            else if (mapLevel == MapLevel.Hard)
            {
                this.HardMapId = mapId;
            }
        }

    }
    #endregion
    #region Class: Obstacle
    public class Obstacle
    {
        public Obstacle()
        {
        }

        public int ObstacleId { get; set; }
        public int Slot { get; set; }
        public int Health { get; set; }
    }
    #endregion
    #region Class: OtherText
    /// <summary>
    /// One localized text entry with one property per language (ten in all); OtherTextType takes
    /// values from the OtherTextType constants.
    /// </summary>
    public class OtherText
    {
        public OtherText()
        {
        }

        public int OtherTextId { get; set; }
        public string OtherTextType { get; set; }
        public int ReferenceId { get; set; }
        public string TextEN { get; set; }
        public string TextZHTW { get; set; }
        public string TextZHCN { get; set; }
        public string TextFR { get; set; }
        public string TextPTBR { get; set; }
        public string TextJP { get; set; }
        public string TextKR { get; set; }
        public string TextThai { get; set; }
        public string TextGerman { get; set; }
        public string TextSpanish { get; set; }
    }
    public class OtherTextType
    {
        public const string PlayerSkillName = "PlayerSkillName";
        public const string PlayerSkillDescription = "PlayerSkillDescription";
        public const string MapName = "MapName";
        public const string SalesmanOfferDescription = "SalesmanOfferDescription";
        public const string SalesmanOfferDialog = "SalesmanOfferDialog";
        public const string BonusDescription = "BonusDescription";
        public const string BonusDialog = "BonusDialog";
        public const string StoreProductName = "StoreProductName";
        public const string StoreProductDescription = "StoreProductDescription";
        public const string AchievementName = "AchievementName";
        public const string AchievementDescription = "AchievementDescription";
        public const string MasterChallengeVideoDialog = "MasterChallengeVideoDialog";
        public const string MasterChallengeBuffDialog = "MasterChallengeBuffDialog";
        public const string MasterChallengeMonsterDialog = "MasterChallengeMonsterDialog";
    }
    #endregion
    #region Class: PlayerSkill
    /// <summary>
    /// A player skill record; PlayerSkillType holds one of the PlayerSkillType values.
    /// </summary>
    public class PlayerSkill
    {
        public PlayerSkill()
        {
        }

        public int PlayerSkillId { get; set; }
        public int Order { get; set; }
        public string Icon { get; set; }
        public string PlayerSkillType { get; set; }
        public int UnlockWave { get; set; }
        public bool Disabled { get; set; }

        /// <summary>
        /// True only when the skill is enabled and is neither MasterActive nor MasterPassive.
        /// Active, Passive and any other type string pass if the skill is enabled.
        /// </summary>
        public bool CanShowInSkillPanel()
        {
            return !this.Disabled && this.PlayerSkillType != Business.PlayerSkillType.MasterActive && this.PlayerSkillType != Business.PlayerSkillType.MasterPassive;
        }
    }
    /// <summary>
    /// Values of PlayerSkill.PlayerSkillType; CanShowInSkillPanel hides the two Master types.
    /// </summary>
    public class PlayerSkillType
    {
        public const string Passive = "Passive";
        public const string Active = "Active";
        public const string MasterPassive = "MasterPassive";
        public const string MasterActive = "MasterActive";
    }
    public class SkillActionType
    {
        public const string Idle = "Idle";
        public const string Active = "Active";
        public const string Cooldown = "Cooldown";
    }
    /// <summary>
    /// Fixed numeric skill ids. The numbers do not follow declaration order, so match by constant,
    /// not by position.
    /// </summary>
    public class PlayerSkillId
    {
        public const int GemChanceBuff = 7;
        public const int TowerSpeedBuff = 5;
        public const int GemTowerSpeedBuff = 13;
        public const int AOEDamage = 2;
        public const int AOEFreeze = 3;
        public const int AOEIgnoreDefence = 16;
        public const int TowerAttackBuff = 4;
        public const int AOESlow = 8;
        public const int AOEDefenceBreak = 9;
        public const int GemTowerAttackBuff = 12;
        public const int GemDoubleTowerAttack = 14;
        public const int GemDoubleCoinDrop = 15;
        public const int GemDoubleGemDrop = 17;
        public const int CoinObstacleLevelUp = 18;
        public const int GemObstacleSummon = 19;
        public const int FireDamageBuff = 20;
        public const int LightningDamageBuff = 21;
        public const int IceDamageBuff = 22;


        //MasterActiveSkills
        public const int MasterAOEDamage = 23;
        public const int MasterAOEFreeze = 24;
        public const int MasterAOEIgnoreDefence = 25;

        //Master Passive Skills
        public const int MasterCoinDrop = 26;
        public const int MasterTowerAttackBuff = 27;
        public const int MasterEvoGemBuff = 28;
        public const int MasterObstacleRestore = 29;

        /// <summary>
        /// True only for GemObstacleSummon (19); every other id gives false.
        /// </summary>
        public static bool IsUseSkillOnly(int id)
        {
            return id == GemObstacleSummon;
        }

        /// <summary>
        /// Returns false for six master skill ids, 23 to 28, and true for every other id, including
        /// MasterObstacleRestore (29) and ids not declared here. For example, CanSave(27) is false,
        /// while CanSave(29) and CanSave(4) are true.
        /// </summary>
        public static bool CanSave(int skillId)
        {
            switch (skillId)
            {
                case PlayerSkillId.MasterAOEDamage:
                case PlayerSkillId.MasterAOEFreeze:
                case PlayerSkillId.MasterAOEIgnoreDefence:
                case PlayerSkillId.MasterCoinDrop:
                case PlayerSkillId.MasterTowerAttackBuff:
                case PlayerSkillId.MasterEvoGemBuff:
                    return false;
                default:
                    return true;
            }
        }
    }
    #endregion
    #region Class: PlayerSkillUpgrade
    /// <summary>
    /// Values for one level of one player skill, linked to it by PlayerSkillId, with an upgrade
    /// currency name and amount.
    /// </summary>
    public class PlayerSkillUpgrade
    {
        public PlayerSkillUpgrade()
        {
        }

        public int PlayerSkillUpgradeId { get; set; }
        public int PlayerSkillId { get; set; }
        public int Level { get; set; }
        public string UpgradeCurrencyType { get; set; }
        public long UpgradeCurrencyAmount { get; set; }
        public float Amount { get; set; }
        public float Radius { get; set; }
        public float Duration { get; set; }
        public int CooldownTime { get; set; }
    }

    #endregion
    #region Class: PropertyChangedExtensions
    /// <summary>
    /// Change-notification helper shared by the INotifyPropertyChanged classes.
    /// </summary>
    public static class PropertyChangedExtensions
    {
        /// <summary>
        /// Takes the event's delegate as an argument because C# only lets the declaring class read
        /// its event field, so callers pass their own PropertyChanged. The object itself becomes
        /// the sender, and nothing happens when no handler is subscribed.
        /// </summary>
        public static void RaisePropertyChanged(this INotifyPropertyChanged obj, string propertyName, PropertyChangedEventHandler propertyChanged)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            var handler = propertyChanged;
            if (handler != null)
                handler(obj, e);
        }
    }
    #endregion
    #region Class: RankConfig
    public class RankConfig
    {
        public RankConfig()
        {
        }

        public int RankId { get; set; }
        public string Mode { get; set; }
        public string Ranking { get; set; }
        public long ScoreMin { get; set; }
        public long RewardPowerStone { get; set; }
    }
    #endregion
    #region Class: RetryConfig
    /// <summary>
    /// Gem cost paired with a retry count.
    /// </summary>
    public class RetryConfig
    {
        public RetryConfig()
        {
        }

        public int RetryCount { get; set; }
        public int GemCost { get; set; }
    }
    #endregion
    #region Class: SalesmanOffer
    /// <summary>
    /// A salesman offer; OfferType takes a value from the OfferType constants.
    /// </summary>
    public class SalesmanOffer
    {
        public SalesmanOffer()
        {
        }

        public int SalesmanOfferId { get; set; }
        public string OfferType { get; set; }
        public int CoinConversionRate { get; set; }
        public long MinCoinCost { get; set; }
        public long MaxCoinCost { get; set; }
        public int Weight { get; set; }
        public bool EventOnly { get; set; }
        public int EventId { get; set; }
    }
    /// <summary>
    /// OfferType values; Stone has the same text as CurrencyType.UltraStone, even though the
    /// constant names differ.
    /// </summary>
    public class OfferType
    {
        public const string Gem = "Gem";
        public const string Orb = "Orb";
        public const string Stone = "Stone";
    }
    #endregion
    #region Class: ScheduleNotification
    /// <summary>
    /// Notification texts in three languages only, unlike the other text records, which have ten.
    /// </summary>
    public class ScheduleNotification
    {
        public ScheduleNotification()
        {
        }

        public int ScheduleNotificationId { get; set; }
        public string TextEN { get; set; }
        public string TextZHTW { get; set; }
        public string TextZHCN { get; set; }
    }
    #endregion
    #region Class: StoreProduct
    /// <summary>
    /// A store product; ProductType and PurchaseType hold values from the ProductType and
    /// PurchaseType constants below.
    /// </summary>
    public class StoreProduct
    {
        public StoreProduct()
        {
        }

        public int StoreProductId { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string ProductType { get; set; }
        public int Duration { get; set; }
        public float Amount { get; set; }
        public float Factor { get; set; }
        public string FlagType { get; set; }
        public string Description { get; set; }
        public string Sku { get; set; }
        public string PurchaseType { get; set; }
        public float PurchaseCost { get; set; }
        public string Icon { get; set; }
        public int BundleDuration { get; set; }
        public string BundleValue { get; set; }
        public string BundleDiscount { get; set; }
        public bool Disable { get; set; }

        public string BonusSku { get; set; }
        public int EventId { get; set; }
    }
    public class PurchaseType
    {
        public const string IAP = "IAP";
        public const string Gem = "Gem";
    }
    public class ProductType
    {
        public const string Coin = "Coin";
        public const string Gem = "Gem";
        public const string Orb = "Orb";
        public const string Bundle = "Bundle";
        public const string GameSpeed = "GameSpeed";
        public const string Stone = "Stone";
        public const string SellerBundle = "SellerBundle";
        public const string PowerStone = "PowerStone";
        public const string EvoGem = "EvoGem";
        public const string PackageBundle = "PackageBundle";
    }
    public class BannerType
    {
        public const string Popular = "Popular";
        public const string BestValue = "BestValue";
    }
    #endregion
    #region Class: StoreProductBundle
    /// <summary>
    /// Coin, gem and orb amounts plus a tower id for one bundle, linked to its product by
    /// StoreProductId.
    /// </summary>
    public class StoreProductBundle
    {
        public StoreProductBundle()
        {
        }

        public int StoreProductBundleId { get; set; }
        public int StoreProductId { get; set; }
        public long CoinAmount { get; set; }
        public long GemAmount { get; set; }
        public int TowerId { get; set; }
        public long OrbAmount { get; set; }
    }
    #endregion
    #region Class: Tower
    /// <summary>
    /// A tower record; TowerGroup and EvolutionLevel place it inside a TowerGroup, and the two
    /// Ultra properties are derived lazily from TowerId.
    /// </summary>
    public class Tower
    {
        /// <summary>
        /// Null until UltraStoneSpriteName is first read.
        /// </summary>
        private string _ultraStoneSpriteName;
        /// <summary>
        /// Alpha 0 marks the glow color as not yet computed; UltraGlowColor fills it in on first
        /// read.
        /// </summary>
        private UnityEngine.Color _ultraGlowColor = new UnityEngine.Color(1f, 1f, 1f, 0f);

        public Tower()
        {
        }

        public int TowerId { get; set; }
        public string TowerType { get; set; }
        public string GachaLevelBonusType { get; set; }
        public string GrowthType { get; set; }
        public string Rarity { get; set; }
        public int GachaWeight { get; set; }
        public string BlockGachaType { get; set; }
        public string Element { get; set; }
        public bool IgnorePowerStone { get; set; }

        /// <summary>
        /// True only for Normal and AttBuff towers; Buff, Special and any other type give false.
        /// </summary>
        public bool CanAttack()
        {
            return this.TowerType == Business.TowerType.Normal || this.TowerType == Business.TowerType.AttBuff;
        }

        /// <summary>
        /// Built once from TowerId and then cached; for example, TowerId 12 gives
        /// "icon_ultracurrency_12". Changing TowerId after the first read does not change the
        /// returned name.
        /// </summary>
        public string UltraStoneSpriteName
        {
            get
            {
                if (this._ultraStoneSpriteName == null)
                {
                    this._ultraStoneSpriteName = string.Format("icon_ultracurrency_{0}", this.TowerId);
                }
                return this._ultraStoneSpriteName;
            }
        }

        /// <summary>
        /// Computed on first read and cached: towers 33 and 34 get their own fixed opaque colors,
        /// and every other tower gets white. The cache holds because each result has alpha 1, so
        /// the alpha check fails on later reads. A read made before TowerId is set caches white.
        /// </summary>
        public UnityEngine.Color UltraGlowColor
        {
            get
            {
                // Alpha at or below 0 is the not-yet-computed marker left by the field
                // initializer.
                if (this._ultraGlowColor.a <= 0)
                {
                    if (this.TowerId == 33)
                    {
                        // Color32 converts implicitly to Color, with alpha 255 becoming 1.
                        this._ultraGlowColor = new UnityEngine.Color32(228, 66, 82, 255);
                    }
                    else if (this.TowerId == 34)
                    {
                        this._ultraGlowColor = new UnityEngine.Color32(23, 220, 251, 255);
                    }
                    else
                    {
                        this._ultraGlowColor = UnityEngine.Color.white;
                    }
                }
                return this._ultraGlowColor;
            }
        }

        public int TowerGroup { get; set; }
        public int EvolutionLevel { get; set; }
        public int EvolutionCost { get; set; }

    }
    /// <summary>
    /// Values of Tower.Rarity and TowerGroup.Rarity.
    /// </summary>
    public class TowerRarity
    {
        public const string Common = "Common";
        public const string Rare = "Rare";
        public const string Epic = "Epic";
        public const string Legendary = "Legendary";
        public const string Ultra = "Ultra";
    }
    /// <summary>
    /// Values of Tower.TowerType; CanAttack accepts Normal and AttBuff only.
    /// </summary>
    public class TowerType
    {
        public const string Normal = "Normal";
        public const string Buff = "Buff";
        public const string Special = "Special";
        public const string AttBuff = "AttBuff";
    }
    public class GachaLevelBonusType
    {
        public const string Attack = "Attack";
        public const string Speed = "Speed";
        public const string Skill = "Skill";
        public const string SkillDuration = "SkillDuration";
    }
    public class BlockGachaType
    {
        public const string Bundle = "Bundle";
        public const string FinishMap = "FinishMap";
        public const string BundleOrFinishMap = "BundleOrFinishMap";
    }
    #endregion
    #region Class: TowerGachaLevel
    /// <summary>
    /// Piece count and three multipliers for one rarity at one gacha level; the multiplier names
    /// match the TowerType values Normal, Buff and Special.
    /// </summary>
    public class TowerGachaLevel
    {
        public TowerGachaLevel()
        {
        }

        public int TowerGachaLevelId { get; set; }
        public string Rarity { get; set; }
        public int Level { get; set; }
        public int PieceCount { get; set; }
        public float NormalMultiplier { get; set; }
        public float BuffMultiplier{ get; set; }
        public float SpecialMultiplier { get; set; }
    }
    #endregion
    #region Class: TowerGachaSequence
    /// <summary>
    /// Links a sequence number to a tower id.
    /// </summary>
    public class TowerGachaSequence
    {
        public TowerGachaSequence()
        {
        }

        public int TowerGachaSequenceId { get; set; }
        public int Sequence { get; set; }
        public int TowerId { get; set; }
    }
    public class TowerGachaType
    {
        public const string OrbGacha = "OrbGacha";
        public const string OrbGachaRare = "OrbGachaRare";
        public const string GemGachaEpic = "GemGachaEpic";
    }
    #endregion
    #region Class: TowerGroup

    /// <summary>
    /// Groups the towers of one group by evolution level, with AddTower as the only way in. The
    /// group's type, element, power-stone flag and rarity come from its level-one tower, and they
    /// stay null or false until one is added.
    /// </summary>
    public class TowerGroup
    {
        /// <summary>
        /// Keyed by evolution level, so a group holds at most one tower per level.
        /// </summary>
        private Dictionary<int, Tower> _towerDictionary;
        private int _maxEvolutionLevel;
        private string _towerType;
        private string _element;
        private bool _ignorePowerStone;
        private string _rarity;
        private int _groupId;

        /// <summary>
        /// Only the group id is fixed here; every other piece of state comes from AddTower.
        /// </summary>
        public TowerGroup(int groupId)
        {
            this._groupId = groupId;
        }

        /// <summary>
        /// Created on first use, so a group with no towers never allocates a dictionary.
        /// </summary>
        private Dictionary<int, Tower> TowerDictionary
        {
            get
            {
                if (this._towerDictionary == null)
                {
                    this._towerDictionary = new Dictionary<int, Tower>();
                }
                return this._towerDictionary;
            }
        }

        /// <summary>
        /// Highest evolution level added so far; 0 for an empty group.
        /// </summary>
        public int MaxEvolutionLevel
        {
            get
            {
                return this._maxEvolutionLevel;
            }
        }

        public string TowerType
        {
            get
            {
                return this._towerType;
            }
        }

        public string Element
        {
            get
            {
                return this._element;
            }
        }

        public bool IgnorePowerStone
        {
            get
            {
                return _ignorePowerStone;
            }
        }

        public string Rarity
        {
            get
            {
                return this._rarity;
            }
        }

        /// <summary>
        /// The id passed to the constructor; nothing changes it afterwards.
        /// </summary>
        public int TowerGroupId
        {
            get
            {
                return this._groupId;
            }
        }

        /// <summary>
        /// Returns the tower at that level, or null when none was added, so callers must check the
        /// result.
        /// </summary>
        public Tower GetTowerByEvolutionLevel(int level)
        {
            if (this.TowerDictionary.ContainsKey(level))
            {
                return this.TowerDictionary[level];
            }

            return null;
        }

        /// <summary>
        /// Adds a tower under its evolution level. A second tower with the same level makes
        /// Dictionary.Add throw ArgumentException before any other field changes. Example: adding
        /// levels 2, 1 and 3 gives MaxEvolutionLevel 3, with group attributes taken from the
        /// level-1 tower whatever the order.
        /// </summary>
        public void AddTower(Tower t)
        {
            this.TowerDictionary.Add(t.EvolutionLevel, t);
            if (this._maxEvolutionLevel < t.EvolutionLevel)
            {
                this._maxEvolutionLevel = t.EvolutionLevel;
            }

            // Only the level-one tower sets the group's shared attributes; towers at other levels
            // never touch them.
            if (t.EvolutionLevel == 1)
            {
                this._element = t.Element;
                this._towerType = t.TowerType;
                this._ignorePowerStone = t.IgnorePowerStone;
                this._rarity = t.Rarity;
            }
        }
    }
    #endregion
    #region Class: TowerSkill
    /// <summary>
    /// Skill settings of one tower, keyed by TowerId; TowerSkillType and AOEType hold values from
    /// the constant classes below.
    /// </summary>
    public class TowerSkill
    {
        public TowerSkill()
        {
        }

        public int TowerId { get; set; }
        public string TowerSkillType { get; set; }
        public string AOEType { get; set; }
        public float Range { get; set; }
        public float Speed { get; set; }
        public float ImpactRadius { get; set; }
        public float AttackMultiplier { get; set; }
        public float Amount { get; set; }
        public float Duration { get; set; }
        public string Icon { get; set; }
        public string Element { get; set; }
    }
    public class TowerSkillType
    {
        public const string Damage = "Damage";
        public const string AOEDamage = "AOEDamage";
        public const string TripleShot = "TripleShot";
        public const string Stun = "Stun";
        public const string AOEStun = "AOEStun";
        public const string Freeze = "Freeze";
        public const string AOEFreeze = "AOEFreeze";
        public const string Slow = "Slow";
        public const string AOESlow = "AOESlow";
        public const string AdjacentAttackBuff = "AdjacentAttackBuff";
        public const string AdjacentSpeedBuff = "AdjacentSpeedBuff";
        public const string DefenceBreak = "DefenceBreak";
        public const string AOEDefenceBreak = "AOEDefenceBreak";
        public const string HealthPercentage = "HealthPercentage";
        public const string AOEHealthPercentage = "AOEHealthPercentage";
        public const string Burn = "Burn";
        public const string AOEBurn = "AOEBurn";
        public const string AOEStraightAttack = "AOEStraightAttack";

    }
    public class AOEType
    {
        public const string None = "None";
        public const string Circle = "Circle";
        public const string SurroundCircle = "SurroundCircle";
        public const string ForwardLine = "ForwardLine";
        public const string ForwardSquare = "ForwardSquare";
    }
    #endregion
    #region Class: TowerSlot
    public class TowerSlot
    {
        public TowerSlot()
        {
        }

        public int TowerSlotId { get; set; }
        public int Slot { get; set; }
        public int UnlockOrder { get; set; }
    }
    #endregion
    #region Class: TowerText
    /// <summary>
    /// Localized tower text with one property per language; TowerTextType takes a value from the
    /// TowerTextType constants.
    /// </summary>
    public class TowerText
    {
        public TowerText()
        {
        }

        public int TowerTextId { get; set; }
        public int TowerId { get; set; }
        public string TowerTextType { get; set; }
        public string TextEN { get; set; }
        public string TextZHTW { get; set; }
        public string TextZHCN { get; set; }
        public string TextFR { get; set; }
        public string TextPTBR { get; set; }
        public string TextJP { get; set; }
        public string TextKR { get; set; }
        public string TextThai { get; set; }
        public string TextGerman { get; set; }
        public string TextSpanish { get; set; }
    }
    public class TowerTextType
    {
        public const string Name = "Name";
        public const string Description = "Description";
        public const string TowerAttackDescription = "TowerAttackDescription";
        public const string TowerSkillName = "TowerSkillName";
        public const string TowerSkillDescription = "TowerSkillDescription";
    }
    #endregion
    #region Class: TowerUpgrade
    /// <summary>
    /// Stats and upgrade cost for one Level of one GrowthType.
    /// </summary>
    public class TowerUpgrade
    {
        public TowerUpgrade()
        {
        }

        public int TowerUpgradeId { get; set; }
        public string GrowthType { get; set; }
        public int Level { get; set; }
        public int Attack { get; set; }
        public int Buff { get; set; }
        public float Speed { get; set; }
        public float Range { get; set; }
        public float ImpactRadius { get; set; }
        public float CriticalChance { get; set; }
        public string UpgradeCurrencyType { get; set; }
        public long UpgradeCurrencyAmount { get; set; }
        public long MasterCoinAmount { get; set; }

    }
    #endregion
    #region Class: UIText
    /// <summary>
    /// A UI text entry identified by UITextName, with one property per language.
    /// </summary>
    public class UIText
    {
        public UIText()
        {
        }

        public int UITextId { get; set; }
        public string UITextName { get; set; }
        public string TextEN { get; set; }
        public string TextZHTW { get; set; }
        public string TextZHCN { get; set; }
        public string TextFR { get; set; }
        public string TextPTBR { get; set; }
        public string TextJP { get; set; }
        public string TextKR { get; set; }
        public string TextThai { get; set; }
        public string TextGerman { get; set; }
        public string TextSpanish { get; set; }
    }
    #endregion
    #region Class: UltraEnemyRate
    /// <summary>
    /// Per-map values with an appear chance and a StoneDropMin to StoneDropMax pair.
    /// </summary>
    public class UltraEnemyRate
    {
        public UltraEnemyRate()
        {
        }

        public int UltraEnemyRateId { get; set; }
        public int MapId { get; set; }
        public int RateType { get; set; }
        public float AppearChance { get; set; }
        public int StoneDropMin { get; set; }
        public int StoneDropMax { get; set; }
    }
    #endregion
}
