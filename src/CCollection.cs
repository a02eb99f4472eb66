/*
 * Stores one collection's id, message, found-card count, per-card name and pictures, and its
 * reward, and fetches pictures lazily. A URL setter records the address, clears the slot's started
 * flag and, for cards, puts a placeholder texture in place. The first getter call afterwards sets
 * the flag and asks the server manager to load into that slot. The request carries a descriptor
 * naming this collection, the object kind and the card index. Until the texture is replaced, every
 * call returns the current texture without starting another request.
 */
using UnityEngine;

public class CCollection {
	
	[SerializeField]
	private int			_iId					= -1;
	
	[SerializeField]
	private string		_strCollection 			= string.Empty;
	
	[SerializeField]
	private int _iDiscoveredCards;
	
	/// <summary>
	/// Holds the five card slots; every index check compares against _iMaximumNumberOfCards, so it
	/// must not exceed this array's length.
	/// </summary>
	[SerializeField]
	private SCards[]	_cards					= new SCards[5];
	
	[SerializeField]
	private SGain		_gain					= new SGain();
	
	private CServerListenerManager  _serverManager;
	
	public CCollection (ref CServerListenerManager a_rServerManager) {
		_serverManager = a_rServerManager;
	}
	
	~CCollection() {}
	
	private int _iMaximumNumberOfCards = 5;
	public int GetNumberOfCardsInCollection() { return _iMaximumNumberOfCards; }
	
	// Id
	public int GetId() { return _iId; }
	/// <summary>
	/// On a failed parse, int.TryParse writes 0 to _iId and this returns false; for example, "abc"
	/// leaves the id at 0 rather than -1.
	/// </summary>
	public bool SetId ( ref string a_strId )		{ return int.TryParse( a_strId, out _iId ); }
	
	// CollectionData
	public string GetCollectionMsg() { return _strCollection; }
	public void SetCollectionMsg( ref string a_rstrCollectionMsg ) {
		// The message is cleaned in place through ref, so the caller's string is changed too.
		GlobalMethods.FixCharacters(ref a_rstrCollectionMsg, false);
		_strCollection = a_rstrCollectionMsg;
	}
	
	// Discovered
	public int GetDiscoveredCards() { return _iDiscoveredCards; }	
	public void SetDiscoveredCards( int a_iDiscoveredCards ) { _iDiscoveredCards = a_iDiscoveredCards; }
		
	// Thumb of Card
	public Texture2D GetThumbOfCard( int a_iCard ) {
		if( a_iCard >= _iMaximumNumberOfCards ) { return null; }	
		// The flag is set before the load call, so repeated per-frame calls return the placeholder
		// instead of issuing duplicate requests.
		if( _cards[ a_iCard ].m_bStartLoadingThumb ) { return _cards[ a_iCard ].m_txt2Thumb; }
		_cards[ a_iCard ].m_bStartLoadingThumb = true;
		
		CDownloadDescriptor cDownloadDescriptor = new CDownloadDescriptor( this, enumObjectType.CardThumb );
		cDownloadDescriptor.SetIndex( a_iCard );
		// Both branches return the same field, so the load result does not change what the caller
		// receives.
		if ( _serverManager.LoadImage( ref _cards[ a_iCard ].m_txt2Thumb, ref _cards[ a_iCard ].m_strThumbURL, ref cDownloadDescriptor ) ) { return _cards[ a_iCard ].m_txt2Thumb; }
		return _cards[ a_iCard ].m_txt2Thumb;
	}

	public void SetThumbOfCard( int a_iCardIndex, ref Texture2D a_rTexture2D ) {
		if( a_iCardIndex >= _iMaximumNumberOfCards ) { return; }
		_cards[ a_iCardIndex ].m_txt2Thumb = a_rTexture2D;
	}
	
	public void SetThumbOfCard( int a_iCard, ref string a_strPath ) {
		if( a_iCard >= _iMaximumNumberOfCards ) { return; }
		_cards[ a_iCard ].m_strThumbURL = a_strPath;
		// Clearing the flag makes the next GetThumbOfCard request the new URL.
		_cards[ a_iCard ].m_bStartLoadingThumb = false;
		_cards[ a_iCard ].m_txt2Thumb = Resources.Load( "Textures/GUI/loading" ) as Texture2D;
	}

