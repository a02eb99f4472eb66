// The ranch map: buildings, info mode (go, upgrade, skip), fields, edit mode, the shop, friends and
// the visit from a ranking; the money checks and the placement and collision rules they rest on.
// After the info or edit toggle the map is at zoom 0.8; s_info and s_edit then pan the demo ranch into view.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Every test works on the demo account, Accounts[1], and reads the screens that Play returns,
/// newest last, through [^1], [^2] and so on.
/// </summary>
public class CMonRanchTests
{
	// MainMenu's third card to the right is MonRanch
	private static readonly string[] s_go = { "tap 600 320", "wait 2", "tap 600 320", "wait 2", "tap 600 320", "wait 3", "tap 480 320", "wait 5" };
	/// <summary>
	/// After info mode is switched on, a 200-pixel drag downward pans the map so that the building
	/// taps below land on the demo's buildings.
	/// </summary>
	private static readonly string[] s_info = { "press m_2txtInformationOff", "wait 3", "drag 480 300 480 500 1", "wait 1" };
	private static readonly string[] s_edit = { "press m_2txtEditionOff", "wait 3", "drag 480 300 480 500 1", "wait 1" };
	/// <summary>
	/// Leaving edit mode and going back with Retour is what sends the map changes to the server.
	/// </summary>
	private static readonly string[] s_leave = { "press m_2txtEditionOn", "wait 1", "press Retour", "wait 4" };
	// Buttons of the demo's buildings once panned: Etable, Mangeoire, Centre, ripe field, empty field
	private const string Etable = "tap 680 300", Mangeoire = "tap 300 310", Centre = "tap 480 380", RipeField = "tap 480 200", EmptyField = "tap 600 140";

	private static string[] Screens(string a_strOutput)
	{
		// Skip(1) drops what was printed before the first header. Each element keeps the scene
		// name without its "scene \"" prefix, so tests use StartsWith("MonRanch").
		return a_strOutput.Split("scene \"").Skip(1).ToArray();
	}

	private static string[] Play(CGameRun a_run, params string[] a_rgCommands)
	{
		// Every Play logs in again as the demo account and opens MonRanch through s_go before
		// running the caller's commands.
		return Screens(a_run.PlayLoggedIn("demo@ranch.test", "demo123", s_go.Concat(a_rgCommands).ToArray()));
	}

	private static string[] Cmds(params object[] a_parts)
	{
		// Flattens string arrays and single strings into one command list; an argument of any
		// other type fails the cast and throws.
		return a_parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
	}

	private static (int, int) MapAt(string a_strScreen)
	{
		// Reads the signed x,y of the first m_2txtMap entry; if the screen has none, int.Parse
		// receives an empty group and throws.
		Match m = Regex.Match(a_strScreen, "\"m_2txtMap\" (-?[0-9]+),(-?[0-9]+)");
		return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
	}

	private static CAccount Demo(CGameRun a_run)
	{
		return a_run.Server.State.Accounts[1];
	}

	// The demo's building of that kind (level 1 id or decoration id)
	private static CBuildingState Building(CGameRun a_run, int a_iFirst)
	{
		// Matches on the "first" field of the building definition, the first id of its upgrade
		// chain. For example, after the centre goes from id 6 to 8, Building(run, 5) still finds
		// it; First throws when the account has no such building.
		return Demo(a_run).Buildings.First(b => CServerState.I(a_run.Server.State.Buildings[b.IdBuilding], "first") == a_iFirst);
	}

