/*
 * Creates the mod's seven relationship groups and sets how each regards the others and the
 * player's group. Each SetRelationshipBetweenGroups call sets only how the calling group treats
 * the target, so pairs are often uneven: zombies are neutral towards the player while the player's
 * group hates zombies. Only the cargobob-driver call passes true, making its Like go both ways.
 * Config reads the player ped's group, so it has to run once the player exists.
 */
using GTA;

public class RelationShips
{
    public static RelationshipGroup SurvivorGroup { get; set; }
    public static RelationshipGroup EnemySurvivorGroup { get; set; }
    public static RelationshipGroup DealerGroup { get; set; }
    public static RelationshipGroup CargobobDriverGroup { get; set; }
    public static RelationshipGroup ZombieGroup { get; set; }
    public static RelationshipGroup AnimalGroup { get; set; }
    public static RelationshipGroup HostileAnimalGroup { get; set; }

    public static void Config()
    {
        // The static properties hold these group handles and stay null until Config runs.
        ZombieGroup = World.AddRelationshipGroup("ZOMBIES");
        SurvivorGroup = World.AddRelationshipGroup("SURVIVORS");
        DealerGroup = World.AddRelationshipGroup("DEALERS");
        CargobobDriverGroup = World.AddRelationshipGroup("CARGOBOB_DRIVERS");
        EnemySurvivorGroup = World.AddRelationshipGroup("ENEMY_SURVIVORS");
        AnimalGroup = World.AddRelationshipGroup("ANIMALS");
        HostileAnimalGroup = World.AddRelationshipGroup("INFECTED_ANIMALS");



        // Zombies are neutral to the player, survivors, dealers and infected animals; no relation
        // from zombies to plain animals or enemy survivors is set here.
        ZombieGroup.SetRelationshipBetweenGroups(DracarysModHelper.player.RelationshipGroup, Relationship.Neutral);
        ZombieGroup.SetRelationshipBetweenGroups(SurvivorGroup, Relationship.Neutral);
        ZombieGroup.SetRelationshipBetweenGroups(HostileAnimalGroup, Relationship.Neutral);
        ZombieGroup.SetRelationshipBetweenGroups(DealerGroup, Relationship.Neutral);

        // Survivors and dealers respect the player, each other and even enemy survivors, and hate
        // zombies and infected animals.
        SurvivorGroup.SetRelationshipBetweenGroups(DracarysModHelper.player.RelationshipGroup, Relationship.Respect);
        SurvivorGroup.SetRelationshipBetweenGroups(EnemySurvivorGroup, Relationship.Respect);
        SurvivorGroup.SetRelationshipBetweenGroups(DealerGroup, Relationship.Respect);
        SurvivorGroup.SetRelationshipBetweenGroups(ZombieGroup, Relationship.Hate);
        SurvivorGroup.SetRelationshipBetweenGroups(HostileAnimalGroup, Relationship.Hate);

        DealerGroup.SetRelationshipBetweenGroups(DracarysModHelper.player.RelationshipGroup, Relationship.Respect);
        DealerGroup.SetRelationshipBetweenGroups(EnemySurvivorGroup, Relationship.Respect);
        DealerGroup.SetRelationshipBetweenGroups(SurvivorGroup, Relationship.Respect);
        DealerGroup.SetRelationshipBetweenGroups(ZombieGroup, Relationship.Hate);
        DealerGroup.SetRelationshipBetweenGroups(HostileAnimalGroup, Relationship.Hate);

        // Enemy survivors return that respect to survivors and dealers, but hate the player and
        // stay neutral to zombies and infected animals.
        EnemySurvivorGroup.SetRelationshipBetweenGroups(SurvivorGroup, Relationship.Respect);
        EnemySurvivorGroup.SetRelationshipBetweenGroups(DealerGroup, Relationship.Respect);
        EnemySurvivorGroup.SetRelationshipBetweenGroups(ZombieGroup, Relationship.Neutral);
        EnemySurvivorGroup.SetRelationshipBetweenGroups(HostileAnimalGroup, Relationship.Neutral);
        EnemySurvivorGroup.SetRelationshipBetweenGroups(DracarysModHelper.player.RelationshipGroup, Relationship.Hate);

        // The player's side likes survivors, dealers and animals, and hates enemy survivors,
        // zombies and infected animals.
        DracarysModHelper.player.RelationshipGroup.SetRelationshipBetweenGroups(SurvivorGroup, Relationship.Like);
        DracarysModHelper.player.RelationshipGroup.SetRelationshipBetweenGroups(DealerGroup, Relationship.Like);
        DracarysModHelper.player.RelationshipGroup.SetRelationshipBetweenGroups(EnemySurvivorGroup, Relationship.Hate);
        DracarysModHelper.player.RelationshipGroup.SetRelationshipBetweenGroups(AnimalGroup, Relationship.Like);
        DracarysModHelper.player.RelationshipGroup.SetRelationshipBetweenGroups(ZombieGroup, Relationship.Hate);
        DracarysModHelper.player.RelationshipGroup.SetRelationshipBetweenGroups(HostileAnimalGroup, Relationship.Hate);


        AnimalGroup.SetRelationshipBetweenGroups(DracarysModHelper.player.RelationshipGroup, Relationship.Respect);
        AnimalGroup.SetRelationshipBetweenGroups(DealerGroup, Relationship.Respect);
        AnimalGroup.SetRelationshipBetweenGroups(SurvivorGroup, Relationship.Respect);
        AnimalGroup.SetRelationshipBetweenGroups(ZombieGroup, Relationship.Neutral);
        // Plain animals only dislike infected animals rather than hating them.
        AnimalGroup.SetRelationshipBetweenGroups(HostileAnimalGroup, Relationship.Dislike);

        // Infected animals hate every human group, including the player, and like zombies, though
        // zombies stay only neutral back.
        HostileAnimalGroup.SetRelationshipBetweenGroups(DracarysModHelper.player.RelationshipGroup, Relationship.Hate);
        HostileAnimalGroup.SetRelationshipBetweenGroups(DealerGroup, Relationship.Hate);
        HostileAnimalGroup.SetRelationshipBetweenGroups(SurvivorGroup, Relationship.Hate);
        HostileAnimalGroup.SetRelationshipBetweenGroups(EnemySurvivorGroup, Relationship.Hate);
        HostileAnimalGroup.SetRelationshipBetweenGroups(ZombieGroup, Relationship.Like);

        // The extra true sets Like in both directions between cargobob drivers and the player; no
        // other relation is set for this group.
        CargobobDriverGroup.SetRelationshipBetweenGroups(DracarysModHelper.player.RelationshipGroup, Relationship.Like, true);
    }
}
