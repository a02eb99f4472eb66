// Stand-in for the game server's data: the catalogue (catalogue.json), the accounts with their
// ranches, horses, inventories, notifications and missions, the sessions and the server clock, and
// the JSON shapes in which the game reads these objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

// Server time: real time plus an offset. The offset moves forward when a game's own time runs faster
// than real time (each request says how far its game has run, header X-Game-Time "run seconds"),
// so what the game's time finishes is finished here too; tests move it too. Every timer is a time on this clock.
public class CServerClock
{
	private double m_fOffset;
	private readonly Dictionary<string, (double game, double real)> m_games = new Dictionary<string, (double, double)>();	// game run -> its time and real time at its last request

	private static double Real
	{
		get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0; }
	}

	// Seconds since 1970
	public double Now
	{
		get { return Real + m_fOffset; }
	}

	// A request of a game run at its time a_fTime: the clock has run at least as far as that run's time since its last request
	public void Follow(string a_strRun, double a_fTime)
	{
		if (m_games.TryGetValue(a_strRun, out (double game, double real) last))
		{
			m_fOffset += Math.Max(0, (a_fTime - last.game) - (Real - last.real));
		}
		m_games[a_strRun] = (Math.Max(last.game, a_fTime), Real);
	}

	public DateTime Date
	{
		get { return DateTime.Now.AddSeconds(m_fOffset); }
	}

	public void Advance(double a_fSeconds)
	{
		m_fOffset += a_fSeconds;
	}

	// Whole seconds until a_fEnd, 0 once passed
	public int Left(double a_fEnd)
	{
		return Math.Max(0, (int)Math.Ceiling(a_fEnd - Now));
	}
}

public class CAccount
{
	public int Id;
	public string Mail = "", Password = "", Pseudo = "", Birth = "", Lang = "fr", FacebookUid;
	public int Blason = 1;
	public bool Guest, Pub1, Pub2;
	public int Tuto, TutoMobile;	// TutoMobile -1: the mobile tutorial is done
	public int Ranch, Credits, Food, Extrahorse;	// Food: balls in the manger (food item 171)
	public DateTime Subscribe;
	public List<int> Friends = new List<int>();
	public List<CHorseState> Horses = new List<CHorseState>();
	public List<CBuildingState> Buildings = new List<CBuildingState>();	// decorations too
	public Dictionary<int, int> Equipment = new Dictionary<int, int>();	// item id -> number owned
	public Dictionary<int, int> FoodItems = new Dictionary<int, int>();	// food id -> number owned (not 171)
	public List<int> Trophies = new List<int>();
	public Dictionary<int, List<int>> Collections = new Dictionary<int, List<int>>();	// id -> indexes of the cards found
	public List<CNotification> Notifications = new List<CNotification>();
	public Dictionary<int, int> Missions = new Dictionary<int, int>();	// active mission id -> progress
	public List<int> MissionsDone = new List<int>();
}

public class CHorseState
{
	public int Id, GenderId = 2, Age = 4, Energy = 100, Morale = 100, Speed, Stamina, Jump, Dressage;
	public int Ranch, Credits;	// value (owned) or price (shop)
	public string Name = "", Breed = "", Robe = "alezan", IdCrin = "";
	public Dictionary<string, int> Accessories = new Dictionary<string, int>();	// "selle" ... "bridon" -> equipment id
	public int Activity, ActivityJob;	// running catalogue activity and its job id (sent as activity_id)
	public double ActivityEnd, HealingEnd, CompetitionEnd, BreedingEnd;	// server clock times
	public JsonObject Slot;	// pending jackpot ("slot" of the horse), sent once the activity is over

	public int Level
	{
		get { return 1 + (Speed + Stamina + Jump + Dressage) / 10; }
	}
}

public class CBuildingState
{
	public int Id, IdBuilding, X, Y, Direction = 1, Map = 1;	// Map 0: in storage
	public double Available;	// end of construction
	public int Cereal;	// field: cereal growing, 0 none
	public double CerealStart, CerealEnd;
}

public class CNotification
{
	public int Id, From;
	public string Message = "", Type = "message", Horse1, Horse2;
	public int Status;	// 5: a breeding request accepted, waiting for its breeding
	public JsonArray Wins;	// a "competition" notification's podium places: competition, rank, horse
}

public class CServerState
{
	public static readonly string[] Labels = { "selle", "tapis", "criniere", "jambes", "tete", "bridon" };	// acc_type_id 1..6
	private static readonly JsonSerializerOptions s_seedOptions = new JsonSerializerOptions { IncludeFields = true, PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };

	public readonly CServerClock Clock = new CServerClock();
	public readonly JsonObject Cat;
	// Catalogue entries by id. Buildings holds one flat entry per building level and decoration:
	// id, nom, type, size, nb_orientation, level (0: no levels), next (next level id, 0 none), first
	// (level 1 id), price, credits, seconds (construction), label, value, shop, deco, promo
	public readonly Dictionary<int, JsonObject> Buildings = new Dictionary<int, JsonObject>();
	public readonly Dictionary<int, JsonObject> Activities = new Dictionary<int, JsonObject>();	// by ActivityType id
	public readonly Dictionary<int, JsonObject> Equipment, Food, Cereals, Missions, Collections;
	public readonly List<CHorseState> ShopHorses;	// horses for sale (catalogue "horses", ids kept)
	public readonly Dictionary<int, CAccount> Accounts = new Dictionary<int, CAccount>();
	public readonly Dictionary<string, int> Sessions = new Dictionary<string, int>();	// cookie value -> account id
	public string BaseUrl = "http://127.0.0.1";
	private int m_iNextId = 1000;

	public CServerState(string a_strCataloguePath)
	{
		Cat = JsonNode.Parse(File.ReadAllText(a_strCataloguePath)).AsObject();
		foreach (JsonObject kind in Cat["buildings"].AsArray())
		{
			JsonArray ids = kind["ids"].AsArray();
			for (int i = 0; i < ids.Count; ++i)
			{
				JsonObject level = new JsonObject { ["id"] = (int)ids[i], ["nom"] = S(kind, "nom"), ["type"] = S(kind, "type"), ["size"] = S(kind, "size"),
					["nb_orientation"] = I(kind, "nb_orientation"), ["level"] = ids.Count > 1 ? i + 1 : 0, ["next"] = i + 1 < ids.Count ? (int)ids[i + 1] : 0,
					["price"] = (int)kind["price"][i], ["credits"] = (int)kind["credits"][i], ["seconds"] = (int)kind["seconds"][i], ["first"] = (int)ids[0],
					["label"] = S(kind, "label"), ["value"] = kind["value"]?[i]?.ToString() ?? "", ["shop"] = i == 0 && kind["shop"]?.GetValue<bool>() != false };
				Buildings[(int)ids[i]] = level;
			}
		}
		foreach (JsonObject deco in Cat["decorations"].AsArray())
		{
			JsonObject entry = (JsonObject)deco.DeepClone();
			entry["deco"] = 1;
			entry["nb_orientation"] = 1;
			entry["first"] = I(deco, "id");
			Buildings[I(deco, "id")] = entry;
		}
		Equipment = ById("equipment", "id");
		Food = ById("food", "id");
		Cereals = ById("cereals", "id");
		Missions = ById("missions", "mis_id");
		Collections = ById("collections", "collection_id");
		foreach (JsonNode group in Cat["activities"].AsObject().Select(p => p.Value))
		{
			foreach (JsonNode entry in group.AsArray())
			{
				foreach (JsonNode activity in entry is JsonArray ? entry.AsArray() : (IEnumerable<JsonNode>)new[] { entry })
				{
					Activities[I(activity, "id")] = activity.AsObject();
				}
			}
		}
		ShopHorses = Cat["horses"].Deserialize<List<CHorseState>>(s_seedOptions);
		foreach (JsonNode seed in Cat["accounts"].AsArray())
		{
			CAccount account = NewFromSeed(seed);
			Accounts[account.Id] = account;
		}
	}

	private Dictionary<int, JsonObject> ById(string a_strList, string a_strKey)
	{
		return Cat[a_strList].AsArray().Cast<JsonObject>().ToDictionary(o => I(o, a_strKey));
	}

	public int NewId()
	{
		return m_iNextId++;
	}

	// An account from a seed of catalogue.json ("accounts" or "start"): horses without a seeded id,
	// buildings and notifications get new ids, a seeded cereal is ripe.
	public CAccount NewFromSeed(JsonNode a_seed)
	{
		CAccount account = a_seed.Deserialize<CAccount>(s_seedOptions);
		account.Horses.Where(h => h.Id == 0).ToList().ForEach(h => h.Id = NewId());
		account.Buildings.ForEach(b => b.Id = NewId());
		account.Notifications.ForEach(n => n.Id = NewId());
		return account;
	}