	public Texture2D GetImageOfCard( int a_iCard ) {
		if( a_iCard >= _iMaximumNumberOfCards ) { return null; }
		
		if( _cards[ a_iCard ].m_bStartLoadingImage ) { return _cards[ a_iCard ].m_txt2Image; }
		_cards[ a_iCard ].m_bStartLoadingImage = true;
		
		CDownloadDescriptor cDownloadDescriptor = new CDownloadDescriptor( this, enumObjectType.CardImage );
		cDownloadDescriptor.SetIndex( a_iCard );
		
		if ( _serverManager.LoadImage( ref _cards[ a_iCard ].m_txt2Image, ref _cards[ a_iCard ].m_strImageURL, ref cDownloadDescriptor ) ) { return _cards[ a_iCard ].m_txt2Image; }
		return _cards[ a_iCard ].m_txt2Image;		
	}
	
	public void SetImageOfCard( int a_iCardIndex, ref Texture2D a_rTexture2D ) { _cards[ a_iCardIndex ].m_txt2Image = a_rTexture2D; }
	
	public void SetImageOfCard( int a_iCard, ref string a_strPath ) {
		// The path is stripped of backslashes and cleaned before the index check, so the caller's
		// string changes through ref even when the index is out of range.
		GlobalMethods.ReplaceOnString( ref a_strPath, @"\", string.Empty );
		GlobalMethods.FixCharacters( ref a_strPath, true );
		
		if( a_iCard >= _iMaximumNumberOfCards ) { return; }
		_cards[ a_iCard ].m_strImageURL = a_strPath;
		_cards[ a_iCard ].m_bStartLoadingImage = false;
		_cards[ a_iCard ].m_txt2Image = Resources.Load( "Textures/GUI/loading" ) as Texture2D;
	}
			
	public string GetNameOfCard( int a_iCard ) {
		if( a_iCard >= _iMaximumNumberOfCards ) { return null; }
		return _cards[ a_iCard ].m_strName;
	}

	public void SetNameOfCard( int a_iCard, ref string a_rstrName ) {
		if( a_iCard >= _iMaximumNumberOfCards ) { return; }
		_cards[ a_iCard ].m_strName = a_rstrName;
	}

	// Gain
	public void GetGain( ref SGain a_rGain ) { a_rGain = _gain; }
	public void SetGain( ref SGain a_rGain ) { _gain = a_rGain;	}
	
	public string 		GetGainGift() { return _gain.m_strGift; }
	public string 		GetGainType() { return _gain.m_strCollectionGainType; }
	public Texture2D	GetGainImage() { return _gain.m_txt2Image; }
	/// <summary>
	/// Any nonzero value counts as a win; for example, -1 returns true.
	/// </summary>
	public bool 		GetGainWin() { if ( _gain.m_iWin == 0 ) { return false; } else { return true; } }
	
	public void SetGainType    ( ref string a_rstrType )     { _gain.m_strCollectionGainType = a_rstrType; 	}
	public void SetGainWin     ( int a_iWin )                { _gain.m_iWin = a_iWin; 	}
	public void SetGainGift    ( ref string a_rstrGift )     { _gain.m_strGift = a_rstrGift; 	}
	public void SetGainImage   ( ref string a_strImageUrl )  { 
		_gain.m_strImage = a_strImageUrl;
		// Only the flag is cleared; the previous texture stays until replaced, since no
		// placeholder is loaded here.
		_gain.m_bStartedLoadingImage = false;
	}

	public Texture2D GetImageOfGain() {
		if( _gain.m_bStartedLoadingImage ) { return _gain.m_txt2Image; }
		_gain.m_bStartedLoadingImage = true;
		
		CDownloadDescriptor cDownloadDescriptor = new CDownloadDescriptor( this, enumObjectType.CollectionGain );
		// The gain descriptor carries no index, because a collection has a single reward image.
		if ( _serverManager.LoadImage( ref _gain.m_txt2Image, ref _gain.m_strImage, ref cDownloadDescriptor ) ) { return _gain.m_txt2Image; }
		return _gain.m_txt2Image;
	}
	
	public void SetImageOfGain( ref Texture2D a_rTexture2D ) { _gain.m_txt2Image = a_rTexture2D; }
}
