// The main menu, the top bar, the tutorial, the missions and the game manager's dialogs.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test builds its own CGameRun and disposes it. Changes made through run.Server.State between
/// two Play calls are seen by the next call, so the server state outlives a single play.
/// </summary>
public class CMainMenuTests
{
	/// <summary>
	/// Credentials of the demo account, which the assertions read back as
	/// run.Server.State.Accounts[1].
	/// </summary>
	private const string Demo = "demo@ranch.test", Pass = "demo123";

	private static string Last(string a_strOutput)
	{
		// The assertions expect the returned text to begin with a scene header such as scene
		// "MainMenu", so it holds one whole dumped screen.
		return CGameRun.LastScreen(a_strOutput);
	}

	// A new guest, with what follows
	private static string PlayGuest(CGameRun a_run, params string[] a_rgCommands)
	{
		// The guest commands go first and the caller's commands are appended after them, so every
		// caller's script begins on a fresh guest session.
		return a_run.Play(new[] { "wait 5", "press Jouer en invité", "wait 25" }.Concat(a_rgCommands).ToArray());
	}

	[Fact]
	public void MenuCardsTurnSelectAndOpenTheirScene()
	{
		using (CGameRun run = new CGameRun())
		{
			// A 400-pixel drag to the left turns the carousel, and the tap at the centre, 480,320,
			// opens whichever card then sits there; here that is Boutique.
			Assert.StartsWith("scene \"Boutique\"", Last(run.PlayLoggedIn(Demo, Pass, "drag 700 320 300 320 0.5", "wait 2", "tap 480 320", "wait 5", "screen")));
			// A single tap on the right-hand card at 630,320 brings it to the centre, so the
			// following centre tap opens Competition.
			Assert.StartsWith("scene \"Competition\"", Last(run.PlayLoggedIn(Demo, Pass, "tap 630 320", "wait 1", "tap 480 320", "wait 5", "screen")));
			// A 40-pixel drag to the right still leaves ClubHouse in the centre, which the next
			// assertion names as the first card.
			Assert.StartsWith("scene \"ClubHouse\"", Last(run.PlayLoggedIn(Demo, Pass, "drag 480 320 520 320 1", "wait 2", "tap 480 320", "wait 5", "screen")));
			// Past the last card and back: the cards follow the finger back to the first
			Assert.StartsWith("scene \"ClubHouse\"", Last(run.PlayLoggedIn(Demo, Pass, "drag 900 320 100 320 900 320 6", "wait 2", "tap 480 320", "wait 5", "screen")));
		}
	}

	[Fact]
	public void NewMissionsButtonOpensTheClubHouseMissions()
	{
		using (CGameRun run = new CGameRun())
		{
			string strScreen = Last(run.PlayLoggedIn(Demo, Pass, "press m_2txtNewMissionButton_0", "wait 4", "screen"));
			Assert.StartsWith("scene \"ClubHouse\"", strScreen);
			// The button opens the ClubHouse with its Missions grid cell already selected, not
			// just the scene.
			Assert.Contains("grid cell selected \"Missions\"", strScreen);
			Assert.Contains("label \"Premiers pas\"", strScreen);
			// With the account's missions emptied, a new login shows no NewMissionButton, so the
			// button depends on the account having missions.
			run.Server.State.Accounts[1].Missions.Clear();
			Assert.DoesNotContain("NewMissionButton", Last(run.PlayLoggedIn(Demo, Pass, "screen")));
		}
	}

	[Fact]
	public void MissionWindowShowsTheMissionAndOkPaysItsCredits()
	{
		using (CGameRun run = new CGameRun())
		{
			// Mission 3 is the only one the account holds, so the window that opens can only show
			// that mission.
			run.Server.State.Accounts[1].Missions = new Dictionary<int, int> { { 3, 0 } };
			string strOutput = run.PlayLoggedIn(Demo, Pass, "tap 630 320", "wait 1", "tap 480 320", "wait 5", "tap 895 295", "wait 2", "press Participer", "wait 4",
				"screen", "tap 669 552", "wait 5", "screen");
			// Splitting on the scene header and taking [^2] keeps the screen dumped before the
			// final OK tap, which is the one still showing the mission window.
			string strWindow = strOutput.Split("scene \"")[^2];
			Assert.Contains("label \"Premier concours\"", strWindow);
			Assert.Contains("label \"Participez à une compétition.\"", strWindow);
			Assert.Contains("label \"Choisissez l'épreuve qui convient le mieux à votre cheval.\"", strWindow);
			Assert.Contains("label \"Textures/GUI/Icons/icon_credits\"", strWindow);
			Assert.DoesNotContain("Premier concours", Last(strOutput));
			// The demo account starts with 50 credits, so OK paying 5 brings both the top bar
			// label and the server's Credits to 55.
			Assert.Contains("label \"55\"", Last(strOutput));
			Assert.Equal(55, run.Server.State.Accounts[1].Credits);
			Assert.DoesNotContain("[error]", strOutput);
		}
	}