	public CAccount FindMail(string a_strMail)
	{
		return Accounts.Values.FirstOrDefault(a => a.Mail != "" && string.Equals(a.Mail, a_strMail, StringComparison.OrdinalIgnoreCase));
	}

	// A new ranch with what catalogue "start" gives, befriended by the start's friends
	public CAccount CreateAccount(string a_strMail, string a_strPassword, string a_strPseudo, int a_iBlason)
	{
		CAccount account = NewFromSeed(Cat["start"]);
		account.Id = Accounts.Keys.Max() + 1;
		account.Mail = a_strMail;
		account.Password = a_strPassword;
		account.Pseudo = a_strPseudo;
		account.Blason = a_iBlason;
		account.Subscribe = Clock.Date;
		foreach (int friend in account.Friends.Where(Accounts.ContainsKey))
		{
			Accounts[friend].Friends.Add(account.Id);
		}
		Accounts[account.Id] = account;
		return account;
	}

	// Ranch names not taken yet, at most a_iCount; numbered variants once the list runs out
	public List<string> FreeNames(int a_iCount)
	{
		List<string> names = new List<string>();
		for (int n = 1; names.Count < a_iCount; ++n)
		{
			names.AddRange(Cat["pseudos"].AsArray().Select(p => n == 1 ? (string)p : (string)p + " " + n).Where(p => !Accounts.Values.Any(a => a.Pseudo == p)).Take(a_iCount - names.Count));
		}
		return names;
	}

	// Takes a price the way the game shows it: in credits when it has some, else in ranchs
	public static bool Pay(CAccount a_account, int a_iRanch, int a_iCredits)
	{
		if (a_iCredits > 0 ? a_account.Credits < a_iCredits : a_account.Ranch < a_iRanch)
		{
			return false;
		}
		if (a_iCredits > 0)
		{
			a_account.Credits -= a_iCredits;
		}
		else
		{
			a_account.Ranch -= a_iRanch;
		}
		return true;
	}

	// Counts one a_strTrigger event for the player's active missions. The first mission this
	// completes pays its rewards, gives way to its next one and is returned as the reply's mission
	// reference ({"mis_id":"N"}); null when none completes.
	public JsonObject MissionProgress(CAccount a_account, string a_strTrigger, int a_iAmount = 1)
	{
		foreach (int id in a_account.Missions.Keys.ToList())
		{
			JsonObject mission = Missions[id];
			if (S(mission, "trigger") != a_strTrigger || (a_account.Missions[id] += a_iAmount) < Math.Max(1, I(mission, "count")))
			{
				continue;
			}
			a_account.Missions.Remove(id);
			a_account.MissionsDone.Add(id);
			foreach (JsonNode reward in mission["rewards"].AsArray())
			{
				switch (S(reward, "type"))
				{
					case "ranch": a_account.Ranch += I(reward, "money"); break;
					case "credits": a_account.Credits += I(reward, "money"); break;
					case "trophy": a_account.Trophies.Add(I(reward, "id")); break;
				}
			}
			int next = I(mission, "next");
			if (next != 0 && !a_account.MissionsDone.Contains(next))
			{
				a_account.Missions[next] = 0;
			}
			return new JsonObject { ["mis_id"] = id.ToString() };
		}
		return null;
	}

	// --- values of catalogue entries ---

	public static int I(JsonNode a_node, string a_strKey)
	{
		JsonNode value = a_node?[a_strKey];
		if (value == null)
		{
			return 0;
		}
		return value.GetValueKind() == JsonValueKind.Number ? (int)double.Parse(value.ToJsonString(), CultureInfo.InvariantCulture) : int.Parse(value.GetValue<string>());
	}

	public static string S(JsonNode a_node, string a_strKey)
	{
		JsonNode value = a_node?[a_strKey];
		return value == null ? "" : value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
	}

	// Image URL on this server, e.g. Img("selle", 116, "_hd") -> http://127.0.0.1:PORT/img/selle/116_hd.png
	public string Img(string a_strKind, object a_id, string a_strSuffix = "")
	{
		return BaseUrl + "/img/" + a_strKind + "/" + a_id + a_strSuffix + ".png";
	}

	// A mane's image is a folder: the game appends the declination ("2.png")
	public string ManeUrl(int a_iId)
	{
		return BaseUrl + "/img/criniere/" + a_iId + "/";
	}

