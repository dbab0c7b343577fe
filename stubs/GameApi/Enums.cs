// Stand-in of the game's script API (not the game): enumerations, with only the members that the mod, the menu
// replacement, the tests or these stand-ins name; WeaponHash and VehicleModType hold more, as the mod goes through
// all their values and saves them by name.
// WeaponHash, VehicleHash and PedHash members are the game's name hash of their lower-cased name (weapons: of
// "weapon_" + name) unless noted; ScriptTaskNameHash's values are the stand-in's own but for LookAt and Wander.
namespace GTA
{
    /// <summary>
    /// Members count up from 0 in the order written, so only the names match SHVDN. There, each
    /// Control value is the game's control index, so an int cast to or from this enum means
    /// something else here.
    /// </summary>
    public enum Control
    {
        Aim, Attack, CharacterWheel, Context, Duck, Jump, ModifierKeys, Sprint, SpecialAbilitySecondary,
        MoveUpOnly, MoveDownOnly, MoveLeftOnly, MoveRightOnly,
        FrontendUp, FrontendDown, FrontendLeft, FrontendRight, FrontendAccept, FrontendCancel,
        FrontendRdown, FrontendRright,
    }

    public enum WeaponHash : uint
    {
        AcidPackage = 0xF7F1E25E,
        AdvancedRifle = 0xAF113F99,
        APPistol = 0x22D8FE39,
        AssaultRifle = 0xBFEFFF6D,
        AssaultrifleMk2 = 0x46C1F607,
        AssaultShotgun = 0xE284C527,
        AssaultSMG = 0xEFE7E2DF,
        Ball = 0x23C9F95C,
        Bat = 0x958A4A8F,
        BattleAxe = 0xCD274149,
        BattleRifle = 0x72B66B11,
        Bottle = 0xF9E6AA4B,
        BullpupRifle = 0x7F229F94,
        BullpupRifleMk2 = 0xBD8B2583,
        BullpupShotgun = 0x9D61E50F,
        BZGas = 0xA0973D5E,
        CandyCane = 0x6589186A,
        CarbineRifle = 0x83BF0278,
        CarbineRifleMk2 = 0x40B17017,
        CeramicPistol = 0x2B5EF5EC,
        CombatMG = 0x7FD62962,
        CombatMGMk2 = 0xE5C93640,
        CombatPDW = 0x0A3D4D34,
        CombatPistol = 0x5EF9FEC4,
        CombatShotgun = 0x05A96BA4,
        CompactEMPLauncher = 0x67E406CA,
        CompactGrenadeLauncher = 0x76056C83,
        CompactRifle = 0x624FE830,
        Crowbar = 0x84BD7BFD,
        Dagger = 0x92A27487,
        DoubleActionRevolver = 0x44546A8E,
        DoubleBarrelShotgun = 0xA615DF50,
        FertilizerCan = 0x184140A1,
        FireExtinguisher = 0x060EC506,
        Firework = 0x7F7497E5,
        Flare = 0x497FACC3,
        FlareGun = 0x47757124,
        Flashlight = 0x8BB05FD7,
        GolfClub = 0x440E4788,
        Grenade = 0x93E220BD,
        GrenadeLauncher = 0xA284510B,
        GrenadeLauncherSmoke = 0xEF8E9CCF,
        Gusenberg = 0x61012683,
        HackingDevice = 0x1CF5FA48,
        Hammer = 0x4E875F73,
        Hatchet = 0xF9DCBF2D,
        HazardousJerryCan = 0xFB28259E,
        HeavyPistol = 0xD205520E,
        HeavyRifle = 0xC78D71B4,
        HeavyShotgun = 0x3AABBBAA,
        HeavySniper = 0x0C472FE2,
        HeavySniperMk2 = 0x553AF6DF,
        HomingLauncher = 0x63AB0442,
        Knife = 0x99B507EA,
        KnuckleDuster = 0x67F7502A,
        Machete = 0xDD5DF8D9,
        MachinePistol = 0xDB1AA450,
        MarksmanPistol = 0xDC4DB296,
        MarksmanRifle = 0xC734385A,
        MarksmanRifleMk2 = 0x4B06B53F,
        MetalDetector = 0xDBA2E809,
        MG = 0x9D07F764,
        MicroSMG = 0x13532244,
        MilitaryRifle = 0x9D1F17E6,
        Minigun = 0x42BF8A85,
        MiniSMG = 0xBD248B55,
        Molotov = 0x24B17070,
        Musket = 0xA89CB99E,
        NavyRevolver = 0x917F6C8C,
        Nightstick = 0x678B81B1,
        NightVision = 0x921C0C6E,
        Parachute = 0xF44C59E3,
        PericoPistol = 0x6AD313CE,
        PetrolCan = 0x34A67B97,
        PipeBomb = 0xBA45E8B8,
        Pistol = 0x1B06D571,
        Pistol50 = 0x99AEEB3B,
        PistolMk2 = 0x307A846D,
        PoolCue = 0x94117305,
        PrecisionRifle = 0x6E7DDDEC,
        ProximityMine = 0x3AC66E5F,
        PumpShotgun = 0x1D073A89,
        PumpShotgunMk2 = 0x94995023,
        Railgun = 0x6D544C99,
        RailgunXmas3 = 0x364A55BA,
        Revolver = 0xC1B3C3D1,
        RevolverMk2 = 0xDB6AC070,
        RPG = 0xB1CA77B1,
        SawnOffShotgun = 0x7846A318,
        ServiceCarbine = 0x33FC0AAB,
        SMG = 0x2BE6766B,
        SMGMk2 = 0x09ECF555,
        SmokeGrenade = 0xFDBC8A50,
        SniperRifle = 0x05FC3C11,
        Snowball = 0x0787F0BB,
        SnowballLauncher = 0xA7568226,
        SNSPistol = 0xBFD21232,
        SNSPistolMk2 = 0x9C0C5F48,
        SpecialCarbine = 0xC0A3098D,
        SpecialCarbineMk2 = 0x7376DF06,
        StickyBomb = 0x2C3731D9,
        StoneHatchet = 0x01635031,
        StunGun = 0x3656C8C1,
        StunGunMultiplayer = 0x9C8ABAA5,
        SweeperShotgun = 0x9D877460,
        SwitchBlade = 0xDFE37640,
        TacticalSMG = 0x38B1EDF0,
        Unarmed = 0xA2719263,
        UnholyHellbringer = 0x682C9D05,
        UpNAtomizer = 0x711E9E86,
        VintagePistol = 0x083839C4,
        Widowmaker = 0x77F8A161,
        WM29Pistol = 0x2FD094AD,
        Wrench = 0x19044EE0,
    }