	[Fact]
	public void MapShowsBuildingsClockAndCheckAndPans()
	{
		using (CGameRun run = new CGameRun())
		{
			// Etable's construction ends 600 units from now, so the map shows a clock.
			Building(run, 1).Available = run.Server.Clock.Now + 600;
			string[] s = Play(run, "screen", "drag 480 400 280 300 1", "wait 1", "screen");
			Assert.StartsWith("MonRanch", s[^2]);
			Assert.Contains("img/building/6_1.png", s[^2]);
			Assert.Contains("img/building/champ_1_3.png", s[^2]);
			Assert.Contains("texture \"m_2txtClock\"", s[^2]);
			Assert.Contains("label \"m_2txtGreenCheck\"", s[^2]);
			// The map starts at (-600,-106). The drag moves it by (-200,-100), giving (-800,-206);
			// the ranges allow one pixel of rounding.
			Assert.Equal((-600, -106), MapAt(s[^2]));
			(int x, int y) = MapAt(s[^1]);
			Assert.InRange(x, -801, -799);
			Assert.InRange(y, -207, -205);
		}
	}

	[Fact]
	public void InfoWindowShowsBuildingAndGoOpensItsScene()
	{
		using (CGameRun run = new CGameRun())
		{
			// Cours in the Etable's info window leaves the map for the Ecurie scene.
			string[] s = Play(run, Cmds(s_info, Etable, "wait 1", "screen", "press Cours", "wait 4", "screen"));
			Assert.Contains("label \"Etable\"", s[^2]);
			Assert.Contains("label \"Chevaux au repos 2\"", s[^2]);
			Assert.Contains("label \"1\" 15,110", s[^2]);
			Assert.StartsWith("Ecurie", s[^1]);
		}
	}

	// A price with credits is paid in credits; the horse places follow the upgraded centre (5-8); the
	// server's clock follows the game's: the construction that a wait ends is ended there too, and a
	// skip after a wait costs what the game shows
	[Fact]
	public void UpgradePaysAndIsReplacedByTheServersBuilding()
	{
		using (CGameRun run = new CGameRun())
		{
			// The centre starts at id 6, so the first Améliorer leads to 7 and the second to 8.
			Building(run, 5).IdBuilding = 6;
			// The first upgrade is confirmed at 320,460 and waits 3610, over the 3600
			// construction. The second costs 20 credits; after 1830 more units the skip at 225,250
			// is priced 178.
			string[] s = Play(run, Cmds(s_info, Centre, "wait 1", "press Améliorer", "wait 1", "tap 320 460", "wait 3", "wait 3610", Centre, "wait 1", "press Améliorer", "wait 1", "press Améliorer", "wait 1", "screen",
				"tap 320 460", "wait 3", "screen", "wait 1830", Centre, "wait 1", "screen", "tap 225 250", "wait 3", "screen"));
			Assert.Contains("label \"Places pour chevaux\\n8\"", s[^4]);
			Assert.Contains("button \"20\"", s[^4]);
			Assert.Equal(8, Building(run, 5).IdBuilding);
			Assert.Contains("label \"30\" 40,56", s[^3]);
			Assert.Contains("texture \"m_2txtClock\"", s[^3]);
			Assert.Equal(6, Regex.Matches(s[^3], "HorseSlotOpen").Count);
			Assert.Contains("button \"178\" 140,225", s[^2]);
			// 8000 minus 4000 for the first upgrade and 178 for the skip; the second upgrade took
			// credits from 50 down to 30.
			Assert.Equal((8000 - 4000 - 178, 30), (Demo(run).Ranch, Demo(run).Credits));
			Assert.Equal(0, run.Server.Clock.Left(Building(run, 5).Available));
			Assert.DoesNotContain("m_2txtClock", s[^1]);
		}
	}

	[Fact]
	public void SkipEndsTheConstructionForItsMinutes()
	{
		using (CGameRun run = new CGameRun())
		{
			// With 405 units left, the skip is priced at 12.
			Building(run, 1).Available = run.Server.Clock.Now + 405;
			// The skip tapped twice before the reply: paid once
			string[] s = Play(run, Cmds(s_info, Etable, "wait 1", "screen", "tap 225 250", "tap 225 250", "wait 3", "screen"));
			Assert.Contains("button \"12\" 140,225", s[^2]);
			Assert.Equal(0, run.Server.Clock.Left(Building(run, 1).Available));
			// Only one 12 is taken from 8000, although the skip was tapped twice before the reply
			// came.
			Assert.Equal(8000 - 12, Demo(run).Ranch);
			Assert.Contains("label \"7988\"", s[^1]);
			Assert.DoesNotContain("m_2txtClock", s[^1]);
			Assert.DoesNotContain("[error]", string.Concat(s));
		}
	}

