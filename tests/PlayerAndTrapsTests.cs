/*
 * Drives the player, ragdoll and trap scripts through hand-built scenes and checks their effects
 * on velocities, blood drops, the log and the player's state. MakePlayer and MakeStalagmite wire
 * the objects while their roots are inactive, then activate them so the scripts start with every
 * field set. Each test then feeds collisions and triggers with SendMessage and advances time with
 * Step. Blood instances are collected in the static drops list, which MakePlayer empties first.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerAndTrapsTests : SceneTest
{
    /// <summary>
    /// Static because Drop.Awake adds to it from each spawned blood instance, and the nested
    /// component has no test instance to reach.
    /// </summary>
    static List<Transform> drops = new List<Transform>();
    Player player;
    PlayerRagdoll doll;
    StalagmiteTip tip;
    Collider chest, head, hips;

    class Drop : MonoBehaviour
    {
        void Awake() => drops.Add(transform);
    }

    /// <summary>
    /// Number of times s occurs in the log: a log with two matches splits into three pieces.
    /// </summary>
    int Count(string s) => Log.Split(s).Length - 1;
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// A straight curve from value a at time 0 to value b at time t.
    /// </summary>
    static AnimationCurve Line(float a, float t, float b) => AnimationCurve.Linear(0f, a, t, b);
    static Collider Col(GameObject go) => go.GetComponent<Collider>();
    static Rigidbody Rb(Component c) => c.GetComponent<Rigidbody>();
    static Collider Body(params System.Type[] t) => new GameObject("Body", t).AddComponent<BoxCollider>();
    static void Send(Component c, string m, object a) => c.gameObject.SendMessage(m, a);
    static void Enter(Component c, Collider col) => Send(c, "OnTriggerEnter", col);

    /// <summary>
    /// A named child that has its own Rigidbody and BoxCollider.
    /// </summary>
    static GameObject Part(GameObject parent, string name)
    {
        var part = Child(parent, name);
        part.AddComponent<Rigidbody>();
        return part.AddComponent<BoxCollider>().gameObject;
    }

    void MakePlayer()
    {
        drops.Clear();
        new GameObject("Fader", typeof(UnityEngine.UI.Image), typeof(ScreenFader));
        var blood = Part(Root("Prefabs"), "Blood");
        blood.AddComponent<Drop>();
        var root = new GameObject("Player", typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
        // Kept inactive until Ragdoll and CenterRigidBody are set, so Player and PlayerRagdoll
        // only wake with their references filled.
        root.SetActive(false);
        player = root.AddComponent<Player>();
        var body = Part(root, "Ragdoll");
        body.AddComponent<AudioSource>();
        doll = body.AddComponent<PlayerRagdoll>();
        chest = Col(doll.Chest = Part(body, "Chest"));
        head = Col(doll.Head = Part(body, "Head"));
        hips = Col(doll.Hips = Part(body, "Hips"));
        doll.Head.AddComponent<PlayerCriticalBodyPart>();
        Engine.Set(doll, "BloodPrefab", blood);
        Engine.Set(doll, "CollisionSpeedVsVolume", Line(0f, 10f, 1f));
        Engine.Set(player, "BloodPrefab", blood);
        player.Ragdoll = doll;
        player.CenterRigidBody = Rb(player);
        root.SetActive(true);
    }

    Stalagmite MakeStalagmite(bool facesUp)
    {
        var root = Root("Stalagmite");
        var stalagmite = root.AddComponent<Stalagmite>();
        stalagmite.FacesUp = facesUp;
        var body = Part(Child(root, "Holder"), "Tip");
        Child(body, "Point").AddComponent<BoxCollider>();
        tip = body.AddComponent<StalagmiteTip>();
        Engine.Set(tip, "stalagmite", stalagmite);
        Engine.Set(tip, "PrefallTimeVsZRot", Line(0f, 1f, 20f));
        Engine.Set(stalagmite, "Tip", tip);
        root.SetActive(true);
        return stalagmite;
    }

    [Fact]
    public void SpikesHoldBleedAndKill()
    {
        MakePlayer();
        var spikes = new GameObject("Spikes", typeof(AudioSource));
        spikes.SetActive(false);
        var trap = spikes.AddComponent<Spikes>();
        var side = Child(spikes, "Side");
        Engine.Set(trap, "SideCollider", side);
        Engine.Set(trap, "ImpactSpeedVsBleedCount", Line(0f, 10f, 5f));
        Engine.Set(trap, "ImpactSpeedVsBloodForce", Line(0f, 10f, 4f));
        Engine.Set(trap, "ImpactSpeedVsStabSoundVolume", Line(0.2f, 10f, 1f));
        Engine.Set(trap, "ImpactSpeedVsStabSoundPitch", Line(1.2f, 10f, 0.8f));
        spikes.SetActive(true);
        Step(6);
        // A body carrying ResistSpikes enters first; the later asserts count only the player's
        // bleeding and the single stab sound.
        Enter(trap, Body(typeof(Rigidbody), typeof(ResistSpikes)));
        var rb = Rb(player);
        rb.velocity = rb.angularVelocity = V(4f, -6f, 4.5f);
        Enter(trap, hips);
        // The asserted volume 0.8 and pitch 0.9 both fit an impact speed of 7.5, the length of the
        // y-z part (0, -6, 4.5). The bleed curve gives 3.75 at that speed, and 3 drops are
        // expected. The x velocity and the spin are cleared.
        Assert.Equal((V(0f, -6f, 4.5f), Vector3.zero), (rb.velocity, rb.angularVelocity));
        Assert.Equal(3, drops.Count);
        Assert.Contains("0.8, pitch 0.9", Log);
        Assert.True(player.Alive);
        // A hit on the head, which carries PlayerCriticalBodyPart, kills, while the hips hit left
        // the player alive.
        Enter(trap, head);
        Assert.Contains("died: Spikes", Log);
        Send(trap, "OnTriggerExit", hips);
        rb.velocity = V(2f, -3f, 1f);
        // The hips have left but the head is still held, so the x velocity is still removed on the
        // next frame.
        Step(1);
        Assert.Equal(V(0f, -3f, 1f), rb.velocity);
        Assert.False(side.activeSelf);
        Send(trap, "OnTriggerExit", head);
        // The side collider comes back only when the last held part leaves.
        Assert.True(side.activeSelf);
        Assert.Equal(1, Count("Spikes plays"));
        // A collider held through its parent's rigidbody.
        var crate = Rb(Body(typeof(Rigidbody)));
        Enter(trap, Child(crate.gameObject, "Lid").AddComponent<BoxCollider>());
        crate.velocity = V(2f, -3f, 1f);
        Step(1);
        Assert.Equal(V(0f, -3f, 1f), crate.velocity);
    }

    [Fact]
    public void KillOnceThenReload()
    {
        MakePlayer();
        // With 0.25 s frames, the kill lands at 0.25 s. No reload after 1.75 s more, one after 2.0
        // s. The second Kill is ignored, so the logged cause stays Spikes.
        Step(1, 0.25f);
        player.Kill(1.2f, VoiceType.Silence, DeathType.Spikes);
        player.Kill(0f, VoiceType.Silence, DeathType.Stalagmite);
        Step(7, 0.25f);
        Assert.DoesNotContain("loaded", Log);
        Step(1, 0.25f);
        Assert.Equal(1, Count("loaded"));
        Assert.Contains("died: Spikes", Log);
        Assert.False(player.Alive);
    }

    [Fact]
    public void SpringLaunchesAndRises()
    {
        MakePlayer();
        var trap = new GameObject("Trap", typeof(AudioSource));
        trap.SetActive(false);
        var spring = trap.AddComponent<SpringTrap>();
        var coil = Child(trap, "Coil").transform;
        Engine.Set(spring, "Spring", coil.gameObject);
        Engine.Set(spring, "PlatformHeightVsTime", Line(2f, 1f, 0f));
        trap.SetActive(true);
        Step(1);
        var hit = new Collision(hips, Vector3.zero, Vector3.zero);
        // Two contacts in the same frame still give a single launch of 100 along z, not 200.
        Send(spring, "OnCollisionStay", hit);
        Send(spring, "OnCollisionStay", hit);
        Assert.Equal(V(0f, 0f, 100f), Rb(player).velocity);
        Step(1);
        // The platform height follows the curve from 2 down to 0 over one second. After 23 frames
        // it has reached 0 and the coil has shrunk to 0.1.
        Assert.Equal((2f, 2f), (trap.transform.position.y, coil.localScale.z));
        Step(22);
        Assert.Equal((0f, 0.1f), (trap.transform.position.y, coil.localScale.z));
        player.Alive = false;
        // Once the player is dead the launch goes to the ragdoll's chest instead of the player's
        // center body.
        Send(spring, "OnCollisionStay", hit);
        Assert.Equal(V(0f, 0f, 100f), Rb(chest).velocity);
        // A collider pushed through its parent's rigidbody.
        Step(23);
        var crate = Rb(Body(typeof(Rigidbody)));
        Send(spring, "OnCollisionStay", new Collision(Child(crate.gameObject, "Lid").AddComponent<BoxCollider>(), Vector3.zero, Vector3.zero));
        Assert.Equal(V(0f, 0f, 100f), crate.velocity);
    }

    [Fact]
    public void TipFallsAndKills()
    {
        MakePlayer();
        var trap = MakeStalagmite(false);
        // The ragdoll entering the trigger starts the prefall. The tip stays kinematic until it
        // tilts to the curve's end of 20 degrees, then drops.
        Enter(trap, Col(doll.gameObject));
        Assert.True(Rb(tip).isKinematic);
        Step(8);
        Assert.Equal(20f, tip.transform.localEulerAngles.z, 3);
        Assert.False(Rb(tip).isKinematic);
        Rb(tip).velocity = Vector3.down;
        // At speed 1 a head hit does not kill but a chest hit does. Afterwards the chest's
        // downward velocity is cleared each frame.
        Enter(tip, head);
        Assert.True(player.Alive);
        Enter(tip, chest);
        Assert.Contains("died: Stalagmite", Log);
        Rb(chest).velocity = V(3f, -2f, 1f);
        Step(1);
        Assert.Equal(V(3f, 0f, 1f), Rb(chest).velocity);
        // Deactivating and reactivating the trap lets the player's own root collider release the
        // tip again.
        trap.gameObject.SetActive(false);
        trap.gameObject.SetActive(true);
        Enter(trap, Col(player.gameObject));
        Assert.True(tip.Released);
    }

    [Fact]
    public void TipSticksWhenFast()
    {
        MakePlayer();
        var boulder = Body(typeof(Boulder));
        // A boulder does not release an upward-facing stalagmite.
        Enter(MakeStalagmite(true), boulder);
        Assert.False(tip.Released);
        var trap = MakeStalagmite(false);
        var rock = Body();
        Rb(tip).velocity = V(0f, -2f, 0f);
        Enter(tip, rock);
        // The tip does not stick while unreleased, even at speed 2. Once released it sticks at
        // speed 2 but not at 1.
        Assert.False(tip.Stuck);
        Enter(trap, boulder);
        Rb(tip).velocity = Vector3.down;
        Enter(tip, rock);
        Assert.False(tip.Stuck);
        Rb(tip).velocity = V(0f, -2f, 0f);
        Enter(tip, rock);
        Assert.True(tip.Stuck);
    }

    [Fact]
    public void SwimmingFeetAndHead()
    {
        MakePlayer();
        // The water area sees feet and head through the names Shin_R and DrownChecker, so the test
        // renames its colliders to match.
        hips.name = "Shin_R";
        head.name = "DrownChecker";
        var water = new GameObject("Water", typeof(SwimmingArea)).transform;
        Send(water, "OnTriggerStay", hips);
        Assert.Equal((true, false), (player.FeetInWater, player.HeadInWater));
        Send(water, "OnTriggerStay", head);
        Send(water, "OnTriggerExit", hips);
        Assert.Equal((false, true), (player.FeetInWater, player.HeadInWater));
        Send(water, "OnTriggerExit", head);
        Assert.False(player.HeadInWater);
    }

    void Hit(float v)
    {
        // A hit on the hips whose speed and point both depend on v.
        Send(doll, "OnCollisionEnter", new Collision(hips, V(0f, v, 0f), V(v, 2f, 0f), Vector3.zero));
    }

    [Fact]
    public void RagdollHitsAndBleeds()
    {
        MakePlayer();
        doll.transform.position = V(1f, 2f, 3f);
        Step(1);
        // The ragdoll is held in the z = 0 plane, so only its z coordinate is reset.
        Assert.Equal(V(1f, 2f, 0f), doll.transform.position);
        Hit(8f);
        Hit(9f);
        Step(1);
        Hit(4f);
        Assert.Equal(10, drops.Count);
        Assert.Equal(V(8f, 2f, 0f), drops[9].position);
        Assert.Equal(3, Count("Ragdoll plays"));
        Assert.Contains("volume 0.4", Log);
    }

    [Fact]
    public void SpawnOnTheGround()
    {
        // The spawn point lands 0.5 above the higher of the two bodies below it (top at -2). A
        // copy created later keeps the position it is given.
        Body().transform.position = V(0f, -9f, 0f);
        Body().transform.position = V(0f, -2f, 0f);
        var spawn = Root("Spawn");
        spawn.AddComponent<PlayerSpawn>();
        spawn.SetActive(true);
        Assert.Equal(V(0f, -1.5f, 0f), spawn.transform.position);
        var lost = (GameObject)Object.Instantiate(spawn, V(5f, 3f, 0f), Quaternion.identity);
        Assert.Equal(V(5f, 3f, 0f), lost.transform.position);
    }

    [Fact]
    public void EarsFollowTheSpin()
    {
        var body = Root("Body");
        var ears = body.AddComponent<PlayerEars>();
        Engine.Set(ears, "CenterRigidBody", body.AddComponent<Rigidbody>());
        Engine.Set(ears, "Ear_L", Child(body, "L"));
        Engine.Set(ears, "Ear_R", Child(body, "R"));
        Engine.Set(ears, "AngVelVsEarAngle", Line(0f, 10f, 50f));
        body.SetActive(true);
        Rb(ears).angularVelocity = V(7f, 0f, 4f);
        Step(1);
        // 20 is the ear curve's value at 4, the z part of the spin (7, 0, 4). Both ears turn by
        // it.
        Assert.Equal(20f, body.transform.GetChild(0).localEulerAngles.y, 3);
        Assert.Equal(20f, body.transform.GetChild(1).localEulerAngles.y, 3);
    }
}
