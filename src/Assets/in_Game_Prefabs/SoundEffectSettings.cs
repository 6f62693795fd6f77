/*
 * Holds the game's audio configuration assets: per-effect clip lists with volume and pitch bounds,
 * mixer groups, and music tracks for menus, end screens and gameplay events. When Unity enables
 * the settings asset, OnEnable reads SeasonSettings.CurrentSeason, which runs that class's static
 * initializer on first access. It then fills the non-serialized MainMenuTrack from one of two
 * serialized tracks. Code must read MainMenuTrack only after OnEnable has run, because the field
 * is never saved with the asset.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

public class SoundEffectSetting : ScriptableObject
{
  [NotNull] public List<AudioClip> clips;
  public AudioMixerGroup       Group;
  /// <summary>
  /// Not serialized, so it is not saved with the asset and starts null after load; nothing in this
  /// class fills it.
  /// </summary>
  [NonSerialized] public float[] ClipLastPlayed;
  /// <summary>
  /// All four bounds default to 1f, so min and max are equal unless edited in the asset.
  /// </summary>
  public float                 MinVolume = 1f;
  public float                 MaxVolume = 1f;
  public float                 MinPitch  = 1f;
  public float                 MaxPitch  = 1f;
}

public class SoundEffectSettings : ScriptableObject {
  public float          MinTimeForRepeatedSound;
  public AudioMixerGroup SoundeffectGroup;
  public AudioMixerGroup EndscreenHeadsFirstRow;
  public AudioMixerGroup EndscreenHeadsOtherRows;
  public AudioMixerGroup MusicGroup;

  public float SlomotionBubbleStartVolume;
  public float SlomotionBubbleLoopVolume;


  [Header ("Menu")] 
  [NonSerialized]
  public MusicTrack MainMenuTrack;
  /// <summary>
  /// Source tracks for MainMenuTrack; only the Christmas season selects the second one.
  /// </summary>
  [SerializeField]
  private MusicTrack _defaultMainMenuTrack;
  [SerializeField]
  private MusicTrack _christmasMainMenuTrack;
  public MusicTrack VictorTrack;
  public MusicTrack DefeatTrack;

  public MusicTrack EndscreenChampionshipPoints;
  public MusicTrack EndscreenFinalChampionshipPoints;
  
  public SoundEffectSetting MenuPreclick;
  public SoundEffectSetting MenuClick;
  public SoundEffectSetting MenuClickBlocked;
  public SoundEffectSetting MenuBack;

  public SoundEffectSetting MenuSwipe;
  public SoundEffectSetting MenuSelect;
  public SoundEffectSetting MenuSingleSliderTick;
  public SoundEffectSetting MenuSliderTick;

  public SoundEffectSetting CountdownBase;
  public SoundEffectSetting CountdownFinal;

  public SoundEffectSetting PlayerJumpFromAirship;
  

  public SoundEffectSetting PauseMenuOpen;
  public SoundEffectSetting PauseMenuClose;
  public SoundEffectSetting PauseMenuPlayerReady;
  public SoundEffectSetting PauseMenuPlayerDisconnect;
  public SoundEffectSetting PauseMenuPlayerReconnect;

  public SoundEffectSetting LevelSelectionSelectLevel;
  public SoundEffectSetting LevelSelectionChampionshipSelection;
  
  public SoundEffectSetting BOxCelebration;

  public SoundEffectSetting EndscreenSwipeSmall;
  public SoundEffectSetting EndscreenSwipeBigSwitch;
  public SoundEffectSetting EndscreenStar;
  public float              EndscreenKilledHeadsVolume;
  public AudioClip[]        EndscreenKilledHeads;
  
  [Header ("Player")]
  public SoundEffectSetting PlayerRespawn;
  public SoundEffectSetting PlayerDash;
  public SoundEffectSetting PlayerAirJump;

  [Header ("Weapon/Ammunition")]
  public SoundEffectSetting Shot;
  public SoundEffectSetting EmptyShot;
  public SoundEffectSetting BulletvBulletReflect;
  public SoundEffectSetting BulletvBulletDestroyAndReflect;
  public SoundEffectSetting BulletvBulletDestroy;
  public SoundEffectSetting AmmunitionPickup;
  public SoundEffectSetting AmmunitionRespawn;

  [Header ("Character selection")]
  public SoundEffectSetting CharacterSelection;

  public SoundEffectSetting GateOpening;
  public SoundEffectSetting GateClosing;

  public SoundEffectSetting PipeTravel;

  [Header ("Icicle")]
  public SoundEffectSetting IceLosen;
  public SoundEffectSetting IceDestroy;
  public SoundEffectSetting IceDrop;

  /// <summary>
  /// CurrentSeason is fixed once per run, so this choice stays the same while the game is open,
  /// even if the date crosses a season boundary.
  /// </summary>
  public void OnEnable() {
    var season = SeasonSettings.CurrentSeason;

    // Every season other than Named_Christmas, including Halloween and the default, falls back to
    // the default track.
    switch (season) {
      case Quantum.Retimed.Assets.Season.Named_Christmas:
        MainMenuTrack     = _christmasMainMenuTrack;
        break;

      default:
        MainMenuTrack     = _defaultMainMenuTrack;
        break;
    }
  }
}