    public enum VehicleHash : uint
    {
        Akuma = 0x63ABADE7,
        Alpha = 0x2DB8D1AA,
        Asbo = 0x42ACA95F,
        Asea = 0x94204D89,
        Asterope = 0x8E9254FB,
        Avarus = 0x81E38F7F,
        Bagger = 0x806B9CC3,
        Baller = 0xCFCA3668,
        Baller2 = 0x08852855,
        Baller7 = 0x1573422D,
        Bati2 = 0xCADD5D2D,
        BF400 = 0x05283265,
        Blista = 0xEB70965F,
        Boxville = 0x898ECCEA,
        Boxville2 = 0xF21B33BE,
        Boxville3 = 0x07405E08,
        Boxville4 = 0x1A79847A,
        Brioso = 0x5C55CB39,
        Buccaneer = 0xD756460C,
        Buffalo = 0xEDD516C6,
        Buffalo2 = 0x2BEC3CBE,
        Burrito = 0xAFBB2CA4,
        Burrito2 = 0xC9E8FF76,
        Burrito3 = 0x98171BD3,
        Burrito4 = 0x353B561D,
        Cargobob = 0x60A7EA10, // hash of "cargobob2": the mod casts this member to int as a constant, so it must stay below 2^31
        Cavalcade = 0x779F23AA,
        Cavalcade2 = 0xD0EB2BE5,
        Club = 0x82E47E85,
        CogCabrio = 0x13B57D8A,
        Deathbike = 0xFE5F0722,
        Dilettante = 0xBC993509,
        Dominator = 0x04CE68AC,
        Double = 0x9C669788,
        Dubsta = 0x462FE277,
        Dubsta2 = 0xE882E5F6,
        Economer = 0x20002A1D,
        Enduro = 0x6882FA73,
        Esskey = 0x794CB30C,
        F620 = 0xDCBCBE48,
        Faggio = 0x9229E4EB,
        FCR = 0x25676EAF,
        FCR2 = 0xD2D5E00E,
        Felon = 0xE8A8BDA8,
        Felon2 = 0xFAAD85EE,
        Feltzer2 = 0x8911B9F5,
        FQ2 = 0xBC32A33B,
        Fugitive = 0x71CB2FFB,
        Fusilade = 0x1DC0BA53,
        Gauntlet = 0x94B395C5,
        Gauntlet4 = 0x734C5E50,
        Gresley = 0xA3FC0F4D,
        Guymas = 0x69DBD43E,
        Habanero = 0x34B7390F,
        Intruder = 0x34DD8AA1,
        Issi2 = 0xB9CB3B69,
        Jackal = 0xDAC67112,
        Journey = 0xF8D48E7A,
        Kalahari = 0x05852838,
        Komoda = 0xCE44C4B9,
        Kuruma = 0xAE2BFE94,
        Landstalker = 0x4BA4E8DC,
        Manchez2 = 0x40C332A3,
        Massacro = 0xF77ADE32,
        Mesa = 0x36848602,
        Mesa3 = 0x84F42E51,
        Minivan2 = 0xBCDE91F0,
        Nemesis = 0xDA288376,
        Oracle = 0x506434F6,
        Oracle2 = 0xE18195B2,
        PCJ = 0xC9CEAF06,
        Penumbra = 0xE9805550,
        Penumbra2 = 0xDA5EC7DA,
        Prairie = 0xA988D3A2,
        Premier = 0x8FB66F9B,
        Previon = 0x546DA331,
        Radi = 0x9D96B45B,
        Regina = 0xFF22D208,
        Rocoto = 0x7F5C91F1,
        Sanchez = 0x2EF89E46,
        Schafter2 = 0xB52B5113,
        Schafter7 = 0x63E9AE91,
        Seminole = 0x48CECED3,
        Sentinel = 0x50732C82,
        Sentinel2 = 0x3412AE2D,
        Serrano = 0x4FB1A214,
        Speedo = 0xCFB3870C,
        Sultan = 0x39DA2754,
        Sultan2 = 0x3404691C,
        Sultan3 = 0xEEA75E63,
        SultanRS = 0xEE6024BC,
        Surge = 0x8F0E3594,
        Tampa = 0x39F9C898,
        Tornado = 0x1BB290BC,
        Tornado3 = 0x690A4153,
        Tornado4 = 0x86CF7CDD,
        Vigero = 0xCEC6B9B7,
        Voltic = 0x9F4B77BE,
        Vortex = 0xDBA9DBFC,
        Washington = 0x69F06B57,
        Xls = 0x47BBCF2E,
        Zion = 0xBD1B39C3,
    }

