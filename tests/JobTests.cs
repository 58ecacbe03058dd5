// One test a job, driving the game as the host does.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    /// <summary>
    /// The player's car is the first in Main.Car; the second is the rival used further down.
    /// </summary>
    static Main.CarClass Player { get { return Main.Car[0]; } }

    [Fact]
    public void StartBuildsTheWorldAndTheMainMenu()
    {
        Play.Start();
        Assert.Equal(Main.MenuScreens.MainMenu, Main.CurrentScreen);
        // Counts that start is expected to build: 400 trees, 64 animals and two cars.
        Assert.Equal(400, Main.Trees.Count);
        Assert.Equal(64, Main.Animals.Count);
        Assert.Equal(2, Main.Car.Count);
        Vector3 p = Player.cTransform.position;
        // Before any race the player sits within one unit of the origin in x and z, and it stays
        // kinematic until the RaceGo screen.
        Assert.True(Mathf.Abs(p.x) < 1f && Mathf.Abs(p.z) < 1f);
        Assert.True(Player.cRigidbody.isKinematic);
        Assert.True(Play.Shown(Main.RacePlayButtonTransform) && Play.Shown(Main.GoProButtonTransform) && Play.Shown(Main.GoProTextPlane.tPlane));
        // The home button is hidden on the main menu; it is tapped from car choosing further down.
        Assert.False(Play.Shown(Main.HomeButtonTransform));
    }

    [Fact]
    public void CarChoosingWrapsOverTheSixMaterials()
    {
        Play.Start();
        Play.TapOn(Main.RacePlayButtonTransform);
        Assert.Equal(Main.MenuScreens.CarChoosing, Main.CurrentScreen);
        Play.Frames(1);
        Play.TapOn(Main.LeftButtonTransform);
        // Left from the first colour wraps to 5, as there are six: 0 - 1 gives 5, then two steps
        // right give 5 + 1 = 0 and then 1. The body's shared material name follows the number.
        Assert.Equal(5, Main.Car0MaterialNumber);
        Assert.Equal("SubaruImprezaWRC3", Player.CarBody.renderer.sharedMaterial.name);
        Play.TapOn(Main.RightButtonTransform);
        Play.TapOn(Main.RightButtonTransform);
        Assert.Equal(1, Main.Car0MaterialNumber);
        Assert.Equal("SubaruImprezaWRC", Player.CarBody.renderer.sharedMaterial.name);
        // Held, the left button steps the colour too, and leaves the track alone.
        Play.Hold(25, new Vector2(Play.Place(Main.LeftButtonTransform).x, 0.5f));
        // 25 frames are 0.5 s, so the hold steps at 0.2 s and 0.4 s and once more on release: 1 to
        // 0 to 5 to 4.
        Assert.Equal(4, Main.Car0MaterialNumber);
        Assert.Equal(0, Main.Seed);
    }

    [Fact]
    public void TrackChoosingWrapsRepeatsWhileHeldAndShowsTheSavedBest()
    {
        // Fresh points the prefs at this file so SetFloatArray writes there, and Start keeps the
        // same file when it resets, so the game reads this array back.
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        // One entry per seed; infinity marks a track with no best time, and the first track gets
        // 75 s.
        float[] times = Enumerable.Repeat(Mathf.Infinity, Main.SeedsCount).ToArray();
        times[0] = 75f;
        Play.Fresh(null, prefs);
        PlayerPrefsX.SetFloatArray(Main.PlayerTimeKey, times);
        Play.Start(RuntimePlatform.LinuxPlayer, prefs);
        Play.TapOn(Main.RacePlayButtonTransform);
        // The first tap opens car choosing, the second track choosing.
        Play.TapOn(Main.RacePlayButtonTransform);
        Play.Frames(1);
        Assert.True(Play.Shown(Main.SeedTextPlane.tPlane) && Play.Shown(Main.RaceChooseTextPlane.tPlane));
        Assert.True(Play.Shown(Main.FinishTextLineTextPlane[2].tPlane));
        // 75 s is shown as 1:15.
        Assert.Equal("Best Time:1:15", Main.FinishTextLine[2]);
        Play.TapOn(Main.LeftButtonTransform);
        // Left from seed 0 wraps to the last seed, 99, whose time is infinite, so the best line is
        // hidden.
        Assert.Equal(99, Main.Seed);
        Assert.False(Play.Shown(Main.FinishTextLineTextPlane[2].tPlane));
        // Held for 0.5 s: a step every 0.2 s, then one more as the touch ends.
        Play.Hold(25, new Vector2(Play.Place(Main.LeftButtonTransform).x, 0.5f));
        Assert.Equal(96, Main.Seed);
        // 96 + 4 = 100 wraps to 0, whose saved best shows again.
        for (int i = 0; i < 4; i++) Play.TapOn(Main.RightButtonTransform);
        Assert.Equal(0, Main.Seed);
        Assert.True(Play.Shown(Main.FinishTextLineTextPlane[2].tPlane));
    }

    [Fact]
    public void RaceStartBuildsTheChosenTrackAndGoStartsTheRace()
    {
        Play.Start();
        Play.TapOn(Main.RacePlayButtonTransform);
        Play.TapOn(Main.RacePlayButtonTransform);
        // The third tap builds the chosen track and opens the race start screen.
        Play.TapOn(Main.RacePlayButtonTransform);
        Assert.Equal(Main.MenuScreens.RaceStart, Main.CurrentScreen);
        int n = Main.RaceSplineMiddlePoints.Count;
        // Checkpoints sit every CheckpointsApproximityStep middle points counting the first, by
        // integer division: with 41 points and a step of 4, (41 - 1) / 4 + 1 = 11.
        Assert.Equal((n - 1) / Main.CheckpointsApproximityStep + 1, Main.CheckPointsCount);
        Assert.Equal("The Track has " + Main.CheckPointsCount + " Checkpoints", Main.InstructionLine[0]);
        Play.Frames(1);
        Assert.All(Main.InstructionLineTextPlane, tp => Assert.True(Play.Shown(tp.tPlane)));
        Vector3 finish = Main.RaceSplineMiddlePoints[n - 1];
        // Only x and z are compared; the flag's height is not checked.
        Assert.Equal(new Vector2(finish.x, finish.z), new Vector2(Main.FinishFlag.position.x, Main.FinishFlag.position.z));
        Play.TapOn(Main.RacePlayButtonTransform);
        Assert.Equal(Main.MenuScreens.RaceGo, Main.CurrentScreen);
        // The car stops being kinematic on the RaceGo screen, before Go is tapped.
        Assert.False(Player.cRigidbody.isKinematic);
        Play.TapOn(Main.GoButtonTransform);
        Assert.Equal(Main.MenuScreens.Race, Main.CurrentScreen);
    }

    [Fact]
    public void KeyboardDrivesTheCarAndTheRaceCounts()
    {
        Play.Start();
        Play.ToRace();
        Input.SetAxis("Vertical", 1f);
        Play.Frames(100);
        Assert.InRange(Player.Speed, 10f, 40f);
        float yaw = Player.cTransform.eulerAngles.y;
        Input.SetAxis("Horizontal", 1f);
        Play.Frames(20);
        // DeltaAngle keeps the yaw change right across the 0/360 seam.
        Assert.InRange(Mathf.DeltaAngle(yaw, Player.cTransform.eulerAngles.y), 5f, 90f);
        // The front wheels turn with the steering.
        Assert.Equal(30f, Mathf.DeltaAngle(0f, Player.Brake[1].localEulerAngles.y), 2);
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 0f);
        Play.Frames(100);
        // With no throttle for 100 frames the car comes to a full stop.
        Assert.Equal(0f, Player.Speed);
        // Some 220 frames of 0.02 s, 4.4 s, have run since Go, plus the frames of the Go tap and
        // the one after it.
        Assert.InRange(Player.CarPassedSeconds, 4.4f, 4.5f);
        Play.ReachNextCheckPoint();
        Play.ReachNextCheckPoint();
        // Each ReachNextCheckPoint puts the car on its next checkpoint for one frame, which counts
        // it as passed.
        Assert.Equal(2, Player.CarPassedCheckPointsCount);
        Assert.Equal(Main.RaceSplineMiddlePoints[Player.CarNextCheckPoint], Player.CarNextCheckPointTransform.position);
        // The track shows near the next checkpoint only; the flag only near the finish.
        Assert.Equal(255, Main.RaceSplineColors[Player.CarNextCheckPoint * 4].a);
        Assert.Equal(0, Main.RaceSplineColors[Main.RaceSplineColors.Count - 1].a);
        Assert.False(Main.FinishFlag.gameObject.activeSelf);
    }

    [Fact]
    public void TouchArrowsDriveTheCar()
    {
        Play.Start();
        Play.ToRace();
        // Touch buttons are indexed by their Part value.
        Transform up = TouchControl.TouchButton[(int)TouchControl.Part.ArrowUp].bTransform;
        Transform right = TouchControl.TouchButton[(int)TouchControl.Part.ArrowRight].bTransform;
        Rect u = Play.Place(up), r = Play.Place(right);
        // Touches set here stay in place on every frame until changed, so the finger rests on the
        // up arrow's centre.
        Play.Touches(TouchPhase.Stationary, new Vector2(u.x, u.y));
        Play.Frames(100);
        Assert.InRange(Player.Speed, 10f, 40f);
        float yaw = Player.cTransform.eulerAngles.y;
        // Two fingers: up keeps the throttle while right steers.
        Play.Touches(TouchPhase.Stationary, new Vector2(u.x, u.y), new Vector2(r.x, r.y));
        Play.Frames(20);
        Assert.InRange(Mathf.DeltaAngle(yaw, Player.cTransform.eulerAngles.y), 5f, 90f);
    }

    [Fact]
    public void RivalRunsTheCheckpointsAndWaitsForThePlayer()
    {
        Play.Start();
        Play.ToRace();
        Main.CarClass rival = Main.Car[1];
        // 400 frames are 8 s of racing.
        Play.Frames(400);
        Assert.True(rival.CarPassedCheckPointsCount >= 1);
        Assert.True(rival.CarNextCheckPoint > Player.CarNextCheckPoint);
        // Far ahead of the player, it waits.
        Player.cTransform.position = rival.cTransform.position + new Vector3(150f, 0f, 0f);
        // Clamping x to ±300 keeps the car inside the -384 to 384 span the map squares cover; the
        // next line checks the gap still exceeds CarWaitDistance after the clamp.
        Player.cTransform.position = new Vector3(Mathf.Clamp(Player.cTransform.position.x, -300f, 300f), Player.cTransform.position.y, Player.cTransform.position.z);
        Assert.True(Vector3.Distance(Player.cTransform.position, rival.cTransform.position) > Main.CarWaitDistance);
        // One frame passes with the gap in place before the rival's position is taken.
        Play.Frames(1);
        Vector3 waiting = rival.cTransform.position;
        Play.Frames(50);
        // Exact equality: while waiting the rival does not move at all.
        Assert.Equal(waiting, rival.cTransform.position);
    }

    [Fact]
    public void PauseStopsTimePhysicsAndSoundsAndContinueResumes()
    {
        Play.Start();
        Play.ToRace();
        // The throttle stays set through the pause, so the car moves again as soon as the game
        // resumes.
        Input.SetAxis("Vertical", 1f);
        Play.Frames(50);
        Assert.True(Player.cSound.EngineAudio.isPlaying);
        Play.TapOn(Main.PauseButtonTransform);
        Play.Frames(1);
        Assert.Equal(Main.MenuScreens.Pause, Main.CurrentScreen);
        float seconds = Player.CarPassedSeconds;
        Vector3 at = Player.cTransform.position;
        Play.Frames(50);
        // While paused the time scale is 0, and the race clock, the car and the engine sound all
        // stand still.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(seconds, Player.CarPassedSeconds);
        Assert.Equal(at, Player.cTransform.position);
        Assert.False(Player.cSound.EngineAudio.isPlaying);
        // While paused the pause button shows the play texture; tapping it again resumes.
        Assert.Equal(Main.PlayTexture, Main.PauseButtonTransform.renderer.material.mainTexture);
        Play.TapOn(Main.PauseButtonTransform);
        Play.Frames(10);
        Assert.Equal(Main.MenuScreens.Race, Main.CurrentScreen);
        Assert.True(Player.CarPassedSeconds > seconds);
        Assert.NotEqual(at, Player.cTransform.position);
        Assert.True(Player.cSound.EngineAudio.isPlaying);
    }

    [Fact]
    public void RepeatRestartsTheSameTrackFromPause()
    {
        Play.Start();
        // Track 3 is seed 2.
        Play.ToRace(3);
        int count = Main.CheckPointsCount;
        Vector3 finish = Main.FinishFlag.position;
        Input.SetAxis("Vertical", 1f);
        Play.Frames(50);
        Play.ReachNextCheckPoint();
        Input.SetAxis("Vertical", 0f);
        Play.TapOn(Main.PauseButtonTransform);
        Play.TapOn(Main.RepeatButtonTransform);
        // From pause, Repeat rebuilds the same track and goes back to the race start screen.
        Assert.Equal(Main.MenuScreens.RaceStart, Main.CurrentScreen);
        Assert.Equal(count, Main.CheckPointsCount);
        Assert.Equal(finish, Main.FinishFlag.position);
        // The passed count restarts at -1, not 0, and the clock at zero.
        Assert.Equal(-1, Player.CarPassedCheckPointsCount);
        Assert.Equal(0f, Player.CarPassedSeconds);
        Vector3 p = Player.cTransform.position, start = Main.RaceSplineMiddlePoints[1];
        // The player is put back within 3 units, in x and z, of middle point 1, and is kinematic
        // again.
        Assert.True(new Vector2(p.x - start.x, p.z - start.z).magnitude < 3f);
        Assert.True(Player.cRigidbody.isKinematic);
    }

    [Fact]
    public void HomeReturnsToTheMainMenu()
    {
        Play.Start();
        Play.TapOn(Main.RacePlayButtonTransform);
        Play.Frames(1);
        Play.TapOn(Main.HomeButtonTransform);
        Assert.Equal(Main.MenuScreens.MainMenu, Main.CurrentScreen);
        Play.ToRace();
        Input.SetAxis("Vertical", 1f);
        Play.Frames(50);
        Input.SetAxis("Vertical", 0f);
        Play.TapOn(Main.PauseButtonTransform);
        Play.TapOn(Main.HomeButtonTransform);
        Play.Frames(1);
        Assert.Equal(Main.MenuScreens.MainMenu, Main.CurrentScreen);
        // Going home from pause restores a time scale of 1 and hides the spline.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Main.RaceSplineTransform.gameObject.activeSelf);
        Vector3 p = Player.cTransform.position;
        Assert.True(Mathf.Abs(p.x) < 1f && Mathf.Abs(p.z) < 1f && Player.cRigidbody.isKinematic);
        Assert.True(Play.Shown(Main.GoProButtonTransform) && !Play.Shown(Main.HomeButtonTransform));
    }

    [Fact]
    public void FinishShowsPlaceTimeAndBestAndSavesANewBest()
    {
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        Play.Start(RuntimePlatform.LinuxPlayer, prefs);
        // Track 4 is seed 3, whose best time PlayerTime[3] holds below.
        Play.ToRace(4);
        while (Player.CarPassedCheckPointsCount < Main.CheckPointsCount - 1) Play.ReachNextCheckPoint();
        // The finish flag shows once only the last checkpoint remains.
        Assert.True(Main.FinishFlag.gameObject.activeSelf);
        // A tie on checkpoints goes to the player.
        Main.Car[1].CarPassedCheckPointsCount = Main.CheckPointsCount;
        Player.CarPassedSeconds = 125.7f;
        Play.ReachNextCheckPoint();
        Play.Frames(1);
        Assert.Equal(Main.MenuScreens.RaceFinish, Main.CurrentScreen);
        Assert.Equal("You came in 1 Place", Main.FinishTextLine[0]);
        // 125.7 s is shown as 2:05, with two digits for the seconds, while the best line reads 2:5
        // without padding; the fraction is dropped in both.
        Assert.Equal("Your time was 2:05", Main.FinishTextLine[1]);
        Assert.Equal("Best Time:2:5", Main.FinishTextLine[2]);
        Assert.All(Main.FinishTextLineTextPlane, tp => Assert.True(Play.Shown(tp.tPlane)));
        // The time the finish kept is what is read back as the best further down.
        float best = Player.CarPassedSeconds;

        // A slower run from the results keeps the best; the rival ahead takes first place.
        Play.TapOn(Main.RepeatButtonTransform);
        Assert.Equal(Main.MenuScreens.RaceStart, Main.CurrentScreen);
        // From race start, play goes to RaceGo and Go starts the race again.
        Play.TapOn(Main.RacePlayButtonTransform);
        Assert.Equal(Main.MenuScreens.RaceGo, Main.CurrentScreen);
        Play.TapOn(Main.GoButtonTransform);
        while (Player.CarPassedCheckPointsCount < Main.CheckPointsCount - 1) Play.ReachNextCheckPoint();
        // One checkpoint more than the player's final count puts the rival ahead.
        Main.Car[1].CarPassedCheckPointsCount = Main.CheckPointsCount + 1;
        Player.CarPassedSeconds = 200f;
        Play.ReachNextCheckPoint();
        Play.Frames(1);
        Assert.Equal("You came in 2 Place", Main.FinishTextLine[0]);
        // 200 s is slower than the saved 125.7 s, so the best stays.
        Assert.Equal("Best Time:2:5", Main.FinishTextLine[2]);

        // The next start reads the best back.
        Play.Start(RuntimePlatform.LinuxPlayer, prefs);
        // Starting again with the same prefs file reads the saved best for track 4; the other
        // tracks stay infinite.
        Assert.Equal(best, Main.PlayerTime[3]);
        Assert.Equal(Mathf.Infinity, Main.PlayerTime[2]);

        // A saved array of another length starts over with one blank time a track.
        PlayerPrefsX.SetFloatArray(Main.PlayerTimeKey, new[] { 75f });
        Play.Start(RuntimePlatform.LinuxPlayer, prefs);
        // The single saved time is not kept: PlayerTime is rebuilt with SeedsCount entries, index
        // 99 among them infinite.
        Assert.Equal(Main.SeedsCount, Main.PlayerTime.Length);
        Assert.Equal(Mathf.Infinity, Main.PlayerTime[99]);
    }

    [Fact]
    public void HardHitDentsBodyAndColliderWithinTheLimit()
    {
        Play.Start();
        Play.ToRace();
        MeshFilter body = Player.CarBody.GetComponent<MeshFilter>();
        MeshCollider collider = Player.CarBody.GetComponent<MeshCollider>();
        Vector3[] original = body.mesh.vertices;
        Mesh oldCollider = collider.sharedMesh;
        // Vertex 0 is moved into the car's space by adding the body's local position, the space
        // the impact position is given in.
        Vector3 corner = Player.CarBody.localPosition + original[0];
        // A hit of 40 along the car's local z at that corner.
        Player.cVisuals.localImpactVelocity = new Vector3(0f, 0f, 40f);
        Player.cVisuals.localImpactPosition = corner;
        Play.Frames(20);
        Vector3[] dented = body.mesh.vertices;
        // The corner moves more than 0.1, yet below no vertex moves more than maxDeform, with 1e-4
        // allowed for rounding.
        Assert.True((dented[0] - original[0]).magnitude > 0.1f);
        for (int i = 0; i < original.Length; i++) Assert.True((dented[i] - original[i]).magnitude <= Player.maxDeform + 1e-4f);
        // The collider gets a new mesh carrying the dent rather than the old mesh changed in
        // place.
        Assert.NotSame(oldCollider, collider.sharedMesh);
        Assert.True((collider.sharedMesh.vertices[0] - oldCollider.vertices[0]).magnitude > 0.1f);
        // Each hit's collider mesh is released at the next; the shared asset stays.
        Mesh made = collider.sharedMesh;
        Play.Frames(1);
        // The engine's == reports a destroyed object as null, which is what tells the two meshes
        // apart here.
        Assert.True(made == null && oldCollider != null);
    }

    [Fact]
    public void CarOffItsWheelsIsSetUprightAfterFourSeconds()
    {
        Play.Start();
        Play.ToRace();
        Transform car = Player.cTransform;
        car.position += new Vector3(0f, 5f, 0f);
        // Lifted 5 units and rolled 90° onto its side, with a slight forward drift.
        car.eulerAngles = new Vector3(0f, car.eulerAngles.y, 90f);
        Player.cRigidbody.velocity = car.forward * 0.1f;
        float height = car.position.y;
        Play.Frames(150);
        // 150 frames are 3 s: still on its side.
        Assert.Equal(90f, car.eulerAngles.z, 3);
        Play.Frames(60);
        // By 210 frames, 4.2 s, it is upright again and raised more than a unit above where it was
        // placed.
        Assert.Equal(0f, car.eulerAngles.z, 3);
        Assert.True(car.position.y > height + 1f);
    }

    [Fact]
    public void GoProOpensTheStoreAndAndroidShowsAds()
    {
        // Platform calls show up as console text, so the output is captured to check them.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            Play.Start(RuntimePlatform.Android);
            Assert.Contains("LeadBoltUnity.loadAd(LEADBOLT_AD_ID_1)", output.ToString());
            Play.TapOn(Main.GoProButtonTransform);
            Assert.Contains("OpenURL http://play.google.com", output.ToString());
            // Leaves a fresh LinuxPlayer game behind before the console is given back.
            Play.Start();
        }
        finally
        {
            // Restored in finally so a failed assert does not leave the console redirected.
            Console.SetOut(console);
        }
    }

    [Fact]
    public void EscapeQuits()
    {
        Play.Start();
        Input.PressKey(KeyCode.Escape);
        Play.Frames(1);
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void TerrainToolWritesATerrainThatLoadsBackFacingUp()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // The tool works under Assets/Resources, so a temporary project with Meshes, Materials and
        // an empty Ground.mat is made for it.
        Directory.CreateDirectory(Path.Combine(folder, "Assets/Resources/Meshes"));
        Directory.CreateDirectory(Path.Combine(folder, "Assets/Resources/Materials"));
        File.WriteAllText(Path.Combine(folder, "Assets/Resources/Materials/Ground.mat"), "");
        Play.Fresh(folder);
        Main.InstantiateTerrain(false);
        // The made ground faces up: a ray from above meets it at the made height.
        float step = Main.GetTerrainSquareSize();
        // Point 34 is row 1, column 1 of the 33-point grid (34 = 1 * 33 + 1), one square in from
        // the corner on both axes.
        Assert.Equal(Main.TerrainBasePointHeight[34], Main.GetTerrainHeightAtPoint(new Vector3(step - Main.TerrainSizeHalf, 0f, step - Main.TerrainSizeHalf)), 3);
        string obj = File.ReadAllText(Path.Combine(folder, "Assets/Resources/Meshes/Terrain.obj"));
        // Only vertex lines start with "v " (normals and UVs start "vn" and "vt"): one per grid
        // point, 33 * 33 = 1089.
        Assert.Equal(33 * 33, obj.Split('\n').Count(l => l.StartsWith("v ")));
        // Copied before Fresh, which runs Main's static initialisers again.
        float[] heights = Main.TerrainBasePointHeight.ToArray();
        Play.Fresh(folder);
        Main.InstantiateTerrain(true);
        foreach (int i in new[] { 0, 34, 500, 33 * 33 - 1 })
        {
            // Point i stands at column i % 33 and row i / 33, a step apart from -TerrainSizeHalf;
            // 500 is row 15, column 5 (15 * 33 + 5).
            Vector3 p = new Vector3((i % 33) * step - Main.TerrainSizeHalf, 0f, (i / 33) * step - Main.TerrainSizeHalf);
            Assert.Equal(heights[i], Main.GetTerrainHeightAtPoint(p), 3);
        }
    }

    [Fact]
    public void HelperCallsMakeTextAndSaveATexture()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "Assets/Resources"));
        Play.Fresh(folder);
        // A 4x4 texture of one colour, then pixel 1 in the bottom row made red.
        Texture2D t = TextureHelpers.InstantiateTextureColorFilled(4, TextureFormat.RGBA32, new Color32(10, 20, 30, 255));
        Color32[] c = t.GetPixels32();
        c[1] = new Color32(200, 0, 0, 255);
        t.SetPixels32(c);
        // Mirrored on x the bottom row runs 3, 2, 1, 0, so red sits at x = 2; scaling to 2x2 keeps
        // x = 0 and 2, so saved pixel 1 is red and pixel 0 the fill.
        t = TextureHelpers.ScaleTexture(TextureHelpers.GetMirroredTexture(t, new Vector2(1f, 0f)), 2, 2);
        TextureHelpers.SaveTextureToFile(t, "Resources/Saved.png");
        // Resources.Load takes the name without its extension.
        Color32[] saved = ((Texture2D)Resources.Load("Saved")).GetPixels32();
        Assert.Equal(new Color32(10, 20, 30, 255), saved[0]);
        Assert.Equal(new Color32(200, 0, 0, 255), saved[1]);
    }
}
