// Stand-in of the game's script API (not the game): tasks. A task that moves a ped puts it at its
// target at once; an animation ends after its duration; a task that runs on (wander, look at)
// reads as Performing in GetScriptTaskStatus until ClearAll.
using GTA.Math;

namespace GTA
{
    public sealed class TaskInvoker
    {
        private readonly Ped ped;

        internal TaskInvoker(Ped ped) { this.ped = ped; }

        public void ClearAll()
        {
            ped.tasks.Clear();
            ped.StopAnimation();
            ped.CombatTarget = null;
            ped.IsFleeing = false;
        }

        public void GoStraightTo(Vector3 position, int timeout = -1, float targetHeading = 0)
        {
            ped.Position = position;
            ped.Heading = targetHeading;
        }
        public void SlideTo(Vector3 position, float heading)
        {
            ped.Position = position;
            ped.Heading = heading;
        }
        public void TurnTo(Vector3 position, int duration = -1)
        {
            // The ped faces the target at once and the duration is ignored, where the game turns
            // it over time; a target straight above or below leaves the heading unchanged.
            Vector3 d = position - ped.Position;
            if (d.X != 0 || d.Y != 0)
                ped.Heading = (float)(System.Math.Atan2(-d.X, d.Y) * 180 / System.Math.PI);
        }
        public void TurnTo(Entity target, int duration = -1) => TurnTo(target.Position, duration);
        public void LookAt(Entity target, int duration = -1) => ped.SetTask(ScriptTaskNameHash.LookAt, duration);
        public void StandStill(int duration) => ped.SetTask(ScriptTaskNameHash.StandStill, duration);
        public void Wander() => ped.SetTask(ScriptTaskNameHash.Wander);

        public void Combat(Ped target, TaskCombatFlags combatFlags = default, TaskThreatResponseFlags threatResponseFlags = default)
        {
            ped.CombatTarget = target;
            ped.SetTask(ScriptTaskNameHash.Combat);
        }
        public void CombatHatedTargetsAroundPed(float radius, TaskCombatFlags combatFlags = default) =>
            ped.SetTask(ScriptTaskNameHash.CombatHatedTargets);
        public void FleeFrom(Ped target, int duration = -1)
        {
            ped.IsFleeing = true;
            ped.SetTask(ScriptTaskNameHash.Flee, duration);
        }

        public void PlayAnimation(string animDict, string animName) =>
            ped.StartAnimation(animDict, animName, -1, AnimationFlags.None);
        public void PlayAnimation(string animDict, string animName, float blendInSpeed, int duration, AnimationFlags flags = AnimationFlags.None) =>
            ped.StartAnimation(animDict, animName, duration, flags);
        /// <summary>
        /// The blend speeds and playback rate are ignored, where the game uses them.
        /// </summary>
        public void PlayAnimation(string animDict, string animName, float blendInSpeed, float blendOutSpeed, int duration,
            AnimationFlags flags, float playbackRate) => ped.StartAnimation(animDict, animName, duration, flags);
    }
}
