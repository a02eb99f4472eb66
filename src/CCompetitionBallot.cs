/*
 * Holds two horse ids and pictures for a beauty-contest vote. SetImage with a path stores each
 * picture's address and shows the loading texture. The first call to GetHorse1Image or
 * GetHorse2Image asks the server manager to load it with a descriptor carrying index 1 or 2, and
 * the descriptor overload of SetImage stores a delivered texture in the matching slot.
 * SetServerManager must be called before either getter. OnDestroy frees the pictures but leaves
 * the shared loading texture alone.
 */
using UnityEngine;

public class CCompetitionBallot : MonoBehaviour 
{
	// Variables
	CServerListenerManager _serverManager;

	// Images
	string _strImageURLHorse1 = string.Empty;
	Texture2D _txt2BeautyVoteHorse1;
	bool _bStartedLoadingImageHorse1 = false;
	int _iHorseId1;

	string _strImageURLHorse2 = string.Empty;
	Texture2D _txt2BeautyVoteHorse2;
	bool _bStartedLoadingImageHorse2 = false;
	int _iHorseId2;


	public void SetServerManager( ref CServerListenerManager a_rServerManager )
	{
		_serverManager = a_rServerManager;
	}

	///Setters and Getters	
	public int GetHorse1ID()
	{
		return _iHorseId1;
	}
	public void SetHorse1Id( string a_strId )
	{
		// A non-numeric string leaves the id at 0.
		int.TryParse(a_strId, out _iHorseId1);
	}

	public int GetHorse2ID()
	{
		return _iHorseId2;
	}
	public void SetHorse2Id( string a_strId )
	{
		int.TryParse(a_strId, out _iHorseId2);
	}

	public void SetImage( ref string a_strPath, int a_iHorseImage )
	{	
		// Backslashes are stripped from the path before the character fix.
		GlobalMethods.ReplaceOnString(ref a_strPath, @"\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);

		// Any slot number other than 1 goes to horse 2.
		if ( a_iHorseImage == 1 ) 
		{
			_strImageURLHorse1 = a_strPath;
			_txt2BeautyVoteHorse1 = Resources.Load("Textures/GUI/loading") as Texture2D;
		}
		else 
		{
			_strImageURLHorse2 = a_strPath;
			_txt2BeautyVoteHorse2 = Resources.Load("Textures/GUI/loading") as Texture2D;
		}
	}
	

	public void SetImage( ref Texture2D a_rTexture2D, ref CDownloadDescriptor a_rDownloadDescriptor )
	{
		// Indexes other than 1 and 2 are ignored.
		if( a_rDownloadDescriptor.GetIndex() == 1 )
		{
			_txt2BeautyVoteHorse1 = a_rTexture2D;
		}
		else if ( a_rDownloadDescriptor.GetIndex() == 2 )
		{
			_txt2BeautyVoteHorse2 = a_rTexture2D;
		}

	}
	
	public Texture2D GetHorse1Image()
	{
		// The load is requested at most once; every call returns whatever the slot holds, whether
		// or not LoadImage succeeded.
		if ( _bStartedLoadingImageHorse1 == false ) 
		{
			_bStartedLoadingImageHorse1 = true;

			CDownloadDescriptor cDownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.BeautyContest);
			cDownloadDescriptor.SetIndex(1);

			if(_serverManager.LoadImage( ref _txt2BeautyVoteHorse1, ref _strImageURLHorse1, ref cDownloadDescriptor ))
			{
				return _txt2BeautyVoteHorse1;
			}
			else
			{
				return _txt2BeautyVoteHorse1;
			}

		}

		return _txt2BeautyVoteHorse1;
	}
	
	public Texture2D GetHorse2Image()
	{
		if ( _bStartedLoadingImageHorse2 == false ) 
		{
			// Same once-only request as for horse 1, tagged with index 2.
			_bStartedLoadingImageHorse2 = true;

			CDownloadDescriptor cDownloadDescriptor = new CDownloadDescriptor(this, enumObjectType.BeautyContest);
			cDownloadDescriptor.SetIndex(2);

			if(_serverManager.LoadImage( ref _txt2BeautyVoteHorse2, ref _strImageURLHorse2, ref cDownloadDescriptor ))
			{
				return _txt2BeautyVoteHorse2;
			}
			else
			{
				return _txt2BeautyVoteHorse2;
			}
			
		}
		
		return _txt2BeautyVoteHorse2;
	}


	///Unity Callbacks
	void OnDestroy()
	{
		// The loading picture is a shared asset: only downloaded pictures are destroyed
		Texture2D txt2Loading = Resources.Load("Textures/GUI/loading") as Texture2D;
		if ( _txt2BeautyVoteHorse1 != txt2Loading )
			Destroy( _txt2BeautyVoteHorse1 );
		_txt2BeautyVoteHorse1 = null;
		if ( _txt2BeautyVoteHorse2 != txt2Loading )
			Destroy( _txt2BeautyVoteHorse2 );
		_txt2BeautyVoteHorse2 = null;
	}
}
