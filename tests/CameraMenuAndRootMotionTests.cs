/*
 * Scene tests that build the camera and ragdoll menu objects, fill their serialized fields by name
 * through Engine.Set, activate them, step frames and check positions against hand-computed values.
 * Helper builders run first and the tests assert afterwards, because the menu test reads the parts
 * dictionary that Menu() fills. The QuaTools and Warning tests call static helpers directly.
 */
using System;
using System.Collections.Generic;
using RootMotion;
using UnityEngine;
using Xunit;
using static RootMotion.QuaTools;

public class CameraMenuAndRootMotionTests : SceneTest
{
    // Just over a quarter of a music bar (1.7142857 s).
    const float Quarter = 0.4286f;
    /// <summary>
    /// The index of a name here becomes the z coordinate in Pose, so each arm target has its own
    /// expected position.
    /// </summary>
    static readonly string[] Arm = { "Hand_R", "Elbow_R", "Hand_L", "Elbow_L" };
    Dictionary<string, Transform> parts;

    [Fact]
    public void Camera_FollowsTarget_AndTransitionsOffset()
    {
        // Both keys of the damp curve are 0, so the camera should sit exactly on target plus
        // offset: target x 3 with offset (0,1,-5) gives (3,1,-5).
        var camera = Camera(3f, AnimationCurve.Linear(0f, 0f, 1f, 0f));
        Step(25);
        Near(new Vector3(3f, 1f, -5f), camera.transform.position);
        camera.TransitionCameraOffset(new Vector3(0f, 3f, -9f), 1f);
        Step(5);
        // Halfway through the one-second transition, the y and z values of offsets (0,1,-5) and
        // (0,3,-9) average to 2 and -7.
        Near(new Vector3(3f, 2f, -7f), camera.transform.position);
        Step(6);
        Near(new Vector3(3f, 3f, -9f), camera.transform.position);
        camera.ResetCameraOffset(1f);
        Step(12);
        Near(new Vector3(3f, 1f, -5f), camera.transform.position);
    }

    [Fact]
    public void Camera_SnapsInAfterTargetAppears_ThenDampsByDistance()
    {
        // Damp time is 0 at distance 4 or less and rises to 10 at distance 5.
        var camera = Camera(10f, AnimationCurve.Linear(4f, 0f, 5f, 10f));
        var player = camera.target;
        Step(25);
        player.position = new Vector3(13f, 0f, 0f);
        Step(1);
        // A 3-unit move falls under the zero-damp distance, so the camera is expected to catch up
        // in one step.
        Assert.Equal(13f, camera.transform.position.x, 2);
        player.position = new Vector3(23f, 0f, 0f);
        Step(5);
        // A 10-unit move reaches the long end of the curve, so five steps are expected to leave
        // the camera barely moved.
        Assert.InRange(camera.transform.position.x, 13f, 14f);
        camera.target = null;
        Step(1);
        camera.target = player;
        Step(10);
        // After one frame without a target, the camera is expected to snap to the target again
        // instead of damping.
        Assert.Equal(23f, camera.transform.position.x, 2);
    }

    [Fact]
    public void Menu_PlaysIntroThenLoopsDances_NextMenuStartsWithDance1()
    {
        Menu().gameObject.SetActive(true);
        Step(4, Quarter);
        Func<string, Vector3> from = p => Pose(0, true, p);
        for (int i = 0; i < 5; i++)
        {
            // Dances cycle 1, 2, 3, 4, then 1 again on the fifth pass, since each of them repeats
            // only once.
            int d = i % 4 + 1;
            Step(2, Quarter);
            // Two quarters into a dance, each target is expected at the midpoint of the previous
            // pose and this dance's End pose. On the first pass this is (0,1,k) and (1,1,k),
            // giving (0.5,1,k).
            At(p => (from(p) + Pose(d, true, p)) / 2f);
            Step(2, Quarter);
            At(p => Pose(d, true, p));
            Step(4, Quarter);
            At(p => Pose(d, false, p));
            from = p => Pose(d, false, p);
        }
        // A new menu is expected to start again from dance 1 rather than continue the earlier
        // cycle.
        Menu().gameObject.SetActive(true);
        Step(4, Quarter);
        At(p => Pose(1, true, p));
    }

    [Fact]
    public void Menu_MovesHeadAndEyes_SwapsFaces()
    {
        var menu = Menu();
        var pupil = new Vector3(0.1f, 0.2f, 0f);
        parts["HeadLookTarget"].position = Vector3.forward;
        foreach (var end in new[] { "Min", "Max" })
        {
            // The Min and Max ends are given the same value, so the head and pupils must end there
            // whatever the interpolation.
            Engine.Set(menu, end + "HeadLookTargetPos", Vector3.right);
            Engine.Set(menu, "Pupil" + end + "Pos", pupil);
        }
        Texture grin = new Texture(), scared = new Texture(), wtf = new Texture();
        Engine.Set(menu, "Face_CheeseGrin_NoEyes", grin);
        Engine.Set(menu, "Face_Scared_NoEyes", scared);
        Engine.Set(menu, "Face_WTF_NoEyes", wtf);
        menu.gameObject.SetActive(true);
        Step(1);
        // The second material carries the face, and each SetExpression call is expected to swap
        // its texture at once.
        var face = menu.GetComponent<SkinnedMeshRenderer>().materials[1];
        menu.SetExpression_CheeseGrin();
        Assert.Same(grin, face.mainTexture);
        menu.SetExpression_WTF();
        Assert.Same(wtf, face.mainTexture);
        menu.SetExpression_Scared();
        Assert.Same(scared, face.mainTexture);
        Step(3);
        Assert.Equal(1.1f, parts["Eye_BG_L"].localScale.z, 3);
        Step(70);
        Near(Vector3.right, parts["RagdollHead"].forward);
        Near(pupil, parts["Pupil_R"].localPosition);
        Near(pupil, parts["Pupil_L"].localPosition);
        Assert.Equal(1f, parts["Eye_BG_R"].localScale.z, 3);
    }