	// "45 min", "2 h"
	public static string Tempo(int a_iSeconds)
	{
		return a_iSeconds < 3600 ? a_iSeconds / 60 + " min" : a_iSeconds / 3600 + " h";
	}

	// --- JSON shapes of the state, as the game reads them ---

	// "user" of initialize; another player's mail and birth date are not handed out
	public JsonObject UserJson(CAccount a_account, bool a_bSelf)
	{
		return new JsonObject
		{
			["usr_id"] = a_account.Id.ToString(), ["usr_birth"] = a_bSelf ? a_account.Birth : "", ["usr_mail"] = a_bSelf ? a_account.Mail : "",
			["usr_pub1"] = a_account.Pub1 ? "1" : "0", ["usr_pub2"] = a_account.Pub2 ? "1" : "0", ["usr_pseudo"] = a_account.Pseudo,
			["usr_blason"] = Img("blason", a_account.Blason), ["usr_ranch"] = a_account.Ranch.ToString(), ["usr_credits"] = a_account.Credits.ToString(),
			["usr_food"] = a_account.Food.ToString(), ["usr_extrahorse"] = a_account.Extrahorse.ToString(),
			["usr_subscribe"] = a_account.Subscribe.ToString("yyyy-MM-dd HH:mm:ss"), ["usr_subscribeReformat"] = a_account.Subscribe.ToString("dd/MM/yyyy"),
			["usr_tuto"] = a_account.Tuto.ToString(), ["usr_tuto_mobile"] = a_account.TutoMobile.ToString(),
		};
	}

	// A horse: owned (activity, pending jackpot, accessories, cooldowns) or not (shop, jackpot prize: price in credits)
	public JsonObject HorseJson(CHorseState a_horse, bool a_bOwned)
	{
		JsonObject horse = new JsonObject
		{
			["id"] = a_horse.Id.ToString(), ["name"] = a_horse.Name, ["gender"] = a_horse.GenderId == 1 ? "Etalon" : "Jument", ["gender_id"] = a_horse.GenderId.ToString(),
			["breed"] = a_horse.Breed, ["age"] = a_horse.Age, ["energy"] = a_horse.Energy.ToString(), ["morale"] = a_horse.Morale.ToString(), ["level"] = a_horse.Level,
			["competences"] = new JsonObject { ["speed"] = a_horse.Speed, ["stamina"] = a_horse.Stamina, ["jump"] = a_horse.Jump, ["dressage"] = a_horse.Dressage },
			["jump"] = a_horse.Jump.ToString(), ["dressage"] = a_horse.Dressage.ToString(), ["speed"] = a_horse.Speed.ToString(), ["stamina"] = a_horse.Stamina.ToString(),
			["ranch"] = a_horse.Ranch,
		};
		if (!a_bOwned)
		{
			horse["credits"] = a_horse.Credits;
		}
		else
		{
			if (Clock.Left(a_horse.ActivityEnd) > 0)
			{
				horse["activity"] = S(Activities[a_horse.Activity], "type");
				horse["activity_id"] = a_horse.ActivityJob.ToString();
			}
			else if (a_horse.Slot != null)
			{
				horse["slot"] = a_horse.Slot.DeepClone();
			}
			JsonObject accessories = new JsonObject();
			foreach (string label in Labels)
			{
				JsonObject accessory = new JsonObject();
				if (a_horse.Accessories.TryGetValue(label, out int id))
				{
					accessory["id"] = id;
					if (label == "criniere")
					{
						accessory["image_hd"] = ManeUrl(id);
					}
					else
					{
						accessory["image"] = Img(label, id, "_horse");
						accessory["image_hd"] = Img(label, id, "_horse_hd");
					}
				}
				accessories[label] = accessory;
			}
			horse["accessories"] = accessories;
			horse["cooldowns"] = new JsonObject { ["activity"] = Clock.Left(a_horse.ActivityEnd), ["healing"] = Clock.Left(a_horse.HealingEnd),
				["competition"] = Clock.Left(a_horse.CompetitionEnd), ["breeding"] = Clock.Left(a_horse.BreedingEnd) };
		}
		string robe = "horse/" + a_horse.Robe;
		JsonObject physical = new JsonObject { ["base"] = Img(robe, "base"), ["base_hd"] = Img(robe, "base_hd"), ["crin"] = Img(robe, "crin"), ["corps"] = Img(robe, "corps"),
			["jambe"] = Img(robe, "jambe"), ["tete"] = Img(robe, "tete"), ["sabot"] = Img(robe, "sabot"), ["yeux"] = Img(robe, "yeux"), ["poulain"] = Img(robe, "poulain") };
		if (a_horse.IdCrin != "")
		{
			physical["id_crin"] = a_horse.IdCrin;
		}
		horse["physical"] = physical;
		return horse;
	}