	[Fact]
	public void GenericDialogClosesLogsOutOrLoadsItsScene()
	{
		using (CGameRun run = new CGameRun())
		{
			// The OK over the 3D menu's centre card closes the dialog and opens no card
			string strOutput = run.PlayLoggedIn(Demo, Pass, "press m_2txtHorseSlotExtra", "wait 1", "press 5 amis", "wait 3", "screen", "press OK", "wait 3", "screen");
			Assert.Contains("label \"Il vous faut 5 amis pour débloquer cet emplacement.\"", strOutput);
			Assert.StartsWith("scene \"MainMenu\"", Last(strOutput));
			Assert.DoesNotContain("Il vous faut", Last(strOutput));
			// A password change logs out
			strOutput = run.PlayLoggedIn(Demo, Pass, "press Ranch des Pins", "wait 1", "press Changer de mot de passe", "wait 1", "type 26 demo123", "type 28 secret9",
				"type 30 secret9", "press Valider", "wait 3", "press OK", "wait 3", "screen");
			Assert.StartsWith("scene \"Login\"", Last(strOutput));
			Assert.Equal("secret9", run.Server.State.Accounts[1].Password);
		}
	}

	[Fact]
	public void TopBarShowsTheRanchOpensHorsesAndUnlocksSlots()
	{
		using (CGameRun run = new CGameRun())
		{
			CAccount demo = run.Server.State.Accounts[1];
			// The second horse gets the first known activity, ending 3600 clock units from now, so
			// it is still busy when the top bar is drawn.
			demo.Horses[1].Activity = run.Server.State.Activities.Keys.First();
			demo.Horses[1].ActivityEnd = run.Server.Clock.Now + 3600;
			string strOutput = run.PlayLoggedIn(Demo, Pass, "screen", "press m_2txtHorseSlotExtra", "wait 1", "press 20 crédits", "wait 3", "screen", "press 9", "wait 4", "screen");
			// Element 0 holds whatever was printed before the first scene header, so the three
			// screens are indices 1 to 3.
			string[] rgstrScreens = strOutput.Split("scene \"");
			// 8000 at 40,10 and 50 at 40,56 are the demo's ranch money and credits as shown in the
			// top bar.
			Assert.Contains("label \"8000\" 40,10", rgstrScreens[1]);
			Assert.Contains("label \"50\" 40,56", rgstrScreens[1]);
			Assert.Contains("button \"Ranch des Pins\"", rgstrScreens[1]);
			Assert.Contains("label \"m_2txtIconLock\" 242,20", rgstrScreens[1]);
			Assert.Equal(2, Regex.Matches(rgstrScreens[1], "HorseSlotExtra").Count);
			Assert.Single(Regex.Matches(rgstrScreens[2], "HorseSlotExtra"));
			// Unlocking the extra slot for 20 credits takes the account from 50 to 30 credits and
			// sets Extrahorse to 1; the slot markers drop from two to one.
			Assert.Equal((1, 30), (demo.Extrahorse, demo.Credits));
			// Pressing 9 leaves the menu for the Ecurie scene; it is the third screen.
			Assert.StartsWith("Ecurie", rgstrScreens[3]);
			Assert.Contains("texture \"m_2txtArrow\" 180,82", rgstrScreens[3]);
		}
	}

	[Fact]
	public void CreditsWindowListsThePacksAndTheStoreRefusesToSell()
	{
		using (CGameRun run = new CGameRun())
		{
			// The tap at 80,40 opens the money window on its first tab. Credits switches tabs, and
			// Acheter makes a purchase that the store refuses.
			string strOutput = run.PlayLoggedIn(Demo, Pass, "tap 80 40", "wait 1", "screen", "press Credits", "wait 1", "screen", "press Acheter", "wait 2", "screen");
			string[] rgstrScreens = strOutput.Split("scene \"");
			// The first tab lists the ranch-money packs, +2000 up to +12000; the Credits tab lists
			// +120 and marks a best offer.
			Assert.Contains("label \"+ 2000\"", rgstrScreens[1]);
			Assert.Contains("label \"+ 12000\"", rgstrScreens[1]);
			Assert.Contains("label \"+ 120\"", rgstrScreens[2]);
			Assert.Contains("texture \"m_2txtBestOffer_0\"", rgstrScreens[2]);
			Assert.Contains("label \"L'achat a échoué.\"", rgstrScreens[3]);
			// After the refused purchase the top bar and the server both still show 50 credits.
			Assert.Contains("label \"50\" 40,56", rgstrScreens[3]);
			Assert.Equal(50, run.Server.State.Accounts[1].Credits);
		}
	}

