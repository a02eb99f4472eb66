/*
 * Keeps one AudioSource alive across scene loads, with play and stop for its clip, one-shot click
 * playback, and an IMGUI toggle that mutes all audio through the global listener volume while
 * swapping its icon.
 */
using UnityEngine;

public class CSoundManager : MonoBehaviour 
{
	private AudioSource _audioSource;

	[SerializeField]
	private AudioClip _acClickSound;

	[SerializeField]
	private AudioClip acBackgroundMusic;

	[SerializeField]
	private Texture2D _txt2SoundOn, _txt2SoundOff;

	private Texture2D _txt2SoundIcon;
	private bool _bMuteSounds;

	private bool _bShowButton = true;

	private void Start()
	{
		_txt2SoundIcon = _txt2SoundOn;
		// Any call before Start runs against a null source.
		_audioSource = GetComponent<AudioSource>();
	}

	void Awake () {
		DontDestroyOnLoad(this);
	}

	public void PlaySound()
	{
		if(!_audioSource.isPlaying)
		{
			_audioSource.Play();
		}
	}

	public void StopSound()
	{
		if(_audioSource.isPlaying)
		{
			_audioSource.Stop();
		}
	}

	public void DisableButton()
	{
		_bShowButton = false;
	}

	public void EnableButton()
	{
		_bShowButton = true;
	}

	public void RenderButton(Rect a_rectPosition)
	{
		if (_bShowButton)
		{
			// GUI.Button only works inside OnGUI, so callers must draw this from there each frame.
			if (GUI.Button(a_rectPosition, _txt2SoundIcon, "flat_button"))
			{
				PlayClickSound ();

				_bMuteSounds = !_bMuteSounds;
				
				if (_bMuteSounds)
				{
					// Listener volume is global, so this silences every source in every scene.
					AudioListener.volume =  0;
				}
				else
				{
					AudioListener.volume = 1;
				}
				
				// The icon and mute flag flip separately but stay matched, since both start in the
				// unmuted state.
				if (_txt2SoundIcon == _txt2SoundOn)
				{
					_txt2SoundIcon = _txt2SoundOff;
				}
				else 
				{
					_txt2SoundIcon = _txt2SoundOn;
				}
			}
		}
	}
	
	public void PlayClickSound()
	{
		_audioSource.PlayOneShot (_acClickSound);
	}
}