	// image_hd1..image_hdN of a building level
	private void AddBuildingImages(JsonObject a_to, int a_iIdBuilding)
	{
		for (int i = 1; i <= I(Buildings[a_iIdBuilding], "nb_orientation"); ++i)
		{
			a_to["image_hd" + i] = Img("building", a_iIdBuilding, "_" + i);
		}
	}

	// "update" of a building: its next level, null at the last one
	private JsonObject UpdateJson(int a_iIdBuilding)
	{
		int next = I(Buildings[a_iIdBuilding], "next");
		if (next == 0)
		{
			return null;
		}
		JsonObject level = Buildings[next];
		JsonObject update = new JsonObject { ["nom"] = S(level, "nom"), ["id_building"] = next.ToString(), ["level"] = S(level, "level"), ["price"] = S(level, "price"),
			["credits"] = S(level, "credits"), ["infos"] = new JsonObject { ["label"] = S(level, "label"), ["value"] = S(level, "value") },
			["nb_orientation"] = I(level, "nb_orientation"), ["image"] = Img("building", next) };
		AddBuildingImages(update, next);
		return update;
	}

	// A building of a_owner's ranch (also the "building" of the map replies)
	public JsonObject BuildingJson(CBuildingState a_building, CAccount a_owner)
	{
		JsonObject level = Buildings[a_building.IdBuilding];
		JsonObject building = new JsonObject { ["id"] = a_building.Id, ["nom"] = S(level, "nom"), ["id_building"] = a_building.IdBuilding.ToString() };
		if (I(level, "level") > 0)
		{
			building["level"] = S(level, "level");
		}
		building["location"] = new JsonArray(a_building.X, a_building.Y);
		building["direction"] = a_building.Direction.ToString();
		building["available"] = Clock.Left(a_building.Available);
		building["map"] = a_building.Map;
		building["size"] = S(level, "size");
		building["nb_orientation"] = I(level, "nb_orientation");
		JsonObject update = UpdateJson(a_building.IdBuilding);
		if (update != null)
		{
			building["update"] = update;
		}
		building["type"] = S(level, "type");
		building["price"] = S(level, "price");
		building["credits"] = S(level, "credits");
		if (I(level, "deco") == 1)
		{
			building["deco"] = 1;
		}
		if (S(level, "label") != "")
		{
			building["infos"] = new JsonObject { ["label"] = S(level, "label"), ["value"] = S(level, "value"),
				["current"] = a_building.IdBuilding >= 13 && a_building.IdBuilding <= 16 ? a_owner.Food.ToString() : S(level, "value") };
		}
		if (a_building.Cereal != 0)
		{
			double fGrowth = a_building.CerealEnd - a_building.CerealStart;
			int view = fGrowth <= 0 ? 3 : 1 + Math.Min(2, (int)(3 * (Clock.Now - a_building.CerealStart) / fGrowth));
			JsonObject cereal = Cereals[a_building.Cereal];
			building["cereal"] = new JsonObject { ["type"] = a_building.Cereal.ToString(), ["name"] = S(cereal, "name"), ["balls"] = S(cereal, "balls"),
				["end"] = Clock.Left(a_building.CerealEnd), ["view"] = Math.Max(1, view), ["image_hd1"] = Img("cereal", a_building.Cereal, "_1"),
				["image_hd2"] = Img("cereal", a_building.Cereal, "_2"), ["image_hd3"] = Img("cereal", a_building.Cereal, "_3") };
		}
		AddBuildingImages(building, a_building.IdBuilding);
		return building;
	}

	// A building or decoration as the shop offers it (its id is the building id)
	public JsonObject ShopBuildingJson(int a_iIdBuilding)
	{
		JsonObject level = Buildings[a_iIdBuilding];
		bool bDeco = I(level, "deco") == 1;
		JsonObject item = new JsonObject { ["id"] = a_iIdBuilding.ToString(), ["nom"] = S(level, "nom"), ["type"] = S(level, "type") };
		if (!bDeco)
		{
			item["level"] = S(level, "level");
			item["location"] = new JsonArray(0, 0);
			item["map"] = 0;
			item["nb_orientation"] = I(level, "nb_orientation");
			JsonObject update = UpdateJson(a_iIdBuilding);
			if (update != null)
			{
				item["update"] = update;
			}
		}
		item["direction"] = "1";
		item["size"] = S(level, "size");
		item["price"] = S(level, "price");
		item["credits"] = S(level, "credits");
		if (bDeco)
		{
			item["deco"] = 1;
		}
		item["promo"] = I(level, "promo");
		AddBuildingImages(item, a_iIdBuilding);
		return item;
	}

