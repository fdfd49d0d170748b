/*
 * Keeps the player's progress (per-level best scores, stars and lock flags, plus win and loss
 * totals) and the music and sound switches, all stored in PlayerPrefs. init sizes the arrays and
 * fills in defaults. It then loads saved values over them and makes the object available through
 * the static getInstance. The update methods only change memory and raise saveNeeded, and nothing
 * reaches PlayerPrefs until save runs; clear, the current block and the sound switches are the
 * exceptions and write at once. Arrays are stored as text, with each number followed by a
 * semicolon.
 */
using UnityEngine;
using System;

public class DataHolder : MonoBehaviour {
  // Clip indices of the background music player.
  public static class MUSIC_TYPE
  {
    public const int BACKGROUND = 0;
  }

  public string levelPrefix = "LEVEL_";
  public int restartCount;//needed for true launch of the level
  public int maxLevelNumber;
  public int levelToLoad;
  public int currentBlock;
  
  /// <summary>
  /// Indexed by level number from 0 to maxLevelNumber; in locks, 0 means unlocked and 1 means
  /// locked.
  /// </summary>
  private int[] highscores;
  private int[] stars;
  private int[] locks;
  /// <summary>
  /// Every change to progress sets this flag; save writes only while it is true and then clears it.
  /// </summary>
  private bool saveNeeded;
  private string[] splitters;

  public bool showStartInfo; 

  private int totalWins;
  private int totalLosses;

  public bool interstitialReady;
  public InterstitialController interstitial;

  public BG_AudioPlayer audioPlayer;
  public bool playMusic;
  public bool playSFX;
  
  /// <summary>
  /// Assigned at the end of init, so getInstance returns null before that and a second init is
  /// refused.
  /// </summary>
  private static DataHolder oneInstance = null;
  
  public void init()
  {
    if (oneInstance != null)
    {
      Debug.LogError("Tried to initialize DataHolder twice.");
      return;
    }
    //you can put your levels number here
    maxLevelNumber = 45;

    // One slot more than maxLevelNumber, so index maxLevelNumber itself is valid: 46 slots,
    // numbered 0 to 45.
    highscores = new int[maxLevelNumber + 1];
    stars = new int[maxLevelNumber + 1];
    locks = new int[maxLevelNumber + 1];

    //first level unlocked always
    locks[0] = 0;
    for (int i = 1; i < maxLevelNumber + 1; i ++)
    {
      locks[i] = 1;
    }

    //splitters for highscores save to string values
    splitters = new string[1];
    // Must be set before load, because load may call save, which builds its strings with this
    // separator.
    splitters[0] = ";";

    // Runs after the defaults above, so stored values overwrite them; on a first launch the
    // defaults are written out instead.
    load();

    loadCurrentBlock();

    playMusic = loadSoundSetting("playMusic");
    playSFX = loadSoundSetting("playSFX");

    oneInstance = this;
  }

  public void PlayClip(int index)
  {
    this.audioPlayer.PlayClip(index);
  }

  public void PlaySFXSound(int index)
  {
    this.audioPlayer.PlaySFX(index);
  }

  public static DataHolder getInstance()
  {
    return DataHolder.oneInstance;
  }
  
  //put the updateHighscore method to your end level method and save some game progress
  public void updateHighscore(int levelIndex, int newScore)
  {
    // Keeps only the best value: a lower or equal score changes nothing and does not mark a save.
    if (highscores[levelIndex] < newScore)
    {
      highscores[levelIndex] = newScore;
      saveNeeded = true;
    }
  }
  
  //and call (needed) method updateStars
  public void updateStars(int levelIndex, int newStars)
  {
    if (stars[levelIndex] < newStars)
    {
      stars[levelIndex] = newStars;
      saveNeeded = true;
    }
  }

  public void updateWinLoss(int plusWin, int plusLosses)
  {
    totalWins += plusWin;
    totalLosses += plusLosses;
    saveNeeded = true;
  }
  public int getTotalWins()
  {
    return totalWins;
  }
  public int getTotalLosses()
  {
    return totalLosses;
  }

  //to unlock some levels
  public void updateLock(int levelIndex, bool newLock)
  {
    // Indices above maxLevelNumber are ignored, and the change stays in memory until save is
    // called.
    if (levelIndex > this.maxLevelNumber)
    {
      return;
    }
    
    locks[levelIndex] = newLock ? 1 : 0;
    saveNeeded = true;
  }

  //if you put menu with level selection
  public int getHighscore(int levelIndex)
  {
    if (levelIndex > this.maxLevelNumber)
    {
      return 0;
    }
    return highscores[levelIndex];
  }
  //if you put menu with level selection
  public int getStars(int levelIndex)
  {
    if (levelIndex > this.maxLevelNumber)
    {
      return 0;
    }
    return stars[levelIndex];
  }
  //if you put menu with level selection
  public bool getLock(int levelIndex)
  {
    if (levelIndex > this.maxLevelNumber)
    {
      return true;
    }
    return (locks[levelIndex] == 0) ? false : true;
  }

