// Stand-in of the game's script API (not the game): entities and the things they carry.
// Every entity is held by World, one object per handle; wrappers compare by handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public abstract class Entity : IEquatable<Entity>
    {
        private Vector3 position;
        private Vector3 rotation;
        private Entity attachedTo;
        private Vector3 attachOffset, attachRotation;
        internal bool deleted;

        internal Entity(int handle, Model model, Vector3 position, int maxHealth)
        {
            Handle = handle;
            Model = model;
            this.position = position;
            MaxHealth = maxHealth;
            Health = maxHealth;
        }

        public int Handle { get; }
        public Model Model { get; }

        public Vector3 Position
        {
            get => attachedTo != null ? attachedTo.GetOffsetPosition(attachOffset) : position;
            set { position = value; Velocity = Vector3.Zero; }
        }
        public Vector3 Rotation
        {
            get => attachedTo != null ? attachedTo.Rotation + attachRotation : rotation;
            set => rotation = value;
        }
        /// <summary>Degrees, 0 to 360; 0 faces +Y (north) and 90 faces -X (west).</summary>
        public float Heading
        {
            get => (Rotation.Z % 360 + 360) % 360;
            set => rotation = new Vector3(rotation.X, rotation.Y, value);
        }
        public Quaternion Quaternion
        {
            get => Quaternion.Euler(Rotation);
            set => rotation = value.ToEuler(EulerRotationOrder.YXZ);
        }
        public Vector3 ForwardVector => Quaternion * new Vector3(0, 1, 0);
        public Vector3 RightVector => Quaternion * new Vector3(1, 0, 0);
        public Vector3 UpVector => Quaternion * new Vector3(0, 0, 1);
        public Vector3 Velocity { get; set; }
        /// <summary>Adds the force to the velocity (unit mass) and moves the entity by one frame of it.</summary>
        public void ApplyForce(Vector3 direction, Vector3 rotation = default, ForceType forceType = ForceType.MaxForceRot)
        {
            // The rotation and forceType arguments are ignored here. SHVDN passes both to the
            // game's physics, which decides how the force turns and moves the entity.
            if (IsPositionFrozen || attachedTo != null) return;
            Velocity += direction;
            position += Velocity * Game.LastFrameTime;
        }
        public float Speed => Velocity.Length();
        public Vector3 GetOffsetPosition(Vector3 offset) => Position + Quaternion * offset;

        public int Health { get; set; }
        public int MaxHealth { get; set; }
        public bool IsDead => deleted || Health <= 0;
        public bool IsAlive => !IsDead;
        public bool IsInvincible { get; set; }
        public bool IsPersistent { get; set; }
        public bool IsPositionFrozen { get; set; }
        public bool IsCollisionEnabled { get; set; } = true;
        public bool HasGravity { get; set; } = true;
        public bool CanBeClimbed { get; set; } = true;
        public int Opacity { get; set; } = 255;
        public Entity Killer { get; internal set; }
        internal readonly HashSet<Entity> damagedBy = new HashSet<Entity>();
        public bool HasBeenDamagedBy(Entity entity) => damagedBy.Contains(entity);
        public bool HasBeenDamagedByAnyWeapon() => damagedBy.Count > 0;

        /// <summary>Hurts the entity as if the attacker had hit it; it dies at 0 health.</summary>
        public void ApplyDamage(int amount, Entity attacker = null)
        {
            if (IsInvincible || IsDead) return;
            if (attacker != null) damagedBy.Add(attacker);
            Health = System.Math.Max(0, Health - amount);
            if (Health == 0) Killer = attacker;
        }

        public Blip AttachedBlip => AttachedBlips.FirstOrDefault();
        public Blip[] AttachedBlips => World.blips.Where(b => b.Entity == this).ToArray();
        public Blip AddBlip() => World.AddBlip(new Blip(World.NextHandle(), this, position));

        public EntityBoneCollection Bones => new EntityBoneCollection(this);

        public void AttachTo(Entity entity, Vector3 offset = default, Vector3 rotation = default)
        {
            attachedTo = entity;
            attachOffset = offset;
            attachRotation = rotation;
        }
        public void AttachTo(EntityBone bone, Vector3 offset = default, Vector3 rotation = default) =>
            AttachTo(bone.Owner, bone.Offset + offset, rotation);
        public void Detach()
        {
            position = Position;
            rotation = Rotation;
            attachedTo = null;
        }
        public bool IsAttachedTo(Entity entity) => attachedTo != null && attachedTo == entity;

        /// <summary>
        /// This does nothing in the stub, while in the game it wakes the entity's physics.
        /// </summary>
        public void ActivatePhysics() { }
        /// <summary>
        /// This does nothing here, so the two entities keep colliding. In the game, this turns
        /// collision off between that pair.
        /// </summary>
        public void SetNoCollision(Entity entity, bool toggle) { }
        public bool Exists() => !deleted;
        /// <summary>The game keeps the player's ped: World.Remove leaves it.</summary>
        public void Delete() => World.Remove(this);

        public bool Equals(Entity other) => !(other is null) && other.Handle == Handle;
        public override bool Equals(object obj) => obj is Entity e && Equals(e);
        public override int GetHashCode() => Handle;
        public static bool operator ==(Entity a, Entity b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Entity a, Entity b) => !(a == b);
    }

    public sealed class Prop : Entity
    {
        internal Prop(int handle, Model model, Vector3 position) : base(handle, model, position, 1000) { }
    }

    public sealed class Ped : Entity
    {
        internal Ped(int handle, Model model, Vector3 position) : base(handle, model, position, 200)
        {
            Task = new TaskInvoker(this);
            Weapons = new WeaponCollection(this);
        }

        public TaskInvoker Task { get; }
        public WeaponCollection Weapons { get; }
        public RelationshipGroup RelationshipGroup { get; set; }
        public int Armor { get; set; }
        public int Money { get; set; }
        public bool IsPlayer => this == Game.Player.Character;
        public bool IsHuman => !Model.IsAnimalPed;

        public bool BlockPermanentEvents { get; set; }
        public bool DropsEquippedWeaponOnDeath { get; set; }
        public bool CanWrithe { get; set; }
        public bool NeverLeavesGroup { get; set; }
        public CombatAbility CombatAbility { get; set; }
        public CombatMovement CombatMovement { get; set; }
        public CombatRange CombatRange { get; set; }
        // Behaviour settings only steer the game's AI, which the stand-in does not have.
        public void SetCombatAttribute(CombatAttributes attribute, bool enabled) { }
        public void SetFleeAttributes(FleeAttributes attributes, bool enabled) { }
        public void SetConfigFlag(PedConfigFlagToggles flag, bool value) { }

        // Combat and movement states: set by the combat and flee tasks, or by a test; the stand-in never fights.
        public Ped CombatTarget { get; internal set; }
        public bool IsInCombat => CombatTarget != null && CombatTarget.Exists() && CombatTarget.IsAlive;
        public bool IsInCombatAgainst(Ped target) => IsInCombat && CombatTarget == target;
        public bool IsFleeing { get; set; }
        public bool IsEnemy { get; set; }
        public bool IsRunning { get; set; }
        public bool IsSprinting { get; set; }
        public bool IsJumping { get; set; }
        public bool IsInStealthMode { get; set; }
        public bool IsInCover { get; set; }
        public bool IsGoingIntoCover { get; set; }
        public bool IsInCoverFacingLeft { get; set; }
        public bool IsPerformingMeleeAction { get; set; }
        /// <summary>Set (as the game does when the player presses the exit key) while the ped gets out: it is
        /// out of its vehicle from the next frame on.</summary>
        public bool IsExitingVehicle { get => exiting; set { exiting = value; exitFrame = Game.FrameCount; } }
        private bool exiting;
        private int exitFrame;
        internal void EndVehicleExit()
        {
            if (!exiting || Game.FrameCount <= exitFrame + 1) return;
            exiting = false;
            LeaveVehicle();
        }

        // Vehicle.
        public Vehicle CurrentVehicle { get; internal set; }
        public bool IsInVehicle() => CurrentVehicle != null && CurrentVehicle.Exists();
        public bool IsInVehicle(Vehicle vehicle) => IsInVehicle() && CurrentVehicle == vehicle;
        public bool IsOnFoot => !IsInVehicle();
        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            if (IsInVehicle()) CurrentVehicle.occupants.Remove(this);
            CurrentVehicle = vehicle;
            vehicle.occupants[this] = seat;
            AttachTo(vehicle);
        }
        internal void LeaveVehicle()
        {
            if (!IsInVehicle()) return;
            Detach();
            Position = CurrentVehicle.GetOffsetPosition(new Vector3(-1.5f, 0, 0));
            CurrentVehicle.occupants.Remove(this);
            CurrentVehicle = null;
        }

        // Groups.
        private PedGroup ownGroup;
        public PedGroup PedGroup
        {
            get
            {
                PedGroup group = World.groups.FirstOrDefault(g => g.Contains(this));
                if (group == null && IsPlayer)
                    group = ownGroup ?? (ownGroup = World.AddGroup(new PedGroup(this)));
                return group;
            }
        }
        public bool IsInGroup => PedGroup != null;
        public void LeaveGroup() => PedGroup?.Remove(this);

        // Animations played by tasks: each ends after its duration (AnimationDurationMs when it gave none).
        internal string animDict, animName;
        internal int animStart, animEnd;
        internal AnimationFlags animFlags;
        public const int AnimationDurationMs = 1000;

        internal void StartAnimation(string dict, string name, int durationMs, AnimationFlags flags)
        {
            animDict = dict;
            animName = name;
            animFlags = flags;
            animStart = Game.GameTime;
            animEnd = Game.GameTime + (durationMs > 0 ? durationMs : AnimationDurationMs);
        }
        internal void StopAnimation() => animDict = animName = null;

        public bool IsPlayingAnimation(string dict, string name)
        {
            if (animDict != dict || animName != name) return false;
            bool moved = (animFlags & AnimationFlags.CancelableWithMovement) != 0 && IsPlayer
                && (Game.IsControlPressed(Control.MoveUpOnly) || Game.IsControlPressed(Control.MoveDownOnly)
                    || Game.IsControlPressed(Control.MoveLeftOnly) || Game.IsControlPressed(Control.MoveRightOnly));
            if (moved || Game.GameTime >= animEnd) StopAnimation();
            return animDict != null;
        }
        public bool IsPlayingAnimation(CrClipAsset clip, EntityAnimationType type = default) =>
            IsPlayingAnimation(clip.ClipDictionary.Name, clip.ClipName);
        /// <summary>Fraction of the clip played, 0 to 1; 0 when it is not the clip being played.</summary>
        public float GetAnimationCurrentTime(CrClipAsset clip)
        {
            if (animDict != clip.ClipDictionary.Name || animName != clip.ClipName) return 0;
            return System.Math.Min(1f, (Game.GameTime - animStart) / (float)System.Math.Max(1, animEnd - animStart));
        }

        // Script tasks by name hash, with the game time they end at (int.MaxValue for no end).
        internal readonly Dictionary<uint, int> tasks = new Dictionary<uint, int>();
        internal void SetTask(ScriptTaskNameHash task, int durationMs = -1) =>
            tasks[(uint)task] = durationMs < 0 ? int.MaxValue : Game.GameTime + durationMs;
        public ScriptTaskStatus GetScriptTaskStatus(ScriptTaskNameHash task) =>
            tasks.TryGetValue((uint)task, out int end) && end > Game.GameTime ? ScriptTaskStatus.Performing : ScriptTaskStatus.Finished;
    }

    public sealed class Vehicle : Entity
    {
        internal readonly Dictionary<Ped, VehicleSeat> occupants = new Dictionary<Ped, VehicleSeat>();
        private readonly Dictionary<int, bool> extras = new Dictionary<int, bool>();

        internal Vehicle(int handle, Model model, Vector3 position) : base(handle, model, position, 1000)
        {
            Mods = new VehicleModCollection();
            Doors = new VehicleDoorCollection();
            extras[1] = true; // every vehicle has extra 1, switched on
        }

        public string DisplayName => Model.ToString();
        public VehicleClass ClassType { get; set; }
        public VehicleType Type { get; set; }
        public VehicleModCollection Mods { get; }
        public VehicleDoorCollection Doors { get; }
        public float EngineHealth { get; set; } = 1000;
        public float DirtLevel { get; set; }
        public bool IsEngineRunning { get; set; }
        public float HeliBladesSpeed { get; set; }
        public VehicleLockStatus LockStatus { get; set; }
        public bool IsConsideredDestroyed => IsDead || EngineHealth <= -4000;

        public Ped GetPedOnSeat(VehicleSeat seat) =>
            occupants.Where(o => o.Value == seat && o.Key.Exists()).Select(o => o.Key).FirstOrDefault();

        public bool ExtraExists(int extra) => extras.ContainsKey(extra);
        public bool IsExtraOn(int extra) => extras.TryGetValue(extra, out bool on) && on;
        public void ToggleExtra(int extra, bool on) { if (extras.ContainsKey(extra)) extras[extra] = on; }

        /// <summary>
        /// This is empty in the stub, so no hook is lowered as it would be in the game.
        /// </summary>
        public void DropCargobobHook(CargobobHook hook) { }
    }

    public sealed class EntityBone
    {
        internal EntityBone(Entity owner, string name, Vector3 offset) { Owner = owner; Name = name; Offset = offset; }
        public Entity Owner { get; }
        public string Name { get; }
        public Vector3 Offset { get; }
        public Vector3 Position => Owner.GetOffsetPosition(Offset);
    }

    /// <summary>Peds have head and spine bones; vehicles have the four wheel bones.</summary>
    public sealed class EntityBoneCollection : IEnumerable<EntityBone>
    {
        private readonly Entity owner;
        internal EntityBoneCollection(Entity owner) { this.owner = owner; }

        private IEnumerable<EntityBone> All()
        {
            if (owner is Ped)
            {
                yield return this[Bone.SkelHead];
                yield return this[Bone.SkelSpine3];
            }
            else if (owner is Vehicle)
            {
                yield return new EntityBone(owner, "wheel_lf", new Vector3(-0.8f, 1.3f, -0.3f));
                yield return new EntityBone(owner, "wheel_rf", new Vector3(0.8f, 1.3f, -0.3f));
                yield return new EntityBone(owner, "wheel_lr", new Vector3(-0.8f, -1.3f, -0.3f));
                yield return new EntityBone(owner, "wheel_rr", new Vector3(0.8f, -1.3f, -0.3f));
            }
        }

        /// <summary>
        /// Each bone sits at a fixed offset from the entity: 0.7 up for SkelHead and 0.3 up for any
        /// other bone. It never follows the ped's animation, unlike the game, which gives the
        /// bone's live position.
        /// </summary>
        public EntityBone this[Bone bone] => new EntityBone(owner, bone.ToString(),
            bone == Bone.SkelHead ? new Vector3(0, 0, 0.7f) : new Vector3(0, 0, 0.3f));
        public bool Contains(string name) => All().Any(b => b.Name == name);
        public IEnumerator<EntityBone> GetEnumerator() => All().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Blip : IEquatable<Blip>
    {
        private Vector3 position;
        internal bool deleted;

        internal Blip(int handle, Entity entity, Vector3 position)
        {
            Handle = handle;
            Entity = entity;
            this.position = position;
        }

        public int Handle { get; }
        public Entity Entity { get; }
        public Vector3 Position { get => Entity?.Position ?? position; set => position = value; }
        public BlipSprite Sprite { get; set; } = BlipSprite.Standard;
        public BlipColor Color { get; set; } = BlipColor.White;
        public System.Drawing.Color SecondaryColor { get; set; }
        public string Name { get; set; } = "";
        public float Scale { get; set; } = 1;
        public int Alpha { get; set; } = 255;

        public bool Exists() => !deleted && (Entity == null || Entity.Exists());
        public void Delete() { deleted = true; World.blips.Remove(this); }

        public bool Equals(Blip other) => !(other is null) && other.Handle == Handle;
        public override bool Equals(object obj) => obj is Blip b && Equals(b);
        public override int GetHashCode() => Handle;
        public static bool operator ==(Blip a, Blip b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Blip a, Blip b) => !(a == b);
    }

    public sealed class Camera
    {
        internal Camera() { }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public Vector3 ForwardVector => Quaternion.Euler(Rotation) * new Vector3(0, 1, 0);
        public Vector3 UpVector => Quaternion.Euler(Rotation) * new Vector3(0, 0, 1);
        public Vector3 Direction
        {
            get => ForwardVector;
            set
            {
                Vector3 d = value.Normalized;
                Rotation = new Vector3((float)(System.Math.Asin(d.Z) * 180 / System.Math.PI), 0,
                    (float)(System.Math.Atan2(-d.X, d.Y) * 180 / System.Math.PI));
            }
        }
        /// <summary>
        /// This is empty here, so nothing is freed. SHVDN destroys the game's scripted camera.
        /// </summary>
        public void Delete() { }
    }

    public sealed class Pickup
    {
        internal Pickup(Prop prop) { Object = prop; }
        public Prop Object { get; }
        public Vector3 Position => Object.Position;
        public bool IsCollected => !Object.Exists();
        public bool Exists() => Object.Exists();
        public void Delete() => Object.Delete();
    }

    /// <summary>The player: its ped, which ChangeModel swaps, and its control state.</summary>
    public sealed class Player
    {
        private Ped character;

        /// <summary>The player's ped, created at the origin with model player_one on first read.</summary>
        public Ped Character
        {
            get
            {
                if (character == null)
                {
                    character = World.CreatePed(new Model("player_one"), Vector3.Zero);
                    character.IsPersistent = true;
                    character.RelationshipGroup = World.AddRelationshipGroup("PLAYER");
                }
                return character;
            }
        }

        /// <summary>Replaces the ped by a new one (new handle) of that model, where the old one stood.</summary>
        public bool ChangeModel(Model model)
        {
            if (!model.IsValid) return false;
            Ped old = Character;
            Ped ped = World.CreatePed(model, old.Position, old.Heading);
            ped.IsPersistent = true;
            ped.RelationshipGroup = old.RelationshipGroup;
            PedGroup group = old.PedGroup;
            character = ped;
            if (group != null) group.SetLeader(ped);
            World.Remove(old);
            return true;
        }

        /// <summary>False while the player's ped is dead.</summary>
        public bool IsPlaying => Character.Exists() && Character.IsAlive;
        public bool CanControlCharacter { get; set; } = true;

        /// <summary>Only records the state: controls keep reading as pressed (the drone flies on them).</summary>
        public void SetControlState(bool enabled, SetPlayerControlFlags flags = default) => CanControlCharacter = enabled;
    }

    public sealed class PedGroup : IEnumerable<Ped>, IEquatable<PedGroup>
    {
        private readonly List<Ped> members = new List<Ped>();
        internal bool deleted;

        public PedGroup()
        {
            Handle = World.NextHandle();
            World.AddGroup(this);
        }
        internal PedGroup(Ped leader)
        {
            Handle = World.NextHandle();
            Leader = leader;
        }

        public int Handle { get; }
        public Ped Leader { get; private set; }
        public Formation Formation { get; set; }
        public float SeparationRange { get; set; }

        public void Add(Ped ped, bool leader)
        {
            ped.LeaveGroup();
            if (leader) Leader = ped;
            else members.Add(ped);
        }
        internal void SetLeader(Ped ped) => Leader = ped;
        internal bool Contains(Ped ped) => !deleted && (ped == Leader || members.Contains(ped));
        internal void Remove(Ped ped)
        {
            members.Remove(ped);
            if (ped == Leader && !ped.IsPlayer) Leader = null;
        }
        public bool Exists() => !deleted;
        public void Delete() { deleted = true; World.groups.Remove(this); }

        public List<Ped> ToList(bool includingLeader)
        {
            var list = new List<Ped>();
            if (includingLeader && Leader != null) list.Add(Leader);
            list.AddRange(members.Where(m => m.Exists()));
            return list;
        }
        public IEnumerator<Ped> GetEnumerator() => ToList(true).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(PedGroup other) => !(other is null) && other.Handle == Handle;
        public override bool Equals(object obj) => obj is PedGroup g && Equals(g);
        public override int GetHashCode() => Handle;
        public static bool operator ==(PedGroup a, PedGroup b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(PedGroup a, PedGroup b) => !(a == b);
    }

    /// <summary>A relationship group, equal by hash. The stand-in has no AI, so relations between groups change nothing.</summary>
    public struct RelationshipGroup : IEquatable<RelationshipGroup>
    {

        public RelationshipGroup(int hash) { Hash = hash; }
        public int Hash { get; }

        public void SetRelationshipBetweenGroups(RelationshipGroup other, Relationship relationship, bool bidirectionally = false)
        {
        }

        public static implicit operator RelationshipGroup(string name) => new RelationshipGroup(name == null ? 0 : (int)Game.GenerateHash(name));

        public bool Equals(RelationshipGroup other) => other.Hash == Hash;
        public override bool Equals(object obj) => obj is RelationshipGroup g && Equals(g);
        public override int GetHashCode() => Hash;
        public static bool operator ==(RelationshipGroup a, RelationshipGroup b) => a.Equals(b);
        public static bool operator !=(RelationshipGroup a, RelationshipGroup b) => !a.Equals(b);
    }

    public sealed class CrClipAsset
    {
        public CrClipAsset(string clipDictionary, string clipName)
        {
            ClipDictionary = new CrClipDictionary(clipDictionary);
            ClipName = clipName;
        }
        public CrClipDictionary ClipDictionary { get; }
        public string ClipName { get; }
    }

    public sealed class CrClipDictionary
    {
        public CrClipDictionary(string name) { Name = name; }
        public string Name { get; }
    }
}
