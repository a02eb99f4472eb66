    /*
     * Declares the callback signatures for server replies. Result and get-user callbacks receive
     * an error code, a message and a notifier that takes the reply stream by ref. The user
     * variants also pass a user id, and image notifiers receive a texture with its descriptor.
     */
    using UnityEngine;
    using Json;

public delegate void DServerSubmitNotifier( ref JSONInStream a_rServerMsg );
    public delegate void DServerGetUserNotifier( ref JSONInStream a_rServerMsg, string a_strUserId );
    public delegate void DServerImageNotifier2(Texture2D a_rText2D, ref CDownloadDescriptor a_rDownloadDescriptor);
    public delegate void DServerGetUserCallback( string a_strErrorCode, string a_strMsg, DServerGetUserNotifier a_Notifier, string a_strUserId );
    public delegate void DServerResultCallback( string a_strErrorCode, string a_strMsg, DServerSubmitNotifier a_Notifier );