	// Upgrade, cereal and skip each check the money of their currency before asking the server
	[Fact]
	public void MoneyChecksRefuseLocally()
	{
		using (CGameRun run = new CGameRun())
		{
			// 790 is under the 800 upgrade price. The 2 credits and a construction 30000 units
			// from its end leave the skip unpaid too.
			Demo(run).Ranch = 790;
			Demo(run).Credits = 2;
			Building(run, 13).Available = run.Server.Clock.Now + 30000;
			string[] s = Play(run, Cmds(s_info, Etable, "wait 1", "press Améliorer", "wait 1", "press 800", "wait 2", "screen", "press OK", "wait 1", "tap 470 140", "wait 1", EmptyField, "wait 1", "press Planter", "wait 1", "tap 330 460", "wait 2", "screen", "press OK", "wait 1",
				Mangeoire, "wait 1", "tap 225 250", "wait 2", "screen"));
			// The last three screens are the upgrade, the sowing and the skip, each refused with
			// the same message.
			foreach (string screen in s.TakeLast(3))
			{
				Assert.Contains("Tu n'as pas assez", screen);
			}
			// Nothing was sent to the server: the money, the Etable's level, the field's cereal
			// and the construction are all unchanged.
			Assert.Equal((790, 2), (Demo(run).Ranch, Demo(run).Credits));
			Assert.Equal(1, Building(run, 1).IdBuilding);
			Assert.Equal(0, Demo(run).Buildings.First(b => b.X == 12 && b.Y == 15).Cereal);
			Assert.True(run.Server.Clock.Left(Building(run, 13).Available) > 0);
		}
	}

	// The crop that a wait ripens in the game is ripe on the server too; two ripe fields harvested in a row both fill the manger
	[Fact]
	public void FieldIsHarvestedIntoTheMangerThenSown()
	{
		using (CGameRun run = new CGameRun())
		{
			Demo(run).Food = 0;
			// Field (12,15) gets cereal 1 and the manger is raised to id 14 before the harvests.
			Demo(run).Buildings.First(b => b.X == 12 && b.Y == 15).Cereal = 1;
			Building(run, 13).IdBuilding = 14;
			// The wheat is sown from the choice at 120,330 for 50 ranch money; after 3600 units it
			// is ripe again and is harvested a second time.
			string[] s = Play(run, Cmds(s_info, RipeField, "wait 1", "press Récolter", "wait 3", EmptyField, "wait 1", "press Récolter", "wait 3", "screen", RipeField, "wait 1", "press Planter", "wait 1", "screen",
				"tap 120 330", "wait 3", RipeField, "wait 1", "screen", "wait 3600", RipeField, "wait 1", "press Récolter", "wait 3", Mangeoire, "wait 1", "screen"));
			Assert.DoesNotContain("m_2txtGreenCheck", s[^4]);
			Assert.Contains("label \"Blé\"", s[^3]);
			Assert.Contains("label \"1H\"", s[^3]);
			Assert.Equal(8000 - 50, Demo(run).Ranch);
			Assert.Contains("label \"Culture : Blé\"", s[^2]);
			// The growth timer shows hours 00 or 01, because some time has already passed since
			// sowing.
			Assert.Matches("label \"0[01]:[0-9]{2}:[0-9]{2}\"", s[^2]);
			Assert.Contains("label \"30\" 271,219", s[^1]);
			// Food started at 0, so the 30 on the manger's label and on the server adds up every
			// harvest made in this run.
			Assert.Equal(30, Demo(run).Food);
			Assert.Equal(0, Demo(run).Buildings.First(b => b.X == 15 && b.Y == 15).Cereal);
		}
	}

