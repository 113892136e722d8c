/*
 * Checks the solar-system, earth-moon and aviation modes once each has been downloaded and chosen
 * through its button, using geometry helpers on world positions. Orbits are checked by distances
 * to their centres, spin by the signed change of z angle, facing by the angle between a
 * transform's forward and the direction to a point, and drawn orbit lines by comparing their
 * points with the orbiting body. Clicks, hovers, drags and target events go through App.Run, and
 * icon hovers and taps move the camera or open pop-ups that the tests then read back.
 */
using System;
using UnityEngine;
using Xunit;

public class SolarSystemTests
{
    /// <summary>Fresh install, game scene, the mode downloaded through its Download button and chosen.</summary>
    static GameObject EnterMode(string mode)
    {
        App.Start();
        App.Run("scene SceneGame");
        // Substring(4) keeps what follows "mode", so "mode3" gives "Button_Mode3".
        string button = "Button_Mode" + mode.Substring(4);
        App.Run("click " + button + "/Download/Button");
        // The info text hiding marks the end of the download; only then can the mode be chosen.
        Assert.True(App.Until(() => !App.Find(button + "/Download/InfoText").activeSelf));
        App.Run("click " + button);
        Assert.True(App.Until(() => GameObject.Find("EarthRoot/" + mode) != null));
        return GameObject.Find("EarthRoot/" + mode);
    }

    static Transform T(string path) { return App.Find(path).transform; }