    public enum PedHash : uint
    {
        Bikehire01 = 0xF7BCDE56,
        CarBuyerCutscene = 0xC1F3A6D5,
        ChiCutscene01GMY = 0x11B409FE,
        ChinKorean01GMY = 0x4DF08CD2,
        ChiNorthy01GMY = 0xBBAE0326,
        Dealer01SMY = 0xFC598CEC,
        FresAbiri01SMM = 0x6EF3FFAE,
        RsRanger01AMY = 0xA4C9E553,
        Sheriff01SFY = 0xB3BFA4E5,
        Shopkeep01 = 0x38E1EE1F,
        SwatSMM01 = 0xBE48D622,
    }

    /// <summary>
    /// Values here run from 0. In SHVDN, each WeaponGroup member is the game's hash of the group
    /// name.
    /// </summary>
    public enum WeaponGroup
    {
        Unarmed, Melee, Pistol, Stungun, SMG, AssaultRifle, MG, Shotgun, Sniper, Heavy, Thrown, PetrolCan, FireExtinguisher,
    }

    /// <summary>
    /// These enumerations have no members in this stub, while SHVDN names the game's values in
    /// them. Code can only reach them through cast numbers.
    /// </summary>
    public enum WeaponComponentHash : uint { }
    public enum WeaponTint { }
    public enum MaterialHash : uint { }
    public enum PickupType : uint { }
    public enum PickupPlacementFlags { }

