/*
 * Drives a flyable camera drone: once ActivateDrone binds the current quadcopter prop, every tick
 * reads mouse look and movement controls, builds a velocity from acceleration, drag and a speed
 * cap, and hands a target point to RopePhysics to move the prop. The camera then follows the prop,
 * the prop copies the camera's yaw, and light, shooting, minimap and a periodic save are driven
 * from the camera's view. All drone state is static and shared, so only ActivateDrone and
 * DeactivateDrone should switch it on or off.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System.Windows.Forms;
using LemonUI.Scaleform;
using static JsonDatas;

public class DroneCameraPhysics : Script
{
    // Drone Physics Config
    public static float moveAcceleration = 12f;
    /// <summary>
    /// Upper bound on the length of droneVelocity, applied after drag each tick.
    /// </summary>
    public static float maxSpeed = 15f;
    /// <summary>
    /// Fraction of velocity removed per second; at 60 fps dt is about 0.0167, so 4 × 0.0167 removes
    /// roughly 6.7% of the speed every frame.
    /// </summary>
    public static float drag = 4.0f;
    public static float cameraFOV = 75f;
    /// <summary>
    /// Passed unchanged, together with dampingRatio, as the spring parameters of
    /// RopePhysics.ApplyRopePhysics.
    /// </summary>
    public static float angularFrequency = 7f;
    public static float dampingRatio = 0.1f;
    
    public static bool droneActive = false;
    public static Camera droneCam;
    public static Prop droneObj;
    public static Vector3 droneVelocity = Vector3.Zero;
    /// <summary>
    /// Pitch and yaw of the camera in degrees; rotX is kept within ±89, while rotZ grows without
    /// bound.
    /// </summary>
    public static float rotX = 0f;
    public static float rotZ = 0f;
    /// <summary>
    /// Game time in milliseconds of the last autosave; unlike the drone state, this is per
    /// instance.
    /// </summary>
    public int QT_LastSaveTime = 0;

    public static InstructionalButtons DroneCommands = new InstructionalButtons
    (
        new InstructionalButton { Control = GTA.Control.CharacterWheel, Description = "Slow down" },
        new InstructionalButton { Control = GTA.Control.Sprint, Description = "Speed Up" },
        new InstructionalButton { Control = GTA.Control.MoveRightOnly, Description = "Right" },
        new InstructionalButton { Control = GTA.Control.MoveLeftOnly, Description = "Left" },
        new InstructionalButton { Control = GTA.Control.MoveDownOnly, Description = "Backward" },
        new InstructionalButton { Control = GTA.Control.MoveUpOnly, Description = "Forward" },
        new InstructionalButton { Control = GTA.Control.Duck, Description = "Down" },
        new InstructionalButton { Control = GTA.Control.Jump, Description = "Up" }
    );

    public DroneCameraPhysics()
    {
        // Only Tick is subscribed, so activation has to come from outside through ActivateDrone.
        Tick += OnTick;
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.NumPad3)
        {
            if (!droneActive) ActivateDrone();
            else DeactivateDrone();
        }
    }

    public static void ActivateDrone()
    {
        droneObj = QuadcopterFunctionnality.CurrentQuadcopter;
        // With no quadcopter, droneActive stays false and OnTick keeps returning early.
        if (droneObj == null) return;

        droneActive = true;
        DroneCommands.Visible = true;
        // Initialize Camera
        droneCam = World.CreateCamera(droneObj.Position, droneObj.Rotation, cameraFOV);
        World.RenderingCamera = droneCam;

        // Align camera to drone initial orientation
        droneCam.Direction = droneObj.ForwardVector;
        // The 180° offset matches the one OnTick applies when it turns the prop back from the
        // camera, so the two stay consistent.
        rotZ = droneObj.Rotation.Z + 180f;
        rotX = 0f;

        DracarysModHelper.player.IsPositionFrozen = true;
        // Player control is switched off, which is why mouse look is read through
        // GET_DISABLED_CONTROL_NORMAL.
        Game.Player.SetControlState(false, SetPlayerControlFlags.None);
        DracarysModHelper.Notify("Drone activé !", false);
    }

    public static void DeactivateDrone()
    {
        droneActive = false;
        DroneCommands.Visible = false;
        // Rendering goes back to the gameplay camera before the drone camera is deleted.
        World.RenderingCamera = null;
        droneCam?.Delete();
        droneCam = null;
        droneObj = null;
        
        DracarysModHelper.player.IsPositionFrozen = false;
        Game.Player.SetControlState(true, SetPlayerControlFlags.None);
        Hud.UnlockRadarPosition();
        Hud.UnlockRadarDirection();
    }

    private void OnTick(object sender, EventArgs e)
    {
        // Checks both references, since DeactivateDrone nulls them while Tick may still fire.
        if (!droneActive || droneCam == null || droneObj == null) return;
        DroneCommands.Draw();
        
        HandleDroneRotation();
        ApplyDronePhysics();
        ZombiModDatas.Quadcopter.UpdateBar();
        MiniMap(droneCam.Position);
        

        // Update position: Base + offset
        droneCam.Position = droneObj.Position + (droneObj.ForwardVector * - 0.12F);
        droneCam.Rotation = new Vector3(rotX, 0, rotZ);

        // Sync visual drone to camera rotation (Z axis only)
        droneObj.Rotation = new Vector3(0, 0, droneCam.Rotation.Z + 180f);
        QuadcopterFunctionnality.QT_Light(droneObj, droneCam.Direction);

        // Shooting
        Vector3 targetPoint = droneCam.Position + (droneCam.Direction * 100f);
        var raycast = World.Raycast(droneCam.Position, targetPoint, IntersectFlags.Everything, null);
        // Shots start 0.2 units below the camera, along its up vector.
        QuadcopterFunctionnality.QT_Shooting(droneObj, false, raycast.DidHit ? raycast.HitPosition : targetPoint, droneCam.Position - (droneCam.UpVector * .2f));

         // Autosaves at most once every 10000 ms of game time while the drone is flying.
         if(Game.GameTime - QT_LastSaveTime > 10000)
         {
             JsonDatas.SaveJson();
             QT_LastSaveTime = Game.GameTime;
         }
    }
    private void MiniMap(Vector3 pos)
    {
            Hud.LockRadarPosition((Vector2)pos);
            Hud.LockRadarDirection((int)DracarysModHelper.RotationToHeading(droneCam.Rotation));
    }

    private void HandleDroneRotation()
    {
            HandleMouseRotation();
    }

    private void HandleMouseRotation()
    {
        // Native look input (left/right, up/down)
        float mouseX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 1);
        float mouseY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 2);
        
        // Sensitivity
        float sensitivity = 12f; 

        // The look normals are small per-frame values, so a reading of 0.1 turns the camera by 0.1
        // × 12 = 1.2° that frame; the subtraction inverts the axis direction.
        rotZ -= mouseX * sensitivity;
        rotX -= mouseY * sensitivity;

        // Limit vertical look
        rotX = DracarysModHelper.Clamp(rotX, -89f, 89f);
    }

    private void ApplyDronePhysics()
    {
        // Seconds since the last frame; this makes acceleration and drag independent of frame
        // rate.
        float dt = Game.LastFrameTime;
        Vector3 accelDir = Vector3.Zero;

        // Get camera axes
        Vector3 forward = droneCam.Direction;
        // Horizontal axis at right angles to the prop's heading; the left input adds it and the
        // right input subtracts it.
        Vector3 right = Vector3.Cross(droneObj.ForwardVector, Vector3.WorldUp);
        
        float speedMultiplier = 1f;

        // --- PC KEYBOARD + CONTROLLER ---
        if (Game.IsControlPressed(GTA.Control.MoveUpOnly)) accelDir += forward;
        if (Game.IsControlPressed(GTA.Control.MoveDownOnly)) accelDir -= forward;
        if (Game.IsControlPressed(GTA.Control.MoveLeftOnly)) accelDir += right;
        if (Game.IsControlPressed(GTA.Control.MoveRightOnly)) accelDir -= right;
        if (Game.IsControlPressed(GTA.Control.Jump)) accelDir += Vector3.WorldUp;
        if (Game.IsControlPressed(GTA.Control.Duck)) accelDir -= Vector3.WorldUp;
        if (Game.IsControlPressed(GTA.Control.Sprint)) speedMultiplier = 5f;
        // Checked after Sprint, so when both are held the slow factor 0.05 wins.
        if (Game.IsControlPressed(GTA.Control.CharacterWheel)) speedMultiplier = 0.05f;
        

        // Normalizing keeps diagonal input from being faster, and skipping zero input avoids
        // normalizing a zero vector.
        if (accelDir.Length() > 0)
        {
            accelDir.Normalize();
            // For example, 12 × 1 × 0.0167 adds about 0.2 units/s per frame, or about 1.0 with
            // Sprint.
            droneVelocity += accelDir * moveAcceleration * speedMultiplier * dt;
        }

        // Drag applies even without input, so the drone coasts to a stop.
        droneVelocity -= droneVelocity * drag * dt;

        // Speed Limit
        if (droneVelocity.Length() > maxSpeed)
        {
            // Keeps the direction but cuts the length to maxSpeed.
            droneVelocity = droneVelocity.Normalized * maxSpeed;
        }

        // The velocity is never added to the position here; it only places a target half a second
        // ahead, toward which RopePhysics pulls the prop.
        RopePhysics.ApplyRopePhysics(droneObj, null, Vector3.Zero, angularFrequency, dampingRatio, dt, droneObj.Position + droneVelocity * .5f, default);

    }
}
