/*
 * Scene tests for screen and text faders, UI movers and their director, the menu that the fader
 * spawns, and toggle groups. Each test builds objects under a root, fills fields through
 * Engine.Set, activates the root and steps frames, usually of 0.25 s, then checks alphas,
 * positions or the loaded scene. Several tests set Time.timeScale to 0, so progress there has to
 * come from unscaled frame time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FadesAndUITests : SceneTest
{
    static ScreenFader Fader()
    {
        var root = Root("Fader");
        root.AddComponent<Image>();
        var fader = root.AddComponent<ScreenFader>();
        root.SetActive(true);
        return fader;
    }

    [Fact]
    public void FaderStartsBlackAndFadesIn()
    {
        var fader = Fader();
        var image = fader.GetComponent<Image>();
        Assert.Equal(Color.black, image.color);
        // With time scale at 0, the fade still moves: two 0.25 s frames reach half of a one-second
        // fade, so alpha is 0.5.
        Time.timeScale = 0f;
        fader.FadeIn(1f);
        Step(2, 0.25f);
        Assert.Equal(0.5f, image.color.a, 3);
        Assert.True(image.enabled);
        Step(2, 0.25f);
        Assert.Equal(0f, image.color.a, 3);
        Assert.False(image.enabled);
    }

    [Fact]
    public void FadeOutToSceneWaitsDarkensThenLoads()
    {
        var fader = Fader();
        var image = fader.GetComponent<Image>();
        fader.FadeIn(0.5f);
        // Four frames take 1 s, past the 0.5 s fade-in, so the fade-out starts from a finished
        // fade.
        Step(4, 0.25f);
        Time.timeScale = 0f;
        fader.FadeOutToScene(0.5f, 1f, "NextLevel");
        Assert.True(image.enabled);
        // The call's first step already takes the last frame's time.
        Step(1, 0.25f);
        Assert.Equal(0f, image.color.a, 3);
        // With the earlier frame counted, 1 s has passed: the 0.5 s wait is over and half of the
        // one-second darkening is done.
        Step(2, 0.25f);
        Assert.Equal(0.5f, image.color.a, 3);
        Assert.DoesNotContain("Scene loaded", Log);
        Step(2, 0.25f);
        // At 1.5 s the darkening is complete and the scene has changed.
        Assert.Equal(1f, image.color.a, 3);
        Assert.Equal("NextLevel", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FaderMakesOneMenu()
    {
        Fader();
        // The menu appears only after the first frame, not when the fader is activated.
        Assert.Null(Object.FindObjectOfType<AMenu>());
        Step(1);
        var menu = Object.FindObjectOfType<AMenu>();
        Assert.NotNull(menu);
        // Hidden, the first menu can't be found: a menu found now is a second one.
        menu.gameObject.SetActive(false);
        Step(3);
        Assert.Null(Object.FindObjectOfType<AMenu>());
    }

    static Text[] Texts(bool oneShot, out TextFader fader)
    {
        var root = Root("Title");
        fader = root.AddComponent<TextFader>();
        Engine.Set(fader, "OneShot", oneShot);
        var a = Child(root, "A").AddComponent<Text>();
        a.color = new Color(1f, 0f, 0f, 1f);
        var b = Child(root, "B").AddComponent<Text>();
        root.SetActive(true);
        return new[] { a, b };
    }

    static void Alphas(int frames, float alpha, Text[] texts)
    {
        Step(frames, 0.25f);
        foreach (var t in texts)
            Assert.Equal(alpha, t.color.a, 3);
    }

    [Fact]
    public void TextFaderLoopsFadeInHoldFadeOutWait()
    {
        TextFader fader;
        var texts = Texts(false, out fader);
        Alphas(0, 0f, texts);
        // The samples fit a loop of one second each for fade in, hold, fade out and wait: 0.5 s
        // gives 0.5, 1.5 s gives 1, 2.5 s gives 0.5, 3.5 s gives 0 and 4.5 s gives 0.5 again.
        Alphas(2, 0.5f, texts);
        Alphas(4, 1f, texts);
        Alphas(4, 0.5f, texts);
        Alphas(4, 0f, texts);
        Alphas(4, 0.5f, texts);
        // Only alpha is faded; the text keeps its own red.
        Assert.Equal(1f, texts[0].color.r);
        // Turned off and on again, only the new loop fades: the old one would be fading out.
        fader.gameObject.SetActive(false);
        fader.gameObject.SetActive(true);
        Alphas(7, 1f, texts);
        Alphas(2, 0.5f, texts);
    }

    [Fact]
    public void OneShotTextFaderRunsOneCycleOnCall()
    {
        TextFader fader;
        var texts = Texts(true, out fader);
        // A one-shot fader stays invisible until it is called.
        Alphas(4, 0f, texts);
        fader.DoOneShotFadeInAndOut();
        // The call's first step already takes the last frame's time.
        Alphas(2, 0.75f, texts);
        // After one cycle the alpha stays at 0; the one-shot does not loop.
        Alphas(14, 0f, texts);
    }

    static UIMover Mover(GameObject go, bool director)
    {
        go.AddComponent<RectTransform>().anchoredPosition = new Vector2(10f, 20f);
        var mover = go.AddComponent<UIMover>();
        Engine.Set(mover, "UsesDirector", director);
        Engine.Set(mover, "TimeVsPosX", AnimationCurve.Linear(0f, 0f, 1f, 4f));
        Engine.Set(mover, "TimeVsPosY", AnimationCurve.Linear(0f, 0f, 2f, -4f));
        return mover;
    }

    static void Moved(int frames, Component mover, float elapsed)
    {
        Step(frames, 0.25f);
        var position = ((RectTransform)mover.transform).anchoredPosition;
        // X rises 4 per second and Y falls 4 over 2 s, that is 2 per second, both counted from
        // (10, 20).
        Assert.Equal(10f + 4f * elapsed, position.x, 3);
        Assert.Equal(20f - 2f * elapsed, position.y, 3);
    }

    [Fact]
    public void MoverAloneLoopsOverTheXCurve()
    {
        var root = Root("Logo");
        var mover = Mover(root, false);
        root.SetActive(true);
        Moved(2, mover, 0.5f);
        Moved(2, mover, 1f);
        // Alone, the mover restarts at the X curve's 1 s end, so 1.25 s shows as 0.25.
        Moved(1, mover, 0.25f);
    }

    [Fact]
    public void DirectorFiresEachMoverOnceAndRepeats()
    {
        var root = Root("Menu");
        var director = root.AddComponent<UIMoverDirector>();
        var a = Mover(Child(root, "A"), true);
        var b = Mover(Child(root, "B"), true);
        director.SequenceDuration = 2f;
        director.UIMoveEvents = new List<UIMoveEvent> { new UIMoveEvent(a, 0.5f), new UIMoveEvent(b, 1f) };
        root.SetActive(true);
        // Mover a fires at 0.5 s and b at 1 s; each first step already counts its frame, so a
        // shows 0.25 at 0.5 s.
        Moved(1, a, 0f);
        Moved(1, a, 0.25f);
        Moved(0, b, 0f);
        Moved(2, b, 0.25f);
        // Under the director a stops at the X curve's end (1 s) and holds until the 2 s sequence
        // fires it again, so at 2.5 s it shows 0.25.
        Moved(3, a, 1f);
        Moved(0, b, 1f);
        Moved(3, a, 0.25f);
    }

    [Fact]
    public void GetActiveGivesTheToggleThatIsOn()
    {
        var root = Root("Options");
        var group = root.AddComponent<ToggleGroup>();
        var easy = Child(root, "Easy").AddComponent<Toggle>();
        var hard = Child(root, "Hard").AddComponent<Toggle>();
        easy.group = group;
        hard.group = group;
        root.SetActive(true);
        // No toggle is on, so the group reports none.
        Assert.Null(group.GetActive());
        hard.isOn = true;
        Assert.Same(hard, group.GetActive());
    }
}
