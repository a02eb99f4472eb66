using UnityEngine;

public class CReward
{
	[SerializeField] private int 		_iId 				= -1; 		// The ID of this reward in the database
	[SerializeField] private Texture2D	_txt2Image;
	[SerializeField] private string 	_strName 			= string.Empty;		// The name of the reward
	[SerializeField] private int		_iRanchs			= 0;
	[SerializeField] private int		_iCredits			= 0;
	[SerializeField] private string 	_strType 			= string.Empty;		// The type of the competition like obstalce, vitesse, or dressage
	[SerializeField] private int 		_iWinId 			= -1; 		// Id of the win in the database
	[SerializeField] private string 	_strLeague 			= string.Empty;		// Grenat, saphir, diamant, ocre ,rubis
	[SerializeField] private int 		_iMedal 			= -1; 		// The type of medal like Or, Argent, Bronze
	[SerializeField] private string 	_strGainMoneyType	= string.Empty; // The type of money you have gained here in this competition
	[SerializeField] private int 		_iGainMoney 		= -1; 		// The ammount of money you have gained in this competition
	[SerializeField] private int 		_iRanking 			= -1; 		// How did you place yourself in the competition ( 1,2 3 or nothing )
	[SerializeField] private string 	_strHorse 			= string.Empty;		// The name of the horse that has participated in the competition
	[SerializeField] private int 		_iScore 			= -1; 		// Show your avarage points you made with your horse in a competition
	private CServerListenerManager		_serverManager;			// A link towards the server manager for getting the image from the server
	private string						_strImageURL;			// A string of the image's url on your website
	private bool 						_bStartedLoadingImage;	// A boolean which will be true once the texture2D has started loading
	[SerializeField] private int 		_iNb 				= 0; 		// The number of rewards which are given on ranking
	
	
	public CReward(ref CServerListenerManager a_rServerManager)
	{
		_serverManager		= a_rServerManager;
	}
	
	
	 ~CReward()
	{
		
	}
	
	public int GetId()
	{
		return _iId;
	}
	public bool SetId(ref string a_strId)
	{
		return int.TryParse(a_strId, out _iId);
	}
	public void SetId(int a_iId)
	{
		_iId	= a_iId;
	}	
	
	
	public string GetName()
	{
		return _strName;
	}
	
	public void SetName(ref string a_rstrName)
	{
		_strName = a_rstrName;
	}
	public int GetRange()
	{
		return _iNb;
	}
	
	public void SetRange(int a_iRange)
	{
		_iNb	= a_iRange;
	}
	
	public string GetOType()
	{
		return _strType;
	}
	
	public void  SetType(ref string a_rstrType)
	{
		_strType = a_rstrType;
	}
	
	public int  GetCompetIndexType(ref string a_rstrType)
	{
		if(a_rstrType == "obstacle")
		{
			return 0;
		}
		
		if(a_rstrType == "dressage")
		{
			return 1;
		}
		
		if(a_rstrType == "cross")
		{
			return 2;
		}
		
		if(a_rstrType == "vitesse")
		{
			return 3;
		}
		
		if(a_rstrType == "complet")
		{
			return 4;
		}

		if(a_rstrType == "beaute")
		{
			return 5;
		}
		
		
		Debug.LogWarning("An unknonw competition type parsed");
		return 0;
	}
	
	public int GetRanchs()
	{
		return _iRanchs;
	}
	
	public void SetRanchs(int a_iRanchs)
	{
		_iRanchs = a_iRanchs;
	}
	
	public int GetCredits()
	{
		return _iCredits;
	}
	
	public void SetCredits(int a_iCredits)
	{
		_iCredits = a_iCredits;
	}
	
	
	public int GetWinId()
	{
		return _iWinId;
	}
	
	public void SetWinId(int a_iWinId)
	{
		_iWinId = a_iWinId;
	}
	
	
	public Texture2D GetImage()
	{
		if(_bStartedLoadingImage == true)
		{
			return _txt2Image;
		}
		else
		{
			_bStartedLoadingImage	= true;
			CDownloadDescriptor	rDownloadDescriptor	= new CDownloadDescriptor(this, enumObjectType.Reward);
			if(_serverManager.LoadImage(ref _txt2Image, ref _strImageURL, ref rDownloadDescriptor) == true)
				return _txt2Image;
		}
		return _txt2Image;
	}
	
	public void SetImage(string a_strPath)
	{
		GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
		GlobalMethods.FixCharacters(ref a_strPath, true);
		_bStartedLoadingImage 	= false;
		_strImageURL 			= a_strPath;
		_txt2Image				= Resources.Load("Textures/GUI/loading") as Texture2D;
	}
	
	public void SetImage(ref Texture2D a_rText2D)
	{
		_txt2Image				= a_rText2D;
	}
	
	public void ReLoadImageAtNextGetRequest()
	{
		_bStartedLoadingImage	= false;
	}
	
	public string GetLeague()
	{
		return _strLeague;
	}
	
	public void SetLeague(ref string a_rstrLeague)
	{
		_strLeague = a_rstrLeague;
	}
	
	public int GetLeagueIndex(ref string a_rstrLeague)
	{
		if(a_rstrLeague == "grenat")
		{
			return 0;
		}
		else if(a_rstrLeague == "saphir")
		{
			return 1;
		}
		else if(a_rstrLeague == "diamant")
		{
			return 2;
		}
		else if(a_rstrLeague == "ocre")
		{
			return 3;
		}
		else if(a_rstrLeague == "rubis")
		{
			return 4;
		}
		
		Debug.LogWarning("An unknown league was found");
		return 0;
	}
	
	
	public void SetMedal(ref string a_rstrMedal)
	{
		int.TryParse(a_rstrMedal, out _iMedal);
	}
	
	public int GetMedal()
	{
		return _iMedal;
	}
	
	public void SetGainMoneyType(ref string a_rstrMoneyType)
	{
		_strGainMoneyType = a_rstrMoneyType;
	}

	public string GetGainMoneyType()
	{
		return _strGainMoneyType;
	}
	
	public int GetGainMoney()
	{
		return _iGainMoney;
	}
	
	public void SetGainMoney(int a_iGainMoney)
	{
		_iGainMoney = a_iGainMoney;
	}
	
	public void SetRanking(ref string a_rstrRanking)
	{
		int.TryParse(a_rstrRanking, out _iRanking);
	}
	
	public int GetRanking()
	{
		return _iRanking;
	}
	
	public void SetHorse(ref string a_rstrHorse)
	{
		_strHorse = a_rstrHorse;
	}
	
	public string GetHorse()
	{
		return _strHorse;
	}
	
	public void SetScore(int a_iScore)
	{
		_iScore	= a_iScore;
	}
	public void SetScore(ref string a_rstrScore)
	{
		int.TryParse(a_rstrScore, out _iScore);
	}
	
	public int GetScore()
	{
		return _iScore;
	}
	
}
