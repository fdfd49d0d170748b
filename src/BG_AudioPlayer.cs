/*
 * Plays background music on one source and short effects over a pool of sources on the child
 * "SFX", with both mute flags first read from DataHolder. nowPlaying holds the requested music
 * clip even while muted, so unmuting resumes it; -1 means music was stopped explicitly and stays
 * off on unmute.
 */
using UnityEngine;

public class BG_AudioPlayer : MonoBehaviour {


    public AudioSource musicSource;
    public AudioClip[] audioClips;

    public AudioSource[] SFXSources;
    public AudioClip[] SFXes;

    public bool mute;
    public int nowPlaying;

    public bool SFXmute;

	// Use this for initialization
	public void Start () {
	    if (DataHolder.getInstance().playMusic)
	    {
	        if (audioClips.Length > 0)
	        {
                PlayClip(DataHolder.MUSIC_TYPE.BACKGROUND);
	        }
	    }
        else
	    {
	        // Recording clip 0 here means turning music on later starts that clip.
	        nowPlaying = 0;
	        mute = true;
	    }

	    SFXSources = transform.FindChild("SFX").GetComponents<AudioSource>();
	    SFXmute = !DataHolder.getInstance().playSFX;

    }

    public void StopPlay() {
        musicSource.Stop();
        nowPlaying = -1;
    }

    public void PlayClip(int index) {
        // The index is stored before the mute check so setMute(false) can replay it.
        nowPlaying = index;
        if (mute)
            return;
        musicSource.Stop();
        musicSource.clip = audioClips[index];
        musicSource.Play();
    }

    public void PlaySFX(int index) {
        if (SFXmute)
            return;
        // The pool is fixed at 8, so "SFX" needs at least 8 sources; when all are busy the effect
        // is dropped.
        int length = 8;
        for (int i = 0; i < length; i++)
        {
            AudioSource src = SFXSources[i];
            if (!src.isPlaying)
            {
                src.clip = SFXes[index];
                src.Play();
                break;
            }
        }

    }

    public void setMute(bool _mute) {
        // Returning on an unchanged value avoids restarting the clip that is already playing.
        if (this.mute == _mute)
            return;
        else
            this.mute = _mute;

        if (this.mute)
            this.musicSource.Stop();
        else if (nowPlaying >= 0)
            PlayClip(nowPlaying);
    }

    public void setMuteSFX(bool _SFXmute)
    {
        if (this.SFXmute == _SFXmute)
            return;
        else
            this.SFXmute = _SFXmute;

        if (SFXmute)
        {
            int length = 8;
            for (int i = 0; i < length; i++)
            {
                AudioSource src = SFXSources[i];
                if (src.isPlaying)
                {
                    src.Stop();
                }
            }
        }
    }
}
