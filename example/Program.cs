using System;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: does the engine's part for one level. It builds the scene as a scene load would,
// steps frames, and sends the physics event that the player falling on the spikes would raise.
static class Program
{
    static void Main()
    {
        SceneManager.LoadScene("Level 1");

        var canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        var fadeImage = Child(canvas, "ScreenFader");
        fadeImage.AddComponent<Image>();
        fadeImage.AddComponent<ScreenFader>();

        // Prefabs live under an inactive holder, as they aren't part of the scene.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var bloodPrefab = Child(prefabs, "Blood");
        bloodPrefab.AddComponent<Rigidbody>();
        bloodPrefab.AddComponent<BloodDrop>();

        var playerRoot = new GameObject("Player", typeof(Rigidbody), typeof(AudioSource));
        playerRoot.SetActive(false);
        var player = playerRoot.AddComponent<Player>();
        var ragdollObject = Child(playerRoot, "Ragdoll");
        ragdollObject.AddComponent<Rigidbody>();
        ragdollObject.AddComponent<AudioSource>();
        var ragdoll = ragdollObject.AddComponent<PlayerRagdoll>();
        ragdoll.Chest = BodyPart(ragdollObject, "Chest", 1.5f);
        ragdoll.Head = BodyPart(ragdollObject, "Head", 2.2f);
        ragdoll.Hips = BodyPart(ragdollObject, "Hips", 1f);
        ragdoll.Head.AddComponent<PlayerCriticalBodyPart>();
        player.Ragdoll = ragdoll;
        player.CenterRigidBody = playerRoot.GetComponent<Rigidbody>();
        Engine.Set(player, "BloodPrefab", bloodPrefab);
        Engine.Set(player, "GameOverFadeDuration", 1f);
        Engine.Set(player, "VO_ImpaleNonLethal", new AudioClip { name = "VO_Ouch" });
        Engine.Set(player, "VO_ImpaleLethal", new AudioClip { name = "VO_Scream" });

        var spikesObject = new GameObject("Spikes", typeof(AudioSource));
        spikesObject.SetActive(false);
        var spikes = spikesObject.AddComponent<Spikes>();
        var sideCollider = Child(spikesObject, "SideCollider");
        sideCollider.AddComponent<BoxCollider>();
        Engine.Set(spikes, "SideCollider", sideCollider);
        Engine.Set(spikes, "SE_Stab", new AudioClip { name = "SE_Stab" });
        Engine.Set(spikes, "ImpactSpeedVsBleedCount", AnimationCurve.Linear(0f, 0f, 10f, 5f));
        Engine.Set(spikes, "ImpactSpeedVsBloodForce", AnimationCurve.Linear(0f, 0f, 10f, 4f));
        Engine.Set(spikes, "ImpactSpeedVsStabSoundVolume", AnimationCurve.Linear(0f, 0.2f, 10f, 1f));
        Engine.Set(spikes, "ImpactSpeedVsStabSoundPitch", AnimationCurve.Linear(0f, 1.2f, 10f, 0.8f));

        canvas.SetActive(true);
        playerRoot.SetActive(true);
        spikesObject.SetActive(true);

        var image = fadeImage.GetComponent<Image>();
        ScreenFader.Instance.FadeIn(0.5f);
        Step(1f);
        Console.WriteLine(string.Format("The level fades in: alpha {0:0.00}", image.color.a));

        Console.WriteLine("The player falls onto the spikes.");
        player.CenterRigidBody.velocity = new Vector3(0f, -6f, 0f);
        spikesObject.SendMessage("OnTriggerEnter", ragdoll.Head.GetComponent<Collider>());
        Console.WriteLine("Alive: " + player.Alive + "; side collider active: " + sideCollider.activeSelf);

        // Game over after 2.5 s, then a fade of 1 s.
        for (float time = 0.5f; time <= 4f; time += 0.5f)
        {
            Step(0.5f);
            Console.WriteLine(string.Format("{0:0.0} s: fade alpha {1:0.00}", time, image.color.a));
        }

        SaveLoad.SaveLevelTimeRecord_ms(1, 83456);
        Console.WriteLine("Level 1 record: " + TimeConverter.ConvertMillisecondsToStopwatchString(SaveLoad.LoadLevelTimeRecord_ms(1)));
        Console.WriteLine("Level 2 locked: " + SaveLoad.LevelIsLocked(2));
    }

    static void Step(float seconds)
    {
        for (int i = 0; i < seconds * 60f; i++)
            Engine.Step(1f / 60f);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static GameObject BodyPart(GameObject ragdoll, string name, float height)
    {
        var part = Child(ragdoll, name);
        part.transform.localPosition = new Vector3(0f, height, 0f);
        part.AddComponent<BoxCollider>();
        part.AddComponent<Rigidbody>();
        return part;
    }
}

// Reports each drop of blood the scripts spill, with the push it was given.
class BloodDrop : MonoBehaviour
{
    void Start()
    {
        var velocity = GetComponent<Rigidbody>().velocity;
        Debug.Log(string.Format("Blood drop at ({0:0.0}, {1:0.0}) flying ({2:0.0}, {3:0.0}, {4:0.0})",
            transform.position.x, transform.position.y, velocity.x, velocity.y, velocity.z));
    }
}
