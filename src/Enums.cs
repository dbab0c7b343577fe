/// <summary>
/// Kind of a placed build. Saved as a number and set from the craft menu index plus one, so the
/// order must follow the placeable entries of JsonDatas.SourceType (Barrier to QuadcopterTable).
/// </summary>
public enum CraftType
{
    None = 0,
    Barrier,
    Campfire,
    Wall,
    Door,
    Floor,
    Gate,
    Sandbox,
    Storage,
    Tent,
    Workbench,
    GunsmithBench,
    QuadcopterTable
}

/// <summary>
/// How a secondary menu element writes its count: against the recipe, against the backpack
/// capacity, alone, or as custom text. None has no case of its own and shows the plain count.
/// </summary>
public enum ElementShowType
{
    None,
    Full,
    BackpackMax,
    CountOnly,
    CustomText
}

/// <summary>
/// Kind of option bought at the gunsmith bench.
/// </summary>
public enum GB_Types
{
    Component,
    Camo,
    CamoTint,
    Tint
}

/// <summary>
/// Cost class of a gunsmith option, picked by GunsmithMenu.Get_GB_Type.
/// </summary>
public enum GunsmithType
{
    None,
    DefaultComp,
    Comp,
    CompCamo,
    Flashlight,
    Suppressor,
    Camo,
    CamoTint,
    Tint
}