	[Fact]
	public void ProfileSavesBirthNewslettersAndMailShowsAboutAndHelpAndLogsOut()
	{
		using (CGameRun run = new CGameRun())
		{
			CAccount demo = run.Server.State.Accounts[1];
			// The date picker keeps the day of 1995-06-15 and takes the chosen year and month,
			// giving 1994-05-15. The first mail change asks for an address already in use and is
			// refused; the second goes through.
			string strOutput = run.PlayLoggedIn(Demo, Pass, "press Ranch des Pins", "wait 1", "press 1995-06-15", "wait 1", "press 1994", "press Mai", "press OK", "wait 3",
				"press Recevoir les offres", "press Enregistrer", "wait 3", "press Changer d'e-mail", "wait 1", "type 26 saules@ranch.test", "type 28 demo123", "press Valider",
				"wait 3", "screen", "press OK", "press Changer d'e-mail", "wait 1", "type 26 pins@ranch.test", "type 28 demo123", "press Valider", "wait 3", "screen",
				"press OK", "press À propos", "wait 1", "press Mentions légales", "wait 1", "screen", "press 27", "press Aide", "wait 1", "press >", "wait 1", "screen");
			string[] rgstrScreens = strOutput.Split("scene \"");
			// All four profile values are read from the server, so they check what was saved, not
			// only what the screen showed.
			Assert.Equal(("1994-05-15", true, true, "pins@ranch.test"), (demo.Birth, demo.Pub1, demo.Pub2, demo.Mail));
			Assert.Contains("label \"Cette adresse e-mail est déjà utilisée.\"", rgstrScreens[1]);
			Assert.Contains("label \"Votre adresse e-mail est maintenant pins@ranch.test.\"", rgstrScreens[2]);
			Assert.Contains("label \"Legal notices\"", rgstrScreens[3]);
			Assert.Contains("texture \"_rgtxtHelpTextures_1\"", rgstrScreens[4]);
			// The second login has to use the new address, because the mail change has already
			// been saved.
			Assert.StartsWith("scene \"Login\"", Last(run.PlayLoggedIn("pins@ranch.test", Pass, "press Ranch des Pins", "wait 1", "press Se déconnecter", "wait 3", "screen")));
			// Sessions maps to account ids; after logging out, no session may still point at
			// account 1.
			Assert.DoesNotContain(1, run.Server.State.Sessions.Values);
		}
	}

	[Fact]
	public void GuestConvertsHisAccountThenPlaysWithIt()
	{
		using (CGameRun run = new CGameRun())
		{
			// After the refusal only the mail field, 24, is retyped; the two password fields keep
			// secret1 for the second Valider.
			string strOutput = PlayGuest(run, "press Passer le tutoriel", "wait 3", "tap 80 40", "wait 1", "press Créer mon compte", "wait 1", "type 24 saules@ranch.test",
				"type 26 secret1", "type 28 secret1", "press Valider", "wait 3", "screen", "press OK", "wait 1", "type 24 new@ranch.test", "press Valider", "wait 3", "screen",
				"press OK", "wait 25", "screen");
			Assert.Contains("label \"Cette adresse e-mail est déjà utilisée.\"", strOutput.Split("scene \"")[1]);
			Assert.Contains("label \"Votre compte est enregistré. Connectez-vous avec l'adresse new@ranch.test.\"", strOutput);
			CAccount account = run.Server.State.FindMail("new@ranch.test");
			// The converted account keeps the password typed during conversion, is no longer a
			// guest, and has TutoMobile at -1, the value the skipped tutorial leaves.
			Assert.Equal(("secret1", false, -1), (account.Password, account.Guest, account.TutoMobile));
			Assert.StartsWith("scene \"MainMenu\"", Last(strOutput));
			// After the final wait the game is logged in again on MainMenu, and the top bar's
			// profile button carries the account's pseudo rather than the guest label.
			Assert.Contains("button \"" + account.Pseudo + "\"", Last(strOutput));
			Assert.DoesNotContain("Compte invité", Last(strOutput));
		}
	}