  //all game progress erased
  public void clear()
  {
    for (int i = 0; i < highscores.Length; i ++)
    {
      highscores[i] = 0;
    }
    for (int i = 0; i < stars.Length; i ++)
    {
      stars[i] = 0;
    }
    
    locks[0] = 0;
    for (int i = 1; i < locks.Length; i ++)
    {
      locks[i] = 1;
    }

    totalLosses = 0;
    totalWins = 0;

    saveNeeded = true;
    
    save();
    saveCurrentBlock(0);
  }

  public void saveCurrentBlock(int inCurrBlock)
  {
    // Skips the write when the block is unchanged.
    if (inCurrBlock == this.currentBlock)
      return;

    this.currentBlock = inCurrBlock;
    PlayerPrefs.SetInt("currentBlock", this.currentBlock);
    PlayerPrefs.Save();
  }
  public int loadCurrentBlock()
  {
    // When no progress has been stored, block 0 is saved first; the result is then read back from
    // PlayerPrefs and cached in currentBlock.
    if (!PlayerPrefs.HasKey("highscores"))
    {
      saveCurrentBlock(0);
    }
    this.currentBlock = PlayerPrefs.GetInt("currentBlock");
    
    return this.currentBlock;
  }

  public void saveSoundSettings(string setKey, bool setVal)
  {
    if (!setKey.Equals("playMusic") && !setKey.Equals("playSFX"))
    {
      return;
    }
    if (setKey.Equals("playMusic"))
    {
      this.playMusic = setVal;        
    }
    else
    {
      this.playSFX = setVal; 
    }
      // Both switches are written together, so the stored pair always matches the two fields.
      PlayerPrefs.SetInt("playMusic", this.playMusic ? 1 : 0);
      PlayerPrefs.SetInt("playSFX", this.playSFX ? 1 : 0);
      PlayerPrefs.Save();
  }
  public bool loadSoundSetting(string settingName)
  {
    if (!settingName.Equals("playMusic") && !settingName.Equals("playSFX"))
    {
      throw new UnityException("Invalid sound setting name.");
    }
    // On a first launch both switches start on: playSFX is set true, and saving playMusic stores
    // both keys as 1.
    if (!PlayerPrefs.HasKey("playMusic"))
    {
      this.playSFX = true;
      this.saveSoundSettings("playMusic", true);
    }
    bool setting = PlayerPrefs.GetInt(settingName) > 0;
    if (settingName.Equals("playMusic"))
    {
      this.playMusic = setting;
    }
    else
    {
      this.playSFX = setting; 
    }
    return setting;
  }

  //way for save highscores and stars
  public void save()
  {
    // Does nothing when no change has been marked since the last save.
    if (saveNeeded)
    {
      PlayerPrefs.SetString("highscores", getStrVal(highscores));
      PlayerPrefs.SetString("stars", getStrVal(stars));
      PlayerPrefs.SetString("locks", getStrVal(locks));
      PlayerPrefs.SetInt("totalLosses", totalLosses);
      PlayerPrefs.SetInt("totalWins", totalWins);
      PlayerPrefs.Save();
      saveNeeded = false;
    }
  }
  //way for load highscores and stars
  public void load()
  {
    // If any key is missing, the current in-memory values are written so the reads below find all
    // five keys.
    if (!PlayerPrefs.HasKey("highscores")|| !PlayerPrefs.HasKey("stars")
        || !PlayerPrefs.HasKey("locks") || !PlayerPrefs.HasKey("totalLosses") || !PlayerPrefs.HasKey("totalWins"))
    {
      saveNeeded = true;
      save();
    }
    
    setFromStrVal(highscores, PlayerPrefs.GetString("highscores"));
    setFromStrVal(stars, PlayerPrefs.GetString("stars"));
    setFromStrVal(locks, PlayerPrefs.GetString("locks"));
    totalLosses = PlayerPrefs.GetInt("totalLosses");
    totalWins = PlayerPrefs.GetInt("totalWins");
  }
  
  //internal methods
  private string getStrVal(int[] dataArray)
  {
    string strVal = string.Empty;
    
    for (int i = 0; i < dataArray.Length; i ++)
    {
      // Each value is followed by the separator; for example, {3, 0, 5} becomes "3;0;5;".
      strVal = strVal + dataArray[i].ToString() + splitters[0];
    }
    
    return strVal;
  }
  private void setFromStrVal(int[] dataArray, string strVal)
  {
    // Empty entries are dropped, so the trailing separator adds no part: "3;0;5;" gives three
    // parts, which fill slots 0 to 2 and leave later slots as they were.
    string[] parts = strVal.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
    
    for (int i = 0; i < parts.Length; i ++)
    {
      dataArray[i] = Int32.Parse(parts[i]);
    }
  }
}
