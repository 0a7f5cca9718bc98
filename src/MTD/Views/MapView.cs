/*
 * Runs one tower-defence map: it places the map's fixed characters, plays each wave, routes
 * enemies between named waypoints, and turns clicks into tower or player-skill actions. Init
 * builds WaypointDict and the shared lookups that the spawn and routing methods read by name.
 * SpawnPlayer must run before StartWave, because the animation helpers use PlayerView without a
 * null check. StartWave clears the old wave, parses the wave's enemy sequence into WaveNodeList
 * and starts the SpawnWave coroutine, which paces the nodes over time. Each finished enemy goes
 * through DespawnEnemy, which lowers _remainEnemyCount; at zero it runs a chain of overlays, skill
 * unlocks and CheckCompleteWave.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melsatra;
using MTD.Business;
using MTD.Managers;
using DG.Tweening;

namespace MTD.Views
{
	public class MapView : BaseView
    {
		/// <summary>
		/// Filled on first access to the property below and reused after that.
		/// </summary>
		CharacterManager _CharacterManager;

		public CharacterManager CharacterManager
		{
			get
			{
				if(_CharacterManager == null)
				{
					_CharacterManager = SC.Resolve<CharacterManager>();
				}

				return _CharacterManager;
			}
		}

        /// <summary>
        /// Set in Init from UserService; the wave and map ids read throughout come from here.
        /// </summary>
        public UserData UserData { get; set; }
        /// <summary>
        /// Replaced at the start of every SpawnWave; the CanEarn checks compare its collect counts.
        /// </summary>
        public UserWave UserWave { get; set; }
        public UserPlayerSkill RestoreObstacle { get; set; }

        /// <summary>
        /// Each of these views exists at most once: the Spawn methods reuse an existing instance,
        /// and the Despawn methods null it so the null checks in SpawnWave allow a new one.
        /// </summary>
        public StandbyEnemyView StandbyEnemyView { get; set; }
        public StaticStandbyEnemyView StaticStandbyEnemyView { get; set; }
        public StaticStandbyMasterChallengeEnemyView StaticStandbyMasterChallengeEnemyView { get; set; }
        public PlayerView PlayerView { get; set; }
        public TreasureChestView TreasureChestView { get; set; }
        public SalesmanView SalesmanView { get; set; }
		public BonusmanView BonusmanView { get; set; }

        /// <summary>
        /// Holds every enemy added by SpawnEnemy, SummonEnemy or CheatSpawnEnemy until DespawnEnemy
        /// removes it or RemoveAllEnemyView clears the list; enemy skills and map effects go
        /// through this list.
        /// </summary>
        public List<EnemyView> EnemyViewList = new List<EnemyView>();
        /// <summary>
        /// Rebuilt by ParseEnemySequence; each node is either a delay (Delay &gt; 0) or a spawn
        /// (EnemyCount &gt; 0 with an EnemyWave).
        /// </summary>
        public List<WaveNode> WaveNodeList = new List<WaveNode>();
        /// <summary>
        /// Keyed by GameObject name. Lookups such as "HeroSpot" or "Entrance_1" throw
        /// KeyNotFoundException if no waypoint has that exact name.
        /// </summary>
        public Dictionary<string, Transform> WaypointDict { get; set; }

        /// <summary>
        /// ObstacleViewList entries must be named with a trailing "_&lt;number&gt;", which InitMap
        /// parses as the obstacle slot.
        /// </summary>
        public List<Transform> TowerSlotList;
        public List<Transform> WaypointList;
        public List<Transform> EntranceList;
        public List<ObstacleView> ObstacleViewList;

		public SpriteRenderer Map;
        public TowerRange TowerRange;

        public Camera MainCamera;
		public Camera MapCamera;
        /// <summary>
        /// Scale multiplier for the player, the static standby views, the salesman and the
        /// bonusman; the other characters use unit scale.
        /// </summary>
        public float PlayerScale = 1.2f;
        /// <summary>
        /// Enemies the wave still waits for: set in SpawnWave, raised by SummonEnemy and
        /// CheatSpawnEnemy, lowered by DespawnEnemy; reaching zero triggers wave completion.
        /// </summary>
        int _remainEnemyCount;
		int _totalEnemyCount;
		/// <summary>
		/// Measured in idle-loop ticks of 0.1; starting from 30 it takes 300 ticks, about 30 real
		/// seconds at normal speed, before the player yawns.
		/// </summary>
		float _yawnCountdown;
		/// <summary>
		/// True while an enemy is near the exit; decides whether one-shot player animations fall
		/// back to Panic or Idle.
		/// </summary>
		bool _playerPanic;

        /// <summary>
        /// Recomputed by ParseEnemySequence for each wave and compared with the collect counts in
        /// UserWave.
        /// </summary>
        public int HeroEnemyCount;
        public int SpecialEnemyCount;

		UserPlayerSkill _currentUserPlayerSkill;
		/// <summary>
		/// Screen position captured when a skill is clicked, so the effect still lands there once
		/// the cast animation calls CastPlayerSkill.
		/// </summary>
		Vector3 _skillMousePosition = Vector3.zero;

		/// <summary>
		/// The cameras must be found first, because InitMap reads MainCamera.aspect; InitMap must
		/// run before the spawns, because they position characters from WaypointDict.
		/// GameObject.Find needs objects named exactly "MainCamera" and "MapCamera".
		/// </summary>
		public void Init()
		{
			MainCamera = GameObject.Find ("MainCamera").GetComponent<Camera> ();
			MapCamera = GameObject.Find ("MapCamera").GetComponent<Camera> ();

            UserData = UserService.UserData;

            InitMap();
            SpawnTreasureChest();
            SpawnSalesman();
			SpawnBonusman();
            InitUpdateStandbyEnemyView();

            HideTowerRange();
			ResetYawnCountdown ();

			UpdateMapImage ();
		}

		public void UpdateMapImage()
		{
			MTD.Business.Map _map = UserService.GetMap(UserData.CurrentMapId);

			// Resources.Load returns null when no sprite exists at that path, which leaves the map
			// without a sprite.
			Map.sprite = Resources.Load<Sprite> ("Textures/" + _map.MapImage);;

			// Frees assets that are no longer referenced, such as the sprite replaced above.
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Places any hero for the current wave that waits on the map before the wave starts,
		/// directly at HeroSpot with no walk-in. Entries with StandbyTransitionIn or SpawnAttack
		/// are skipped because SpawnWave handles them once the wave runs.
		/// </summary>
		public void InitUpdateStandbyEnemyView()
		{
			List<EnemyWave> _enemyWaveList = UserService.GetEnemyWaveList("Hero", UserData.CurrentMapId, UserData.CurrentWave);
			if(_enemyWaveList != null)
			{
				EnemyWave _hero = _enemyWaveList.FirstOrDefault(x => x.HeroActionType != "StandbyTransitionIn" && x.HeroActionType != "SpawnAttack");
				if(_hero != null)
				{
					SpawnStandbyEnemy(_hero, false);
				}
			}

			_enemyWaveList = UserService.GetEnemyWaveList("StaticHero", UserData.CurrentMapId, UserData.CurrentWave);
			if(_enemyWaveList != null)
			{
				EnemyWave _hero = _enemyWaveList.FirstOrDefault(x => x.HeroActionType != "StandbyTransitionIn" && x.HeroActionType != "SpawnAttack");
				if(_hero != null)
				{
                    MTD.Business.Map _map = UserService.GetMap(_hero.MapId);
                    // Standby static heroes on MasterChallenge maps get their own view type; other
                    // maps use the plain static standby view.
                    if (_map != null && _map.MapType == "MasterChallenge")
                    {
                        SpawnStaticStandbyMasterChallengeEnemyView(_hero, false);
                    }
                    else
                    {
						SpawnStaticStandbyEnemy(_hero, false);
                    }
				}
			}
		}

        public void InitMap()
        {
            // ToDictionary throws ArgumentException if two waypoints share a name.
            WaypointDict = WaypointList.ToDictionary(x => x.gameObject.name);

			// Only wider screens move the NPC entrance: a 1080x1920 screen (aspect 0.5625) keeps
			// the scene position, a 3:4 screen (0.75) gets local position (7, -8.5, 0).
			if (MainCamera.aspect > 0.7f)
				WaypointDict ["NpcEntrance"].transform.localPosition = new Vector3 (7, -8.5f, 0);

            foreach (ObstacleView _ObstacleView in ObstacleViewList)
            {
                // Takes the number after the last underscore, so "Obstacle_3" maps to slot 3;
                // int.Parse throws if the name has no numeric tail.
                int _slot = int.Parse(_ObstacleView.gameObject.name.Split('_').Last());
                UserObstacle _UserObstacle = UserService.GetUserObstacle(_slot);
                _ObstacleView.Init(_UserObstacle);
            }
        }

        /// <summary>
        /// ClearEnemyWave calls StopAllCoroutines, so the two coroutines must start after it; in
        /// the other order the new wave would be stopped at once. Passing false keeps the standby
        /// heroes that Init placed.
        /// </summary>
        public void StartWave()
        {
            foreach (ObstacleView _ObstacleView in ObstacleViewList)
            {
                _ObstacleView.UpdateUserObstacle();
            }

            ClearEnemyWave(false);

            StartCoroutine(UpdatePlayerIdleAnimation());
            StartCoroutine(SpawnWave());
        }

        /// <summary>
        /// Runs as a coroutine started by StartWave; the waits in it follow Time.timeScale, so
        /// spawning pauses when the game is paused.
        /// </summary>
        public IEnumerator SpawnWave()
        {
            LoopPlayerAnimation("Idle");

            Debug.Log("spawn map " + UserData.CurrentMapId + " wave " + UserData.CurrentWave);

            UserWave = UserService.GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);
            ParseEnemySequence();
			// EnemyCount > 0 must be tested first, because delay nodes have no EnemyWave. Standby
			// nodes are left out because they create no EnemyView that DespawnEnemy counts down.
			// Example: nodes "3 of A, delay, 1 StandbyTransitionIn hero, 1 StandbyAttack hero"
			// give 4.
			_remainEnemyCount = WaveNodeList.Where(x => x.EnemyCount > 0 && x.EnemyWave.HeroActionType != "StandbyTransitionIn" && x.EnemyWave.HeroActionType != "Standby").Sum(x => x.EnemyCount);
			_totalEnemyCount = _remainEnemyCount;

            foreach (WaveNode _WaveNode in WaveNodeList)
            {
                // Delay nodes hold the sequence for their seconds before the next node runs.
                if (_WaveNode.Delay > 0)
                {
                    yield return new WaitForSeconds(_WaveNode.Delay);
                }
                else if(_WaveNode.EnemyCount > 0)
				{
					// A Hero with SpawnAttack skips this branch and is spawned at the entrances
					// like a normal enemy by the loop below.
					if (_WaveNode.EnemyWave.EnemyType == "Hero" && _WaveNode.EnemyWave.HeroActionType != "SpawnAttack") 
					{
                        switch (_WaveNode.EnemyWave.HeroActionType) {
						case "StandbyTransitionIn":
							if(StandbyEnemyView == null)
							{
								SpawnStandbyEnemy(_WaveNode.EnemyWave, true);
							}
                            break;
                        // Swaps the waiting standby hero for an attacking one at HeroSpot;
                        // ParseEnemySequence caps this node at one enemy.
                        case "StandbyAttack":
							if(StandbyEnemyView != null)
							{
								DespawnStandbyEnemyView();
							}					
							SoundManager.PlayMusic ("background_music_hero");
							SpawnEnemy(_WaveNode.EnemyWave, WaypointDict["HeroSpot"]);

							ViewManager.TransitionOverlayView.ShowHeroAttackOverlay(_WaveNode.EnemyWave.EnemyId);
                            break;
                        }
                    }
                    else if(_WaveNode.EnemyWave.EnemyType == "StaticHero")
                    {
                        // Only StandbyTransitionIn is acted on for static heroes; other action
                        // types spawn nothing here.
                        switch (_WaveNode.EnemyWave.HeroActionType)
                        {
                            case "StandbyTransitionIn":
                                MTD.Business.Map _map = UserService.GetMap(_WaveNode.EnemyWave.MapId);
                                if (_map != null && _map.MapType == "MasterChallenge")
                                {
                                    if (StaticStandbyMasterChallengeEnemyView == null)
                                    {
                                        SpawnStaticStandbyMasterChallengeEnemyView(_WaveNode.EnemyWave, true);
                                    }
                                }
                                else if (StaticStandbyEnemyView == null)
                                {
                                    SpawnStaticStandbyEnemy(_WaveNode.EnemyWave, true);
                                }
                                break;
                        }
                    }
                    else
					{
		                // Spawns the node's enemies one second apart before moving on to the next
		                // node.
		                for (int i = 0; i < _WaveNode.EnemyCount; i++)
		                {
							Transform _initialWaypoint;

							// These types appear at SummonSpot, and an existing static standby
							// view plays the matching summon animation.
							if(_WaveNode.EnemyWave.EnemyType == "ElementBoss" || _WaveNode.EnemyWave.EnemyType == "MiddleLong")
							{
								_initialWaypoint = WaypointDict["SummonSpot"];

								if (StaticStandbyEnemyView != null)
								{
									if(_WaveNode.EnemyWave.EnemyType == "ElementBoss")
										StaticStandbyEnemyView.SummonElementus();
									else
										StaticStandbyEnemyView.SummonElementi();
								}
							}
							else
							{
								// Until the tutorial step is done every enemy uses Entrance_1;
								// after that each picks either entrance with equal chance.
								if(UserService.IsTutorialFinished("Wave3LikeBubble"))
								{
									_initialWaypoint = (Random.value < 0.5f) ? WaypointDict["Entrance_1"] : WaypointDict["Entrance_2"];
								}
								else
								{
									_initialWaypoint = WaypointDict["Entrance_1"];
								}
							}
		
							
							SpawnEnemy(_WaveNode.EnemyWave, _initialWaypoint);

			                yield return new WaitForSeconds(1f);
		                } 
					}
                }
            }
        }

		/// <summary>
		/// Gives an enemy its next target from its current waypoint's name. goDown is per-enemy
		/// state carried between calls: true means the next step should move to the row below.
		/// Fixed hand-offs come first, then a scripted route for the listed types, and a grid walk
		/// for all others. Returns null for a name the scripted route does not know, such as
		/// NpcEntrance.
		/// </summary>
		public Transform GetNextWaypoint(EnemyWave enemyWave, Transform currentWaypoint, ref bool goDown)
        {
            switch (currentWaypoint.name)
            {
                case "HeroEntrance":
                    return WaypointDict["HeroSpot"];
                case "HeroSpot":
                    goDown = false;
                    return WaypointDict["Waypoint_3"];
                case "Entrance_1":
                case "SummonSpot":
                    goDown = false;
                    return WaypointDict["Waypoint_2"];
                case "Entrance_2":
                    goDown = false;
                    return WaypointDict["Waypoint_3"];
                // The bottom row, waypoints 13 to 16, all funnels into BottomMiddleSpot and then
                // Exit.
                case "Waypoint_13":
                    return WaypointDict["BottomMiddleSpot"];
                case "Waypoint_14":
                    return WaypointDict["BottomMiddleSpot"];
                case "Waypoint_15":
                    return WaypointDict["BottomMiddleSpot"];
                case "Waypoint_16":
                    return WaypointDict["BottomMiddleSpot"];
                case "BottomMiddleSpot":
                    return WaypointDict["Exit"];
            }

            // These types follow one set route regardless of obstacles: 2/3 → 1 → 5 → 8 → 12 → 9 →
            // 13, then out through Exit to NpcSpot and back to NpcEntrance.
            if(enemyWave.EnemyType == "Special"
                || enemyWave.EnemyType == "Ultra"
                || (enemyWave.EnemyType == "Hero" && enemyWave.Attack == 0)
                || enemyWave.EnemyType == "MiddleLong"
				|| enemyWave.EnemyType == "ElementBoss"
			)
            {
                switch (currentWaypoint.name)
                {
                    case "Waypoint_2":
                    case "Waypoint_3":
                        goDown = true;
                        return WaypointDict["Waypoint_1"];
                    case "Waypoint_1":
                        goDown = false;
                        return WaypointDict["Waypoint_5"];
                    case "Waypoint_5":
                        goDown = true;
                        return WaypointDict["Waypoint_8"];
                    case "Waypoint_8":
                        goDown = false;
                        return WaypointDict["Waypoint_12"];
                    case "Waypoint_12":
                        goDown = true;
                        return WaypointDict["Waypoint_9"];
                    case "Waypoint_9":
                        goDown = false;
                        return WaypointDict["Waypoint_13"];
                    case "Exit":
                        return WaypointDict["NpcSpot"];

                    //go back
                    case "NpcSpot":
                        return WaypointDict["NpcEntrance"];
                }
            }
            else
            {
                // Grid walk over waypoints numbered four per row (1-4, 5-8, 9-12); the waypoint
                // number is also used as the obstacle slot number in IsBlocked.
                int i = int.Parse(currentWaypoint.gameObject.name.Split('_').Last());
                if(goDown)
                {
					// Only Small enemies are stopped by an obstacle on their slot; they then fall
					// through and move sideways in the same row instead of down.
					if(!IsBlocked(i) || enemyWave.EnemyType != "Small")
					{
                        goDown = false;

						if(i == 9)
						{
							UserService.CheckStartTutorial("Wave2ExclamationBubble");
						}

						// Down means the same column one row lower: Waypoint_6 leads to
						// Waypoint_10.
						return WaypointDict["Waypoint_" + (i + 4)];
					}
                }

                goDown = true;
                // Row index for 1-based numbers: 8 gives 8/4 = 2, reduced to 1 because 8 % 4 == 0,
                // so candidates are 5 to 8; 5 gives row 1 as well.
                int _row = i / 4;
                if (i % 4 == 0)
                    _row--;

                List<Transform> _list = new List<Transform>();
                for (int j = 1 + _row * 4; j <= (_row + 1) * 4; j++)
                {
                    // Small enemies may only pick unblocked slots in the row.
                    if (enemyWave.EnemyType == "Small" || enemyWave.EnemyType == "SmallExplode")
                    {
                        if (!IsBlocked(j))
                        {
                            _list.Add(WaypointDict["Waypoint_" + j]);
                        }
                    }
                    else
                    {
                        // Other enemies skip the outer columns when both middle slots 2 and 3 are
                        // blocked, whichever row they are in.
                        if ((j == 1  || j == 4) && (IsBlocked(2) && IsBlocked(3)))
                        {
                            continue;
                        }
                        else
                        {
                            _list.Add(WaypointDict["Waypoint_" + j]);
                        }
                    }
                }
                // Ordering by a random key picks one candidate at random; goDown was set above, so
                // the next call moves down from it.
                return _list.OrderBy(x => Random.value).First();
            }

            return null;
        }

        /// <summary>
        /// A slot counts as blocked only while its obstacle has health left.
        /// </summary>
        public bool IsBlocked(int slot)
        {
            return ObstacleViewList.Any(x => x.UserObstacle.Slot == slot && x.UserObstacle.Health > 0);
        }

		/// <summary>
		/// With transition the hero starts at HeroEntrance and walks in; without it, it appears
		/// straight at HeroSpot.
		/// </summary>
		public void SpawnStandbyEnemy(EnemyWave enemyWave, bool transition)
		{
			if(StandbyEnemyView == null)
			{
            	StandbyEnemyView = CharacterManager.SpawnStandbyEnemyView();
			}

			StandbyEnemyView.transform.position = transition ? WaypointDict["HeroEntrance"].position : WaypointDict["HeroSpot"].position;
            StandbyEnemyView.transform.localScale = Vector3.one;
			StandbyEnemyView.Init(enemyWave, transition ? WaypointDict["HeroEntrance"] : WaypointDict["HeroSpot"], null);
			
		}

		public void SpawnStaticStandbyEnemy(EnemyWave enemyWave, bool transition)
		{
			if(StaticStandbyEnemyView == null)
			{
				StaticStandbyEnemyView = CharacterManager.SpawnStaticStandbyEnemyView();
			}

			StaticStandbyEnemyView.transform.position = transition ? WaypointDict["HeroEntrance"].position : WaypointDict["HeroSpot"].position;
			StaticStandbyEnemyView.transform.localScale = Vector3.one * PlayerScale;
			// Static standby heroes also mark their enemy as unlocked for the user, which the
			// plain standby view does not.
			UserService.UnlockUserEnemy(UserService.GetUserEnemy(enemyWave.EnemyId));
			StaticStandbyEnemyView.Init(enemyWave, transition ? WaypointDict["HeroEntrance"] : WaypointDict["HeroSpot"], null);

		}

        public void SpawnStaticStandbyMasterChallengeEnemyView(EnemyWave enemyWave, bool transition)
        {
            if (StaticStandbyMasterChallengeEnemyView == null)
            {
                StaticStandbyMasterChallengeEnemyView = CharacterManager.StaticStandbyMasterChallengeEnemyView();
            }

            StaticStandbyMasterChallengeEnemyView.transform.position = transition ? WaypointDict["HeroEntrance"].position : WaypointDict["HeroSpot"].position;
            StaticStandbyMasterChallengeEnemyView.transform.localScale = Vector3.one * PlayerScale;
            UserService.UnlockUserEnemy(UserService.GetUserEnemy(enemyWave.EnemyId));
            StaticStandbyMasterChallengeEnemyView.Init(enemyWave, transition ? WaypointDict["HeroEntrance"] : WaypointDict["HeroSpot"], null);
         }

		/// <summary>
		/// Nulling the reference lets SpawnWave and the Spawn method create a fresh view next time.
		/// </summary>
		public void DespawnStandbyEnemyView()
		{
			if(StandbyEnemyView != null)
			{
				CharacterManager.Despawn(StandbyEnemyView.gameObject, 0);
				StandbyEnemyView = null;
			}
		}

		public void DespawnStaticStandbyEnemyView()
		{
			if(StaticStandbyEnemyView != null)
			{
				CharacterManager.Despawn(StaticStandbyEnemyView.gameObject, 0);
				StaticStandbyEnemyView = null;
			}
		}

        public void DespawnStaticStandbyMasterChallengeEnemyView()
        {
            if (StaticStandbyMasterChallengeEnemyView != null)
            {
                CharacterManager.Despawn(StaticStandbyMasterChallengeEnemyView.gameObject, 0);
                StaticStandbyMasterChallengeEnemyView = null;
            }
        }

        /// <summary>
        /// Reuses the existing player view and re-initialises it at PlayerSpot.
        /// </summary>
        public void SpawnPlayer()
        {
            if (PlayerView == null)
            {
                PlayerView = CharacterManager.SpawnPlayerView();
            }

			PlayerView.transform.position = WaypointDict["PlayerSpot"].position;
            PlayerView.transform.localScale = Vector3.one * PlayerScale;
            PlayerView.Init();
        }

        /// <summary>
        /// Plays the animation once and queues a looping Panic or Idle after it, so one-shot
        /// animations return to the loop that fits the current danger state.
        /// </summary>
        public void PlayPlayerAnimation(string animationType)
        {
            switch (animationType)
            {
                case "SkillCast":
                    SoundManager.PlaySkillCast();
                    break;
            }

            PlayerView.PlayerAnimator.PlayAnimation(animationType, false);
			if (_playerPanic)
				PlayerView.PlayerAnimator.AppendAnimation("Panic", true);
			else
	            PlayerView.PlayerAnimator.AppendAnimation("Idle", true);
        }

        public void LoopPlayerAnimation(string animationType)
        {
			PlayerView.PlayerAnimator.PlayAnimation(animationType, true);
        }

        public void StopPlayerAnimation()
        {
            PlayerView.PlayerAnimator.StopAnimation();
        }

        /// <summary>
        /// Read by the idle loop, CastRay and CheckCompleteWave to tell which loop is playing.
        /// </summary>
        public string GetPlayerAnimationName()
        {
            return PlayerView.PlayerAnimator.CurrentAnimation;
        }

		public void ResetYawnCountdown()
		{
			_yawnCountdown = 30f;
		}

		/// <summary>
		/// Ticks every 0.1 real seconds, so it keeps running while timeScale is 0. It does nothing
		/// until the tutorial step is done and only reacts during an active wave. The yawn
		/// countdown drops only at timeScale 1, so fast-forward or pause holds it.
		/// </summary>
		public IEnumerator UpdatePlayerIdleAnimation()
		{
			while (true) 
			{
				if(UserService.IsTutorialFinished("Wave3LikeBubble") == false)
				{
					yield return new WaitForSecondsRealtime(1f);
					continue;
				}

				if (UserData != null &&  UserData.ActionType == "WaveActive") 
				{
					bool EnemyWithin = false;

					// OverlapBox takes half extents: (3, 2.5, 0) × 66.5 gives a box 399 by 332.5
					// units centred on Exit, with no depth.
					Collider[] intersecting = Physics.OverlapBox(WaypointDict["Exit"].transform.position, new Vector3(3, 2.5f)*66.5f);
					foreach (Collider intersect in intersecting) {
						if (intersect.tag == "Enemy") {
							EnemyWithin = true;
							break;
						}
					}
						
					// The animation changes only on a state change, so a looping Panic or Idle is
					// not restarted every tick.
					if (!_playerPanic && EnemyWithin) {
						_playerPanic = true;
						LoopPlayerAnimation ("Panic");
					} else if (_playerPanic && !EnemyWithin) {
						_playerPanic = false;
						LoopPlayerAnimation ("Idle");
					}
					if (!_playerPanic) {
						if (_yawnCountdown > 0 && Time.timeScale == 1f)
							_yawnCountdown -= 0.1f;
						
						// The yawn starts only from Idle; once it plays, the current name is Yawn
						// and the check stops firing until something resets the animation.
						if (_yawnCountdown <= 0 && GetPlayerAnimationName () == "Idle")
							LoopPlayerAnimation ("Yawn");
					}
				}

				yield return new WaitForSecondsRealtime(.1f);
			}
		}

        public void SpawnTreasureChest()
        {
            if (TreasureChestView == null)
            {
                TreasureChestView = CharacterManager.SpawnTreasureChestView();
            }

			TreasureChestView.transform.position = WaypointDict["TreasureChest"].position;
            TreasureChestView.transform.localScale = Vector3.one;
            TreasureChestView.Init();
        }

        /// <summary>
        /// The chest's skeleton speed follows GameSpeed. TransitionIn settles into Idle,
        /// TransitionOut plays the loss sound and ends on "None", and other names play once with
        /// nothing queued.
        /// </summary>
        public void PlayTreasureChestAnimation(string animationType)
        {
			TreasureChestView.TreasureChestAnimator.PlayAnimation(animationType, false);
			TreasureChestView.TreasureChestAnimator.SkeletonAnimation.timeScale = ViewManager.GameSpeed;
            switch (animationType)
            {
                case "TransitionIn":
                    TreasureChestView.TreasureChestAnimator.AppendAnimation("Idle", false);
                    break;
                case "TransitionOut":
					SoundManager.Play("sfx_lose_treasure_box");
                    TreasureChestView.TreasureChestAnimator.AppendAnimation("None", false);
                    break;
            }
        }

        public void SpawnSalesman()
        {
            if (SalesmanView == null)
            {
                SalesmanView = CharacterManager.SpawnSalesmanView();
            }

			SalesmanView.transform.position = WaypointDict["NpcEntrance"].position;
            SalesmanView.transform.localScale = Vector3.one * PlayerScale;
            SalesmanView.Init();
        }

		public void SpawnBonusman()
		{
			if (BonusmanView == null)
			{
				BonusmanView = CharacterManager.SpawnBonusmanView();
			}

			BonusmanView.transform.position = WaypointDict["NpcEntrance"].position;
			BonusmanView.transform.localScale = Vector3.one * PlayerScale;
			BonusmanView.Init();
		}

        /// <summary>
        /// The sequence is comma-separated nodes: "&lt;seconds&gt;-t" is a delay,
        /// "&lt;count&gt;-&lt;enemyId&gt;" is a spawn. For example "3-7,2.5-t,1-9" gives three of
        /// enemy 7, a 2.5-second pause, then one of enemy 9. Nodes with zero count or zero delay
        /// are dropped.
        /// </summary>
        public void ParseEnemySequence()
        {
            WaveConfig _WaveConfig = UserService.GetWaveConfig(UserData.CurrentWave, UserData.CurrentMapId);

            WaveNodeList.Clear();
            HeroEnemyCount = 0;
            SpecialEnemyCount = 0;
            string[] _NodeParts = _WaveConfig.EnemySequence.Split(',');
            foreach (string _NodePart in _NodeParts)
            {
                WaveNode _WaveNode = new WaveNode();

                // "2.5-t" splits into ["2.5", "t"], so First() is the amount and Last() is either
                // "t" or the enemy id.
                string[] _Parts = _NodePart.Split('-');
                if (_Parts.Last() == "t")
                    _WaveNode.Delay = float.Parse(_Parts.First());
                else
                {
                    _WaveNode.EnemyCount = int.Parse(_Parts.First());
                    if (_WaveNode.EnemyCount > 0)
                    {
                        Enemy _Enemy = UserService.GetEnemy(int.Parse(_Parts.Last()));
                        _WaveNode.EnemyWave = UserService.GetEnemyWave(_Enemy.EnemyType, UserData.CurrentMapId, UserData.CurrentWave, _Enemy.EnemyId);
                        // An enemy with no enemy_wave row for this map and wave spawns nothing, so
                        // its node is dropped below.
                        if (_WaveNode.EnemyWave == null)
                        {
                            _WaveNode.EnemyCount = 0;
                        }

                        if (_WaveNode.EnemyWave != null &&
                            _WaveNode.EnemyWave.EnemyType == "Hero")
                        {
                            // A standby attacker replaces a single waiting hero, so larger counts
                            // are cut to one and logged.
                            if (_WaveNode.EnemyWave.HeroActionType == "StandbyAttack" && _WaveNode.EnemyCount > 1)
                            {
                                _WaveNode.EnemyCount = 1;
                                Debug.LogWarning("wave " + _WaveNode.EnemyWave.Wave + " enemy " + _WaveNode.EnemyWave.EnemyId + ", wrong count for standby enemy");
                            }
                        }

						if (_WaveNode.EnemyWave != null && _WaveNode.EnemyWave.EnemyType == "Hero")
						{
							// Only attacking heroes with a non-zero orb drop chance count toward
							// HeroEnemyCount, which CanEarnHeroEnemy compares with what the user
							// has collected.
							if((_WaveNode.EnemyWave.HeroActionType == "StandbyAttack" || _WaveNode.EnemyWave.HeroActionType == "SpawnAttack") && _WaveNode.EnemyWave.OrbDropChance > 0)
							{
								HeroEnemyCount += _WaveNode.EnemyCount;
							}
						}
						if (_WaveNode.EnemyWave != null && _WaveNode.EnemyWave.EnemyType == "Special")
						{
							SpecialEnemyCount += _WaveNode.EnemyCount;
						}
                    }
                }

                if (_WaveNode.Delay > 0 || _WaveNode.EnemyCount > 0)
                    WaveNodeList.Add(_WaveNode);
            }

			// An event enemy is added only after the tutorial step is done and while the event is
			// running and not waiting to start, unless CheatForceKnomes is set.
			if(ServerEventService.EventOn && !ServerEventService.IsEventWaitingStart() && UserService.IsTutorialFinished("Wave3LikeBubble"))
			{
				if(ServerEventService.CanSpawnEnemy() || UserService.CheatForceKnomes)
				{
					Enemy _enemy = UserService.GetEnemy(ServerEventService.EnemyId);
					if(_enemy != null)
					{
						WaveNode _WaveNode = new WaveNode();
						_WaveNode.EnemyCount = 1;
						_WaveNode.EnemyWave = UserService.GetEnemyWave(_enemy.EnemyType, UserData.CurrentMapId, UserData.CurrentWave, _enemy.EnemyId);

						// Inserted after the first node, before SpawnWave counts the nodes, so it
						// is included in _remainEnemyCount; Insert(1) needs at least one node
						// already in the list.
						WaveNodeList.Insert(1, _WaveNode);
					}

				}
            }

            if (HeroEnemyCount > 0 || SpecialEnemyCount > 0)
            {
                Debug.Log("hero enemy count: " + HeroEnemyCount + ", special enemy count: " + SpecialEnemyCount);
            }
        }

        public bool CanEarnHeroEnemy()
        {
            return UserWave.HeroEnemyCollectCount < HeroEnemyCount;
        }

        public bool CanEarnSpecialEnemy()
        {
            return UserWave.SpecialEnemyCollectCount < SpecialEnemyCount;
        }

        /// <summary>
        /// Summons stop once the wave's counter has reached zero.
        /// </summary>
        public bool CanSummonEnemy()
        {
            return _remainEnemyCount > 0;
        }

        /// <summary>
        /// Used for enemies created mid-wave at an arbitrary position; raising both counters keeps
        /// them balanced with the decrement in DespawnEnemy.
        /// </summary>
        public EnemyView SummonEnemy(EnemyWave enemyWave,Vector3 summonPosition, Transform initialWaypoint, Transform nextWayPoint = null, bool goDown = false)
        {
			if (CanSummonEnemy() == false) {
				return null;
			}

            EnemyView _EnemyView = CharacterManager.SpawnEnemyView();
            _EnemyView.transform.position = summonPosition;
            _EnemyView.transform.localScale = Vector3.one;
			_EnemyView.Init(enemyWave, initialWaypoint, nextWayPoint, goDown);
            EnemyViewList.Add(_EnemyView);
			UserService.UnlockUserEnemy(UserService.GetUserEnemy(enemyWave.EnemyId));

			_totalEnemyCount++;
			_remainEnemyCount++;

            return _EnemyView;
        }

        /// <summary>
        /// Picks the view type by enemy type and map, then starts the enemy at its first waypoint.
        /// Counts are not changed here, because SpawnWave already counted every spawning node.
        /// </summary>
        public void SpawnEnemy(EnemyWave enemyWave, Transform initialWaypoint)
        {
			EnemyView _EnemyView = null;
            if (enemyWave.EnemyType == "ElementBoss")
            {
                _EnemyView = CharacterManager.SpawnElementBossEnemyView();
            }
            else if (enemyWave.EnemyType == "Hero")
            {
                MTD.Business.Map _map = UserService.GetMap(enemyWave.MapId);
                if (_map != null && _map.MapType == "MasterChallenge")
                {
					_EnemyView = CharacterManager.SpawnMasterChallengeHeroView();
                }
                else
                {
					_EnemyView = CharacterManager.SpawnEnemyView();
                }
            }
            else
            {
				_EnemyView = CharacterManager.SpawnEnemyView();
            }


            _EnemyView.transform.position = initialWaypoint.position;
            _EnemyView.transform.localScale = Vector3.one;
			_EnemyView.Init(enemyWave, initialWaypoint, null);
            EnemyViewList.Add(_EnemyView);
            UserService.UnlockUserEnemy(UserService.GetUserEnemy(enemyWave.EnemyId));
        }

        public void DespawnEnemy(EnemyView enemyView)
        {
            // Every despawned enemy counts down, whether it died or reached the end.
            _remainEnemyCount--;
            EnemyViewList.Remove(enemyView);
            CharacterManager.Despawn(enemyView.gameObject, 0);

            if (_remainEnemyCount == 0)
            {
				MTD.Business.Map _map = UserService.GetMap(UserData.CurrentMapId);
				// On Element maps, waves below 3 with a static standby view end with that view
				// casting a spell before the skill-unlock check; otherwise the wave completes at
				// once.
				if (_map != null && _map.MapType == "Element")
				{
					if (StaticStandbyEnemyView != null && UserService.UserData.CurrentWave < 3)
					{
						StaticStandbyEnemyView.CastSpell(() => {
							CheckUnlockActivePlayerSkill();
						});
					}
					else
					{
						_playerPanic = false;
                        ViewManager.TowerListView.TowerClearTargetAndDebuff();
						UserService.CompleteWave();
					}
				}
				else
				{
	                //complete the wave
	                long _orb = UserService.GetClearWaveEarnOrb();
	                // When the wave pays orbs, the completion overlay runs first. Its callback
	                // shows a rating panel (map 1, wave 10), a share panel (wave 13 when sharing
	                // is allowed) or a login prompt (map 1, wave 4 when not logged in). Every path
	                // ends in CheckUnlockActivePlayerSkill.
	                if(_orb > 0)
	                {
						ViewManager.TransitionOverlayView.ShowCompleteWaveOverlay(()=>
	                    {
                            if (UserData.CurrentWave == 10 && UserData.CurrentMapId == 1)
                            {
                                ViewManager.RateUsPanelView.Show(true);
                                ViewManager.RateUsPanelView.Init((click5Star) =>
                                {
                                    if (click5Star)
                                    {
                                        CheckUnlockActivePlayerSkill();
                                    }
                                    else
                                    {
                                        ViewManager.ThankForRatingPanelView.Show(true);
                                        ViewManager.ThankForRatingPanelView.Init((email) =>
                                        {
                                            CheckUnlockActivePlayerSkill();
                                        });
                                    }
                                });
                            }
                            else if (UserData.CurrentWave == 13 && UserService.CanShareFBPost())
                            {
                                ViewManager.FBSharePanelView.Show(true);
                                ViewManager.FBSharePanelView.Init(() =>
                                {
                                    CheckUnlockActivePlayerSkill();
                                });
                            }
							else if (UserData.CurrentWave == 4 && UserData.CurrentMapId == 1 && !FacebookService.IsLoggedIn)
							{
								ViewManager.ShowFBLogin (false, () => {
									CheckUnlockActivePlayerSkill ();
								});
							}
                            else
                            {
                                CheckUnlockActivePlayerSkill();
                            }
	                    });
	                } 
	                else
	                {
	                    CheckUnlockActivePlayerSkill();
	                }
				}

            }
        }

        /// <summary>
        /// When a skill unlocks after this wave, the overlay highlights that skill's button and
        /// calls CheckCompleteWave when done; otherwise the check runs straight away.
        /// </summary>
        public void CheckUnlockActivePlayerSkill()
        {
            UserPlayerSkill _UserPlayerSkill = UserService.GetNextWaveUnlockPlayerSkill();
            if (_UserPlayerSkill != null)
            {
				ViewManager.TransitionOverlayView.ShowUnlockSkillButtonOverlay(ViewManager.MainMenuView.SkillButtonList.First(x => x.UserPlayerSkill == _UserPlayerSkill), CheckCompleteWave);
            }
            else
            {
                CheckCompleteWave();
            }
        }

        /// <summary>
        /// Acts only when no enemies remain. On Element maps, or when the player is already
        /// yawning, the wave completes here. Otherwise the player smirks and shows the smirk bubble
        /// without completing the wave in this method.
        /// </summary>
        public void CheckCompleteWave()
        {
            if (_remainEnemyCount == 0)
            {
                Debug.Log("map " + UserData.CurrentMapId + " wave " + UserData.CurrentWave + " clear!");

				_playerPanic = false;
                ViewManager.TowerListView.TowerClearTargetAndDebuff();
                MTD.Business.Map _map = UserService.GetMap(UserData.CurrentMapId);
                if(_map != null && _map.MapType == "Element")
                {
					LoopPlayerAnimation("Idle");
					UserService.CompleteWave();
                } 
				else if(GetPlayerAnimationName() == "Yawn")
                {
					UserService.CompleteWave();
                }
                else
				{
					PlayPlayerAnimation("Smirk");
					PlayerView.ShowSmirkBubble();
				}
            }
        }

        public void LoseGame()
        {
			UserService.LoseWave();

            StartCoroutine(LoseGameAnimation());
        }

		/// <summary>
		/// Waits use real time. The second wait is 6 / GameSpeed seconds, 3 seconds at speed 2, so
		/// the chest's loss animation, which runs at GameSpeed, can play out before the enemies are
		/// cleared and the loss panel opens.
		/// </summary>
		public IEnumerator LoseGameAnimation()
        {
			_playerPanic = false;
			StopPlayerAnimation();
			LoopPlayerAnimation("LoseWave");
			yield return new WaitForSecondsRealtime (0.5f);
            PlayTreasureChestAnimation("TransitionOut");
			yield return new WaitForSecondsRealtime (6f / ViewManager.GameSpeed);
			LoopPlayerAnimation ("Idle");
			PlayTreasureChestAnimation("Idle");
            ClearEnemyWave();
			ViewManager.ShowLoseWavePanel ();
        }

        /// <summary>
        /// Pauses the game while tearing down, stops this component's coroutines (spawning and the
        /// idle loop), removes all enemies and clears tower targets, then lets the game resume.
        /// _remainEnemyCount is left alone; SpawnWave resets it.
        /// </summary>
        public void ClearEnemyWave(bool despawnStandbyEnemy = true)
        {
			if (despawnStandbyEnemy)
			{
				DespawnStandbyEnemyView();
				DespawnStaticStandbyEnemyView();
                DespawnStaticStandbyMasterChallengeEnemyView();
			}

			ViewManager.PauseGame();
			StopAllCoroutines();

      
			RemoveAllEnemyView();
            ViewManager.TowerListView.TowerClearTargetAndDebuff();

			ViewManager.CheckResumeGame();
        }

		public void RemoveAllEnemyView()
		{
            foreach (EnemyView _EnemyView in EnemyViewList)
            {
                CharacterManager.Despawn(_EnemyView.gameObject, 0);
            }
            EnemyViewList.Clear();
		}

        public void ResetSalemanAndBonusman()
        {
            if (SalesmanView != null)
            {
                SalesmanView.ResetPosition();
            }
            if (BonusmanView != null)
            {
                BonusmanView.ResetPosition();
            }
        }

        /// <summary>
        /// Buff types are passed to every enemy in the list, SlowAllTower goes to the towers,
        /// HealEnemy heals each enemy; other skill types are ignored.
        /// </summary>
        public void CastEnemySkill(EnemySkill enemySkill)
        {
            switch (enemySkill.EnemySkillType)
            {
                case "DefenceBuff":
                case "SpeedBuff":
                case "DefenceSpeedBuff":
                case "Charge":
                case "ChargeAndAttackBuff":
                case "ProtectBuff":
                    foreach (EnemyView _EnemyView in EnemyViewList)
                    {
						_EnemyView.AddToEnemySkillBuffList(enemySkill.EnemySkillType, enemySkill.Amount, enemySkill.Duration);
                    }
                    break;
                case "SlowAllTower":
                    ViewManager.TowerListView.TakeEnemySkillAllTower(enemySkill);
                    break;
                case "HealEnemy":
                    foreach (EnemyView _EnemyView in EnemyViewList)
                    {
                        _EnemyView.TakeHealing(enemySkill);
                    }
                    break;
            }
        }

        public void UpdateMapCamera()
        {
            if (ViewManager.IsEditMode || ViewManager.IsTowerSetupMode)
            {
                // Clears or sets the bit of the "Map" layer in the camera's mask; if that layer
                // were 8, the bit would be 1 << 8 = 256.
                MapCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Map"));
            }
            else
            {
                MapCamera.cullingMask |= 1 << LayerMask.NameToLayer("Map");
            }
        }

		/// <summary>
		/// Checks every frame for a left click and hands it to CastRay.
		/// </summary>
		public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                CastRay();
            }
        }

        /// <summary>
        /// Only prepares the cast: it stores the skill, resets the yawn timer and starts the
        /// SkillCast animation. CastPlayerSkill later uses the stored skill and click position.
        /// </summary>
        public void PreCastUserPlayerSkill(UserPlayerSkill userPlayerSkill)
        {
            _currentUserPlayerSkill = userPlayerSkill;
            ResetYawnCountdown();
            PlayPlayerAnimation("SkillCast");
        }

        /// <summary>
        /// Does nothing without a stored skill or for a skill that is not active. The stored screen
        /// point is turned into a world point with z set to 0, and the skill is activated only when
        /// the spawned effect reports it triggered.
        /// </summary>
        public void CastPlayerSkill()
        {
			if (_currentUserPlayerSkill == null) 
			{
				return;
			}

			if (_currentUserPlayerSkill.IsActiveSkill()) 
            {
				Vector3 _clickWorldPosition = MainCamera.ScreenToWorldPoint (_skillMousePosition);
                _clickWorldPosition = new Vector3(_clickWorldPosition.x, _clickWorldPosition.y, 0);
                if (_currentUserPlayerSkill.PlayerSkillId == 2 || _currentUserPlayerSkill.PlayerSkillId == 23)
                {
                    SoundManager.PlayShootFireball();
                }

                // The effect prefab name comes from the selected skill's id, such as
                // "PlayerSkill2" for id 2.
                PlayerSkillEffect _PlayerSkillEffect = EffectManager.SpawnPlayerSkill("PlayerSkill" + UserData.SelectedPlayerSkill.PlayerSkillId, _clickWorldPosition);
                if(_PlayerSkillEffect.TriggerEffect(this, _currentUserPlayerSkill, _clickWorldPosition))
				{
	                UserService.ActivatePlayerSkill(_currentUserPlayerSkill);
				}
            }
        }

		/// <summary>
		/// Resetting the local position first keeps repeated shakes from drifting the map.
		/// SetUpdate(true) lets the shake run while timeScale is 0. During the early tutorial,
		/// skills 2 and 23 also kill every enemy still alive.
		/// </summary>
		public void ShowMapShakeEffect(UserPlayerSkill userPlayerSkill)
		{
			switch (userPlayerSkill.PlayerSkillId) 
			{
			case 23:
			case 2:
				transform.localPosition = Vector3.zero;
                transform.DOShakePosition(0.4f, new Vector3(5, 5, 0), 10, 90, false, true).SetUpdate (true);
                SoundManager.Play("sfx_fireball_impact");
				if(UserService.IsTutorialFinished("Wave3LikeBubble") == false)
				{
					foreach(EnemyView _EnemyView in EnemyViewList)
					{
						if(_EnemyView.IsDead() == false)
						{
							_EnemyView.Die();
						}
					}
				}
				break;
			case 25:
			case 16:
				transform.localPosition = Vector3.zero;
				transform.DOShakePosition(0.8f, new Vector3(15, 15, 0), 20, 90, false, true).SetDelay(0.2f).SetUpdate (true);
                SoundManager.Play("sfx_fireball_impact");
				break;
			case 24:
			case 3:
				break;
			}
		}

		public void ShowMapShakeEffect(TowerSkill towerSkill)
		{
			switch (towerSkill.TowerId) 
			{
			case 28:
				transform.localPosition = Vector3.zero;
				transform.DOShakePosition(0.4f, new Vector3(12, 8, 0), 10, 90, false, true).SetUpdate (true);
				break;
			}
		}

		/// <summary>
		/// Any event-system hit under the pointer counts as UI, so clicks on UI never reach the map
		/// raycast.
		/// </summary>
		private bool IsPointerOverUIObject()
		{
            PointerEventData _PointerEventData = new PointerEventData(EventSystem.current);
            _PointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> _list = new List<RaycastResult>();
            EventSystem.current.RaycastAll(_PointerEventData, _list);
			return _list.Count > 0;
		}

		/// <summary>
		/// Physics ray up to 100 units. In normal play, a selected skill takes priority over tower
		/// clicks. In edit or tower-setup mode, clicks on map, path or obstacle close the tower
		/// info panel, and tower clicks open it.
		/// </summary>
		public void CastRay()
		{
			if (IsPointerOverUIObject())
			{
				return;
			}
            Ray _ray = MainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit _hit;
            if (Physics.Raycast(_ray, out _hit, 100))
            {
				if (ViewManager.IsEditMode == false && ViewManager.IsTowerSetupMode == false) {
					// A skill click is ignored outside an active wave, while a cast is animating,
					// or while the selected skill is not idle.
					if (UserData.SelectedPlayerSkill != null) {
						if (UserService.UserData.ActionType != "WaveActive") {
							return;
						} else if (GetPlayerAnimationName () == "SkillCast") {
							return;
						} else if (UserData.SelectedPlayerSkill.ActionType != "Idle") {
							return;
						} else 
						{
							// Active skills must be aimed at a Path or Enemy collider; other spots
							// only show the cannot-cast effect.
							if (UserData.SelectedPlayerSkill.IsActiveSkill () && _hit.collider.gameObject.tag != "Path" && _hit.collider.gameObject.tag != "Enemy") {
								Vector3 _clickWorldPosition = MainCamera.ScreenToWorldPoint (Input.mousePosition);
								_clickWorldPosition = new Vector3 (_clickWorldPosition.x, _clickWorldPosition.y, 0);
								EffectManager.SpawnCannotCastSkillEffect(_clickWorldPosition);

								return;
							}

							_skillMousePosition = Input.mousePosition;
							PreCastUserPlayerSkill (UserData.SelectedPlayerSkill);

							// The tutorial step that waits for the first skill cast is finished
							// here, and the paused game resumes.
							if (UserService.IsTutorialStarted("Wave2SkillCast"))
							{
								UserService.CheckFinishTutorial("Wave2SkillCast");
								ViewManager.CheckResumeGame();
							}
						}

					} else if (_hit.collider.gameObject.tag == "Tower") {
						if (UserService.IsTutorialFinished ("Wave3LikeBubble") == false)
							return;

						TowerView _TowerView = _hit.collider.gameObject.GetComponent<TowerView> ();
						if (_TowerView.UserTower != null) {
                            ViewManager.MainMenuView.OnOpenEditButtonClick();
							_TowerView.CheckOpenTowerInfo ();
						} else {
							// An empty tower slot opens only when the user can still assign
							// another tower.
							if ( UserService.CanAssignUserTower () ) {
                                ViewManager.MainMenuView.OnOpenEditButtonClick();
								_TowerView.CheckOpenTowerInfo ();
							}
						}
					}
				} else if(_hit.collider.gameObject.tag == "Map" || _hit.collider.gameObject.tag == "Path" || _hit.collider.gameObject.tag == "Obstacle") {
					ViewManager.CloseTowerInfoPanel ();
				} else if (_hit.collider.gameObject.tag == "Tower") {
					TowerView _TowerView = _hit.collider.gameObject.GetComponent<TowerView> ();

					// During these tutorial steps, only the slot the tutorial points at (5, then
					// 2) can be opened.
					if(UserService.IsTutorialStarted("Wave1SelectTowerSlot") && _TowerView.UserTowerSlot.Slot != 5)
					{
						return;
					}

					if(UserService.IsTutorialStarted("Wave3SelectTowerSlot") && _TowerView.UserTowerSlot.Slot != 2)
					{
						return;
					}

                    SoundManager.PlayButtonGeneral();
					_TowerView.CheckOpenTowerInfo ();
				}
            }
        }

        public void DisplayTowerRange(Vector3 position, float radius, float skillRadius)
        {
            TowerRange.DisplayTowerRange(position, radius);
        }

        public void HideTowerRange()
        {
            TowerRange.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns a random destroyed obstacle, or null when none is destroyed.
        /// </summary>
        public ObstacleView GetRestoreObstacleView()
        {
            return ObstacleViewList.Where(x => x.IsDead()).OrderBy(x => Random.value).FirstOrDefault();
        }

		public void RestoreAllObstacleView(bool anime = false)
        {
            foreach (ObstacleView _ObstacleView in ObstacleViewList)
            {
                _ObstacleView.TriggerRestoreObstacle(anime);
            }
        }

		public void SetObstacleAlpha(float alpha)
        {
			foreach (ObstacleView _ObstacleView in ObstacleViewList)
			{
				_ObstacleView.SetAlpha(alpha);
			}
        }

		public bool IsObstacleDamaged()
		{
			foreach (ObstacleView _ObstacleView in ObstacleViewList)
			{
				if(_ObstacleView.IsTakenDamage())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Kills every other living enemy, lets the player choose skills for the boss's element,
		/// and then runs the damage panel. If the boss can die, its death animation plays under a
		/// white overlay; otherwise the wave is lost.
		/// </summary>
		public void ElementBossMeetEnd(ElementBossEnemyView ebev)
		{
            ViewManager.MainMenuView.ToggleMenuContainer("None");
			foreach (EnemyView _EnemyView in EnemyViewList)
			{
				if(_EnemyView.IsDead() == false && _EnemyView != ebev)
	            {
	                _EnemyView.Die();
	            }
			}

            ViewManager.ChooseSkillPanelView.Show(true);
			ViewManager.ChooseSkillPanelView.Init(ebev.Element, (skillIds) => 
			{
                ViewManager.SkillDamagePanelView.Show(true);
                ViewManager.SkillDamagePanelView.Init(this, ebev, skillIds, () =>
                {
                    if (ebev.CanDie)
                    {
                        ebev.Die();
						// The overlay ends 0.7 seconds before the death animation. Dividing by
						// timeScale converts to real time: 2.2 − 0.7 = 1.5 at timeScale 2 gives
						// 0.75. The check skips the division when paused.
						float duration = ebev.GetAnimationDuration("Die") - 0.7f;
						if (Time.timeScale > 0)
						{
							duration /= Time.timeScale;
						}

                        ViewManager.TransitionOverlayView.ShowWhiteOverlay(duration, () =>
                        {
                            ViewManager.MainMenuView.ToggleMenuContainerToHUD();
                            ViewManager.ToggleClose();
                        });
                    }
                    else
                    {
						ViewManager.MainMenuView.ToggleMenuContainerToHUD();
                        ViewManager.ToggleClose();
                        LoseGame();
                    }
                });
            });
        }

		/// <summary>
		/// Works only during an active wave. It uses the enemy's wave entry for the current wave or
		/// later, else any entry for that enemy, and raises both counters so the later DespawnEnemy
		/// keeps them balanced.
		/// </summary>
		public void CheatSpawnEnemy(int enemyId)
		{
			if (UserService.UserData.ActionType != "WaveActive")
			{
				Debug.LogWarning("use after wave is started");
				return;
			}

			Enemy _Enemy = UserService.GetEnemy(enemyId);
			if (_Enemy != null)
			{
				EnemyWave _EnemyWave = null;
				List<EnemyWave> _list = UserService.GetEnemyWaveList(_Enemy.EnemyType);
				if (_list != null)
				{
					_EnemyWave = _list.FirstOrDefault(x => x.Wave >= UserService.UserData.CurrentWave && x.EnemyId == _Enemy.EnemyId);
					if (_EnemyWave == null)
					{
						_EnemyWave = _list.FirstOrDefault(x => x.EnemyId == _Enemy.EnemyId);
					}
				}

				if (_EnemyWave != null)
				{
					EnemyView _EnemyView = CharacterManager.SpawnEnemyView();
                    _EnemyView.transform.position = WaypointDict["Entrance_2"].position;
                    _EnemyView.transform.localScale = Vector3.one;
					_EnemyView.Init(_EnemyWave, WaypointDict["Entrance_2"], null);
					EnemyViewList.Add(_EnemyView);

					_remainEnemyCount++;
					_totalEnemyCount++;
				}
			}
			else 
			{
				Debug.LogWarning("no such enemy: " + enemyId);
			} 
		}

		/// <summary>
		/// Checks every wave config of a map against the enemy_wave data and logs a warning for
		/// each missing row and each standby attacker with a count above one, the same cases
		/// ParseEnemySequence corrects. Nothing is changed.
		/// </summary>
		public void CheckWaveConfig(int mapId)
		{
			foreach (WaveConfig _WaveConfig in UserService.WaveConfigList.Where(x => x.MapId == mapId))
			{
				string[] _NodeParts = _WaveConfig.EnemySequence.Split(',');
				foreach (string _NodePart in _NodeParts)
				{
					string[] _Parts = _NodePart.Split('-');
					if (_Parts.Last() != "t")
					{
						int _enemyCount = int.Parse(_Parts.First());
						if (_enemyCount > 0)
						{
							Enemy _Enemy = UserService.GetEnemy(int.Parse(_Parts.Last()));
							EnemyWave _EnemyWave = UserService.GetEnemyWave(_Enemy.EnemyType, mapId, _WaveConfig.Wave, _Enemy.EnemyId);
							if(_EnemyWave == null)
							{
								Debug.LogWarning(string.Format("Map {0} Type {1} wave {2} enemyId {3} not found", mapId, _Enemy.EnemyType, _WaveConfig.Wave, _Enemy.EnemyId));
							}
							else 
							{
								if(_EnemyWave.EnemyType == "Hero" && _EnemyWave.HeroActionType == "StandbyAttack"  && _enemyCount > 1)
								{
									Debug.LogWarning(string.Format("Map {0} Type {1} wave {2} enemyId {3} StandbyAttack hero count > 1", mapId, _Enemy.EnemyType, _WaveConfig.Wave, _Enemy.EnemyId));
								}
							}
						}
					}
				}
			}
		}
    }
}
