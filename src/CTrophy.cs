/*
 * Keeps a trophy's parsed id, name and image URL; the texture starts as the bundled loading
 * picture, and the first GetImage call asks the server for the image.
 */
using UnityEngine;

public class CTrophy
{

    public CTrophy(ref CServerListenerManager a_rServerManager)
    {        
        _serverManager = a_rServerManager;
    }

    ~CTrophy()
    { }

    public int GetId()
    {
        return _iId;
    }

    public bool SetId(ref string a_strId)
    {
        // If the text is not a whole number, TryParse sets the id to 0 and returns false.
        return int.TryParse(a_strId, out _iId);
    }

    public string GetName()
    {
        return _strName;
    }

    public void SetName(ref string a_rstrName)
    {
        _strName = a_rstrName;
    }

    public void SetImage(ref string a_strPath)
    {
        GlobalMethods.ReplaceOnString(ref a_strPath, "\\", string.Empty);
        GlobalMethods.FixCharacters(ref a_strPath, true);
        _strImageURL = a_strPath;
        // The loading texture is returned until a download fills the field.
        _txt2Image = Resources.Load("Textures/GUI/loading") as Texture2D;
    }

    public void SetImage(ref Texture2D a_rTexture2D)
    {
        _txt2Image = a_rTexture2D;
    }

    public Texture2D GetImage()
    {
        if (_bStartedLoadingImage)
        {
            return _txt2Image;
        }
        else
        {
            // Set before the request, so later calls never send a second one.
            _bStartedLoadingImage = true;           
            CDownloadDescriptor l_downloadDescriptor = new CDownloadDescriptor(this, enumObjectType.Trophy);
            // The texture field goes by ref, so the value returned is whatever the manager left in
            // it.
            _serverManager.LoadImage(ref _txt2Image, ref _strImageURL, ref l_downloadDescriptor);
            return _txt2Image;
        }            
    }

    [SerializeField]
    private int _iId;
    [SerializeField]
    private string _strName;
    [SerializeField]
    private Texture2D _txt2Image;
    [SerializeField]
    private string _strImageURL;

    private CServerListenerManager _serverManager;
    private bool _bStartedLoadingImage;
};
