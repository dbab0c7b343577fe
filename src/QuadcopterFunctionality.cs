/*
 * Keeps a companion drone prop flying beside the player every frame and runs its spotlight, its
 * auto-aiming gun and its battery HUD. QuadcopterFunctionnality.OnTick is the entry point: it
 * spawns the prop when the saved data holds an equipped, charged drone and none is spawned. It
 * deletes the prop when the player is in a vehicle, more than 50 m away, has unequipped it, or the
 * battery is empty. While the prop lives, OnTick steers it with RopePhysics.ApplyRopePhysics and
 * then calls QT_Light, QT_Shooting and the battery bar. All state is shared through
 * JsonDatas.ZombiModDatas.Quadcopter, whose opt-in JSON fields keep equipment, battery and
 * durability, while Prop and Target are never serialized.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using static JsonDatas;
using static Zombies;
using static ItemsFunctionnality;
using static DracarysModHelper;
using Newtonsoft.Json;
using LemonUI.Elements;
using LemonUI;

/// <summary>
/// Holds the damped-spring steering that OnTick uses both to follow the player and to park the
/// drone on a crafting table.
/// </summary>
public static class RopePhysics
{
    /// <summary>
    /// Ajoute des effets de corde/élastique entre deux entités.
    /// </summary>
    /// <param name="entity">Entité principale.</param>
    /// <param name="target">Entité cible (Target).</param>
    /// <param name="destinationOffset">Position relative de chaîne (0,0,-0.5f).</param>
    /// <param name="angularFrequency">Fréquence angulaire (7f).</param>
    /// <param name="dampingRatio">Atténuation (0.09f).</param>
    /// <param name="deltaTime">Temps écoulé (LastFrameTime).</param>
    public static void ApplyRopePhysics(Entity entity, Entity target, Vector3 destinationOffset, float angularFrequency, float dampingRatio, float deltaTime, Vector3 CustomPos = new Vector3(), Vector3 CustomRot = new Vector3())
    {
        // Calcul de la position offset avec l'objet visé
        Vector3 destinationPosition = (CustomPos == Vector3.Zero) ? target.GetOffsetPosition(destinationOffset) : CustomPos + destinationOffset;

        // On enregistre la position et la vélocité
        Vector3 entityPosition = entity.Position;
        Vector3 entityVelocity = entity.Velocity;

        //Calcul de l'impulsion
        Vector3 delta = destinationPosition - entityPosition;
        // This is a spring-damper: ω²·Δ pulls toward the goal and 2ζω·v resists the current
        // velocity. With ω=7 and ζ=0.09, a 1 m gap at rest gives 49 per axis, and a 2 m/s velocity
        // subtracts 2·0.09·7·2 = 2.52. The next call scales the result by deltaTime, so at 60 fps
        // the 49 becomes about 0.82 per frame.
        Vector3 impulsion = angularFrequency * angularFrequency * delta - 2 * dampingRatio * angularFrequency * entityVelocity;

        // Appliquer la force directement
        entity.ApplyForce(impulsion * deltaTime, new Vector3(0, 0, 0), ForceType.MaxForceRot);

        // Only the camera's yaw is kept, so the drone stays level. The extra 180 degrees turns the
        // prop's negative forward vector toward the camera's view, and QT_Light uses that negative
        // forward vector as its beam direction.
        var quadRotation = GameplayCamera.Rotation;
        quadRotation.X = 0;
        quadRotation.Y = 0;
        quadRotation.Z += 180;

        Quaternion startRotation = entity.Quaternion; // Rotation actuelle
        // A CustomRot of exactly (0,0,0) counts as unset and falls back to the camera yaw, so a
        // true zero rotation cannot be requested.
        Quaternion endRotation = CustomRot == new Vector3() ? Quaternion.Euler(quadRotation) : Quaternion.Euler(CustomRot); // Rotation cible
        // The slerp fraction is deltaTime·5, about 0.083 at 60 fps, so each frame closes roughly
        // 8% of the remaining angle. No rotation is applied at all while
        // DroneCameraPhysics.droneActive is set.
        float rotationSpeed = 5f; // Vitesse de rotation

        // Application de la rotation avec interpolation progressive
        if (!DroneCameraPhysics.droneActive) entity.Quaternion = Quaternion.Slerp(startRotation, endRotation, deltaTime * rotationSpeed);
    }
}

/// <summary>
/// With OptIn, only [JsonProperty] members persist. The bars, textures, counters, Prop and Target
/// are rebuilt by the constructor or at runtime after loading.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Quadcopter
{
    /// <summary>
    /// Class for our Quadcopter item
    /// </summary>
    public Prop Prop { get; set; } = null;

    /// <summary>
    /// Class for the Quadcopter target
    /// </summary>
    public Ped Target { get; set; } = null;

    /// <summary>
    /// QT Equiped or not
    /// </summary>
    [JsonProperty]
    public bool Equiped { get; set; } = true;

    /// <summary>
    /// QT Battery (raw value)
    /// </summary>
    [JsonProperty]
    public float Battery { get; set; } = 100f;

    /// <summary>
    /// QT Weapon equiped (not null value) or not (null value)
    /// </summary>
    [JsonProperty]
    public QT_Weapon Weapon { get; set; } = null;

    /// <summary>
    /// QT Light equiped (not null value) or not (null value)
    /// </summary>
    [JsonProperty]
    public QT_Light Light { get; set; } = null;

    /// <summary>
    /// Offset of the model and the player
    /// </summary>
    [JsonProperty]
    public Vector3 Offset { get; set; } = new Vector3(1, 0, 1);

    /// <summary>
    /// Offset on screen for the QT Battery bar 
    /// </summary>
    public static PointF ProgressBarOffset { get; set; } = new PointF(.93f, .04f);

    /// <summary>
    /// QT Battery bar
    /// </summary>
    public GTAProgressBar BatteryPB = new GTAProgressBar();

    /// <summary>
    /// QT Battery texture
    /// </summary>
    public ScaledTexture BatteryTexture = new ScaledTexture("zombimod", "Battery");

    /// <summary>
    /// Color multiplier for the bar
    /// </summary>
    private float ColMult = 0.25f;

    /// <summary>
    /// Variable for the last decrease of the battery
    /// </summary>
    private float LastBatteryDecrease = 0;

    /// <summary>
    /// Screen.Resolution is read only here, so the bar layout is fixed when the object is created.
    /// BatteryPB.Value takes the default Battery at this point, and UpdateBar re-syncs it every
    /// frame.
    /// </summary>
    public Quadcopter()
    {
        float width = Screen.Resolution.Width;
        float height = Screen.Resolution.Height;

        BatteryPB.Scale = new SizeF(207.7f, 18);
        BatteryPB.Inset = 4;
        // The bar is centred on 93% of the screen width and starts at 2% + 4% = 6% of the height.
        // At 1920×1080 that gives x = 1785.6 − 103.85 = 1681.75 and y = 21.6 + 43.2 = 64.8.
        BatteryPB.InitBar(new PointF(width * ProgressBarOffset.X - (BatteryPB.Scale.Width / 2), (height * .02f) + (height * ProgressBarOffset.Y)));
        Color bgBarColor = Color.FromArgb(100, Color.Black);
        BatteryPB.BackgroundRec.Color = bgBarColor;
        BatteryPB.Value = Battery;

        BatteryTexture.Size = new SizeF(40, 40);
        // The 40×40 icon sits 43 px left of the bar background and 10 px above it. The light and
        // weapon bars use the same layout.
        BatteryTexture.Position = new PointF(BatteryPB.BackgroundRec.Position.X - 43, BatteryPB.BackgroundRec.Position.Y - 10);
    }

    /// <summary>
    /// Draws the bar only when called, so it must run every frame. OnTick calls it only while
    /// IsZombiesEnabled, and the battery drains only on frames where it runs.
    /// </summary>
    public void UpdateBar()
    {
        Battery = Clamp(Battery, 0, 100);
        BatteryPB.Value = Battery;
        float maxWidth = BatteryPB.MainRectBack.Size.Width;
        // The fill width is proportional to Battery: at 50, it covers half of MainRectBack's
        // width.
        float newWidth = maxWidth * BatteryPB.Value / 100;
        BatteryPB.MainRect.Size = new SizeF(newWidth, BatteryPB.MainRect.Size.Height);
        float t = BatteryPB.Value / 100;
        Color baseColor = Color.FromArgb(0, 160, 255);
        // fromColor is the base colour at 25%, which is (0, 40, 63) after integer truncation. t
        // runs from 0 when empty to 1 when full, so a low battery shows the darker colour.
        Color fromColor = Color.FromArgb((int)(baseColor.R * ColMult), (int)(baseColor.G * ColMult), (int)(baseColor.B * ColMult)); // Couleur de départ
        int newR = (int)Lerp(fromColor.R, baseColor.R, t);
        int newG = (int)Lerp(fromColor.G, baseColor.G, t);
        int newB = (int)Lerp(fromColor.B, baseColor.B, t);

        BatteryPB.MainRect.Color = Color.FromArgb(newR, newG, newB);
        // The back rectangle always uses 75% of the fill colour's channels.
        BatteryPB.MainRectBack.Color = Color.FromArgb((int)(newR * .75), (int)(newG * .75), (int)(newB * .75));
        // Frame times add up until one full second has passed, and then 0.03 is removed and the
        // accumulator is reset to 0, dropping any overshoot. A full battery of 100 lasts about
        // 3333 seconds of frames on which this runs.
        LastBatteryDecrease += Game.LastFrameTime;
        if (LastBatteryDecrease >= 1)
        {
            Battery -= .03f;
            Battery = Clamp(Battery, 0, 100);
            LastBatteryDecrease = 0;
        }
        BatteryPB.Draw();
        BatteryTexture.Draw();
    }

    /// <summary>
    /// The light module is saved inside the Quadcopter. Its bar sits at 8% + 4% = 12% of the screen
    /// height, below the weapon bar at 9%.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class QT_Light
    {
        /// <summary>
        /// Class for our Quadcopter light
        /// </summary>
        public QT_Light()
        {
            float width = Screen.Resolution.Width;
            float height = Screen.Resolution.Height;

            LightPB.Scale = new SizeF(207.7f, 18);
            LightPB.Inset = 4;
            LightPB.InitBar(new PointF(width * ProgressBarOffset.X - (LightPB.Scale.Width / 2), (height * .08f) + (height * ProgressBarOffset.Y)));
            Color bgBarColor = Color.FromArgb(100, Color.Black);
            LightPB.BackgroundRec.Color = bgBarColor;
            LightPB.Value = Durability;

            FlashlightTexture.Size = new SizeF(40, 40);
            FlashlightTexture.Position = new PointF(LightPB.BackgroundRec.Position.X - 43, LightPB.BackgroundRec.Position.Y - 10);
        }

        /// <summary>
        /// QT Light Battery (raw value)
        /// </summary>
        [JsonProperty]
        public float Durability { get; set; } = 100f;

        /// <summary>
        /// QT Light enabled or not
        /// </summary>
        [JsonProperty]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// QT Light brighness
        /// </summary>
        [JsonProperty]
        public float Brightness { get; set; } = .4f;

        /// <summary>
        /// QT Light spotlight radius
        /// </summary>
        [JsonProperty]
        public float Radius { get; set; } = 15f;

        public GTAProgressBar LightPB = new GTAProgressBar();
        public ScaledTexture FlashlightTexture = new ScaledTexture("zombimod", "Flashlight");
        private float ColMult = 0.25f;
        private float LastLightDecrease = 0;

        /// <summary>
        /// Drains 0.05 durability per second only while the light is enabled, so 100 lasts about
        /// 2000 seconds. The Enabled flag is read through JsonDatas.ZombiModDatas.Quadcopter.Light,
        /// so this instance is expected to be the one stored there.
        /// </summary>
        public void UpdateBar()
        {
            Clamp(Durability, 0, 100);
            LightPB.Value = Durability;
            float maxWidth = LightPB.MainRectBack.Size.Width;
            float newWidth = maxWidth * LightPB.Value / 100;
            LightPB.MainRect.Size = new SizeF(newWidth, LightPB.MainRect.Size.Height);
            float t = LightPB.Value / 100;
            Color baseColor = Color.White;
            Color fromColor = Color.FromArgb((int)(baseColor.R * ColMult), (int)(baseColor.G * ColMult), (int)(baseColor.B * ColMult)); // Couleur de départ
            int newR = (int)Lerp(fromColor.R, baseColor.R, t);
            int newG = (int)Lerp(fromColor.G, baseColor.G, t);
            int newB = (int)Lerp(fromColor.B, baseColor.B, t);

            LightPB.MainRect.Color = Color.FromArgb(newR, newG, newB);
            LightPB.MainRectBack.Color = Color.FromArgb((int)(newR * .75), (int)(newG * .75), (int)(newB * .75));
            LastLightDecrease += Game.LastFrameTime;
            // The accumulator keeps growing while the light is disabled, so the first second after
            // the light is turned back on drains at once.
            if (LastLightDecrease >= 1 && JsonDatas.ZombiModDatas.Quadcopter.Light.Enabled)
            {
                Durability -= .05f;
                LastLightDecrease = 0;
                if (Durability <= 0)
                {
                    // Removing the module and saving makes QT_Light find null from the next frame
                    // on. The early return skips drawing the bar on this last frame.
                    JsonDatas.ZombiModDatas.Quadcopter.Light = null;
                    SaveJson();
                    return;
                }
            }
            LightPB.Draw();
            FlashlightTexture.Draw();
        }
    }

    /// <summary>
    /// Holds the state of one installed weapon (durability, selected hash, shooting flags). Its
    /// fixed stats come from the static QuadcopterFunctionnality.QT_Weapons catalog, keyed by
    /// WeaponEquiped.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class QT_Weapon
    {
        /// <summary>
        /// Class for Quadcopter Weapon
        /// </summary>
        public QT_Weapon()
        {
            float width = Screen.Resolution.Width;
            float height = Screen.Resolution.Height;

            WeaponPB.Scale = new SizeF(207.7f, 18);
            WeaponPB.Inset = 4;
            // This bar sits at 5% + 4% = 9% of the screen height, between the battery bar and the
            // light bar.
            WeaponPB.InitBar(new PointF(width * ProgressBarOffset.X - (WeaponPB.Scale.Width / 2), (height * .05f) + (height * ProgressBarOffset.Y)));
            Color bgBarColor = Color.FromArgb(100, Color.Black);
            WeaponPB.BackgroundRec.Color = bgBarColor;
            WeaponPB.Value = Durability;

            WeaponTexture.Size = new SizeF(40, 40);
            WeaponTexture.Position = new PointF(WeaponPB.BackgroundRec.Position.X - 43, WeaponPB.BackgroundRec.Position.Y - 10); 
        }

        /// <summary>
        /// QT Weapon Durability bar 
        /// </summary>
        public GTAProgressBar WeaponPB = new GTAProgressBar();

        /// <summary>
        /// QT Weapon texture 
        /// </summary>
        public ScaledTexture WeaponTexture = new ScaledTexture("zombimod", "Weapon");

        /// <summary>
        /// QT Weapon durability (raw value)
        /// </summary>
        [JsonProperty]
        public float Durability { get; set; } = 100;

        /// <summary>
        /// Color multiplier for the QT Weapon Durability Bar
        /// </summary>
        private float ColMult = 0.25f;

        /// <summary>
        /// QT Weapon Equiped
        /// </summary>
        [JsonProperty]
        public WeaponHash WeaponEquiped { get; set; } = WeaponHash.StunGun;

        /// <summary>
        /// QT Weapon shooting possible or not
        /// </summary>
        [JsonProperty]
        public bool ShootingEnabled { get; set; } = false;

        /// <summary>
        /// QT Weapon Shooting range for Auto shooting
        /// </summary>
        [JsonProperty]
        public float ShootingRange { get; set; } = 7f;

        /// <summary>
        /// Durability drops per shot fired, not per second. isShooting is true only on frames where
        /// QT_Shooting actually fired.
        /// </summary>
        public void UpdateBar(bool isShooting)
        {
            Clamp(Durability, 0, 100);
            WeaponPB.Value = Durability;
            float maxWidth = WeaponPB.MainRectBack.Size.Width;
            float newWidth = maxWidth * WeaponPB.Value / 100;
            WeaponPB.MainRect.Size = new SizeF(newWidth, WeaponPB.MainRect.Size.Height);
            float t = WeaponPB.Value / 100;
            Color baseColor = Color.White;
            Color fromColor = Color.FromArgb((int)(baseColor.R * ColMult), (int)(baseColor.G * ColMult), (int)(baseColor.B * ColMult)); // Couleur de départ
            int newR = (int)Lerp(fromColor.R, baseColor.R, t);
            int newG = (int)Lerp(fromColor.G, baseColor.G, t);
            int newB = (int)Lerp(fromColor.B, baseColor.B, t);

            WeaponPB.MainRect.Color = Color.FromArgb(newR, newG, newB);
            WeaponPB.MainRectBack.Color = Color.FromArgb((int)(newR * .75), (int)(newG * .75), (int)(newB * .75));
            if (isShooting)
            {
                // The cost comes from the catalog: 0.05 for StunGun (2000 shots from 100) and 5
                // for Pistol (20 shots). WeaponEquiped must be a key of QT_Weapons, or the
                // dictionary indexer throws.
                Durability -= QuadcopterFunctionnality.QT_Weapons[JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped].DurabilityDecreaseRate;
                if (Durability <= 0)
                {
                    // Same removal pattern as the light: clear the slot, save, and skip drawing.
                    // QT_Shooting then does nothing until a new weapon is installed.
                    JsonDatas.ZombiModDatas.Quadcopter.Weapon = null;
                    SaveJson();
                    return;
                }
            }
            WeaponPB.Draw();
            WeaponTexture.Draw();
        }
    }
}

/// <summary>
/// Script subclass whose Tick event drives all drone behaviour. The constructor deletes every prop
/// with droneModel, so the only drone left is the one OnTick spawns.
/// </summary>
public class QuadcopterFunctionnality : Script
{
    public QuadcopterFunctionnality()
    {
        foreach (Prop obj in World.GetAllProps(droneModel))
            obj.Delete();
        Tick += OnTick;
    }

    /// <summary>
    /// Every prop in the world with this model is treated as the drone and deleted on cleanup, at
    /// construction and before each spawn.
    /// </summary>
    public static string droneModel = "xs_prop_arena_drone_02";

    /// <summary>
    /// All recipe for all type of recipe
    /// </summary>
    public static List<QT_Recipe> QT_Recipes = new List<QT_Recipe>
    {
        //Je mets l'enum en string pour que ca soit plus simple pour Json
        new QT_Recipe(QT_RecipeType.Quadcopter, new Dictionary<string, int>()
        {
            { "Plastic", 6 },
            { "Electronic", 8 },
            { "Metal", 5 },
            { "Battery", 2 }
        }),

        new QT_Recipe(QT_RecipeType.Flashlight, new Dictionary<string, int>()
        {
            { "Flashlight", 1 },
            { "Plastic", 2 },
            { "Battery", 2 }
        })
    };

    /// <summary>
    /// All weapons for Quadcopter
    /// </summary>
    public static Dictionary<WeaponHash, QT_Weapon> QT_Weapons = new Dictionary<WeaponHash, QT_Weapon>
    {
        {
            WeaponHash.StunGun, new QT_Weapon("Taser", 0.05f, new Dictionary<string, int>
            {
                { "Electronic", 5 },
                { "Weapon parts", 2 }
            })
        },

        {
            WeaponHash.Pistol, new QT_Weapon("Bullet", 5f, new Dictionary<string, int>
            {
                { "Metal", 2 },
                { "Weapon parts", 7 }
            })
        }
    };

    /// <summary>
    /// A catalog entry: a display name, the durability lost per shot, and a recipe mapping
    /// ingredient names to counts.
    /// </summary>
    public class QT_Weapon
    {
        public string Name { get; set; }
        public float DurabilityDecreaseRate { get; set; }
        public Dictionary<string, int> Recipe { get; set; }

        public QT_Weapon(string name, float durabilityDecreaseRate, Dictionary<string, int> recipe)
        {
            Name = name; DurabilityDecreaseRate = durabilityDecreaseRate; Recipe = recipe;
        }
    }

    /// <summary>
    /// Maps ingredient item names to the number of each needed to craft the given RecipeType.
    /// </summary>
    public class QT_Recipe
    {
        public QT_RecipeType RecipeType { get; set; }
        public Dictionary<string, int> Recipe { get; set; } = new Dictionary<string, int>();

        public QT_Recipe(QT_RecipeType recipeType, Dictionary<string, int> recipe)
        {
            RecipeType = recipeType; Recipe = recipe;
        }
    }

    /// <summary>
    /// Returns null either when no Quadcopter is saved or when its prop is not spawned, so callers
    /// cannot tell these two cases apart.
    /// </summary>
    public static Prop CurrentQuadcopter
    {
        get
        {
            return JsonDatas.ZombiModDatas.Quadcopter == null ? null : JsonDatas.ZombiModDatas.Quadcopter.Prop;
        }
    }

    /// <summary>
    /// Returns the runtime-only target that QT_Shooting picks. It is never saved.
    /// </summary>
    public static Ped QuadcopterTarget
    {
        get
        {
            return JsonDatas.ZombiModDatas.Quadcopter == null ? null : JsonDatas.ZombiModDatas.Quadcopter.Target;
        }
    }

    public enum QT_RecipeType
    {
        Quadcopter,
        Flashlight,
        Silencer
    }

    /// <summary>
    /// Spring constants for following the player. ζ = 0.09 is far below 1, so the drone overshoots
    /// and sways. Docking on a table uses ζ = 1 with ω = 8.5, so it settles without bouncing.
    /// </summary>
    private float angularFrequency = 7;
    private float dampingRatio = .09f;


    /// <summary>
    /// Draws the spotlight on each tick it is called, and updates the light bar whenever a light
    /// module exists, even while the light is switched off.
    /// </summary>
    public static void QT_Light(Prop obj, Vector3 Direction)
    {
        if (JsonDatas.ZombiModDatas.Quadcopter.Light != null)
        {
            if (JsonDatas.ZombiModDatas.Quadcopter.Light.Enabled)
            {
                // The beam starts 0.12 m along the prop's negative forward vector, which is the
                // side that faces the camera view after the 180-degree turn in ApplyRopePhysics.
                Vector3 start = obj.Position + obj.ForwardVector * -0.12f;
                Vector3 forwardVector = -obj.ForwardVector;
                float upComp = Direction.Z;
                // The horizontal direction follows the prop's heading, and the vertical part comes
                // from the camera direction's Z, so the beam tilts up or down as the camera does.
                // The vector is not normalised.
                Vector3 spotlightDirection = new Vector3(forwardVector.X, forwardVector.Y, upComp); // Direction avec compensation
                float radius = JsonDatas.ZombiModDatas.Quadcopter.Light.Radius; // Rayon de la lumière
                // Calcul de l'intensité en fonction de la distance
                float innerAngle = MapRange(radius, 0, 30, 60, 25); // Angle interne dynamique
                // Radius is passed to MapRange to get the inner angle (0–30 mapped onto 60–25),
                // then the fade exponent and the shadow intensity. The intensity is also scaled by
                // the user's Brightness.
                float intensity = MapRange(innerAngle, 25, 60, 0.2f, 1) * JsonDatas.ZombiModDatas.Quadcopter.Light.Brightness; // Intensité ajustée (0.2f fort à 1f petit)

                // Calcul de l'exposant de fondu dynamiquement
                float fadeExponent = MapRange(radius, 2, 30, 20, 1); // Fondu doux pour grands rayons, net pour petits rayons

                // Ajustement dynamique pour éviter l'"os"
                float shadowIntensity = MapRange(radius, 0, 30, 0, 5); // Intensité de l'ombre (plus élevé pour petit rayon)

                // The spotlight exists only while this draw call is repeated, so QT_Light has to
                // run every tick.
                World.DrawSpotLightWithShadow(
                    start,
                    spotlightDirection,
                    Color.White, // Couleur de la lumière
                    innerAngle,    // Angle interne dynamique en degrés
                    intensity,     // Luminosité calculée
                    fadeExponent,  // Fondu dynamique
                    radius,       // Distance maximale de la lumière
                    shadowIntensity
                );

            }
            // The bar is shown and updated even when Enabled is false, but drain happens only
            // while the light is enabled.
            if (IsZombiesEnabled) JsonDatas.ZombiModDatas.Quadcopter.Light.UpdateBar();
        }
    }

    /// <summary>
    /// A single cooldown timestamp shared by auto and manual fire, so switching modes does not
    /// reset the 2-second wait.
    /// </summary>
    public static int LastQuadcopterShot = Game.GameTime;
    public static int LastQuadcopterLightDecrease = Game.GameTime;

    /// <summary>
    /// In auto mode, picks and shoots a hostile target. In manual mode, fires at CustomEndPos while
    /// Attack is held. Both modes allow at most one shot per 2000 ms, and isShooting carries that
    /// shot into the weapon's durability drain.
    /// </summary>
    public static void QT_Shooting(Prop obj, bool Auto = true, Vector3 CustomEndPos = new Vector3(), Vector3 laserBasePos = new Vector3())
    {
        //On set isShooting à false pour l'initialisation de la décrémentation de la durabilité
        bool isShooting = false;
        if (JsonDatas.ZombiModDatas.Quadcopter.Weapon != null)
        {
            if (JsonDatas.ZombiModDatas.Quadcopter.Weapon.ShootingEnabled)
            {
                //Si on shoot automatiquement
                if (Auto)
                {
                    // Candidates are searched within ShootingRange of the player, but an existing
                    // target is dropped when it is out of that range from the drone, so the two
                    // distances can differ.
                    Ped[] aroundPeds = World.GetNearbyPeds(Game.Player.Character, JsonDatas.ZombiModDatas.Quadcopter.Weapon.ShootingRange);
                    if (aroundPeds.Length != 0) //Si il y a au moins un Ped à portée du tir
                    {
                        if (QuadcopterTarget != null)
                        {
                            // A dead or out-of-range target is cleared before the scan, so a new
                            // one can be chosen on the same frame.
                            if (QuadcopterTarget.IsDead || QuadcopterTarget.Position.DistanceTo(obj.Position) > JsonDatas.ZombiModDatas.Quadcopter.Weapon.ShootingRange)
                            {
                                //On reset la cible actuelle si on a déjà une cible mais elle est morte
                                //On reset la cible actuelle si elle est au-delà de la portée de tir
                                JsonDatas.ZombiModDatas.Quadcopter.Target = null;
                            }
                        }

                        // Assigns only when there is no target, so a valid target is kept, and
                        // otherwise the first qualifying ped in array order is chosen. Hostility
                        // means the zombie, enemy-survivor or hostile-animal groups, or fighting
                        // the player when zombies are off.
                        foreach (Ped ped in aroundPeds)
                        {
                            if (ped.IsDead) continue;
                            //On choisi comme targets uniquements les zombies/animaux hostiles/ennemis humains si les zombies sont DEJA activés PUIS on choisi tout les peds qui sont hostile si zombiemod n'est pas activé
                            if (ped.RelationshipGroup == RelationShips.ZombieGroup || ped.RelationshipGroup == RelationShips.EnemySurvivorGroup || ped.RelationshipGroup == RelationShips.HostileAnimalGroup || (!IsZombiesEnabled && ped.IsInCombatAgainst(Game.Player.Character)))
                            {
                                //On choisi le 1er ennemi à portée de tir si il n'y a pas déjà de target
                                if (QuadcopterTarget == null)
                                {
                                    JsonDatas.ZombiModDatas.Quadcopter.Target = ped;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        //On reset la cible actuelle
                        JsonDatas.ZombiModDatas.Quadcopter.Target = null;
                        // Resetting the timer while nobody is near makes the first shot after an
                        // enemy enters range wait the full 2 seconds.
                        LastQuadcopterShot = Game.GameTime;
                    }

                    if (QuadcopterTarget != null)
                    {
                        // StunGun deals 10 damage and Pistol deals 50. Any other hash would fire
                        // with 0 damage.
                        int weaponDamage = 0;
                        switch (JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped)
                        {
                            case WeaponHash.StunGun:
                                weaponDamage = 10;
                                break;
                            case WeaponHash.Pistol:
                                weaponDamage = 50;
                                break;
                        }

                        // Aims at the target's head bone, and the laser is drawn every frame even
                        // while the cooldown blocks firing.
                        Vector3 targetPos = QuadcopterTarget.Bones[Bone.SkelHead].Position;
                        if (Game.GameTime - LastQuadcopterShot > 2000)
                        {
                            // The player is passed both as the owner and as the entity to ignore,
                            // so the shot leaves from the drone's position without hitting the
                            // player.
                            World.ShootSingleBulletIgnoreEntity(obj.Position, targetPos, weaponDamage, JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped, Game.Player.Character, false, false, false, -1, Game.Player.Character);
                            LastQuadcopterShot = Game.GameTime;
                            isShooting = true;
                        }
                        DrawLaser(laserBasePos, targetPos, Color.FromArgb(150, 255, 0, 0));
                    }
                }
                else //Si on shoot par bouton
                {
                    //Tir en appuyant sur le bouton
                    if (Game.IsControlPressed(Control.Attack))
                    {
                        // Same damage table as auto fire.
                        int weaponDamage = 0;
                        switch (JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped)
                        {
                            case WeaponHash.StunGun:
                                weaponDamage = 10;
                                break;
                            case WeaponHash.Pistol:
                                weaponDamage = 50;
                                break;
                        }
                        if (Game.GameTime - LastQuadcopterShot > 2000)
                        {
                            // The caller must supply CustomEndPos, because its default of (0,0,0)
                            // is the world origin. OnTick always passes auto mode, so this branch
                            // runs only for other callers.
                            World.ShootSingleBulletIgnoreEntity(obj.Position, CustomEndPos, weaponDamage, JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped, Game.Player.Character, false, false, false, -1, Game.Player.Character);
                            LastQuadcopterShot = Game.GameTime;
                            isShooting = true;
                        }    
                    }
                    // The aiming laser shows only while Aim is held, independently of firing.
                    if (Game.IsControlPressed(Control.Aim))
                    {
                        DrawLaser(laserBasePos, CustomEndPos, Color.FromArgb(150, 255, 0, 0));
                    }
                }
            }
            // Runs after either mode, so a shot fired this frame is counted at once.
            if (IsZombiesEnabled) JsonDatas.ZombiModDatas.Quadcopter.Weapon.UpdateBar(isShooting);
        }
    }

    /// <summary>
    /// Each tick runs one of two paths: manage the spawned drone, or spawn one when the saved data
    /// allows it.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        if (CurrentQuadcopter != null)
        {
            // While the drone camera is active, this script does nothing, so there is no follow,
            // light, shooting or battery drain.
            if (DroneCameraPhysics.droneActive)
            {
                return;
            }
            bool shouldDestroy;
            // The drone stays only if it is equipped, the player is on foot, the prop exists and
            // it is within 50 m. An empty battery also removes it.
            if (JsonDatas.ZombiModDatas.Quadcopter.Equiped && !Game.Player.Character.IsInVehicle() && CurrentQuadcopter != null && CurrentQuadcopter.Exists() &&
                CurrentQuadcopter.Position.DistanceTo(Game.Player.Character.Position) <= 50f)
            {
                shouldDestroy = JsonDatas.ZombiModDatas.Quadcopter.Battery <= 0f;
            }
            else
            {
                shouldDestroy = true;
            }
            if (shouldDestroy)
            {
                // Clearing Prop sends the next tick to the spawn branch. That branch respawns the
                // drone once conditions allow, unless the battery is empty.
                CurrentQuadcopter.Delete();
                JsonDatas.ZombiModDatas.Quadcopter.Prop = null;
            }
            else
            {
                Function.Call((Hash)0x2AED6301F67007D5, CurrentQuadcopter);
                // Collision between the player and the drone is disabled in both directions every
                // frame.
                CurrentQuadcopter.SetNoCollision(Game.Player.Character, true);
                Game.Player.Character.SetNoCollision(CurrentQuadcopter, true);

                float lastFrameTime = Game.LastFrameTime;
                // Vector3 is a struct, so the cover changes below affect only this frame's copy
                // and not the saved Offset.
                Vector3 destinationOffset = JsonDatas.ZombiModDatas.Quadcopter.Offset;
                if (Game.Player.Character.IsInCover || Game.Player.Character.IsGoingIntoCover)
                {
                    // In cover, the drone moves to 0.7 m forward, and its side is mirrored when
                    // facing left: the default (1,0,1) becomes (−1,0.7,1).
                    destinationOffset.Y = .7f;
                    if (Game.Player.Character.IsInCoverFacingLeft)
                    {
                        destinationOffset.X *= -1;
                    }
                }

                // While either table menu is open, the drone parks on the current item's parent
                // prop. It sits 0.04 m above the top of the model's bounding box and copies that
                // prop's rotation, with stiffer, critically damped spring values.
                if (QuadcopterTableMenu.Menu.Visible || QuadcopterTableMenu.Weapons.Visible)
                {
                    CurrentQuadcopter.SetNoCollision(currentItem.Data.Parent.Prop, true);
                    //Effets de corde
                    currentItem.Data.Parent.Prop.Model.GetDimensions(out var dimensionMin, out var dimensionMax);
                    Vector3 feetPosition = new Vector3(0, 0, dimensionMax.Z + .04f);
                    RopePhysics.ApplyRopePhysics(CurrentQuadcopter, currentItem.Data.Parent.Prop, feetPosition, 8.5f, 1f, lastFrameTime, Vector3.Zero, currentItem.Data.Parent.Prop.Rotation);
                }
                else
                {
                    //Effets de corde
                    RopePhysics.ApplyRopePhysics(CurrentQuadcopter, Game.Player.Character, destinationOffset, angularFrequency, dampingRatio, lastFrameTime);
                }


                // The order is light, then auto shooting with the laser drawn from the drone, then
                // the battery bar, which is drawn only with zombies enabled.
                QT_Light(CurrentQuadcopter, GameplayCamera.Direction);
                QT_Shooting(CurrentQuadcopter, true, new Vector3(), CurrentQuadcopter.Position);
                if (IsZombiesEnabled) JsonDatas.ZombiModDatas.Quadcopter.UpdateBar();
            }
        }
        else
        {
            // Spawning needs a saved Quadcopter with charge left, so a drone with an empty battery
            // is never recreated.
            if (JsonDatas.ZombiModDatas.Quadcopter != null && JsonDatas.ZombiModDatas.Quadcopter.Battery > 0)
            {
                if (JsonDatas.ZombiModDatas.Quadcopter.Equiped && !Game.Player.Character.IsInVehicle())
                {
                    // Any stray drone-model props are removed first, so only one drone exists.
                    foreach (Prop obj in World.GetAllProps(droneModel))
                        obj.Delete();
                    JsonDatas.ZombiModDatas.Quadcopter.Prop = World.CreateProp(droneModel, Game.Player.Character.Position, false, false);
                    if (CurrentQuadcopter != null)
                    {
                        // Gravity is off, so the spring force alone holds the drone up.
                        CurrentQuadcopter.HasGravity = false;
                        CurrentQuadcopter.IsCollisionEnabled = true;
                        CurrentQuadcopter.IsPositionFrozen = false;
                        CurrentQuadcopter.SetNoCollision(Game.Player.Character, false);
                        Game.Player.Character.SetNoCollision(CurrentQuadcopter, false);
                        SetCurrentTintIndex(CurrentQuadcopter, 3);

                        //Bug donc on dit qu'on ne peut pas l'escalader
                        CurrentQuadcopter.CanBeClimbed = false;
                        //On rend l'entité persistente
                        CurrentQuadcopter.IsPersistent = true;

                        // The blip is added only once, so respawning the same prop does not stack
                        // markers.
                        if (CurrentQuadcopter.AttachedBlip == null)
                        {
                            CurrentQuadcopter.AddBlip();
                            CurrentQuadcopter.AttachedBlip.Sprite = BlipSprite.Drone;
                            CurrentQuadcopter.AttachedBlip.Color = BlipColor.White;
                            CurrentQuadcopter.AttachedBlip.Scale = .7f;
                        }
                    }
                }
            }
        }
    }
}