	// The 20 steps, by the targets the tutorial shows (a tap on each, or its button); the shop's
	// "Retour", outside the tutorial's modal window, takes no tap
	[Fact]
	public void TutorialWalksItsTwentyStepsOnceForANewPlayer()
	{
		using (CGameRun run = new CGameRun())
		{
			// The array holds 21 commands, the 20 steps plus the shop's Retour. The tutorial's
			// checks depend on their order, so they have to be replayed in sequence.
			string[] rgstrSteps = { "press Suivant", "tap 540 370", "tap 895 515", "press Suivant", "tap 895 400", "tap 420 327", "press Suivant", "tap 540 370", "press Retour", "tap 447 410",
				"tap 901 581", "tap 540 370", "tap 895 175", "tap 185 345", "press Suivant", "tap 901 581", "tap 540 370", "tap 895 295", "tap 645 532", "press Suivant", "press Terminer" };
			// Each step is followed by a four-unit wait. One screen is dumped before the first
			// step and one after the last; the intro box is matched in the first.
			string strOutput = PlayGuest(run, new[] { "screen" }.Concat(rgstrSteps.SelectMany(s => new[] { s, "wait 4" })).Append("screen").ToArray());
			Assert.Contains("box \"Bienvenue au ranch", strOutput);
			CAccount guest = run.Server.State.Accounts.Values.Single(a => a.Guest);
			// Finishing the tutorial also sets TutoMobile to -1. The first horse's activity, the
			// second horse's saddle 116 and its competition all come from steps taken during the
			// walk.
			Assert.Equal(-1, guest.TutoMobile);
			Assert.True(guest.Horses[0].ActivityEnd > run.Server.Clock.Now);
			Assert.Equal(116, guest.Horses[1].Accessories["selle"]);
			Assert.True(guest.Horses[1].CompetitionEnd > run.Server.Clock.Now);
			Assert.DoesNotContain("Passer le tutoriel", Last(strOutput));
			// A later guest play on the same run must still show no skip button; this is the
			// "once" of the test's name.
			Assert.DoesNotContain("Passer le tutoriel", Last(PlayGuest(run, "screen")));
		}
	}

	[Fact]
	public void SoundToggleAndNetworkCheckDialog()
	{
		using (CGameRun run = new CGameRun())
		{
			string strOutput = run.PlayLoggedIn(Demo, Pass, "press _txt2SoundOn", "wait 1", "screen", "press Ranch des Pins", "wait 1", "screen");
			// The toggle replaces SoundOn with SoundOff in place at 20,556, and the profile window
			// shows the same state at 106,502.
			Assert.Contains("button \"_txt2SoundOff\" 20,556", strOutput.Split("scene \"")[1]);
			Assert.Contains("button \"_txt2SoundOff\" 106,502", Last(strOutput));
			// With RANCH_NETWORK set to none, the next play starts without logging in and waits 35
			// units for the network check dialog to appear.
			run.Settings["RANCH_NETWORK"] = "none";
			strOutput = run.Play("wait 35", "screen", "press OK", "wait 1", "screen");
			Assert.Contains("label \"Aucune connexion Internet. Vérifie ta connexion.\"", Last(strOutput));
			Assert.Single(Regex.Matches(strOutput, "scene \""));
		}
	}

	// Every top bar so far answers the store: a purchase failure must be handled once, by the top bar shown
	[Fact]
	public void StoreAnswersReachOnlyTheTopBarShown()
	{
		using (CGameRun run = new CGameRun())
		{
			// Opening the centre card and coming back with Retour shows a second top bar before
			// the money window is opened and Acheter is pressed.
			string strOutput = run.PlayLoggedIn(Demo, Pass, "tap 480 320", "wait 4", "press Retour", "wait 4", "tap 80 40", "wait 1", "press Acheter", "wait 2");
			// PURCHASE FAILED must be printed exactly once, although more than one top bar has
			// been built during the run.
			Assert.Single(Regex.Matches(strOutput, "PURCHASE FAILED"));
		}
	}

	[Fact]
	public void PasswordChangeIsCheckedLocallyThenByTheServer()
	{
		using (CGameRun run = new CGameRun())
		{
			// The first Valider offers "abc" and the second two new passwords that differ; both
			// are turned down without a server dialog. The third sends the wrong old password
			// demo12 with matching new ones, which the server refuses.
			string strOutput = run.PlayLoggedIn(Demo, Pass, "press Ranch des Pins", "wait 1", "press Changer de mot de passe", "wait 1", "type 26 demo123", "type 28 abc",
				"type 30 abc", "press Valider", "wait 3", "type 28 secret9", "type 30 secret8", "press Valider", "wait 3", "screen", "type 26 demo12", "type 30 secret9",
				"press Valider", "wait 3", "screen");
			// The screen after the first two attempts has no OK button, so neither attempt reached
			// a server reply dialog.
			Assert.DoesNotContain("button \"OK\"", strOutput.Split("scene \"")[1]);
			Assert.Contains("label \"Ton mot de passe n'a pas pu être changé.\"", Last(strOutput));
			Assert.Equal(Pass, run.Server.State.Accounts[1].Password);
		}
	}
}
