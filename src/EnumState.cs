/*
 * Defines the game's shared enumerations: competition kinds, leagues, horse activities, horse
 * recovery sources, inventory categories, image locations and downloadable object kinds. They
 * carry no behavior. Each member's integer value follows declaration order from zero unless set
 * explicitly, so reordering or inserting members changes the number each later member maps to.
 */
using UnityEngine;

public enum enumCompetitionType
{
    Obstacles,
    Cross,
    Training,
    Speed,
    Complete,
    Beauty
}

public enum enumLeague
{
    Grenat,
    Saphir,
    Diamant,
    Ocre,
    Rubis
}

/// <summary>
/// Most groups list a light, a normal and a longer or harder variant in that order, so each group
/// takes three consecutive values.
/// </summary>
public enum ActivityType
{
    None = 0,

    // walk
    LightWalk,
    NormalWalk,
    LongWalk,

    // meadow
    LightMeadow,
    /// <summary>
    /// The explicit 5 equals what counting would give (None 0, then 1 to 4), so it pins the
    /// numbering without shifting it.
    /// </summary>
    NormalMeadow = 5,
    LongMeadow,

    // stable
    LightStable,
    NormalStable,
    LongStable,

    // speed training
    LightSpeedTraining,
    NormalSpeedTraining,
    IntensifSpeedTraining,

    // stamina training
    LightStaminaTraining,
    NormalStaminaTraining,
    IntensifStaminaTraining,

    // jump training
    LightJumpTraining,
    NormalJumpTraining,
    IntensifJumpTraining,

    // dressage training
    LightTrainingTraining,
    NormalTrainingTraining,
    IntensifTrainingTraining,

    // brush
    Cleaining,
    Brushing,

    // speed lession
    LightSpeedLessons,
    NormalSpeedLessons,
    HardSpeedLessons,

    // stamina lession
    LightStaminaLessons = 29,
    NormalStaminaLessons,
    HardStaminaLessons,

    // jump lession
    LightJumpLessons,
    NormalJumpLessons,
    HardJumpLessons,

    // training lession
    LightTrainingLessons,
    NormalTrainingLessons,
    HardTrainingLessons,
}


public enum HorseRecoveringSource
{
    FromStable,
    FromShop,
    OfFriendForBreed,
    AfterBreeding,
	ToAddToStable,
	ToAddToStableFromJackpot,
	Main = FromStable,
}

public enum InventoryItemType
{
    Equipement,
    Food,
    Buildings,
    Decorations,
    Trophies,
    Collections,
    Horses,
    Undefined = -1
}

public enum enumImageLocation
{
    LocalResources,
    Disk,
    NotSearchedYet
}

public enum enumObjectType
{
    Blason,
    Jackpot,
    JackpotResult,
    Blasons,
    CardImage,
    CardThumb,
    CollectionGain,
    BeautyContest,
    Notification,
    News,
    Gift,
    Trophy,
    Reward,
    MissionCharacter,
    MissionThumb,
    FoodThumb,
    Equipement,
    EquipmentThumbs,
    HorseDeclinationHair,
    Building,
    BuildingWithCereals,
    BuildingHDWithCerealsView1,
    BuildingHDWithCerealsView2,
    BuildingHDWithCerealsView3,
    BuildingUpdate,
    Cereals,
    HorseBase,
    HorseHair,
    HorseBody,
    HorseLeg,
    HorseShoe,
    HorseHead,
    HorseEyes,
    HorseColt,
    HorseSeat,
    HorseCarpet,
    HorseMane,
    HorseLegsAccesory,
    HorseHeadAccesory,
    HorseBridle
}
