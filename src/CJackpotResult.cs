/*
 * Holds one jackpot outcome: result text ("lost" until set), name, win type, gain, value, winner
 * horse and a picture that is fetched from the server lazily.
 */
using System;
using UnityEngine;

public class CJackpotResult {
	
	CServerListenerManager _serverManager;
	string _strResult = "lost";
	string _strName;
	string _strType;
	string _strGain;
	int _iValue;
	Texture2D _tex2Image;
	string _strImageURL;
	
	CHorse _horse;
	
	bool _bStartedLoadingImage;
	/* Constructor */
	public CJackpotResult(ref CServerListenerManager a_rServerManager) { _serverManager = a_rServerManager;	}
	/* Destructor */
	~CJackpotResult() { 
		
	}
	/*	Get Result	*/
	public string GetResult() { return _strResult; }
	/*	Set Result	*/
	public void SetResult(ref string a_rstrResult) { _strResult = a_rstrResult; }
	/*	Get Name	*/
	public string GetName() { return _strName; }
	/*	Set Name	*/
	public void SetName(ref string a_strName) { _strName = a_strName; }
	/*	Get Win Type	*/
	public string GetWinType() { return _strType; }
	/*	Set Win Type	*/
	public void SetWinType(ref string a_strType) { _strType = a_strType; }
	/*	Get Win Gain	*/
	public string GetGain() { return _strGain; }
	/*	Set Win Gain	*/
	public void SetGain(ref string a_strGain) { _strGain = a_strGain; }
	/*	Get Winner Horse	*/
	public void GetHorse(ref CHorse a_rHorse) { a_rHorse = _horse; }
	/*	Set Winner Horse	*/
	public void SetHorse(ref CHorse a_rHorse) { _horse = a_rHorse; }
	/*	Get Image	*/
	public Texture2D GetImage() {

		// Only the first call asks the server manager to load the picture; later calls return
		// whatever _tex2Image holds, so the URL must be set through SetImage before that first
		// call.
		if(_bStartedLoadingImage)
			return _tex2Image;

		_bStartedLoadingImage = true;

		// Both branches below return the texture as LoadImage left it through the ref argument.
		CDownloadDescriptor down = new CDownloadDescriptor(this,enumObjectType.JackpotResult);
		if(_serverManager.LoadImage(ref _tex2Image, ref _strImageURL,ref down)) {
			return _tex2Image;
		}
		
		return _tex2Image;
		
	}

	/*	Set Image	*/
	public void SetImage(ref Texture2D a_rTex2D) { _tex2Image = a_rTex2D; }
	/*	Set Image	*/
	public void SetImage(ref string a_rstrPath) {
		
		// Being ref, the caller's string is altered too; the loading placeholder stays in place
		// until another texture is stored.
		GlobalMethods.ReplaceOnString(ref a_rstrPath,"\\",string.Empty);
		GlobalMethods.FixCharacters(ref a_rstrPath,true);
		_strImageURL = a_rstrPath;
		_tex2Image = Resources.Load("Textures/GUI/loading") as Texture2D;
	}
	/*	Get Win Value	*/
	public int GetValue() { return _iValue; }
	/*	Set Win Value	*/
	public void SetValue(int a_iValue) { _iValue = a_iValue; }
}