	// The changes are sent when leaving, so the map stands after the next login
	[Fact]
	public void RotationMoveAndRemovalStandAfterLeaving()
	{
		using (CGameRun run = new CGameRun())
		{
			// Rotation turns the manger; the long press at 244,432 drops the Etable. Info mode
			// then pans and taps decoration 132, whose Enlever takes it off the map.
			Play(run, Cmds(s_edit, "press m_2txtRotationOff", "wait 1", Mangeoire, "wait 1", "press m_2txtTranslationOff", "wait 1", Etable, "wait 1",
				"hold 244 432 1.5", "wait 1", "press m_2txtEditionOn", "wait 1", "press m_2txtInformationOff", "wait 2", "drag 480 300 280 300 1", "wait 1",
				"tap 840 287", "wait 1", "press Enlever", "wait 1", "press m_2txtInformationOn", "wait 1", "press Retour", "wait 4"));
			// Direction 2 is drawn with image 13_2.png, which the next login has to show.
			Assert.Equal(2, Building(run, 13).Direction);
			Assert.Equal((23, 17, 1), (Building(run, 1).X, Building(run, 1).Y, Building(run, 1).Map));
			// A removed decoration keeps its record with Map 0, and its image is no longer drawn.
			Assert.Equal(0, Building(run, 132).Map);
			string[] s = Screens(run.PlayLoggedIn("demo@ranch.test", "demo123", s_go.Append("screen").ToArray()));
			Assert.Contains("img/building/13_2.png", s[^1]);
			Assert.DoesNotContain("img/building/132_", s[^1]);
		}
	}

	// A turn or a drop needs every tile of the footprint free and inside the 43x43 grid
	[Fact]
	public void PlacementRefusesTakenAndOutsideTiles()
	{
		using (CGameRun run = new CGameRun())
		{
			// Decoration 132 is moved next to the manger, so the manger's turn is refused and it
			// keeps direction 1, as image 13_1 shows.
			Building(run, 132).X = 20;
			Building(run, 132).Y = 14;
			// The Etable is dragged past the grid's edge and held there, then dragged back to a
			// taken spot; neither drop is accepted.
			string[] s = Play(run, Cmds(s_edit, "press m_2txtRotationOff", "wait 1", Mangeoire, "wait 1", "screen", "press m_2txtTranslationOff", "wait 1", Etable, "wait 1",
				"drag 100 300 900 300 1", "wait 1", "hold 124 252 1.5", "wait 1", "drag 124 252 884 432 1", "wait 1", "screen", "drag 884 432 164 272 1", "wait 1", "screen", s_leave));
			Assert.Contains("img/building/13_1.png", s[^3]);
			Assert.Contains("Relâche pour poser le bâtiment.", s[^2]);
			Assert.DoesNotContain("Relâche", s[^1]);
			Assert.Equal(1, Building(run, 13).Direction);
			// The Etable ends at (30,2), since both drops were refused.
			Assert.Equal((30, 2), (Building(run, 1).X, Building(run, 1).Y));
		}
	}

	[Fact]
	public void BoughtDecorationArrivesInMoveModeAndIsAdded()
	{
		using (CGameRun run = new CGameRun())
		{
			// Button 4 of the Boutique's sidebar lists the decoration priced 150. After OK the
			// game goes back to MonRanch, where a long press places it.
			string[] s = Play(run, "press Aller à la boutique", "wait 4", "screen", "press _2txtSidebarButtons_FR_4", "wait 2", "press 150", "wait 1", "press OK", "wait 5", "screen",
				"hold 244 232 1.5", "wait 3", "screen", "press m_2txtEditionOn", "wait 1", "press Retour", "wait 4", "screen");
			Assert.StartsWith("Boutique", s[^4]);
			Assert.StartsWith("MonRanch", s[^3]);
			Assert.Contains("Appuie longuement", s[^3]);
			CBuildingState oak = Building(run, 133);
			// The long press at 244,232 puts it at tile (23,17) on map 1, the same tile the Etable
			// move reaches.
			Assert.Equal((23, 17, 1), (oak.X, oak.Y, oak.Map));
			Assert.Equal(8000 - 150, Demo(run).Ranch);
			Assert.DoesNotContain("Appuie longuement", s[^2]);
			Assert.StartsWith("MainMenu", s[^1]);
		}
	}

