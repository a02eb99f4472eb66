/*
 * Holds one news item's title, caption, image, type, link, frame and button text. Unlike the
 * lazily loaded mission and jackpot pictures, its image is requested from the server as soon as a
 * path is set.
 */
using System;
using UnityEngine;

public class CNew {
	
	CServerListenerManager _serverManager;
	
	[SerializeField]
	string _strTitle = string.Empty;
	[SerializeField]
	string _strCaption = string.Empty;
	[SerializeField]
	Texture2D _txt2Image;
	[SerializeField]
	string _strType = string.Empty;
	[SerializeField]
	string _stURL = string.Empty;
	[SerializeField]
	int _iFrame;
	[SerializeField]
	string _strButton = string.Empty;
	
	/*	Constructor	*/
	public CNew(ref CServerListenerManager a_rServerManager) {
		_serverManager = a_rServerManager;
	}
	/*	Destructor	*/
	~CNew() {
		
	}
	/*	Get Title	*/
	public string GetTitle() { return _strTitle; }
	/*	Set Title	*/
	public void SetTitle(ref string a_rstrTitle) { _strTitle = a_rstrTitle; }
	/*	Get Caption	*/
	public string GetCaption() { return _strCaption; }
	/*	Set Caption	*/
	public void SetCaption(ref string a_rstrCaption) { _strCaption = a_rstrCaption; }
	/*	Get Image	*/
	public Texture2D GetImage() { return _txt2Image; }
	/*	Set Image	*/
	public void SetImage(ref string a_rstrPath) { 
		
		// The ref path is cleaned in place for the caller too, and the loading placeholder is
		// stored first. LoadImage is then called at once with a News descriptor, and each call to
		// this method calls it again.
		GlobalMethods.ReplaceOnString(ref a_rstrPath,"\\",string.Empty);
		GlobalMethods.FixCharacters(ref a_rstrPath,true);
		_txt2Image = Resources.Load("Textures/GUI/loading") as Texture2D;
		CDownloadDescriptor down = new CDownloadDescriptor(this,enumObjectType.News);
		_serverManager.LoadImage(ref _txt2Image, ref a_rstrPath,ref down);
	}
	/*	Set Image	*/
	public void SetImage(ref Texture2D a_rTexture2D) { _txt2Image = a_rTexture2D; }
	/*	Get OType	*/
	public string GetOType() { return _strType; }
	/*	Set Type	*/
	public void SetType(ref string a_rstrType) { _strType = a_rstrType; }
	/*	Get Frame	*/
	int GetFrame() { return _iFrame; }
	/*	Set Frame	*/
	public void SetFrame(int a_iFrame) { _iFrame = a_iFrame; }
	/*	Get URL	*/
	public string GetURL() { return _stURL; }
	/*	Set URL	*/
	public void SetURL(ref string a_rstrURL) { 
		
		// The link is cleaned through the same two helpers as image paths before it is stored, and
		// the caller's string changes with it.
		GlobalMethods.ReplaceOnString(ref a_rstrURL,"\\",string.Empty);
		GlobalMethods.FixCharacters(ref a_rstrURL,true);
		_stURL = a_rstrURL; 
		}
	/*	Get Button	*/
	public string GetButton() { return _strButton; }
	/*	Set Button	*/
	public void SetButton(ref string a_rstrButton) { _strButton = a_rstrButton; }

}