    static void Near(float expected, float actual, float tolerance = 0.01f)
    {
        // Absolute tolerance, 0.01 by default; the message carries both values for a failing run.
        Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + " got " + actual);
    }

    /// <summary>The circle a TrollDrawLine drew: every point at its radius from the centre and in the plane of the body.</summary>
    static void LineTraces(string centerPoint, Vector3 centre, Transform body)
    {
        Transform cp = T(centerPoint);
        LineRenderer line = cp.GetComponent<LineRenderer>();
        float radius = Vector3.Distance(centre, body.position);
        // The plane's normal is the cross product of the vectors from the centre to line points 0
        // and 15, so the line needs at least 16 points; points are read as local to the centre
        // point and moved to world space.
        Vector3 normal = Vector3.Cross(cp.TransformPoint(line.GetPosition(0)) - centre, cp.TransformPoint(line.GetPosition(15)) - centre).normalized;
        Near(0, Vector3.Dot(body.position - centre, normal));
        // The body must lie in that plane, and every fifth line point must sit at the body's
        // distance from the centre.
        for (int i = 0; i < line.positionCount; i += 5) Near(radius, Vector3.Distance(centre, cp.TransformPoint(line.GetPosition(i))));
    }

    /// <summary>
    /// Clamping keeps float rounding from pushing the dot product past ±1, where Acos returns NaN.
    /// </summary>
    static float Angle(Vector3 a, Vector3 b) { return (float)(Math.Acos(Math.Clamp(Vector3.Dot(a.normalized, b.normalized), -1f, 1f)) * 180 / Math.PI); }

    static bool Faces(Transform t, Vector3 point, float degrees = 1f) { return Angle(t.forward, point - t.position) < degrees; }

    /// <summary>How far the z angle turned, -180..180.</summary>
    static float Turned(float from, float to) { return ((to - from) % 360 + 540) % 360 - 180; }

    [Fact]
    public void SolarSystemOrbitsAndTheBarFramesTheChosenPlanet()
    {
        EnterMode("mode3");
        Transform bar = T("SolarSystemMenuPanel/bar"), camera = T("EarthCamera"), sun = T("Sphere01/sun");
        Transform mercury = T("Sphere01/mercury"), venus = T("Sphere01/venus");
        // After the globe settles the bar slides up and the sun is framed once.
        Assert.True(App.Until(() => bar.gameObject.activeSelf));
        // The bar starts below -0.05 and after thirty frames rests at 0.
        Assert.True(bar.position.y < -0.05f);
        App.Run("frames 30");
        Near(0, bar.position.y);
        // All five centre points have drawn their orbit lines.
        for (int i = 1; i <= 5; i++) Assert.True(T("center_point" + i).GetComponent<LineRenderer>().positionCount > 0);
        LineTraces("center_point2", sun.position, mercury);
        LineTraces("center_point4", sun.position, T("Sphere01/earth"));

        Vector3 m0 = mercury.position;
        float mercuryTurn = mercury.eulerAngles.z, venusTurn = venus.eulerAngles.z;
        App.Run("frames 10");
        Assert.NotEqual(m0, mercury.position);
        // Orbit radii: mercury 0.8 from the sun, the earth 1.5, the moon 0.4 from the earth with a
        // looser 0.02 tolerance.
        Near(0.8f, Vector3.Distance(sun.position, mercury.position));
        Near(1.5f, Vector3.Distance(sun.position, T("Sphere01/earth").position));
        Near(0.4f, Vector3.Distance(T("Sphere01/earth").position, T("moon").position), 0.02f);
        // Mercury's z angle decreases and venus's increases, so the two spin opposite ways.
        Assert.True(Turned(mercuryTurn, mercury.eulerAngles.z) < 0);
        Assert.True(Turned(venusTurn, venus.eulerAngles.z) > 0);
        Assert.True(Faces(T("sun_particle"), camera.position));

        // On the sun the view is free: a drag is not undone.
        App.Run("drag 20 0", "release", "frames 5");
        Vector3 dragged = camera.position;
        App.Run("frames 5");
        // Five more frames leave the dragged camera exactly where it was.
        Assert.Equal(dragged, camera.position);

        // Hovering an icon raises it above the others and frames its planet, step after step.
        float sunX = ((RectTransform)T("icons/sun")).anchoredPosition.x;
        App.Run("enter icons/mercury", "frames 10");
        // Hovering mercury leaves the sun icon's x unchanged but gives mercury a higher sorting
        // order and a larger scale than venus.
        Assert.Equal(sunX, ((RectTransform)T("icons/sun")).anchoredPosition.x);
        Assert.Equal(1, App.Find("icons/mercury").GetComponent<Canvas>().sortingOrder);
        Assert.Equal(0, App.Find("icons/sun").GetComponent<Canvas>().sortingOrder);
        Assert.True(App.Find("icons/mercury").transform.localScale.x > App.Find("icons/venus").transform.localScale.x);
        // (the camera is placed before the step's orbit, so it trails by one step)
        Assert.True(Faces(camera, mercury.position, 5f));
        // The camera then frames mercury from 0.24 away.
        Near(0.24f, Vector3.Distance(camera.position, mercury.position), 0.02f);

        // Pressed on venus but slid off before release: the choice stays on mercury.
        App.Run("exit icons/mercury", "down icons/venus", "exit icons/venus", "up icons/venus", "frames 5");
        Assert.True(Faces(camera, mercury.position, 5f));

        // Found on a target, the menu slides down and hides.
        App.Run("target ImageTarget_center0 found 0 0 5", "frames 5");
        Assert.False(bar.gameObject.activeSelf);
        // The bar ends at y -1, hidden.
        Near(-1, bar.position.y);
    }

    [Fact]
    public void EarthMoonTurnsAndItsButtonsOpenThePopUp()
    {
        EnterMode("mode5");
        Transform earth = T("Sphere01/earth"), moon = T("moon"), sun = T("Sphere01/sun"), cp2 = T("center_point2");
        // Waits for center_point2 to be moved under the earth.
        Assert.True(App.Until(() => cp2.parent == earth));
        Assert.True(App.Find("earthMoonBtn").activeSelf);
        // Its local rotation maps up onto forward and forward onto down.
        Near(0, Angle(Vector3.forward, cp2.localRotation * Vector3.up));
        Near(0, Angle(Vector3.down, cp2.localRotation * Vector3.forward));
        App.Run("frames 90");
        Vector3 e0 = earth.position, m0 = moon.position;
        float turn = earth.eulerAngles.z;
        App.Run("frames 20");
        Assert.NotEqual(m0, moon.position);
        Assert.NotEqual(e0, earth.position);
        Assert.True(Turned(turn, earth.eulerAngles.z) < 0);
        // The moon keeps 1 from the earth, the earth 2 from the sun, and center_point2 sits on the
        // earth.
        Near(1, Vector3.Distance(earth.position, moon.position));
        Near(2, Vector3.Distance(sun.position, earth.position));
        Near(0, Vector3.Distance(earth.position, cp2.position));
        LineTraces("center_point2", earth.position, moon);
        LineTraces("center_point1", sun.position, earth);
        // The sun light points at the earth and the sun's particle faces the camera.
        Assert.True(Faces(T("sun_light"), earth.position));
        Assert.True(Faces(T("Sphere01/sun/sun_particle"), T("EarthCamera").position));

        App.Run("click earth_btn", "frames 20");
        GameObject animation = App.Find("PopUpPanel2/animation2");
        Assert.True(App.Find("PopUpPanel2").activeSelf && animation.activeSelf);
        // The pop-up hides the globe, shows the earth text and plays the narration clip named
        // earth.
        Assert.False(App.Find("EarthRoot").activeSelf);
        Assert.Contains("地球", App.Find("PopUpPanel2/TextScrollView/Viewport/Content").GetComponent<UnityEngine.UI.Text>().text);
        AudioSource narration = App.Find("popUpAudioGo").GetComponent<AudioSource>();
        Assert.True(narration.isPlaying);
        Assert.Equal("earth", narration.clip.name);
        string frame = animation.GetComponent<UnityEngine.UI.Image>().sprite.name;
        App.Run("wait 0.5");
        Assert.NotEqual(frame, animation.GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Half a second later the animation shows a different frame, still from the set whose
        // sprite names start with "2/".
        Assert.StartsWith("2/", animation.GetComponent<UnityEngine.UI.Image>().sprite.name);

        App.Run("click PopUpPanel2/TextScrollView/Button_Sound");
        // The sound button stops the narration and hides its On child.
        Assert.False(narration.isPlaying);
        Assert.False(App.Find("PopUpPanel2/TextScrollView/Button_Sound/On").activeSelf);

        App.Run("click PopUpPanel2/Button_Back");
        Assert.False(App.Find("PopUpPanel2").activeSelf || animation.activeSelf);
        Assert.True(App.Find("EarthRoot").activeSelf);
        // Back closes the panel, shows the globe again and removes the narration object.
        Assert.Null(GameObject.Find("popUpAudioGo"));

        App.Run("click moon_btn", "frames 20");
        // The moon button uses animation1 and the moon clip.
        Assert.True(App.Find("PopUpPanel2/animation1").activeSelf);
        Assert.Contains("月球", App.Find("PopUpPanel2/TextScrollView/Viewport/Content").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("moon", App.Find("popUpAudioGo").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void AviationPlanesFlyUntilPreviewed()
    {
        EnterMode("mode7");
        Transform plane = T("Sphere01/airliner");
        Assert.True(App.Until(() => plane.GetComponent<MoveByEllipse>().isActiveAndEnabled));
        App.Run("frames 2");
        // It starts from where the prefab put it, then keeps to its ellipse.
        Assert.True(Vector3.Distance(new Vector3(0.6f, 0.3f, -0.9f), plane.localPosition) < 0.05f);
        Vector3 centre = new Vector3(0.4f, 0.3f, -0.9f);
        App.Run("frames 30");
        Vector3 p = plane.localPosition - centre;
        // x²/0.04 + z²/0.01 = 1 is an ellipse with half-axes 0.2 along x and 0.1 along z, in the
        // plane y = 0 around that centre.
        Near(1, p.x * p.x / 0.04f + p.z * p.z / 0.01f, 0.02f);
        Near(0, p.y);

        // A tap on empty sky changes nothing.
        Vector3 before = plane.localPosition;
        // A tap at (5, 5) opens no panel, and the plane keeps moving.
        App.Run("mouse 5 5", "press", "release", "frames 3");
        Assert.False(App.Find("PopUpPanel").activeSelf);
        Assert.NotEqual(before, plane.localPosition);

        // A tap on the plane opens its preview, where the copy stands still.
        Camera camera = App.Find("EarthCamera").GetComponent<Camera>();
        Vector3 local = camera.transform.InverseTransformPoint(plane.position);
        // Pixel focal length for the vertical field of view; the plane's camera-space position is
        // projected as centre plus f·x/z and f·y/z.
        float f = Screen.height * 0.5f / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        // Invariant formatting keeps a '.' decimal separator in the command whatever the culture.
        App.Run(FormattableString.Invariant($"mouse {Screen.width * 0.5f + f * local.x / local.z} {Screen.height * 0.5f + f * local.y / local.z}"), "press", "release", "frames 3");
        Assert.True(App.Find("PopUpPanel").activeSelf);
        Transform copy = T("cloneGameObject");
        // The preview copy has its ellipse movement disabled and stays still for twenty frames.
        Assert.False(copy.GetComponent<MoveByEllipse>().enabled);
        Vector3 still = copy.position;
        App.Run("frames 20");
        Assert.Equal(still, copy.position);
    }
}
