/*
 * Drives the title screen's immediate-mode GUI. It covers sign-in with a typed or saved email and
 * password, Facebook sign-in, password recovery, a two-step account creation (credentials, then
 * emblem and ranch name), and a guest account built from the device identifier. OnGUI draws one of
 * four panels chosen by _iScreenLayer: 0 is login and create, 1 is recovery, 2 is the credentials
 * form and 3 is emblem and name. Update reacts to state that OnGUI changes. Requests go out
 * through the server listener manager as coroutines, and answers come back through the notifier
 * callbacks registered in Start and removed in OnDestroy. A successful login walks a fixed chain
 * of initialization, stable, inventory and shop, where each callback fills the user account and
 * requests the next, until the main menu scene loads.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Script associé à la valeur GUILogin
/// 
/// Ce script gère l'interface du titre : la connexion à un compte existant, la création d'un nou
/// veau compte, la récupération d'un mot de passe...
/// </summary>
public class CGUILogin : MonoBehaviour
{
    // Fiche de références
    private CGameManager _gameManager;
    /// <summary>
    /// References to the scene's managers, found by object name in Start; every other method
    /// assumes Start has already filled them.
    /// </summary>
    private CGUIManager _guiManager;
    private CServerListenerManager _serverListenerManager;
    private CLanguageManager _languageManager;
    private CFacebookManager _facebookManager;
    private CSoundManager _soundManager;

    // Preferences enregistrées
    [SerializeField] private Texture2D m_2txtBackground;
    [SerializeField] private Texture2D m_2txtOccluder;
    [SerializeField] private Texture2D m_2txtWindow;
    [SerializeField] private Texture2D m_2txtErrorWindow;

    // Variables
    private int _iScreenLayer;
    /// <summary>
    /// Credentials of the login panel; filled from PlayerPrefs when saved, and overwritten with the
    /// new account's credentials after a ranch creation answer.
    /// </summary>
    private string _strLogin = string.Empty;
    private string _strPassword = string.Empty;
    private string _strEmail = string.Empty;
    private string _strNewLogin = string.Empty;
    private string _strNewPassword = string.Empty;
    private string _strNewPasswordConfirmation = string.Empty;
    /// <summary>
    /// Initial birth date handed by reference to the CDateSelector built in Start; the date
    /// actually sent with a ranch creation is read back through _dateSelector.GetDate().
    /// </summary>
    private string _strBirthDate = "2013-01-01";
    /// <summary>
    /// Text shown by ShowError. On the account form it is the concatenation of _strErrorMessage1
    /// (email), 2 (password), 3 (confirmation) and 4 (terms), each either empty or ending with a
    /// newline; on the ranch panel 1 and 2 hold the missing emblem and missing name messages.
    /// </summary>
    private string _strErrorMessage = string.Empty;
    private string _strErrorMessage1 = string.Empty;
    private string _strErrorMessage2 = string.Empty;
    private string _strErrorMessage3 = string.Empty;
    private string _strErrorMessage4 = string.Empty;
    private int _iWidth;
    private int _iHeight;
    /// <summary>
    /// Layout rectangles computed once in Start from the GUI size; those drawn inside a BeginGroup
    /// are relative to their window's top-left corner, not to the screen.
    /// </summary>
    private Rect _rHelper00;
    private Rect _rHelper01;
    private Rect _rHelper02;
    private Rect _rHelper04;
    private Rect _rHelper05;
    private Rect _rHelper05b;
    private Rect _rHelper06;
    private Rect _rHelper07;
    private Rect _rHelper08;
    private Rect _rHelper09;
    private Rect _rHelper11;
    private Rect _rHelper12;
    private Rect _rHelper13;
    private Rect _rHelper14;
    private Rect _rHelper14b;
    private Rect _rHelper15;
    private Rect _rHelper17;
    private Rect _rHelper18;
    private Rect _rHelper19;
    private Rect _rHelper20;
    private Rect _rHelper22;
    private Rect _rHelper24;
    private Rect _rHelper25;
    private Rect _rHelper27;
    private Rect _rHelper28;
    private Rect _rHelper29;
    private Rect _rHelper30;
    private Rect _rHelper31;
    private Rect _rHelper32;
    private Rect _rHelper33;
    private Rect _rHelper34;
    private Rect _rHelper35;
    private Rect _rHelper36;
    private Rect _rHelper37;
    private Rect _rHelper38;
    private Rect _rHelper39;
    private Rect _rHelper40;
    private Rect _rHelper41;
    private Rect _rHelper42;
    private Rect _rHelper43;
    private Rect _rHelper44;
    private Rect _rHelper45;
    /// <summary>
    /// While true, OnGUI hides every panel behind the occluder and shows _strServerCommunication,
    /// which each step of the loading chain replaces with its own wording.
    /// </summary>
    private bool _bShowServerCommunication;
    private string _strServerCommunication;
    /// <summary>
    /// Raises the modal error window; most buttons test it so their clicks do nothing while the
    /// window is up, and the window's OK button clears it.
    /// </summary>
    private bool _bShowError;
    private CDateSelector _dateSelector;
    private string[] _rgstrStages;
    /// <summary>
    /// Tab of the ranch panel: 0 shows the emblem grid, 1 the name grid with the newsletter toggles
    /// and the create button.
    /// </summary>
    private int _iStage;
    /// <summary>
    /// Selected indices into _rg2txtBlasons/_rgiBlasonIDs and _rgstrNames; -1 means nothing
    /// selected, which blocks ranch creation with an error message.
    /// </summary>
    private int _iSelectedEmbleme = -1;
    private int _iPreviousSelectedEmbleme = -1;
    private int _iSelectedName = -1;
    private bool _bRememberToggle;
    private bool _bPartnerNewsletterToggle;
    private bool _bRanchNewsletterToggle;
    [SerializeField] private Texture2D m_2txtToggleOff;
    [SerializeField] private Texture2D m_2txtToggleOn;
    private GUIContent _gcRanchNewsletterToggleOff;
    private GUIContent _gcRanchNewsletterToggleOn;
    private GUIContent _gcPartnerNewsletterToggleOff;
    private GUIContent _gcPartnerNewsletterToggleOn;
    private GUIContent _gcRememberToggleOn;
    private GUIContent _gcRememberToggleOff;
    private GUIContent _gcAcceptTermsToggleOn;
    private GUIContent _gcAcceptTermsToggleOff;

    /// <summary>
    /// Every emblem from the register data keyed by its id, with CBlason values; available and
    /// unavailable emblems are both stored here.
    /// </summary>
    private Dictionary<int, System.Object> blasons = new Dictionary<int, System.Object>();

    private bool _bValidRecoverEmail;
    private bool _bValidLogin;
    private bool _bValidPassword;
    /// <summary>
    /// Picks the dialog style of the error window, "dialog_error" when true; the OK button sets it
    /// back to true.
    /// </summary>
    private bool _bIsError = true;
    private bool _bAcceptTerms;
    /// <summary>
    /// Set once the emblems are parsed; until then the guest button is drawn disabled, because a
    /// guest creation picks a random emblem and name from this data.
    /// </summary>
    private bool _bBlasonsEnabled;
    /// <summary>
    /// Set by the guest button and left set for this component's life; OnLogin and OnCreateRanch
    /// branch on it to retry or chain the guest steps instead of showing errors.
    /// </summary>
    private bool _bGuestAccountLogin;
    private int blasonsCount;
    /// <summary>
    /// Available emblems only, compacted in dictionary enumeration order; index i of the texture
    /// array and of the id array describe the same emblem, so a grid selection maps straight to an
    /// id.
    /// </summary>
    private Texture2D[] _rg2txtBlasons;
    private int[] _rgiBlasonIDs;
    private int numberOfNames;
    private string[] _rgstrNames;
    /// <summary>
    /// Counted in OnGetBlasons; sizes the arrays built when the account form is validated and
    /// bounds the random emblem pick of a guest creation.
    /// </summary>
    private int _iAvailableEmblemes;

    /// <summary>
    /// Fonction appelée lors de l'initialisation du script
    /// </summary>
    private void Start()
    {
        // Mise en place de l'ensemble des références
        _gameManager = GameObject.Find("_game_manager").GetComponent<CGameManager>();
        _languageManager = GameObject.Find("_language_manager").GetComponent<CLanguageManager>();
        
        // Labels of the ranch panel's two tabs, index 0 for the emblem and 1 for the name,
        // matching the values of _iStage.
        _rgstrStages = new string[]{
            _languageManager.GetWording("creer_joueur_etape1"),
            _languageManager.GetWording("creer_joueur_etape2")
        };

        // Initial loading text; OnLogin and the later callbacks replace it as each step of the
        // loading chain starts.
        _strServerCommunication = _languageManager.GetWording("login_message_chargement_connexion");

        _guiManager = _gameManager.GetGUIManager();

        // Initialisation des différentes variables liées à la résolution
        _iWidth = _guiManager.GetGUIWidth();
        _iHeight = _guiManager.GetGUIHeight();
        _rHelper00 = _guiManager.FixBackground(0.6621f);
        _rHelper01 = new Rect(0, 0, _iWidth, _iHeight);
        // Connexion
        _rHelper02 = new Rect(_iWidth - 432 - 312, 0.5f * _iHeight - 276, 432, 512);
        // Children of the login window are centred on its half width; with a 432 wide window the
        // half width is 216, so the 220 wide title at 216 - 110 = 106 sits centred.
        float fWindowHalfWidth_Helper02 = _rHelper02.width * 0.5f;
        _rHelper04 = new Rect(fWindowHalfWidth_Helper02 - 110, 50, 220, 50);
        _rHelper05 = new Rect(fWindowHalfWidth_Helper02 - 135, 120, 270, 69);
        _rHelper06 = new Rect(fWindowHalfWidth_Helper02 - 170, 210, 300, 50);
        _rHelper07 = new Rect(fWindowHalfWidth_Helper02 - 170, 285, 300, 50);
        _rHelper08 = new Rect(fWindowHalfWidth_Helper02 + 135, 285, 60, 60);
        _rHelper09 = new Rect(fWindowHalfWidth_Helper02 - 110, 420, 220, 70);
        _rHelper11 = new Rect(fWindowHalfWidth_Helper02 - 150, 360, 300, 50);
        // Création
        _rHelper12 = new Rect(_iWidth - 342, 0.5f * _iHeight - 276, 342, 512);
        // The create window is anchored to the right edge and is 342 wide; with a GUI width of
        // 1920, for example, it starts at x = 1578.
        float fWindowHalfWidth_Helper12 = _rHelper12.width * 0.5f;
        _rHelper05b = new Rect(fWindowHalfWidth_Helper12 - 135, 120, 270, 69);
        _rHelper13 = new Rect(fWindowHalfWidth_Helper12 - 190, 50, 380, 50);
        _rHelper14 = new Rect(fWindowHalfWidth_Helper12 - 110, 240, 220, 100);
        _rHelper14b = new Rect(fWindowHalfWidth_Helper12 - 110, 380, 220, 100);
        // Recuperation
        _rHelper15 = new Rect(_iWidth - 576 - 30, 0.5f * _iHeight - 256, 576, 512);
        float fWindowHalfWidth_Helper15 = _rHelper15.width * 0.5f;
        _rHelper17 = new Rect(fWindowHalfWidth_Helper15 - 192, 80, 385, 50);
        _rHelper18 = new Rect(fWindowHalfWidth_Helper15 - 230, 165, 460, 150);
        _rHelper19 = new Rect(fWindowHalfWidth_Helper15 - 150, 255, 300, 50);
        _rHelper20 = new Rect(fWindowHalfWidth_Helper15 - 100, 320, 200, 70);
        _rHelper22 = new Rect(fWindowHalfWidth_Helper15 - 230, 365, 460, 150);
        // Close button in the top-right corner of the recovery window: x = 576 - 70 = 506 in
        // window coordinates.
        _rHelper24 = new Rect(_rHelper15.width - 70, 0, 70, 70);
        // Création compte joueur part 01
        _rHelper25 = new Rect(_iWidth - 768 - 10, 0.5f * _iHeight - 300, 768, 600);
        float fWindowHalfWidth_Helper25 = _rHelper25.width * 0.5f;
        _rHelper27 = new Rect(fWindowHalfWidth_Helper25 - 95, 65, 190, 50);
        _rHelper28 = new Rect(fWindowHalfWidth_Helper25 - 230, 155, 460, 50);
        _rHelper29 = new Rect(fWindowHalfWidth_Helper25 - 290, 240, 300, 50);
        _rHelper30 = new Rect(fWindowHalfWidth_Helper25 + 20, 240, 300, 50);
        _rHelper31 = new Rect(fWindowHalfWidth_Helper25 - 280, 340, 260, 50);
        // The terms checkbox is 170 above the bottom of the 600 high window, so y = 430, and
        // starts at x = 384 - 240 = 144.
        _rHelper33 = new Rect(fWindowHalfWidth_Helper25 - 240, _rHelper25.height - 170, 470, 50);
        // Must follow _rHelper33, whose xMax (144 + 470 = 614) places the terms link button right
        // after the checkbox.
        _rHelper32 = new Rect(_rHelper33.xMax, _rHelper25.height - 177, 65, 65);
        _rHelper35 = new Rect(fWindowHalfWidth_Helper25 - 200, _rHelper25.height - 90, 400, 70);
        // Creation compte joueur part 02
        _rHelper34 = new Rect(fWindowHalfWidth_Helper25 - 305, 200, 610, 250);
        _rHelper36 = new Rect(60, 145, 290, 45);
        _rHelper37 = new Rect(fWindowHalfWidth_Helper25 - 305, 200, 610, 180);
        _rHelper38 = new Rect(60, 404, 640, 47);
        _rHelper39 = new Rect(60, 452, 640, 47);
        // Close button at x = 768 - 70 = 698, shared by layers 2 and 3.
        _rHelper40 = new Rect(_rHelper25.width - 70, 0, 70, 70);
        // Bouton CGU
        _rHelper41 = new Rect(20, _iHeight - 84, 64, 64);
        // Erreur
        _rHelper42 = new Rect(0.5f * _iWidth - 380, 0.5f * _iHeight - 130, 760, 260);
        _rHelper43 = new Rect(10, 20, _rHelper42.width - 20, 155);
        // OK button centred in the error window: x = 380 - 75 = 305, and 80 above its bottom edge.
        _rHelper44 = new Rect(0.5f * _rHelper42.width - 150 * 0.5f, _rHelper42.height - 80, 150, 60);
        // Content
        _rHelper45 = new Rect(fWindowHalfWidth_Helper25 - 510 * 0.5f, 50, 510, 86);

        _soundManager = _gameManager.GetSoundManager();
        // The sound manager is enabled and started here; OnGUI calls it every frame for the sound
        // button.
        _soundManager.enabled = true;
        _soundManager.PlaySound();

        // Connexion aux notifications
        _serverListenerManager = GameObject.Find("_serverListener_manager").GetComponent<CServerListenerManager>();
        // Email and Facebook sign-in answers both go to OnLogin; each handler registered here has
        // a matching removal in OnDestroy.
        _serverListenerManager.AddToLoginNotifier(OnLogin);
        _serverListenerManager.AddToFacebookLoginNotifier(OnLogin);
        _serverListenerManager.AddToInitializationNotifier(OnInitialization);
        _serverListenerManager.AddToGetStableNotifier(OnGetStable);
        _serverListenerManager.AddToGetShopNotifier(OnGetShop);
        _serverListenerManager.AddToGetInventoryNotifier(OnGetInventory);
        _serverListenerManager.AddToGetRegisterDataNotifier(OnGetRegisterData);
        _serverListenerManager.AddToCreateRanchNotifier(OnCreateRanch);
        _serverListenerManager.AddToRecoverPasswordNotifier(OnRecoverPassword);
        // Requests emblems and names at once; OnGetRegisterData fills them and enables the guest
        // button.
        StartCoroutine(_serverListenerManager.OnTryGetRegisterData());

        // Connexion au FacebookManager
        _facebookManager = GameObject.Find("_facebook_manager").GetComponent<CFacebookManager>();

        // Mise en place des GUIContent pour les toggles de newsletters
        _gcRanchNewsletterToggleOff = new GUIContent(_languageManager.GetWording("creer_joueur_label_optin_ranch"), m_2txtToggleOff);
        // Each toggle has an on and an off content with the same wording and a different icon;
        // OnGUI passes the one matching the current value.
        _gcRanchNewsletterToggleOn = new GUIContent(_languageManager.GetWording("creer_joueur_label_optin_ranch"), m_2txtToggleOn);
        _gcPartnerNewsletterToggleOff = new GUIContent(_languageManager.GetWording("creer_joueur_label_optin_partenaires"), m_2txtToggleOff);
        _gcPartnerNewsletterToggleOn = new GUIContent(_languageManager.GetWording("creer_joueur_label_optin_partenaires"), m_2txtToggleOn);
        _gcRememberToggleOn = new GUIContent(_languageManager.GetWording("login_label_memoriser"), m_2txtToggleOn);
        _gcRememberToggleOff = new GUIContent(_languageManager.GetWording("login_label_memoriser"), m_2txtToggleOff);
        _gcAcceptTermsToggleOn = new GUIContent(_languageManager.GetWording("creer_joueur_label_CGU"), m_2txtToggleOn);
        _gcAcceptTermsToggleOff = new GUIContent(_languageManager.GetWording("creer_joueur_label_CGU"), m_2txtToggleOff);

        // On lit les collisions de la carte
        _gameManager.ReadMapCollisions();

        // The selector is placed near the right of the screen, 40 below its vertical centre, and
        // receives the default birth date by reference.
        _dateSelector = new CDateSelector(new Vector2(_iWidth - 394, 0.5f * _iHeight + 40.0f), ref _strBirthDate);

        // A stored login or password pre-fills the login panel and ticks the remember toggle.
        if (PlayerPrefs.HasKey("saved_login") || PlayerPrefs.HasKey("saved_password"))
        {
            _bRememberToggle = true;
            RecoverSavedLogin();

            if (PlayerPrefs.HasKey("autologin"))
            {
                _bShowServerCommunication = true;
                // The autologin key is removed before the request, so the automatic sign-in runs
                // once each time the key is set; PlayerPrefs.Save writes the removal at once.
                PlayerPrefs.DeleteKey("autologin");
                PlayerPrefs.Save();
                // The loading overlay is already raised, and the answer arrives in OnLogin.
                StartCoroutine(_serverListenerManager.OnTryLogin(_strLogin, _strPassword));
            }
        }
        else
        {
            _bRememberToggle = false;
        }
    }

    /// <summary>
    /// Per-frame logic that complements OnGUI: the date selector is updated only while the account
    /// form (layer 2) is shown, and on the ranch panel a change of emblem plays a click and moves
    /// to the name tab.
    /// </summary>
    private void Update()
    {
        if (_iScreenLayer == 2)
        {
            _dateSelector.Update();
        }
        if (_iScreenLayer == 3)
        {
            // Comparing with the previous selection makes this fire once per change; picking an
            // emblem moves _iStage from 0 to 1, so the user goes straight on to the names.
            if (_iSelectedEmbleme != _iPreviousSelectedEmbleme)
            {
                _soundManager.PlayClickSound();
                _iStage = 1;
                _iPreviousSelectedEmbleme = _iSelectedEmbleme;
            }
        }
    }

    /// <summary>
    /// Fonction appelée pour le rendu graphique du script
    /// </summary>
    private void OnGUI()
    {
        // On affiche le GUISkin du jeu
        GUI.skin = _gameManager.GetGUISkin();

        // Mise en place des composants GUI spécifiques à cette scène
        _guiManager.FixGUIStart();

        // On affiche le rendu du son en premier, pour éviter de le couper avec le popup
        _soundManager.EnableButton();

        // Affichage de l'image en arrière-plan
        GUI.DrawTexture(_rHelper00, m_2txtBackground, ScaleMode.StretchToFill, false, 0f);

        // On affiche les différents composants GUI si on ne souhaite pas attendre la réponse du serveur
        if (!_bShowServerCommunication)
        {
            // Layer 0 draws two windows: sign-in on the left, account creation and guest access on
            // the right.
            if (_iScreenLayer == 0)
            {
                // Affichage de la fenêtre
                GUI.DrawTexture(_rHelper02, m_2txtWindow, ScaleMode.StretchToFill);

                // Mise en place des composants GUI spécifiques à cette fenêtre
                GUI.BeginGroup(_rHelper02);

                // Affichage des composants de la fenêtre
                GUI.Label(_rHelper04, _languageManager.GetWording("login_titre"), "title");

                // The click starts the Facebook manager's sign-in, whose answer reaches OnLogin
                // through the Facebook login notifier registered in Start.
                if (GUI.Button(_rHelper05, string.Empty, "facebook"))
                {
                    if (!_bShowError)
                    {
                        _soundManager.PlayClickSound();
                        _facebookManager.Init();
                    }
                }

                // Text fields are not drawn while the error window is up, so typing cannot change
                // the credentials behind it.
                if (!_bShowError)
                {
                    // Placeholder pattern used for every field: the control is named first, and
                    // when the field is empty and not focused a hint label is drawn over it.
                    GUI.SetNextControlName("emailCreate");
                    _strLogin = GUI.TextField(_rHelper06, _strLogin, "textfield_custom");
                    if ((_strLogin == string.Empty) && (GUI.GetNameOfFocusedControl() != "emailCreate"))
                        GUI.Label(_rHelper06, _languageManager.GetWording("login_placeholder_email"), "password_message");

                    GUI.SetNextControlName("password");
                    // Login passwords are limited to 16 characters and masked with asterisks.
                    _strPassword = GUI.PasswordField(_rHelper07, _strPassword, '*', 16, "textfield_custom");
                    if ((_strPassword == string.Empty) && (GUI.GetNameOfFocusedControl() != "password"))
                        GUI.Label(_rHelper07, _languageManager.GetWording("login_placeholder_password"), "password_message");
                }

                if (GUI.Button(_rHelper09, _languageManager.GetWording("login_bouton"), "button_red"))
                {
                    if (!_bShowError)
                    {
                        _soundManager.PlayClickSound();
                        // The remember choice is applied on each login click, writing or removing
                        // the saved credentials before validation, whether or not validation then
                        // passes.
                        if (_bRememberToggle)
                        {
                            SaveLogin();
                        }
                        else
                        {
                            DeleteSavedLogin();
                        }
                        // Validation either shows an error or raises the overlay and sends the
                        // login request.
                        ValidateLogin();
                    }
                }

                // Drawn even while the error window is up; the remember state is only read when
                // the login button is clicked.
                _bRememberToggle = GUI.Toggle(_rHelper11, _bRememberToggle, _bRememberToggle ? _gcRememberToggleOn : _gcRememberToggleOff, "button_toggle");

                if (GUI.Button(_rHelper08, string.Empty, "button_forgot"))
                {
                    if (!_bShowError)
                    {
                        _soundManager.PlayClickSound();
                        // Switches to the recovery panel from the next frame on.
                        _iScreenLayer = 1;
                    }
                }

                GUI.EndGroup();

                // Affichage de la fenêtre suivante
                GUI.DrawTexture(_rHelper12, m_2txtWindow, ScaleMode.StretchToFill);

                // Mise en place des composants GUI spécifiques à cette fenêtre
                GUI.BeginGroup(_rHelper12);

                // Affichage des composants de la fenêtre
                GUI.Label(_rHelper13, _languageManager.GetWording("creer_titre"), "title");
                
                if (GUI.Button(_rHelper05b, string.Empty, "facebook"))
                {
                    if (!_bShowError)
                    {
                        _soundManager.PlayClickSound();
                        _facebookManager.Init();
                    }
                }

                if (GUI.Button(_rHelper14, _languageManager.GetWording("creer_bouton"), "button_red"))
                {
                    if (!_bShowError)
                    {
                        _soundManager.PlayClickSound();
                        _iScreenLayer = 2;
                    }
                }
                // La liste des names n'est disponible qu'après avoir récupéré la liste des emblèmes
                // On active le GUI.Button une fois la récupération terminée
                GUI.enabled = _bBlasonsEnabled;
                // Guest sign-in reuses credentials stored by an earlier guest creation when both
                // keys exist; otherwise a new guest account is created from the device identifier.
                if (GUI.Button(_rHelper14b, _languageManager.GetWording("creer_ranch_invite"), "button_guest"))
                {
                    if (!_bShowError)
                    {
                        // Set before any request so that OnLogin and OnCreateRanch take their
                        // guest branches.
                        _bGuestAccountLogin = true;
                        _bShowServerCommunication = true;
                        _soundManager.PlayClickSound();
                        if (PlayerPrefs.HasKey("guestLogin") && PlayerPrefs.HasKey("guestPassword"))
                        {
                            AuthenticateGuestAccount();
                        }
                        else
                        {
                            CreateGuestAccount();
                        }
                    }
                }
                // Restoring GUI.enabled keeps every later control, including the error window,
                // clickable.
                GUI.enabled = true;

                GUI.EndGroup();
            }
            else if (_iScreenLayer == 1)
            {
                // Affichage de la fenêtre
                GUI.DrawTexture(_rHelper15, m_2txtWindow, ScaleMode.StretchToFill);

                // Mise en place des composants GUI spécifiques à cette fenêtre
                GUI.BeginGroup(_rHelper15);

                GUI.Label(_rHelper17, _languageManager.GetWording("recuperation_motDePasse_message1"), "title");
                GUI.Label(_rHelper18, _languageManager.GetWording("recuperation_motDePasse_message2"), "note");
                if (!_bShowError)
                {
                    GUI.SetNextControlName("emailRecover");
                    _strEmail = GUI.TextField(_rHelper19, _strEmail, "textfield_custom");
                    if ((_strEmail == string.Empty) && (GUI.GetNameOfFocusedControl() != "emailRecover"))
                        GUI.Label(_rHelper19, _languageManager.GetWording("recuperation_motDePasse_placeholder_email"), "password_message");
                }
                if (GUI.Button(_rHelper20, _languageManager.GetWording("recuperation_motDePasse_bouton"), "button_red"))
                {
                    if (!_bShowError)
                    {
                        _soundManager.PlayClickSound();
                        // Validity is kept in a field so the feedback label below stays visible in
                        // later frames until the panel is closed.
                        _bValidRecoverEmail = ValidateRecoverEmail(_strEmail);
                        if (!_bValidRecoverEmail)
                        {
                            _bShowError = true;
                        } else
                        {
                            // The email is passed by reference; the server's answer only reaches
                            // OnRecoverPassword.
                            _serverListenerManager.OnTryRecoverPassword(ref _strEmail);
                        }
                    }
                }
                if (_bValidRecoverEmail)
                {
                    GUI.Label(_rHelper22, _languageManager.GetWording("recuperation_motDePasse_feedback"), "note");
                }
                if (GUI.Button(_rHelper24, string.Empty, "close_button"))
                {
                    if (!_bShowError)
                    {
                        _soundManager.PlayClickSound();
                        // Closing clears the email and the feedback so a reopened panel starts
                        // empty.
                        _strEmail = string.Empty;
                        _bValidRecoverEmail = false;
                        _iScreenLayer = 0;
                    }
                }

                GUI.EndGroup();
            }
            else if (_iScreenLayer == 2)
            {
                // Affichage de la fenêtre
                GUI.DrawTexture(_rHelper25, m_2txtWindow, ScaleMode.StretchToFill);

                // Mise en place des composants GUI spécifiques à cette fenêtre
                GUI.BeginGroup(_rHelper25);

                GUI.Label(_rHelper27, _languageManager.GetWording("creer_joueur_titre"), "title");
                if (!_bShowError)
                {
                    GUI.SetNextControlName("birth_date");
                    GUI.Label(_rHelper31, _languageManager.GetWording("creer_joueur_label_dateNaissance"), "password_message");
                    // While the date selector is being edited, the credential fields, terms toggle
                    // and validate button are not drawn, leaving its popup as the form's active
                    // control.
                    if (!_dateSelector.IsEditing())
                    {
                        GUI.SetNextControlName("new_login");
                        _strNewLogin = GUI.TextField(_rHelper28, _strNewLogin, "textfield_custom");
                        if ((_strNewLogin == string.Empty) && (GUI.GetNameOfFocusedControl() != "new_login"))
                            GUI.Label(_rHelper28, _languageManager.GetWording("creer_joueur_placeholder_email"), "password_message");

                        GUI.SetNextControlName("new_password");
                        // Passwords on the account form accept at most 8 characters.
                        _strNewPassword = GUI.PasswordField(_rHelper29, _strNewPassword, '*', 8, "textfield_custom");
                        if ((_strNewPassword == string.Empty) && (GUI.GetNameOfFocusedControl() != "new_password"))
                            GUI.Label(_rHelper29, _languageManager.GetWording("creer_joueur_placeholder_motDePasse"), "password_message");

                        GUI.SetNextControlName("new_password_confirmation");
                        _strNewPasswordConfirmation = GUI.PasswordField(_rHelper30, _strNewPasswordConfirmation, '*', 8, "textfield_custom");
                        if ((_strNewPasswordConfirmation == string.Empty) && (GUI.GetNameOfFocusedControl() != "new_password_confirmation"))
                            GUI.Label(_rHelper30, _languageManager.GetWording("creer_joueur_placeholder_confirmer_motDePasse"), "password_message");

                        _bAcceptTerms = GUI.Toggle(_rHelper33, _bAcceptTerms, _bAcceptTerms ? _gcAcceptTermsToggleOn : _gcAcceptTermsToggleOff, "button_toggle");
                        if (GUI.Button(_rHelper32, _languageManager.GetWording("creer_joueur_lien_CGU"), "button_CGU"))
                        {
                            Application.OpenURL("http://game-portal.example/cgu");
                        }
                        if (GUI.Button(_rHelper35, _languageManager.GetWording("creer_joueur_bouton_valider"), "button_red"))
                        {
                            if (!_bShowError)
                            {
                                _soundManager.PlayClickSound();
                                // Both validators run on every click so the email, password and
                                // confirmation messages are all filled at once, not just the first
                                // failure.
                                _bValidLogin = ValidateNewLogin(_strNewLogin);
                                _bValidPassword = ValidateNewPassword(_strNewPassword, _strNewPasswordConfirmation);
                                if (!_bAcceptTerms)
                                {
                                    _strErrorMessage4 = _languageManager.GetWording("creer_joueur_message_CGU") + "\n";
                                }
                                else
                                {
                                    _strErrorMessage4 = string.Empty;
                                }
                                // All three conditions must hold; the per-field messages are then
                                // cleared and the ranch panel (layer 3) opens.
                                if (_bAcceptTerms && _bValidLogin && _bValidPassword)
                                {
                                    _strErrorMessage = string.Empty;
                                    _strErrorMessage1 = string.Empty;
                                    _strErrorMessage2 = string.Empty;
                                    _strErrorMessage3 = string.Empty;
                                    _strErrorMessage4 = string.Empty;
                                    _bShowError = false;
                                    _iScreenLayer = 3;
                                    // The emblem arrays are rebuilt on each successful validation,
                                    // sized by the available count and filled only with available
                                    // emblems, in dictionary order.
                                    _rg2txtBlasons = new Texture2D[_iAvailableEmblemes];
                                    _rgiBlasonIDs = new int[_iAvailableEmblemes];
                                    int iIterator = 0;
                                    foreach (KeyValuePair<int, System.Object> pair in blasons)
                                    {
                                        CBlason blason = (CBlason)pair.Value;
                                        if (blason.IsAvailable())
                                        {
                                            _rg2txtBlasons[iIterator] = blason.GetImage();
                                            _rgiBlasonIDs[iIterator] = blason.GetId();
                                            iIterator++;
                                        }
                                    }
                                }
                                else
                                {
                                    _bShowError = true;
                                    // For example, a valid email with an empty password, an empty
                                    // confirmation and unticked terms gives the password-missing,
                                    // confirmation-missing and terms lines, each on its own line.
                                    _strErrorMessage = _strErrorMessage1 + _strErrorMessage2 + _strErrorMessage3 + _strErrorMessage4;
                                }
                            }
                        }
                    }
                }
                if (GUI.Button(_rHelper40, string.Empty, "close_button"))
                {
                    _soundManager.PlayClickSound();
                    _bAcceptTerms = false;
                    _strNewLogin = string.Empty;
                    _strNewPassword = string.Empty;
                    _strNewPasswordConfirmation = string.Empty;
                    // Leaving the form ends the date selector's editing so it is not left open on
                    // return.
                    _dateSelector.SetEdition(false);
                    _iScreenLayer = 0;
                }

                GUI.EndGroup();
            }
            else if (_iScreenLayer == 3)
            {
                // Affichage de la fenêtre
                GUI.DrawTexture(_rHelper25, m_2txtWindow, ScaleMode.StretchToFill);

                // Mise en place des composants GUI spécifiques à cette fenêtre
                GUI.BeginGroup(_rHelper25);
                // The tab strip lets the user return to the emblems; Update also forces stage 1
                // after each emblem pick.
                _iStage = GUI.SelectionGrid(_rHelper45, _iStage, _rgstrStages, 2, "stages");
                if (_iStage == 0) {
                    GUI.Label(_rHelper36, _languageManager.GetWording("creer_ranch_label_blason"), "dark_label");
                    _iSelectedEmbleme = GUI.SelectionGrid(_rHelper34, _iSelectedEmbleme, _rg2txtBlasons, 4, "embleme_grid");
                }
                else
                {
                    GUI.Label(_rHelper36, _languageManager.GetWording("creer_ranch_label_nom"), "dark_label");
                    _iSelectedName = GUI.SelectionGrid(_rHelper37, _iSelectedName, _rgstrNames, 5, "names_grid");
                    _bRanchNewsletterToggle = GUI.Toggle(_rHelper38, _bRanchNewsletterToggle, _bRanchNewsletterToggle ? _gcRanchNewsletterToggleOn : _gcRanchNewsletterToggleOff, "button_toggle");
                    _bPartnerNewsletterToggle = GUI.Toggle(_rHelper39, _bPartnerNewsletterToggle, _bPartnerNewsletterToggle ? _gcPartnerNewsletterToggleOn : _gcPartnerNewsletterToggleOff, "button_toggle");
                }
                if (_iStage == 1)
                {
                    if (GUI.Button(_rHelper35, _languageManager.GetWording("creer_titre"), "button_red"))
                    {
                        if (!_bShowError)
                        {
                            _soundManager.PlayClickSound();
                            // Creation needs both an emblem and a name; the indices map to an
                            // emblem id through _rgiBlasonIDs and to a name through _rgstrNames.
                            if (_iSelectedName >= 0 && _iSelectedEmbleme >= 0)
                            {
                                // Sends the credentials kept from layer 2 with the birth date, the
                                // chosen name and emblem id, both opt-ins and the terms flag; the
                                // answer arrives in OnCreateRanch.
                                StartCoroutine(_serverListenerManager.OnTryCreateRanch(
                                    _strNewLogin,
                                    _strNewPassword,
                                    _strNewPasswordConfirmation,
                                    _dateSelector.GetDate(),
                                    _rgstrNames[_iSelectedName],
                                    _rgiBlasonIDs[_iSelectedEmbleme],
                                    _bRanchNewsletterToggle,
                                    _bPartnerNewsletterToggle,
                                    _bAcceptTerms
                                ));
                            }
                            else
                            {
                                _bShowError = true;
                                if (_iSelectedEmbleme < 0)
                                {
                                    _strErrorMessage1 = _languageManager.GetWording("login_message_erreur_blason_absent") + "\n";
                                }
                                else
                                {
                                    _strErrorMessage1 = string.Empty;
                                }
                                if (_iSelectedName < 0)
                                {
                                    _strErrorMessage2 = _languageManager.GetWording("login_message_erreur_nomRanch_absent") + "\n";
                                }
                                else
                                {
                                    _strErrorMessage2 = string.Empty;
                                }
                                // Only parts 1 and 2 are combined here, so messages 3 and 4 left
                                // from the form are not shown.
                                _strErrorMessage = _strErrorMessage1 + _strErrorMessage2;
                            }
                        }
                    }
                }
                // Closing resets the form and the ranch choices, sets both newsletter toggles back
                // to true and returns to layer 0.
                if (GUI.Button(_rHelper40, string.Empty, "close_button"))
                {
                    _soundManager.PlayClickSound();
                    _bAcceptTerms = false;
                    _strNewLogin = string.Empty;
                    _strNewPassword = string.Empty;
                    _strNewPasswordConfirmation = string.Empty;
                    _bRanchNewsletterToggle = true;
                    _bPartnerNewsletterToggle = true;
                    _iSelectedEmbleme = -1;
                    _iSelectedName = -1;
                    _iStage = 0;
                    _iScreenLayer = 0;
                }

                GUI.EndGroup();
            }

            // Affichage du bouton de son
            _soundManager.RenderButton(_rHelper41);
        }
        else
        {
            // Affichage du rendu pour l'attente du serveur
            GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
            // Full-screen occluder and loading text replace all panels while a server answer is
            // awaited.
            GUI.Label(_rHelper01, _strServerCommunication, "loading");
        }

        if (_bShowError)
        {
            // Window id 87 is the error window, drawn after the panels and the loading overlay so
            // it sits above both; ShowError draws its contents.
            GUI.Window(87, _rHelper01, ShowError, string.Empty, "flat_button");
        }

        // L'affichage doit se faire en dernier
        if ((_iScreenLayer == 2) & (!_bShowError))
        {
            // Drawn after everything else so the date popup overlays the account form; hidden
            // while the error window is up.
            _dateSelector.OnGUI();
            _dateSelector.OnGuiNoWindow();
        }

        // Mise en place des composants GUI spécifiques à cette scène
        _guiManager.FixGUIEnd();
    }

    /// <summary>
    /// Fonction appelée lors du déchargement du script
    /// </summary>
    private void OnDestroy()
    {
        // Déconnexion aux notifications
        _serverListenerManager.RemoveFromLoginNotifier(OnLogin);
        // These removals mirror every registration made in Start, so the listener manager keeps no
        // delegate to this destroyed component.
        _serverListenerManager.RemoveFromFacebookLoginNotifier(OnLogin);
        _serverListenerManager.RemoveFromInitializationNotifier(OnInitialization);
        _serverListenerManager.RemoveFromGetStableNotifier(OnGetStable);
        _serverListenerManager.RemoveFromGetInventoryNotifier(OnGetInventory);
        _serverListenerManager.RemoveFromGetShopNotifier(OnGetShop);
        _serverListenerManager.RemoveFromGetRegisterDataNotifier(OnGetRegisterData);
        _serverListenerManager.RemoveFromCreateRanchNotifier(OnCreateRanch);
        _serverListenerManager.RemoveFromRecoverPasswordNotifier(OnRecoverPassword);

        // Frees the assets no longer referenced once the login screen goes away.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Window callback drawing the error dialog over a full-screen occluder. It also clears the
    /// loading flag so the error replaces the loading overlay; OK closes the dialog and resets the
    /// style flag.
    /// </summary>
    private void ShowError(int windowID)
    {
        _bShowServerCommunication = false;

        // Affichage de la fenêtre
        GUI.DrawTexture(_rHelper01, m_2txtOccluder, ScaleMode.ScaleAndCrop);
        GUI.DrawTexture(_rHelper42, m_2txtErrorWindow, ScaleMode.StretchToFill);

        // Mise en place des composants GUI spécifiques à cette fenêtre
        GUI.BeginGroup(_rHelper42);

        // Style follows _bIsError: "dialog_error" when true, "dialog_normal" otherwise.
        GUI.Label(_rHelper43, _strErrorMessage, _bIsError ? "dialog_error" : "dialog_normal");
        if (GUI.Button(_rHelper44, _languageManager.GetWording("interface_ok"), "button_green"))
        {
            _bShowError = false;
            _bIsError = true;
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Fonction vérifiant les identifiants à l'aide du serveur
    /// </summary>
    private void ValidateLogin()
    {
        // Checks run in order (empty email, malformed email, empty password) and only the first
        // failure is reported; when all pass, the loading overlay is raised and the answer arrives
        // in OnLogin.
        if (_strLogin == string.Empty)
        {
            _strErrorMessage = _languageManager.GetWording("login_message_erreur_email_absent") + "\n";
            _bShowError = true;
        }
        else if (!IsValidEmail(_strLogin))
        {
            _strErrorMessage = _languageManager.GetWording("login_message_erreur_email_invalide") + "\n";
            _bShowError = true;
        }
        else if (_strPassword == string.Empty)
        {
            _strErrorMessage = _languageManager.GetWording("login_message_erreur_motDePasse_absent") + "\n";
            _bShowError = true;
        }
        else
        {
            _bShowServerCommunication = true;
            StartCoroutine(_serverListenerManager.OnTryLogin(_strLogin, _strPassword));
        }
    }

    /// <summary>
    /// Validates the account form's email into _strErrorMessage1 and returns whether it passed; the
    /// caller raises the error window on any false result.
    /// </summary>
    private bool ValidateNewLogin(string login)
    {
        if (string.IsNullOrEmpty(login))
        {
            _strErrorMessage1 = _languageManager.GetWording("login_message_erreur_email_absent") + "\n";
            return false;
        }
        if (!IsValidEmail(login))
        {
            _strErrorMessage1 = _languageManager.GetWording("login_message_erreur_email_invalide") + "\n";
            _bShowError = true;
            return false;
        }
        _strErrorMessage1 = string.Empty;
        return true;
    }

    private bool IsValidEmail(string mail)
    {
        // Matches the whole string: a local part of word characters, hyphens and dots, an @, then
        // either a bracketed three-number dotted prefix or one or more dot-ended labels, and a
        // last part of 2 to 4 letters or 1 to 3 digits, with an optional closing bracket.
        return Regex.IsMatch(mail, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
    }

    /// <summary>
    /// Fills _strErrorMessage2 (password) and _strErrorMessage3 (confirmation) and returns true
    /// only when both are at least 6 characters long and equal.
    /// </summary>
    private bool ValidateNewPassword(string password1, string password2)
    {
        // When either is shorter than 6, each field gets its own message. For example, abc entered
        // twice gives too-short for both; abc against abcd gives a mismatch for the password; an
        // empty password with a 7-character confirmation gives password-missing and clears the
        // confirmation message.
        if (password1.Length < 6 || password2.Length < 6)
        {
            if (password1 == string.Empty)
            {
                _strErrorMessage2 = _languageManager.GetWording("login_message_erreur_motDePasse_absent") + "\n";
            }
            else if (password1 != password2)
            {
                _strErrorMessage2 = _languageManager.GetWording("login_message_erreur_motDePasse_different") + "\n";
            }
            else if (password1.Length < 6)
            {
                _strErrorMessage2 = _languageManager.GetWording("login_message_erreur_motDePasse_tropCourt") + "\n";
            }
            else
            {
                _strErrorMessage2 = string.Empty;
            }

            if (password2 == string.Empty)
            {
                _strErrorMessage3 = _languageManager.GetWording("login_message_erreur_motDePasse_confirmation_absent") + "\n";
            }
            else if (password2.Length < 6)
            {
                _strErrorMessage3 = _languageManager.GetWording("login_message_erreur_motDePasse_confirmation_tropCourt") + "\n";
            }
            else
            {
                _strErrorMessage3 = string.Empty;
            }
            return false;
        }

        // Both are long enough, so only equality is left; for example, six-character entries
        // differing in one letter give the mismatch message.
        if (password1 != password2)
        {
            _strErrorMessage2 = _languageManager.GetWording("login_message_erreur_motDePasse_different") + "\n";
            _strErrorMessage3 = string.Empty;
            return false;
        }

        _strErrorMessage2 = string.Empty;
        _strErrorMessage3 = string.Empty;
        return true;
    }

    /// <summary>
    /// Same checks as ValidateNewLogin, but written straight to _strErrorMessage because the
    /// recovery panel shows a single message.
    /// </summary>
    private bool ValidateRecoverEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            _strErrorMessage = _languageManager.GetWording("login_message_erreur_email_absent") + "\n";
            return false;
        }
        if (!IsValidEmail(email))
        {
            _strErrorMessage = _languageManager.GetWording("login_message_erreur_email_invalide") + "\n";
            _bShowError = true;
            return false;
        }
        _strErrorMessage = string.Empty;
        return true;
    }

    public void SaveLogin()
    {
        // Stores the login panel's current credentials; Start reads them back through
        // RecoverSavedLogin on the next launch.
        PlayerPrefs.SetString("saved_login", _strLogin);
        PlayerPrefs.SetString("saved_password", _strPassword);
    }
    public void RecoverSavedLogin()
    {
        // GetString returns an empty string for a missing key, so when only one of the two keys
        // exists the other field comes back empty.
        _strLogin = PlayerPrefs.GetString("saved_login");
        _strPassword = PlayerPrefs.GetString("saved_password");
    }
    public void DeleteSavedLogin()
    {
        // Removes both keys, so Start leaves the remember toggle off on the next launch.
        PlayerPrefs.DeleteKey("saved_login");
        PlayerPrefs.DeleteKey("saved_password");
    }

    #region Server functions
    /// <summary>
    /// Getter pour récupérer les emblèmes et les pseudos
    /// </summary>
    private void OnGetRegisterData(ref JSONInStream serverJsonMsg)
    {
        // Récupération des emblèmes
        serverJsonMsg.Start("result");
        // Start("result") enters the result node; emblems and then names are read inside it, and
        // the final End leaves it.
        OnGetBlasons(ref serverJsonMsg);

        // Récupération des pseudos
        if (serverJsonMsg.IsValidList("pseudos"))
        {
            // Each pseudo is copied and passed through FixCharacters; the new array replaces any
            // earlier list of names.
            JSONListFieldValue lfvPseudos = (JSONListFieldValue)serverJsonMsg.node.GetField("pseudos"); ;
            numberOfNames = lfvPseudos.value.Count;
            _rgstrNames = new string[numberOfNames];
            for (int i = 0; i < numberOfNames; i++)
            {
                JSONStringFieldValue sfvPseudo;
                sfvPseudo = (JSONStringFieldValue)lfvPseudos.value[i];
                _rgstrNames[i] = sfvPseudo.value;
                GlobalMethods.FixCharacters(ref _rgstrNames[i], false);
            }
            // Reached only when the pseudos list is valid; the End after the block always closes
            // the result node entered above.
            serverJsonMsg.End();
        }

        serverJsonMsg.End();
    }
    /// <summary>
    /// Getter pour récupérer les emblèmes
    /// </summary>
    private void OnGetBlasons(ref JSONInStream serverJsonMsg)
    {
        JSONObjectFieldValue ofvBlasons;
        // A missing blason field leaves the emblems unloaded and the guest button disabled.
        ofvBlasons = (JSONObjectFieldValue)serverJsonMsg.node.GetField("blason");
        if (ofvBlasons == null)
        {
            return;
        }

        serverJsonMsg.Start("blason");
        // The count comes from the field's object value while the names are read from the current
        // node after Start("blason"); both describe the object entered here.
        blasonsCount = ofvBlasons.value.fields_.Count;
        for (int i = 0; i < blasonsCount; i++)
        {
            // Each child field is named by its emblem key; entering it gives access to bls_id,
            // bls_name, bls_image and bls_available.
            String strBlasonID = serverJsonMsg.node.fields_[i].name;
            serverJsonMsg.Start(strBlasonID);

            CBlason cBlason = new CBlason(ref _serverListenerManager);
            string value;
            serverJsonMsg.Content("bls_id", out value);
            cBlason.SetId(ref value);
            serverJsonMsg.Content("bls_name", out value);
            cBlason.SetName(ref value);
            serverJsonMsg.Content("bls_image", out value);
            cBlason.SetImage(ref value);
            serverJsonMsg.Content("bls_available", out value);
            cBlason.SetAvailable(ref value);
            if (cBlason.IsAvailable()) {_iAvailableEmblemes++;}

            // Keyed by the parsed id; Dictionary.Add throws if an id repeats.
            blasons.Add(cBlason.GetId(), cBlason);

            serverJsonMsg.End();
        }

        serverJsonMsg.End();

        // Enables the guest button; the names are read just after this in the same
        // OnGetRegisterData call.
        _bBlasonsEnabled = true;
    }

    /// <summary>
    /// Handles both email and Facebook sign-in answers. Outside guest mode a login-mail message
    /// wins over a general error, and either is shown in the error window; with no error the stored
    /// guest keys are dropped and the loading chain starts. In guest mode any error leads to a new
    /// guest account instead.
    /// </summary>
    private void OnLogin(ref JSONInStream serverJsonMsg)
    {
        string emailError = string.Empty;
        string errorMessage = string.Empty;
        serverJsonMsg.ContentOptional("login-mail", ref emailError);
        serverJsonMsg.ContentOptional("error", ref errorMessage);
        if (!_bGuestAccountLogin)
        {
            if (emailError != string.Empty)
            {
                _strErrorMessage = emailError;
                _bShowError = true;
            }
            else if (errorMessage != string.Empty)
            {
                GlobalMethods.FixCharacters(ref errorMessage, false);
                _strErrorMessage = errorMessage;
                _bShowError = true;
            }
            else
            {
                // Keeps the overlay up for the whole loading chain.
                _bShowServerCommunication = true;
                
                bool hasFacebookRegisterKey = false;
                // facebook-register marks a sign-in that created the account, which is logged as
                // an account creation event.
                serverJsonMsg.ContentOptional("facebook-register", ref hasFacebookRegisterKey);
                if (hasFacebookRegisterKey) {FlurryAndroid.logEvent("ACCOUNT_CREATION");}
                
                // A signed-in account replaces any guest one on this device, so the stored guest
                // credentials are removed.
                PlayerPrefs.DeleteKey("guestLogin");
                PlayerPrefs.DeleteKey("guestPassword");
                StartCoroutine(_serverListenerManager.OnTryInitialization());
                _strServerCommunication = _languageManager.GetWording("login_message_chargement_profile");
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(emailError) || !string.IsNullOrEmpty(errorMessage))
            {
                // A rejected guest login falls back to creating a guest account again from the
                // same device-based credentials.
                CreateGuestAccount();
            }
            else
            {
                StartCoroutine(_serverListenerManager.OnTryInitialization());
                _strServerCommunication = _languageManager.GetWording("login_message_chargement_profile");
            }
        }
    }

    /// <summary>
    /// Builds guest credentials from SystemInfo.deviceUniqueIdentifier, stores them in PlayerPrefs
    /// and sends a ranch creation with today's date as birth date, a random name, a random
    /// available emblem, both newsletters off and terms accepted.
    /// </summary>
    private void CreateGuestAccount()
    {
        PlayerPrefs.SetString("guestLogin", SystemInfo.deviceUniqueIdentifier + "@guest.lr");
        PlayerPrefs.SetString("guestPassword", "Password-" + SystemInfo.deviceUniqueIdentifier + "17");
        // Random.Range with ints excludes its upper bound, so indices run from 0 to length - 1;
        // the date uses yyyy-M-d, so single-digit months and days have no leading zero.
        StartCoroutine(_serverListenerManager.OnTryCreateRanch(
            PlayerPrefs.GetString("guestLogin"), PlayerPrefs.GetString("guestPassword"), PlayerPrefs.GetString("guestPassword"),
            DateTime.Now.ToString("yyyy-M-d"), _rgstrNames[UnityEngine.Random.Range(0, _rgstrNames.Length)], blasons.Values.Cast<CBlason>().Where(b => b.IsAvailable()).ElementAt(UnityEngine.Random.Range(0, _iAvailableEmblemes)).GetId(), false, false, true
        ));
    }

    /// <summary>
    /// Logs in with the stored guest keys; the answer goes through OnLogin's guest branch.
    /// </summary>
    private void AuthenticateGuestAccount() {
        StartCoroutine(_serverListenerManager.OnTryLogin(PlayerPrefs.GetString("guestLogin"), PlayerPrefs.GetString("guestPassword")));
    }

    private void OnInitialization(ref JSONInStream jsonServerMsg)
    {
        // First link of the loading chain: the user account is created, then reads each section of
        // the initialization answer in turn.
        _gameManager.InitializeUserAccount(_serverListenerManager);

        _gameManager.UserAccount.RecoverVars(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverNews(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverUnlockHorses(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverFriends(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverJackpot(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverCereals(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverBuildings(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverUser(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverCellpasses(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverHorses(ref jsonServerMsg, HorseRecoveringSource.FromStable, -1);
        _gameManager.UserAccount.RecoverGifts(ref jsonServerMsg);
        // Guest sign-ins mark the account as a guest before play starts.
        if (_bGuestAccountLogin) {_gameManager.UserAccount.SetAsGuest();}

        // Requests the stable, continued in OnGetStable, and shows its loading text.
        StartCoroutine(_serverListenerManager.OnTryGetStable());
        _strServerCommunication = _languageManager.GetWording("login_message_chargement_ecurie");

        Dictionary<string, string> dParams = new Dictionary<string, string>();
        dParams.Add(
            "Date of first app launch",
            _gameManager.UserAccount.GetReformatedSuscribeDate()
        );
        // Logs an app launch event carrying the account's reformatted subscription date.
        FlurryAndroid.logEvent("APP_LAUNCH", dParams);
    }

    private void OnGetStable(ref JSONInStream jsonServerMsg)
    {
        // Reads equipment and activities from the stable answer, then requests the inventory.
        _gameManager.UserAccount.RecoverInventoryEquipment(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverActivities(ref jsonServerMsg);

        StartCoroutine(_serverListenerManager.OnTryGetInventory());
        _strServerCommunication = _languageManager.GetWording("login_message_chargement_inventaire");
    }

    private void OnGetInventory(ref JSONInStream jsonServerMsg)
    {
        // Reads trophies, food and collections, then requests the shop, the last step of the
        // chain.
        _gameManager.UserAccount.RecoverInventoryTrophies(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverInventoryFood(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverInventoryCollections(ref jsonServerMsg);

        StartCoroutine(_serverListenerManager.OnTryGetShop());
        _strServerCommunication = _languageManager.GetWording("login_message_chargement_boutique");
    }

    private void OnGetShop(ref JSONInStream jsonServerMsg)
    {
        // Last step: reads the shop's horses and items, then tells the game manager whether there
        // are news to show and loads the MainMenu scene.
        _gameManager.UserAccount.RecoverHorses(ref jsonServerMsg, HorseRecoveringSource.FromShop, -1);
        _gameManager.UserAccount.RecoverShopEquipment(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverShopFood(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverShopBuildings(ref jsonServerMsg);
        _gameManager.UserAccount.RecoverShopDecorations(ref jsonServerMsg);

        // On charge la scène de jeu, avec les news s'il y en a
        _gameManager.ShowNews(_gameManager.UserAccount.GetNumberOfNews() > 0);
        _gameManager.LoadLevel("MainMenu");
    }

    /// <summary>
    /// Handles ranch creation answers for both the form and the guest path; in every case the form
    /// is reset at the end and the login panel receives the new credentials.
    /// </summary>
    private void OnCreateRanch(ref JSONInStream jsonServerMsg)
    {
        if (!_bGuestAccountLogin)
        {
            if (jsonServerMsg.node.GetField("errors") != null)
            {
                jsonServerMsg.Start("errors");
                string value = string.Empty;
                jsonServerMsg.ContentOptional("usr_cgu", ref value);
                // usr_cgu, usr_mail and usr_birth are read in turn, and each one present
                // overwrites the message, so usr_birth wins when several are set.
                if (value != string.Empty)
                {
                    _strErrorMessage = value;
                }
                value = string.Empty;
                jsonServerMsg.ContentOptional("usr_mail", ref value);
                if (value != string.Empty)
                {
                    GlobalMethods.FixCharacters(ref value, false);
                    _strErrorMessage = value;
                }
                value = string.Empty;
                jsonServerMsg.ContentOptional("usr_birth", ref value);
                if (value != string.Empty)
                {
                    GlobalMethods.FixCharacters(ref value, false);
                    _strErrorMessage = value;
                }
                _bShowError = true;
                jsonServerMsg.End();
            }
            else if (jsonServerMsg.node.GetField("result") != null)
            {
                string errorMessage;
                // The server's creation message is displayed through the same modal window used
                // for errors, and logged as an account creation event.
                jsonServerMsg.Content("result", out errorMessage);
                GlobalMethods.FixCharacters(ref errorMessage, false);
                _strErrorMessage = errorMessage;
                _bShowError = true;
                
                FlurryAndroid.logEvent("ACCOUNT_CREATION");
            }
        }
        else
        {
            // An answer without errors counts as an account creation; the guest login is attempted
            // whatever the answer.
            if (jsonServerMsg.node.GetField("errors") == null) {FlurryAndroid.logEvent("ACCOUNT_CREATION");}
            _bRememberToggle = true;
            // Remember is turned on and SaveLogin stores the current _strLogin and _strPassword
            // under the saved keys.
            SaveLogin();
            AuthenticateGuestAccount();
        }

        // Copies the form credentials into the login fields before clearing them, so after a form
        // creation the login panel is already filled; layer 0 is shown again and the ranch choices
        // reset, with both newsletter toggles back to true.
        _strLogin = _strNewLogin;
        _strPassword = _strNewPassword;
        _bAcceptTerms = false;
        _strNewLogin = string.Empty;
        _strNewPassword = string.Empty;
        _strNewPasswordConfirmation = string.Empty;
        _bRanchNewsletterToggle = true;
        _bPartnerNewsletterToggle = true;
        _iSelectedEmbleme = -1;
        _iSelectedName = -1;
        _iStage = 0;
        _iScreenLayer = 0;
    }

    private void OnRecoverPassword(ref JSONInStream serverJsonMsg)
    {
        // Only logs; the panel already shows its feedback once the email passed validation.
        Debug.Log("Msg after email sent with psw");
    }
    #endregion
}