    [Fact]
    public void QuaTools_GiveDescribedRotationsAndAxes()
    {
        // The projection of (0,1,1) on the plane perpendicular to up is forward, so right rotated
        // about up lands on forward.
        Near(Vector3.forward, FromToAroundAxis(Vector3.right, new Vector3(0f, 1f, 1f), Vector3.up) * Vector3.right);
        Near(Vector3.back, FromToAroundAxis(Vector3.right, Vector3.back, Vector3.up) * Vector3.right);
        var space = Quaternion.Euler(0f, 90f, 0f);
        var rotation = Quaternion.Euler(90f, 0f, 0f);
        Assert.True(RotationToLocalSpace(space, rotation) == Quaternion.Inverse(rotation) * space);
        Assert.True(FromToRotation(space, rotation) * space == rotation);
        Assert.Equal(1f, FromToRotation(rotation, rotation).w);
        // The component with the largest absolute value picks the signed axis, so (-2,1,0) gives
        // -right.
        Assert.Equal(Vector3.up, GetAxis(new Vector3(-0.5f, 0.9f, 0f)));
        Assert.Equal(Vector3.back, GetAxis(new Vector3(0.1f, 0.2f, -0.9f)));
        Assert.Equal(-Vector3.right, GetAxis(new Vector3(-2f, 1f, 0f)));
        // On a tie between y and z, y is expected to win.
        Assert.Equal(Vector3.up, GetAxis(new Vector3(0f, 1f, -1f)));
    }

    [Fact]
    public void Warning_LogsOnceUntilCleared()
    {
        Warning.logged = false;
        var logged = new List<string>();
        Warning.Log("a", logged.Add, false);
        Warning.logged = false;
        // A null logger still sets the logged flag, so "d" is not logged.
        Warning.Log("c", (Warning.Logger)null, false);
        Warning.Log("d", logged.Add, false);
        Warning.logged = false;
        Warning.Log("e", Root("Rig").transform, false);
        Warning.Log("f", logged.Add, false);
        Assert.Equal(new[] { "a" }, logged);
        // With a transform as context, the message goes to the scene log with the object's name in
        // brackets.
        Assert.Equal("Warning: e (Rig)", Log.Trim());
    }

    /// <summary>
    /// The object is activated only after the target and fields are set.
    /// </summary>
    static PlayerCamera Camera(float targetX, AnimationCurve dampTime)
    {
        var root = Root("Camera");
        var camera = root.AddComponent<PlayerCamera>();
        camera.target = new GameObject("Player").transform;
        camera.target.position = new Vector3(targetX, 0f, 0f);
        Engine.Set(camera, "DefaultOffset", new Vector3(0f, 1f, -5f));
        Engine.Set(camera, "DistanceToTargetVsDampTime", dampTime);
        root.SetActive(true);
        return camera;
    }

    RagdollMenu Menu()
    {
        // A music manager is created only when none exists yet, so a second Menu() call reuses it.
        if (!MusicManager.Instance)
            new GameObject("Music", typeof(MusicManager));
        var root = Root("Menu");
        var menu = root.AddComponent<RagdollMenu>();
        var mesh = root.AddComponent<SkinnedMeshRenderer>();
        mesh.materials = new[] { new Material(), new Material() };
        Engine.Set(menu, "RagdollMesh", mesh);
        parts = new Dictionary<string, Transform>();
        foreach (var name in "RagdollHead HeadLookTarget HeadLookIdleTarget Pupil_R Pupil_L Eye_BG_R Eye_BG_L IKT_Hand_R IKT_Elbow_R IKT_Hand_L IKT_Elbow_L".Split(' '))
        {
            parts[name] = Child(root, name).transform;
            // Fields whose names contain "Look" take a Transform; the other parts are passed as
            // GameObjects.
            Engine.Set(menu, name, name.Contains("Look") ? (object)parts[name] : parts[name].gameObject);
        }
        for (int d = 0; d < 5; d++)
        {
            foreach (var end in new[] { false, true })
                foreach (var part in Arm)
                {
                    var name = "D" + d + "_IKT_" + (end ? "End_" : "Start_") + part;
                    var target = Child(root, name).transform;
                    target.position = Pose(d, end, part);
                    Engine.Set(menu, name, target);
                }
            // Dance 0 gets no repetition count; only its End pose is used, as the starting point.
            if (d > 0)
                Engine.Set(menu, "D" + d + "_Repetitions", 1f);
        }
        return menu;
    }

    static Vector3 Pose(int dance, bool end, string part)
    {
        return new Vector3(dance, end ? 1f : 0f, Array.IndexOf(Arm, part));
    }

    void At(Func<string, Vector3> expected)
    {
        foreach (var part in Arm)
            Near(expected(part), parts["IKT_" + part].position);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // The distance must round to 0 at three decimals, so it must be under 0.0005.
        Assert.Equal(0f, Vector3.Distance(expected, actual), 3);
    }
}