    /// <summary>
    /// Only Standard carries the game's sprite number. The rest follow on as 2, 3 and so on, unlike
    /// SHVDN, where each member holds the game's own sprite id.
    /// </summary>
    public enum BlipSprite { Standard = 1, AmmuNation, Barber, Brawling, Clothes, Crashed, Drone, LosSantosCustoms, PersonalVehicleCar }
    public enum BlipColor { White, Red, Green, Blue, Yellow, Blue3 }

    /// <summary>
    /// Respect is 0 here. SHVDN opens with Companion at 0, so each member here is one below the
    /// game's value.
    /// </summary>
    public enum Relationship { Respect, Like, Neutral, Dislike, Hate }
    public enum Formation { Default }
    public enum CombatAbility { Professional = 2 }
    public enum CombatMovement { WillAdvance = 2 }
    public enum CombatRange { Medium = 1, VeryFar = 3 }
    /// <summary>
    /// These are empty as well, so the no-op setters that take them only ever see cast numbers.
    /// </summary>
    public enum CombatAttributes { }
    public enum FleeAttributes { }
    public enum PedConfigFlagToggles { }
    public enum TaskCombatFlags { }
    public enum TaskThreatResponseFlags { }
    public enum SetPlayerControlFlags { None }

    [System.Flags]
    public enum AnimationFlags
    {
        None = 0,
        StayInEndFrame = 2,
        UpperBodyOnly = 16,
        AllowRotation = 32,
        CancelableWithMovement = 128,
    }
    public enum EntityAnimationType { }

    public enum ScriptTaskStatus
    {
        Performing = 1,
        InProgress = Performing,
        Finished = 7,
        FinishedTask = Finished,
    }

    /// <summary>Script task names; Wander and LookAt carry the values the mod tests for.</summary>
    public enum ScriptTaskNameHash : uint
    {
        ExitVehicle = 1,
        StandStill,
        Combat,
        CombatHatedTargets,
        Flee,
        LookAt = 150319005,
        Wander = 0xBBA3B7CA,
    }

    /// <summary>
    /// These members are 0 and 1 here, whereas SHVDN gives each the game's bone id. Only the names
    /// carry over, and the bone stub uses them as bone names.
    /// </summary>
    public enum Bone { SkelHead, SkelSpine3 }

    [System.Flags]
    public enum IntersectFlags
    {
        Everything = -1,
        Map = 1,
        MissionEntities = 2,
        Objects = 16,
    }
    [System.Flags]
    public enum ShapeTestOptions { IgnoreGlass = 1, IgnoreSeeThrough = 2, IgnoreNoCollision = 4 }
    public enum ShapeTestStatus { Ready = 2 }

    public enum ExplosionType { Rocket = 4, Flare = 22 }
    public enum ForceType { MaxForceRot = 3 }

    public enum VehicleSeat { Driver = -1 }
    public enum VehicleType { Bike = 1, QuadBike, Heli, Plane }
    public enum VehicleClass { Sports = 6, Super = 7 }
    public enum VehicleLockStatus { Unlocked = 1, Locked }
    public enum VehicleDoorIndex { Hood = 4, BackRightDoor = 3 }
    public enum CargobobHook { Hook }
    public enum VehicleModType
    {
        Spoilers, FrontBumper, RearBumper, SideSkirt, Exhaust, Frame, Grille, Hood, Fender, RightFender, Roof,
        Engine, Brakes, Transmission, Horns, Suspension, Armor, FrontWheel = 23, RearWheel,
    }
    public enum VehicleToggleModType { Turbo = 18, XenonHeadlights = 22 }
    public enum VehicleNeonLight { Left, Right, Front, Back }
    public enum VehicleWheelType { }
    public enum VehicleColor { }

    public enum PedMoveBlendRatio { Run = 2 }
}

namespace GTA.UI
{
    public enum Alignment { Center, Left }
    public enum Font { ChaletComprimeCologne = 4 }
}