	// Placed from the inventory it is recorded like a move, and listed once
	[Fact]
	public void InventoryDecorationIsPlacedAndListedOnce()
	{
		using (CGameRun run = new CGameRun())
		{
			// Map 0 puts decoration 132 in the inventory.
			Building(run, 132).Map = 0;
			// One more card turn than s_go; sidebar button 3 of that scene lists the inventory
			// whose Placer starts the placement.
			string[] inventory = { "tap 600 320", "wait 2", "tap 600 320", "wait 2", "tap 600 320", "wait 2", "tap 600 320", "wait 3", "tap 480 320", "wait 5", "press _2txtSidebarButtons_FR_3", "wait 2" };
			string[] s = Screens(run.PlayLoggedIn("demo@ranch.test", "demo123", Cmds(inventory, "press Placer", "wait 5", "screen", "hold 244 232 1.5", "wait 3", s_leave, inventory, "screen")));
			Assert.Contains("Appuie longuement", s[^2]);
			Assert.Equal((23, 17, 1), (Building(run, 132).X, Building(run, 132).Y, Building(run, 132).Map));
			// After placing and leaving, the inventory lists a single decoration.
			Assert.Contains("label \"1 décoration\"", s[^1]);
		}
	}

	[Fact]
	public void BackGoesToMainMenuAndShopToBoutique()
	{
		using (CGameRun run = new CGameRun())
		{
			// After Retour, s_go is replayed from MainMenu to get back into MonRanch.
			string[] s = Play(run, Cmds("press Retour", "wait 4", "screen", s_go, "press Aller à la boutique", "wait 4", "screen"));
			Assert.StartsWith("MainMenu", s[^2]);
			Assert.StartsWith("Boutique", s[^1]);
		}
	}

	[Fact]
	public void VisitedFriendGetsComplimentAndGiftThenMyRanchReturns()
	{
		using (CGameRun run = new CGameRun())
		{
			// Account 2 is the friend Lena; her notifications are counted first so that the
			// compliment and the gift can be checked as exactly two more.
			int notes = run.Server.State.Accounts[2].Notifications.Count;
			// The tap at 35,580 opens the friends bar. OK on Lena's entry visits her ranch, and
			// the MonRanch icon brings back the demo's map, with building 6_1.
			string[] s = Play(run, "tap 35 580", "wait 2", "press Lena", "wait 1", "screen", "press OK", "wait 4", "tap 75 175", "wait 1", "press m_2txtHorseOff", "wait 1", "screen",
				"press Complimenter", "wait 3", "screen", "press OK", "wait 1", "press Offrir un cadeau", "wait 1", "press Offrir", "wait 3", "screen", "press OK", "wait 1",
				"press m_2txtMonRanchIcon_0", "wait 2", "screen");
			Assert.Contains("Visiter le ranch Lena", s[^5]);
			Assert.Contains("img/building/8_1.png", s[^4]);
			Assert.Contains("label \"Sirocco\"", s[^4]);
			Assert.Contains("Vous avez complimenté Lena.", s[^3]);
			Assert.Contains("Votre cadeau (Carotte) a été envoyé à Lena.", s[^2]);
			Assert.Equal(notes + 2, run.Server.State.Accounts[2].Notifications.Count);
			Assert.Contains("img/building/6_1.png", s[^1]);
		}
	}

