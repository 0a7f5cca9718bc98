using MTD.Business;
using UnityEngine;

namespace MTD.Managers
{
    /// <summary>
    /// Music and sound effects. The two volumes are 0 or 1 and kept in PlayerPrefs
    /// ("music_volume", "sound_volume"); a muted channel plays nothing. The sound files are not
    /// part of the project, so a played clip is silent: the manager keeps which music is on.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public float MusicVolume { get; set; }
        public float SoundVolume { get; set; }

        /// <summary>
        /// The looping music, or null when none is on.
        /// </summary>
        public string CurrentMusic { get; private set; }
        public bool IsMusicPlaying { get; private set; }

        /// <summary>
        /// Both channels are on until the player turns one off.
        /// </summary>
        public void Init()
        {
            if (!PlayerPrefs.HasKey("music_volume"))
            {
                PlayerPrefs.SetFloat("music_volume", 1f);
            }
            if (!PlayerPrefs.HasKey("sound_volume"))
            {
                PlayerPrefs.SetFloat("sound_volume", 1f);
            }
            MusicVolume = PlayerPrefs.GetFloat("music_volume");
            SoundVolume = PlayerPrefs.GetFloat("sound_volume");
        }

        public void PlayMusic(string musicName)
        {
            CurrentMusic = musicName;
            IsMusicPlaying = true;
        }

        public void StopMusic()
        {
            IsMusicPlaying = false;
        }

        public void ResumeMusic()
        {
            IsMusicPlaying = CurrentMusic != null;
        }

        public void Play(string soundName)
        {
            if (SoundVolume <= 0f || string.IsNullOrEmpty(soundName))
            {
                return;
            }
            // Silent clip: no audio data ships with the project.
        }

        public void PlayButtonGeneral() { Play("sfx_general_ui_1"); }
        public void PlayButtonClose() { Play("sfx_general_ui_2"); }
        public void PlayButtonUpgrade() { Play("sfx_upgrade"); }
        public void PlayOpenTowerGachaPanel() { Play("sfx_open_gacha"); }
        public void PlayShootFireball() { Play("sfx_fireball"); }
        public void PlayShootOrbImpact() { Play("sfx_orb_impact"); }
        public void PlayShootRockImpact() { Play("sfx_rock_impact"); }
        public void PlaySkillCast() { Play("sfx_skill_cast"); }

        /// <summary>
        /// Each tower has its own clips, named by its id, for example "sfx_tower_12_attack".
        /// </summary>
        public void PlayTowerAttackSound(UserTower userTower)
        {
            Play("sfx_tower_" + userTower.TowerId + "_attack");
        }

        public void PlayTowerSkillSound(UserTower userTower)
        {
            Play("sfx_tower_" + userTower.TowerId + "_skill");
        }
    }
}
