// Stand-in for the game server's stable part (Mobile_Horse): equipment, activities, feeding, the
// horses of a ranch, breeding requests and selling; and the mini-game limits (Mobile_Game).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public partial class CGameServer
{
	partial void AddHorseRoutes()
	{
		Route("Mobile_Horse", "update_equipement", UpdateEquipement);
		Route("Mobile_Horse", "update_activity", UpdateActivity);
		Route("Mobile_Horse", "cancel_activity", CancelActivity);
		Route("Mobile_Horse", "feed_horse", FeedHorse);
		Route("Mobile_Horse", "get_horses", GetHorses);
		Route("Mobile_Horse", "ask_breeding", AskBreeding);
		Route("Mobile_Horse", "sell_horse", SellHorse);
		Route("Mobile_Game", "get_mini_game_variables", a => new JsonObject { ["result"] = State.Cat["minigames"].DeepClone() });
	}

	// The player's horse named by the form field, or an exception answered as an error
	private CHorseState MyHorse(CRequest a_request, string a_strKey)
	{
		return a_request.Account.Horses.FirstOrDefault(h => h.Id == a_request.Int(a_strKey)) ?? throw new Exception("Cheval inconnu.");
	}

	// Horse slots of a ranch: its stable's value plus the unlocked ones
	private int HorseSlots(CAccount a_account)
	{
		return a_account.Buildings.Where(b => b.IdBuilding >= 5 && b.IdBuilding <= 8).Sum(b => I(State.Buildings[b.IdBuilding], "value")) + a_account.Extrahorse;
	}

	// Equips an owned item that no other horse wears, or with id 0 takes the label's item off
	private object UpdateEquipement(CRequest a_request)
	{
		CAccount account = a_request.Account;
		CHorseState horse = MyHorse(a_request, "id_horse");
		string label = a_request["id_type"];
		int id = a_request.Int("id_equipement");
		int index = Array.IndexOf(CServerState.Labels, label);
		if (index < 0)
		{
			return new JsonObject { ["result"] = 0, ["error"] = "Type d'équipement inconnu." };
		}
		if (id == 0)
		{
			horse.Accessories.Remove(label);
		}
		else
		{
			int worn = account.Horses.Count(h => h != horse && h.Accessories.TryGetValue(label, out int e) && e == id);
			if (!State.Equipment.TryGetValue(id, out JsonObject item) || I(item, "acc_type_id") != index + 1 || account.Equipment.GetValueOrDefault(id) <= worn)
			{
				return new JsonObject { ["result"] = 0, ["error"] = "Cet équipement n'est pas disponible." };
			}
			horse.Accessories[label] = id;
		}
		return new JsonObject { ["result"] = 1, ["horse"] = horse.Id, ["equipement"] = id, ["type"] = label };
	}

	// Starts a catalogue activity: checks the horse is free and has the energy and morale it costs,
	// applies its effects, keeps the horse busy (a care: sets the healing cooldown), pays a lesson's
	// ranchs and draws a relaxation's jackpot
	private object UpdateActivity(CRequest a_request)
	{
		CAccount account = a_request.Account;
		CHorseState horse = MyHorse(a_request, "id_horse");
		if (!State.Activities.TryGetValue(a_request.Int("id_activity"), out JsonObject activity))
		{
			return Error("Activité inconnue.");
		}
		bool bCare = I(activity, "id") == 22 || I(activity, "id") == 23;
		int energy = I(activity, "energy"), morale = I(activity, "morale");
		if (Clock.Left(horse.ActivityEnd) > 0)
		{
			return Error("Ce cheval est occupé.");
		}
		if (bCare && Clock.Left(horse.HealingEnd) > 0)
		{
			return Error("Ce cheval a déjà reçu des soins.");
		}
		if (horse.Energy + energy < 0)
		{
			return Error("Ce cheval n'a pas assez d'énergie.");
		}
		if (horse.Morale + morale < 0)
		{
			return Error("Ce cheval n'a pas assez de moral.");
		}
		horse.Energy = Math.Min(100, horse.Energy + energy);
		horse.Morale = Math.Min(100, horse.Morale + morale);
		horse.Speed += I(activity, "speed");
		horse.Stamina += I(activity, "stamina");
		horse.Jump += I(activity, "jump");
		horse.Dressage += I(activity, "dressage");
		account.Ranch += I(activity, "ranch");
		if (bCare)
		{
			horse.HealingEnd = Clock.Now + I(activity, "seconds");
		}
		else
		{
			horse.Activity = I(activity, "id");
			horse.ActivityJob = State.NewId();
			horse.ActivityEnd = Clock.Now + I(activity, "seconds");
			horse.Slot = S(activity, "type").StartsWith("Détente") ? Spin(account) : null;
		}
		JsonObject json = State.HorseJson(horse, true);
		if (horse.Slot != null)
		{
			json["slot"] = horse.Slot.DeepClone();
		}
		json["mission_activite"] = State.MissionProgress(account, "activity");
		return new JsonObject { ["horse"] = json };
	}

	// Frees the horse from its running activity, but a speed lesson (the game offers no cancel for
	// it); a relaxation's jackpot is dropped
	private object CancelActivity(CRequest a_request)
	{
		CHorseState horse = MyHorse(a_request, "id_horse");
		if (Clock.Left(horse.ActivityEnd) == 0 || horse.ActivityJob != a_request.Int("id_activity"))
		{
			return Error("Aucune activité à annuler.");
		}
		if (S(State.Activities[horse.Activity], "type") == "Cours (Vitesse)")
		{
			return Error("Un cours de vitesse ne peut pas être annulé.");
		}
		horse.ActivityEnd = 0;
		horse.Slot = null;
		return State.HorseJson(horse, true);
	}

	// Gives one food of the stock (171: balls of the manger) to the horse
	private object FeedHorse(CRequest a_request)
	{
		CAccount account = a_request.Account;
		CHorseState horse = MyHorse(a_request, "id_horse");
		int id = a_request.Int("id_food");
		int nb = id == 171 ? account.Food : account.FoodItems.GetValueOrDefault(id);
		if (nb <= 0 || !State.Food.TryGetValue(id, out JsonObject food))
		{
			return Error("Vous n'avez pas cette nourriture.");
		}
		if (id == 171)
		{
			account.Food--;
		}
		else
		{
			account.FoodItems[id]--;
		}
		horse.Energy = Math.Min(100, horse.Energy + I(food, "energie"));
		horse.Morale = Math.Min(100, horse.Morale + I(food, "moral"));
		return new JsonObject { ["horse"] = State.HorseJson(horse, true) };
	}

	// The horses of the player or of a friend, keyed by id
	private object GetHorses(CRequest a_request)
	{
		CAccount me = a_request.Account;
		int id = a_request.Int("id_user");
		if (id != me.Id && !me.Friends.Contains(id) || !State.Accounts.TryGetValue(id, out CAccount owner))
		{
			return Error("Joueur inconnu.");
		}
		JsonObject horses = new JsonObject();
		foreach (CHorseState horse in owner.Horses)
		{
			horses[horse.Id.ToString()] = State.HorseJson(horse, true);
		}
		return horses;
	}

	// Asks a friend to breed one of their horses with one of the player's: both 3 years or older, of
	// opposite sexes, neither resting from a breeding, a free slot for the foal; the friend gets a
	// "breeding" notification naming both horses (horse1 the player's)
	private object AskBreeding(CRequest a_request)
	{
		CAccount me = a_request.Account;
		CHorseState mine = me.Horses.FirstOrDefault(h => h.Id == a_request.Int("id_horse1"));
		CAccount friend = me.Friends.Where(State.Accounts.ContainsKey).Select(f => State.Accounts[f]).FirstOrDefault(f => f.Horses.Any(h => h.Id == a_request.Int("id_horse2")));
		CHorseState other = friend?.Horses.First(h => h.Id == a_request.Int("id_horse2"));
		if (me.Guest || mine == null || other == null || mine.GenderId == other.GenderId || mine.Age < 3 || other.Age < 3
			|| Clock.Left(mine.BreedingEnd) > 0 || Clock.Left(other.BreedingEnd) > 0 || me.Horses.Count >= HorseSlots(me))
		{
			return new JsonObject { ["result"] = 0 };
		}
		friend.Notifications.Add(new CNotification { Id = State.NewId(), From = me.Id, Type = "breeding", Horse1 = mine.Id.ToString(), Horse2 = other.Id.ToString(),
			Message = me.Pseudo + " propose une saillie entre " + mine.Name + " et " + other.Name + "." });
		return new JsonObject { ["result"] = 1 };
	}

	// Sells a horse (not the last one) for its value; its equipment goes back to the inventory
	private object SellHorse(CRequest a_request)
	{
		CAccount account = a_request.Account;
		CHorseState horse = MyHorse(a_request, "id_horse");
		if (account.Horses.Count < 2)
		{
			return Error("Vous devez garder au moins un cheval.");
		}
		account.Horses.Remove(horse);
		account.Ranch += horse.Ranch;
		return new JsonObject { ["ranch"] = horse.Ranch };
	}
}