	[Fact]
	public void InviteByMailFindSearchAndAdd()
	{
		using (CGameRun run = new CGameRun())
		{
			// A second account whose ranch name is searched for in lower case further on.
			CAccount other = run.Server.State.CreateAccount("pre@ranch.test", "secret1", "Pré Fleuri", 2);
			string[] s = Play(run, "tap 35 580", "wait 2", "press Inviter", "wait 1", "press Envoyer", "wait 1", "screen", "press OK", "wait 1",
				"type 44 Paul", "type 46 paul@example", "type 48 Marie", "press Envoyer", "wait 3", "screen", "press OK", "wait 1",
				"type 46 paul@example.com", "press Envoyer", "wait 3", "screen", "press OK", "wait 1",
				"press Trouver des amis", "wait 1", "press Rechercher", "wait 3", "screen",
				"press Rechercher un ranch", "wait 1", "type 44 pré fleuri", "press Rechercher", "wait 3", "screen", "press Envoyer une invitation", "wait 3", "screen");
			Assert.Contains("Remplis tous les champs.", s[^6]);
			Assert.Contains("L'invitation n'a pas pu être envoyée.", s[^5]);
			Assert.Contains("Votre invitation a été envoyée à Paul.", s[^4]);
			Assert.Contains("button \"Pré Fleuri\"", s[^3]);
			Assert.Contains("Ranch trouvé", s[^2]);
			Assert.Contains("Pré Fleuri fait maintenant partie de vos amis.", s[^1]);
			// Adding the found ranch makes each account a friend of the other.
			Assert.Contains(other.Id, Demo(run).Friends);
			Assert.Contains(1, other.Friends);
		}
	}

	// A new ranch skips the tutorial, which leaves the menu on Ecurie; then the invite window of the friends bar
	private static string PlayNewRanch(CGameRun a_run, string a_strLogin, params string[] a_rgCommands)
	{
		// Logs in with the given command, skips the tutorial, turns one card to MonRanch and opens
		// the friends bar's invite window before the caller's commands.
		string[] start = { "wait 5", a_strLogin, "wait 25", "press Passer le tutoriel", "wait 3", "tap 600 320", "wait 2", "tap 480 320", "wait 5", "tap 35 580", "wait 2", "press Inviter", "wait 1", "screen" };
		return a_run.Play(start.Concat(a_rgCommands).ToArray());
	}

	[Fact]
	public void GuestGetsTheGuestPopup()
	{
		using (CGameRun run = new CGameRun())
		{
			string[] s = Screens(PlayNewRanch(run, "press Jouer en invité"));
			Assert.StartsWith("MonRanch", s[^1]);
			Assert.Contains("window \"Compte invité\"", s[^1]);
			// A guest sees the guest account window instead of the invite grid.
			Assert.DoesNotContain("grid cell", s[^1]);
		}
	}

	[Fact]
	public void FacebookInviteGoesThroughTheSdk()
	{
		using (CGameRun run = new CGameRun())
		{
			// The Facebook id is read from the settings and shows up in the SDK's log line when
			// the invite is sent.
			run.Settings["RANCH_FACEBOOK_ID"] = "fb-55";
			string output = PlayNewRanch(run, "press 3", "press Inviter mes amis Facebook", "wait 2", "press Inviter par e-mail", "wait 1", "screen");
			Assert.Contains("Facebook: invitation sent by fb-55", output);
			Assert.Contains("button \"Inviter mes amis Facebook\"", Screens(output)[^2]);
			Assert.Contains("label \"E-mail de ton ami :\"", Screens(output)[^1]);
		}
	}

	[Fact]
	public void RankingEntryAsksToVisitThatRanch()
	{
		using (CGameRun run = new CGameRun())
		{
			// Classement lists entries as ranch and horse; pressing one asks to visit that ranch,
			// and OK opens it with its name button at 15,115.
			string[] s = Screens(run.PlayLoggedIn("demo@ranch.test", "demo123", "tap 600 320", "wait 3", "tap 480 320", "wait 6", "press Classement", "wait 4",
				"press Ranch des Saules - Flocon", "wait 5", "screen", "press OK", "wait 4", "screen"));
			Assert.StartsWith("MonRanch", s[^2]);
			Assert.Contains("Visiter le ranch Ranch des Saules", s[^2]);
			Assert.Contains("img/building/5_1.png", s[^1]);
			Assert.Contains("button \"Ranch des Saules\" 15,115", s[^1]);
		}
	}
}
