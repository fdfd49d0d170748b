/*
 * Connects an OnOffButtonController to either the music or the effects setting, chosen by type.
 * startDelegate reports the stored setting to the button, and jobDelegate applies a toggle to the
 * audio player and saves it under the matching key ("playMusic" or "playSFX").
 */
using UnityEngine;

public class BG_MusicDelegates : MonoBehaviour
{
    public enum Type
    {
        SwitchBGMusic,
        SwitchSounds
    };

    public Type type;

    public OnOffButtonController controller;

    /// <summary>
    /// Fetched lazily on first use, so Start does not need DataHolder to be ready.
    /// </summary>
    DataHolder holder;

    // Use this for initialization
    void Start()
    {
        if (type == Type.SwitchBGMusic)
        {
            controller.jobDelegate = new OnOffButtonController.doJob(switchMusic);
            controller.startDelegate = new OnOffButtonController.startJob(getOnMusic);
        }
        else
        {
            controller.jobDelegate = new OnOffButtonController.doJob(switchSounds);
            controller.startDelegate = new OnOffButtonController.startJob(getOnSFX);
        }

    }

    void getHolder()
    {
        if (holder == null)
        {
            holder = DataHolder.getInstance();
        }
    }

    public void switchMusic(bool On)
    {
        getHolder();
        // The button passes "on", while the player takes a mute flag, hence the negation.
        holder.audioPlayer.setMute(!On);
        holder.saveSoundSettings("playMusic", On);
    }

    public void switchSounds(bool On)
    {
        getHolder();
        holder.audioPlayer.setMuteSFX(!On);
        holder.saveSoundSettings("playSFX", On);
    }

    public bool getOnMusic()
    {
        if (holder == null)
        {
            holder = DataHolder.getInstance();
        }
        return holder.playMusic;
    }

    public bool getOnSFX()
    {
        if (holder == null)
        {
            holder = DataHolder.getInstance();
        }
        return holder.playSFX;
    }
}
