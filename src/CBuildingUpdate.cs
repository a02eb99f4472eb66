/*
 * Holds the update data for one building, such as its name, level, costs and orientation info,
 * plus ten parallel image slots.
 */
using UnityEngine;

public class CBuildingUpdate
{
	public string		_strName;

	public int			_iBuildingId				= 0;
	public int			_iLevel						= 0;
	public int			_iRanchs					= 0;
	public int			_iCredits					= 0;
    public int          _iDirection                 = 1;

	public string		_strLabelInfo;
	public int			_iValueInfo					= 0;
	public int			_iNbOrientations			= 0;

	public Texture2D[]	_txt2ImagesHD				= new Texture2D[10];
	public string[]		_strURLImagesHD				= new string[10];
	public bool[]		_bStartLoadingImage			= new bool[10];

	public CBuildingUpdate()
	{
		// init
		for (int i = 0; i < 10; i++)
		{
			// Each slot starts with the loading texture from Resources, an empty URL and a false
			// flag, so index i refers to the same image in all three arrays.
			_txt2ImagesHD[i]		= Resources.Load("Textures/GUI/loading") as Texture2D;
			_strURLImagesHD[i]		= string.Empty;
			_bStartLoadingImage[i]	= false;
		}
	}
}