	// An equipment item: in the inventory (a_iNb owned) or in the shop (a_iNb < 0)
	public JsonObject EquipmentJson(int a_iId, int a_iNb)
	{
		JsonObject item = Equipment[a_iId];
		string label = Labels[I(item, "acc_type_id") - 1];
		JsonObject json = new JsonObject { ["id"] = a_iId.ToString(), [a_iNb < 0 ? "nom" : "name"] = S(item, "nom"), ["type"] = "3",
			["acc_type_id"] = S(item, "acc_type_id"), ["type2"] = label };
		if (a_iNb < 0)
		{
			json["price"] = S(item, "price");
			json["credits"] = S(item, "credits");
		}
		else
		{
			json["nb"] = a_iNb.ToString();
			json["price"] = I(item, "price");
		}
		json["image"] = label == "criniere" ? ManeUrl(a_iId) : Img(label, a_iId);
		json["thumb"] = Img(label, a_iId, "_thumb");
		if (a_iNb < 0)
		{
			json["promo"] = I(item, "promo");
			return json;
		}
		json["image_hd"] = label == "criniere" ? (string)json["image"] : Img(label, a_iId, "_hd");
		json["thumb_hd"] = Img(label, a_iId, "_thumb_hd");
		if (item["declinations"] != null)
		{
			json["declinations"] = item["declinations"].DeepClone();
		}
		return json;
	}

	// A food item: in the inventory (a_iNb owned) or in the shop (a_iNb < 0)
	public JsonObject FoodJson(int a_iId, int a_iNb)
	{
		JsonObject item = Food[a_iId];
		JsonObject json = new JsonObject { ["id"] = a_iId.ToString(), ["type"] = S(item, "type"), ["nom"] = S(item, "nom") };
		if (a_iNb < 0)
		{
			json["price"] = S(item, "price");
			json["credits"] = S(item, "credits");
		}
		else
		{
			json["price"] = I(item, "price");
			json["nb"] = a_iNb.ToString();
		}
		json["thumb"] = Img("food", a_iId);
		json["moral"] = S(item, "moral");
		if (a_iNb < 0)
		{
			json["promo"] = I(item, "promo");
		}
		json["energie"] = S(item, "energie");
		return json;
	}

	// A mission of get_missions; a_iUserMissionId is the player's instance of it
	public JsonObject MissionJson(int a_iId, int a_iUserMissionId)
	{
		JsonObject mission = Missions[a_iId];
		int character = I(mission, "character");
		JsonArray rewards = new JsonArray();
		foreach (JsonNode reward in mission["rewards"].AsArray())
		{
			JsonObject r = new JsonObject { ["name"] = S(reward, "name"), ["type"] = S(reward, "type") };
			if (reward["money"] != null)
			{
				r["money"] = S(reward, "money");
			}
			else
			{
				r["image"] = Img(S(reward, "type"), I(reward, "id"));
			}
			rewards.Add(r);
		}
		return new JsonObject
		{
			["mis_id"] = a_iId.ToString(), ["usr_mis_id"] = a_iUserMissionId.ToString(), ["mis_title"] = S(mission, "title"),
			["mis_description"] = S(mission, "description"), ["mis_tip"] = S(mission, "tip"), ["mis_conclusion"] = S(mission, "conclusion"),
			["mis_rewards"] = rewards, ["mis_character"] = character.ToString(),
			["mis_required"] = Missions.Values.Where(m => I(m, "next") == a_iId).Select(m => S(m, "mis_id")).FirstOrDefault() ?? "0",
			["mis_next"] = S(mission, "next"), ["mis_typ_id"] = S(mission, "typ_id"), ["mis_typ_name"] = S(mission, "typ_name"),
			["mis_chr_id"] = character.ToString(), ["mis_chr_name"] = S(Cat["characters"].AsArray().First(c => I(c, "id") == character), "name"),
			["mis_chr_picture"] = Img("character", character), ["mis_chr_thumb"] = Img("character", character, "_thumb"),
		};
	}
}
