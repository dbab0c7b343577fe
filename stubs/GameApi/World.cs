// Stand-in of the game's script API (not the game): the world, which holds every entity, blip,
// group and explosion it was asked to create and answers its queries from them. The map is
// a flat ground at Z = 0.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        private static int lastHandle;
        private static readonly Dictionary<int, Entity> entities = new Dictionary<int, Entity>();
        internal static readonly List<Blip> blips = new List<Blip>();
        internal static readonly List<PedGroup> groups = new List<PedGroup>();
        internal static readonly List<Pickup> pickups = new List<Pickup>();
        private static readonly List<(Vector3 Position, ExplosionType Type, int Time)> explosions = new List<(Vector3, ExplosionType, int)>();

        /// <summary>How long an explosion (a burning flare too) can be found by the explosion natives.</summary>
        public const int ExplosionLifeMs = 5000;
        public const float GroundHeight = 0;
        /// <summary>What the ground is made of, as probes of the map report it.</summary>
        public static MaterialHash GroundMaterial { get; set; }
        /// <summary>How many peds the game's ped pool holds: creating a ped in a full pool gives null.</summary>
        public static int PedPoolSize { get; set; } = int.MaxValue;

        internal static int NextHandle() => ++lastHandle;
        internal static Blip AddBlip(Blip blip) { blips.Add(blip); return blip; }
        internal static PedGroup AddGroup(PedGroup group) { groups.Add(group); return group; }
        private static T Add<T>(T entity) where T : Entity { entities[entity.Handle] = entity; return entity; }

        internal static void Remove(Entity entity)
        {
            if (entity.deleted || entity is Ped p && p.IsPlayer) return; // the game keeps the player's ped
            entity.deleted = true;
            entities.Remove(entity.Handle);
            blips.RemoveAll(b => b.Entity == entity);
            if (entity is Ped removed)
            {
                removed.LeaveVehicle();
                removed.LeaveGroup();
            }
            foreach (Entity e in entities.Values.Where(e => e.IsAttachedTo(entity)).ToList()) e.Detach();
        }

        /// <summary>The entity with that handle, or null once it is deleted.</summary>
        public static Entity GetEntity(int handle) => entities.TryGetValue(handle, out Entity e) ? e : null;

        public static Ped CreatePed(Model model, Vector3 position, float heading = 0)
        {
            if (!model.IsValid || entities.Values.OfType<Ped>().Count() >= PedPoolSize) return null;
            var ped = Add(new Ped(NextHandle(), model, position));
            ped.Heading = heading;
            return ped;
        }
        public static Ped CreateRandomPed(Vector3 position) => CreatePed(new Model("a_m_y_stbla_01"), position);

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0)
        {
            if (!model.IsValid) return null;
            var vehicle = Add(new Vehicle(NextHandle(), model, position));
            vehicle.Heading = heading;
            return vehicle;
        }

        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) =>
            CreateProp(model, position, Vector3.Zero, dynamic, placeOnGround);
        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround)
        {
            if (!model.IsValid) return null;
            if (placeOnGround) position.Z = GroundHeight;
            var prop = Add(new Prop(NextHandle(), model, position));
            prop.Rotation = rotation;
            return prop;
        }

        public static Pickup CreatePickup(PickupType type, Vector3 position, Vector3 rotation, PickupPlacementFlags flags,
            int value, EulerRotationOrder rotationOrder, Model model)
        {
            Prop prop = CreateProp(model.IsValid ? model : new Model((int)type), position, rotation, false, false);
            var pickup = new Pickup(prop);
            pickups.Add(pickup);
            return pickup;
        }

        public static Blip CreateBlip(Vector3 position) => AddBlip(new Blip(NextHandle(), null, position));

        public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fieldOfView) =>
            new Camera { Position = position, Rotation = rotation };
        public static Camera RenderingCamera { get; set; }

        /// <summary>The group named so: groups of different names are different.</summary>
        public static RelationshipGroup AddRelationshipGroup(string name) => name;

        private static IEnumerable<T> All<T>(Model[] models) where T : Entity =>
            entities.Values.OfType<T>().Where(e => models == null || models.Length == 0 || models.Contains(e.Model)).ToList();
        private static T[] Near<T>(Vector3 position, float radius, Model[] models) where T : Entity =>
            All<T>(models).Where(e => e.Position.DistanceTo(position) <= radius).OrderBy(e => e.Position.DistanceTo(position)).ToArray();
        private static T Closest<T>(Vector3 position, float radius) where T : Entity => Near<T>(position, radius, null).FirstOrDefault();

        public static Ped[] GetAllPeds() => All<Ped>(null).ToArray();
        public static Vehicle[] GetAllVehicles() => All<Vehicle>(null).ToArray();
        public static Prop[] GetAllProps(params Model[] models) => All<Prop>(models).ToArray();
        /// <summary>Peds around that ped, without it.</summary>
        public static Ped[] GetNearbyPeds(Ped ped, float radius) => Near<Ped>(ped.Position, radius, null).Where(p => p != ped).ToArray();
        public static Vehicle[] GetNearbyVehicles(Vector3 position, float radius) => Near<Vehicle>(position, radius, null);
        public static Prop[] GetNearbyProps(Vector3 position, float radius) => Near<Prop>(position, radius, null);
        public static Prop[] GetNearbyPickupObjects(Vector3 position, float radius) =>
            pickups.Where(p => p.Exists() && p.Position.DistanceTo(position) <= radius).Select(p => p.Object).ToArray();
        public static Ped GetClosestPed(Vector3 position, float radius) => Closest<Ped>(position, radius);
        public static Vehicle GetClosestVehicle(Vector3 position, float radius) => Closest<Vehicle>(position, radius);
        public static Prop GetClosestProp(Vector3 position, float radius) => Closest<Prop>(position, radius);

        public static Blip[] GetAllBlips(params BlipSprite[] sprites) =>
            blips.Where(b => b.Exists() && (sprites.Length == 0 || sprites.Contains(b.Sprite))).ToArray();
        public static Blip[] GetNearbyBlips(Vector3 position, float radius) =>
            blips.Where(b => b.Exists() && b.Position.DistanceTo(position) <= radius).ToArray();

        /// <summary>The street nearest a point: here the point itself, on the ground.</summary>
        public static Vector3 GetNextPositionOnStreet(Vector3 position) => new Vector3(position.X, position.Y, GroundHeight);

        /// <summary>
        /// Hits the ground (Map), vehicles (MissionEntities), peds and props (Objects): an entity is hit
        /// where the ray enters the 1 m sphere around its position, unless the ray starts within 0.5 m of
        /// it or the sphere lies wholly behind the start; the nearest hit wins.
        /// </summary>
        public static RaycastResult Raycast(Vector3 source, Vector3 target, IntersectFlags options, Entity ignoreEntity = null)
        {
            Vector3 ray = target - source;
            float length = ray.Length();
            if (length == 0) return default;
            Vector3 dir = ray / length;
            var result = new RaycastResult();
            float best = float.MaxValue;

            if ((options & IntersectFlags.Map) != 0 && (source.Z - GroundHeight) * (target.Z - GroundHeight) <= 0 && source.Z != target.Z)
            {
                best = (source.Z - GroundHeight) / (source.Z - target.Z) * length;
                result = new RaycastResult(source + dir * best, Vector3.WorldUp, null);
            }
            foreach (Entity e in entities.Values)
            {
                bool wanted = e is Prop ? (options & IntersectFlags.Objects) != 0
                    : e is Vehicle ? (options & IntersectFlags.MissionEntities) != 0
                    : ((int)options & 12) != 0;
                if (!wanted || e == ignoreEntity || !e.IsCollisionEnabled && !(e is Ped)) continue;
                Vector3 toEntity = e.Position - source;
                if (toEntity.LengthSquared() < 0.25f) continue; // a ray cast from inside an entity misses it
                float along = Vector3.Dot(toEntity, dir);
                float missSquared = toEntity.LengthSquared() - along * along;
                if (missSquared > 1) continue;
                float half = (float)System.Math.Sqrt(1 - missSquared);
                if (along + half < 0) continue; // the sphere lies wholly behind the start
                float t = System.Math.Max(0, along - half);
                if (t > length || t >= best) continue;
                best = t;
                Vector3 hit = source + dir * t;
                result = new RaycastResult(hit, (hit - e.Position).Normalized, e);
            }
            return result;
        }

        /// <summary>Records the explosion for the explosion natives; it hurts nobody.</summary>
        public static void AddExplosion(Vector3 position, ExplosionType type, float radius, float cameraShake, Ped owner = null,
            bool isAudible = true, bool isInvisible = false)
        {
            explosions.Add((position, type, Game.GameTime));
        }
        internal static bool IsExplosionIn(int type, Func<Vector3, bool> inside)
        {
            explosions.RemoveAll(e => Game.GameTime - e.Time > ExplosionLifeMs);
            return explosions.Any(e => (type == -1 || (int)e.Type == type) && inside(e.Position));
        }

        /// <summary>The bullet hits the nearest living ped within 1.5 m of the target point.</summary>
        public static void ShootSingleBulletIgnoreEntity(Vector3 source, Vector3 target, int damage, WeaponAsset weapon, Ped owner,
            bool isAudible, bool isInvisible, bool ignoreCollision, float speed, Entity ignoreEntity)
        {
            Ped hit = Near<Ped>(target, 1.5f, null).FirstOrDefault(p => p.IsAlive && p != ignoreEntity);
            hit?.ApplyDamage(damage, owner);
        }

        public static void DrawSpotLightWithShadow(Vector3 position, Vector3 direction, Color color, float distance, float brightness,
            float roundness, float radius, float fadeout) { }
    }

    public struct RaycastResult
    {
        internal RaycastResult(Vector3 hitPosition, Vector3 surfaceNormal, Entity hitEntity)
        {
            DidHit = true;
            HitPosition = hitPosition;
            SurfaceNormal = surfaceNormal;
            HitEntity = hitEntity;
        }
        public bool DidHit { get; }
        public Vector3 HitPosition { get; }
        public Vector3 SurfaceNormal { get; }
        public Entity HitEntity { get; }
    }

    /// <summary>The game camera: 2 m behind and 1.5 m above the player's ped, pitched 20 degrees down.</summary>
    public static class GameplayCamera
    {
        private static Ped Player => Game.Player.Character;
        public static Vector3 Rotation => new Vector3(-20, 0, Player.Heading);
        public static Vector3 Position => Player.Position + new Vector3(0, 0, 1.5f) - Player.ForwardVector * 2;
        public static Vector3 ForwardVector => Quaternion.Euler(Rotation) * new Vector3(0, 1, 0);
        public static Vector3 Direction => ForwardVector;
        public static Vector3 RightVector => Quaternion.Euler(Rotation) * new Vector3(1, 0, 0);
        public static Vector3 UpVector => Quaternion.Euler(Rotation) * new Vector3(0, 0, 1);
        internal const float FieldOfView = 50;
    }

    public static class ShapeTest
    {
        public static ShapeTestHandle StartExpensiveSyncTestLOSProbe(Vector3 start, Vector3 end, IntersectFlags flags,
            Entity excludeEntity = null, ShapeTestOptions options = default) =>
            new ShapeTestHandle(World.Raycast(start, end, flags, excludeEntity));
    }

    public struct ShapeTestHandle
    {
        private readonly RaycastResult result;
        internal ShapeTestHandle(RaycastResult result) { this.result = result; }

        /// <summary>The ground's material when the probe hit the ground; entities have the default one.</summary>
        public (ShapeTestStatus, ShapeTestResult, MaterialHash) GetResultIncludingMaterial() =>
            (ShapeTestStatus.Ready, new ShapeTestResult(),
                result.DidHit && result.HitEntity == null ? World.GroundMaterial : default(MaterialHash));
    }

    public struct ShapeTestResult { }
}
